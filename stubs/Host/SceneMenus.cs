// Stand-in for the game's Unity scene: the world objects and the menu panels (title, main menu, difficulty picker).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    static GameObject gameRoot, dynamicUI;

    static void BuildWorld()
    {
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.transform.position = new Vector3(0, 0, -10);
        var camera = Add<Camera>(cameraObject);
        camera.orthographicSize = 360;
        Add<CameraShake>(cameraObject);
        Add<exSpriteMng>(cameraObject);
        var cameraController = Add<CameraController>(cameraObject);
        cameraController.menuPos = new Vector3(-150, 60, -10);

        var fade = Child(cameraObject, "Fade");
        fade.tag = "Fade";
        fade.transform.localPosition = new Vector3(0, 0, 5);
        ExSprite(fade, 2000, 1000).color = Color.black;
        Add<FadeController>(fade);

        var ground = new GameObject("Ground") { tag = "Ground" };
        ground.transform.position = new Vector3(0, -200, 0);

        var music = new GameObject("MusicManager");
        var musicManager = Wire(Add<MusicManager>(music));
        // These clips get a name and a length set directly, unlike Unity's AudioClip, whose length
        // is read-only.
        musicManager.gameplayClips = new[] { new AudioClip { name = "Gameplay", length = 120 } };
        musicManager.menuClip = new AudioClip { name = "Menu", length = 120 };
        musicManager.deathClip = new AudioClip { name = "Death", length = 10 };

        gameRoot = new GameObject("GameRoot");
        var root = Add<GameRoot>(gameRoot);
        root.colorMapping = Asset<ColorMap>("ColorMap");
        BuildBackgrounds(Add<BackgroundManager>(gameRoot));
        BuildCreatures(Add<CreatureManager>(gameRoot));
        Add<GameStateManager>(gameRoot).initialGameStateStack = new List<eGameStateType> { eGameStateType.Title };
        Add<ScoreMigration>(gameRoot);
    }

    static void BuildUI()
    {
        uiRoot = new GameObject("UIRoot");
        Add<UIRoot>(uiRoot).manualHeight = 720;
        var uiCamera = Child(uiRoot, "Camera");
        Add<Camera>(uiCamera).orthographicSize = 1;
        var scaling = Add<ScalingEnforcer>(uiCamera);
        scaling.exCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<exSpriteMng>();
        // The lower-left corner of the 1520 units wide view ScalingEnforcer frames (507 high at 960 x 640) around the camera.
        scaling.exGameView = Child(null, "GameView", -760, -507);
        scaling.uiRoot = uiRoot.GetComponent<UIRoot>();
        scaling.uiCamera = Add<UICamera>(uiCamera);
        scaling.relativeToUITransform = uiRoot.transform;
        scaling.minimumUIHeight = 720;
        Add<Localization>(uiRoot).languages = new[] { Asset<TextAsset>("English"), Asset<TextAsset>("French") };

        dynamicUI = Child(uiRoot, "DynamicUI");
        dynamicUI.tag = "DynamicUI";
        Child(dynamicUI, "ScoreStart", 0, 250).tag = "DynamicUI";
        gameRoot.GetComponent<GameRoot>().dynamicUI = dynamicUI;

        var vignettePanel = Child(uiRoot, "PanelVignette", 0, 0, false);
        Add<UIPanel>(vignettePanel);
        Sprite(vignettePanel, "Vignette");
        var vignette = Add<VignetteController>(vignettePanel);

        BuildTitle();
        BuildMainMenu(vignette);
        BuildChallengeOptions(vignette);
    }

    static void BuildTitle()
    {
        var panel = Child(uiRoot, "PanelTitle", 0, 0, false);
        Add<UIPanel>(panel);
        var titleRoot = Child(panel, "TitleRoot");
        Slide(titleRoot, 0, 600, 0.75f);
        Sprite(titleRoot, "Logo", 0, 150);
        var tap = Child(titleRoot, "TapScreenButton");
        tap.transform.localScale = new Vector3(1280, 720, 1);
        Add<BoxCollider>(tap);
        Add<StartButtonController>(tap);
        Label(tap, "Label", "TAP TO START", 0, -200);
    }

    static void BuildMainMenu(VignetteController vignette)
    {
        var panel = Child(uiRoot, "PanelMainMenu", 0, 0, false);
        Add<UIPanel>(panel);
        var menu = Add<MainMenuController>(panel);
        menu.vignetteController = vignette;
        menu.buttonRoot = Child(panel, "ButtonRoot");
        Slide(menu.buttonRoot, -600, 0);
        Button(menu.buttonRoot, "PlayButton", panel, "OnClickPlay", "PLAY", 0, 120);
        Button(menu.buttonRoot, "TutorialButton", panel, "OnClickTutorial", "TUTORIAL", 0, 40);
        Button(menu.buttonRoot, "ScoresButton", panel, "OnClickScores", "SCORES", 0, -40);
        Button(menu.buttonRoot, "PracticeButton", panel, "OnClickPractice", "PRACTICE", 0, -120);
        Button(menu.buttonRoot, "BackButton", panel, "OnClickBack", "BACK", 0, -200);
        menu.socialRoot = Child(panel, "SocialRoot", 400, -300);
        Slide(menu.socialRoot, 0, -200);
        var sound = Button(menu.socialRoot, "SoundButton", null, null, null);
        menu.soundController = Add<SoundController>(sound);
        menu.soundController.on = Sprite(sound, "On");
        menu.soundController.off = Sprite(sound, "Off");
        var language = Button(menu.socialRoot, "LanguagePopup", null, null, null, -250, 0);
        Add<UIPopupList>(language).textLabel = Label(language, "Label", "");
        Add<LanguageSelection>(language);
        var info = Child(panel, "InfoRoot", 0, -250);
        Add<UIHideOnAwake>(info);
        Add<LinkButton>(Button(info, "LinkButton", null, null, "WEBSITE", -120, 0)).url = "https://example.com/game";
        var close = Add<UIButtonActivate>(Button(info, "CloseButton", null, null, "CLOSE", 120, 0));
        close.target = info;
        close.state = false;
        Add<UIButtonActivate>(Button(menu.socialRoot, "InfoButton", null, null, "INFO", -500, 0)).target = info;
    }

    static void BuildChallengeOptions(VignetteController vignette)
    {
        var panel = Child(uiRoot, "PanelChallengeOptions", 0, 0, false);
        Add<UIPanel>(panel);
        var options = Add<ChallengeOptionsController>(panel);
        options.vignetteController = vignette;
        options.marginSize = 20;
        var swatches = Child(panel, "Swatches");
        Slide(swatches, 0, 700);
        string[] names = { "Easy", "Medium", "Hard" };
        string[] texts = { "EASY", "CHALLENGE", "INSANITY" };
        options.swatchSprites = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            var swatch = Button(swatches, "Swatch" + names[i], panel, "OnClick" + names[i], texts[i], -330 + 330 * i, 60);
            options.swatchSprites[i] = Sprite(swatch, "Swatch");
        }
        options.backButtonTween = Child(panel, "BackButtonRoot", 400, 0);
        options.backButtonGameObject = Button(options.backButtonTween, "BackButton", panel, "OnClickBack", "BACK", 300, -300);
    }

    static void BuildBackgrounds(BackgroundManager backgrounds)
    {
        backgrounds.normalStartLevel = BackgroundManager.eBackground.Field;
        backgrounds.insaneStartLevel = BackgroundManager.eBackground.War;
        var sprite = Child(gameRoot, "Background");
        sprite.transform.position = new Vector3(0, 0, 50);
        backgrounds.backgroundSprite = ExSprite(sprite, 1280, 720);
        backgrounds.backgroundPackages = new List<BackgroundManager.BackgroundPackage>();
        foreach (var (type, round) in new[] { (BackgroundManager.eBackground.Field, 0), (BackgroundManager.eBackground.Forest, 3),
            (BackgroundManager.eBackground.Peace, 6), (BackgroundManager.eBackground.War, 9) })
        {
            backgrounds.backgroundPackages.Add(new BackgroundManager.BackgroundPackage
            {
                backgroundType = type,
                texName = "Backgrounds/" + type,
                prefabProps = BackgroundProps(type),
                triggers = new[]
                {
                    new BackgroundManager.BackgroundTrigger { gameState = eGameStateType.Challenge, roundTriggered = round },
                    new BackgroundManager.BackgroundTrigger { gameState = eGameStateType.Easy, roundTriggered = round },
                },
            });
        }
    }
}
