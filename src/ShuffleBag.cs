using System;
using System.Collections.Generic;

/// <summary>
/// Roughly equivalent to a uniform distribution -- that is, each possibility has an equal probability,
/// but it's different. Unlike a random distribution, before a possibility recurs, every other
/// possibility has to occur the same number of times. This has the benefit that it more accurately
/// reflects the expectation of the probabilities. For example, if there was a 1/3 chance to appear for
/// three possibilities A, B, and C then using a distribution theory you might find the pattern looks
/// like BBBABAAACCCBC. Looking at it, most people would be skeptical that this was actually a 1/3 chance
/// possibility. Players who have exprienced it often complain that it didn't "feel" random.
/// </summary>
/// <remarks>
/// Lifted from AS3 code available at http://www.gotoandlearn.com/
/// Also see: http://gotoandlearn.com/play.php?id=+94
/// http://roguebasin.roguelikedevelopment.org/index.php?title=Austin%27s_Sample_Code_that_uses_ShuffleBags
/// </remarks>

public class ShuffleBag<T>
{
    /// <summary>
    /// The items at indices 0..cursor are still to be drawn. Items past the cursor were drawn this
    /// round.
    /// </summary>
    private int cursor = -1;
    private T current = default(T);

    public List<T> startItems;
    private List<T> list;

    /// <summary>
    /// Initializes a new instance of the ShuffleBag class
    /// </summary>
    public ShuffleBag()
        : this(10)
    {
    }

    /// <summary>
    /// Initializes a new instance of the ShuffleBag class
    /// </summary>
    /// <param name="initialCapacity">The initial capacity of the bag (doesn't restrict how many
    /// items can be added)</param>
    public ShuffleBag(int initialCapacity)
    {
        list = new List<T>(initialCapacity);
        cursor = list.Count - 1;
    }

    /// <summary>
    /// Initializes a new instance of the ShuffleBag class with the given items
    /// </summary>
    public ShuffleBag(List<T> startItems)
    {
        list = new List<T>(startItems.Count);
        list.AddRange(startItems);
        cursor = list.Count - 1;
    }

    /// <summary>
    /// Adds an item to the end of the bag
    /// </summary>
    /// <param name="item">The item to add to the end of the collection</param>
    /// <param name="quantity">The number of times to add the item to the collection</param>
    public void Add(T item, int quantity)
    {
        // NOTE: This loop has been broken up so that we don't have to do recalculation of cursor
        // every time a new item is added
        for (int i = 0; i < quantity; ++i)
        {
            list.Add(item);
        }

        // Any Add refills the bag, so items already drawn this round can be drawn again.
        cursor = list.Count - 1;
    }

    /// <summary>
    /// Adds an item to the end of the bag.
    /// </summary>
    /// <param name="items">The items to add</param>
    public void Add(List<T> items)
    {
        list.AddRange(items);
        cursor = list.Count - 1;
    }

    /// <summary>
    /// Retrieves and removes the next item from the bag
    /// </summary>
    /// <returns>The next item selected from the bag</returns>
    /// <remarks>
    /// We shouldn't call this unless we're confident the bag has some items,
    /// otherwise new items loaded via Add can be missed.
    /// </remarks>
    public T Next()
    {
        // With zero or one item left, index 0 is returned and the bag refills. Calling Next on an
        // empty list throws.
        if (cursor < 1)
        {
            // only one item left in the pouch
            cursor = list.Count - 1;
            current = list[0];
            return current;
        }
        else
        {
            // Swaps a random undrawn item to the cursor so drawn items collect at the end.
            // Example: with 3 items, the cursor runs 2, 1, then refills at 0.
            int i = UnityEngine.Random.Range(0, cursor + 1);
            current = list[i];
            list[i] = list[cursor];
            list[cursor] = current;
            cursor--;
            return current;
        }
    }

    /// <summary>
    /// Gets the item that was last retrieved from the bag
    /// </summary>
    public T Current
    {
        get
        {
            return current;
        }
    }
}
