// Stand-in for the ex-named helper extensions the game calls beside ex2D: enabling sprites in a tree, shuffling.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class exExtensions
{
    // Enables or disables every exSprite on the transform and below it, inactive objects included.
    public static void exSetEnabledInChildren(this Transform transform, bool enabled)
    {
        foreach (exSprite sprite in transform.gameObject.GetComponentsInChildren<exSprite>(true))
            sprite.enabled = enabled;
    }

    // The items in a random order (Fisher-Yates on UnityEngine.Random, so a seeded run repeats).
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        List<T> items = source.ToList();
        for (int i = items.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = items[i];
            items[i] = items[j];
            items[j] = swap;
        }
        return items;
    }
}
