// Stand-in for the game's Unity scene: the game-over, name-entry and high-score panels.
using UnityEngine;

public static partial class Scene
{
    static void BuildScores()
    {
    }
}
