// Stand-in for the game's Unity scene: the how-to-play and practice panels.
using UnityEngine;

public static partial class Scene
{
    static void BuildTutorial()
    {
        var panel = Panel("PanelHowToPlay");
        Wire(Add<HowToPlayController>(panel));
    }
}
