// Stand-in for the game's Unity scene: the debug panel, the cheat keys' object and the arcade-complete panel.
using UnityEngine;

public static partial class Scene
{
    static void BuildDebug()
    {
        // Hidden in the scene; GameRoot.Awake shows it in a debug build.
        var panel = Panel("PanelDebug");
        Add<FPSCounter>(Label(panel, "FPSLabel", "", -550, 330).gameObject);
        var info = Add<DifficultyInfoDebug>(panel);
        info.encounterLabel = Label(panel, "EncounterLabel", "", 0, 300);
        info.speedLabel = Label(panel, "SpeedLabel", "", 0, 270);
        info.spawnLabel = Label(panel, "SpawnLabel", "", 0, 240);
        info.spawner = GameObject.Find("EnemySpawner").GetComponent<EnemySpawner>();

        Add<CheatManager>(new GameObject("CheatManager"));

        var arcade = Panel("PanelArcadeComplete");
        var complete = Add<ArcadeCompleteController>(arcade);
        complete.scoreLabel = Label(arcade, "ScoreLabel", "", 0, 150);
        complete.killsLabel = Label(arcade, "KillsLabel", "", 0, 100);
        complete.bestStreakLabel = Label(arcade, "BestStreakLabel", "", 0, 50);
        complete.doneButton = Add<UIImageButton>(Button(arcade, "DoneButton", null, null, "DONE", 0, -100));
    }
}
