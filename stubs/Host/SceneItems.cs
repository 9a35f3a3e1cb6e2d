// Stand-in for the game's Unity prefabs: the items wolves drop and their effects.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    static void BuildItems(EnemySpawner spawner)
    {
        spawner.minKillToSpawnItem = spawner.maxKillToSpawnItem = int.MaxValue;
        spawner.itemsInShuffleBag = new List<ItemType> { ItemType.MagicWand };
        spawner.itemsInShuffleBagEasy = new List<ItemType> { ItemType.MagicWand };
    }
}
