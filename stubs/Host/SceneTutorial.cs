// Stand-in for the game's Unity scene: the how-to-play, how-to-play-complete and practice panels.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    static void BuildTutorial()
    {
        var howToPlay = BuildHowToPlay();
        BuildHowToPlayComplete();
        BuildPractice(howToPlay);
    }

    static HowToPlayController BuildHowToPlay()
    {
        var panel = Panel("PanelHowToPlay");
        var how = Add<HowToPlayController>(panel);

        how.instructionsRoot = Child(panel, "InstructionsRoot");
        how.newColorRoot = Child(how.instructionsRoot, "NewColorRoot");
        how.newColorPromptLabel = Label(how.newColorRoot, "NewColorPromptLabel", "", 0, 250);
        how.newColorLabel = Label(how.newColorRoot, "NewColorLabel", "");
        how.colorSwatchRoot = Child(how.newColorRoot, "ColorSwatchRoot").transform;
        how.colorSwatch = Sprite(how.colorSwatchRoot.gameObject, "ColorSwatch");
        how.colorSumController = ColorSum(how.newColorRoot, 0, 60);
        how.explanationRoot = Child(how.instructionsRoot, "ExplanationRoot");
        how.explanationLabel = Label(how.explanationRoot, "ExplanationLabel", "");
        Add<LabelBackgroundController>(how.explanationRoot);
        Add<UISlicedSprite>(Child(how.explanationRoot, "LabelBackground"));

        how.swatchPosGame = Child(panel, "SwatchPosGame", -150, 150).transform;
        how.swatchPosTutorial = Child(panel, "SwatchPosTutorial", -150, 180).transform;
        how.colorNamePosGame = Child(panel, "ColorNamePosGame", 50, 150).transform;
        how.colorNamePosTutorial = Child(panel, "ColorNamePosTutorial", 50, 180).transform;
        how.explanationPosOneVisible = Child(panel, "ExplanationPosOneVisible", 0, 150).transform;
        how.explanationPosTwoVisible = Child(panel, "ExplanationPosTwoVisible", 0, -20).transform;
        how.explanationPosPractice = Child(panel, "ExplanationPosPractice", 0, -150).transform;

        // Over the HUD's colour buttons (PanelPlay/ColorButtons at y -300).
        how.SwipeArrowL = Sprite(panel, "SwipeArrowL", 0, -220);
        how.SwipeArrowYellow = Sprite(panel, "SwipeArrowYellow", -100, -220);
        how.SwipeArrowCyan = Sprite(panel, "SwipeArrowCyan", 100, -220);
        how.SwipeArrowMagenta = Sprite(panel, "SwipeArrowMagenta", 0, -220);
        how.RedHighlight = Sprite(panel, "RedHighlight", -200, -300);
        how.GreenHighlight = Sprite(panel, "GreenHighlight", 0, -300);
        how.BlueHighlight = Sprite(panel, "BlueHighlight", 200, -300);
        how.HalfHighlight = Sprite(panel, "HalfHighlight", -400, -300);
        how.FullHighlight = Sprite(panel, "FullHighlight", 400, -300);

        how.tweensToRespect = new List<PennerTween> { hud.transform.Find("ColorButtons").GetComponent<PennerTween>() };
        return how;
    }

    // The input colours that add up to a colour: two or three inputs, their sum.
    static ColorSumController ColorSum(GameObject parent, float x, float y)
    {
        var sum = Add<ColorSumController>(Child(parent, "ColorSum", x, y));
        sum.commonRoot = Child(sum.gameObject, "CommonRoot");
        sum.twoColorRoot = Child(sum.gameObject, "TwoColorRoot");
        sum.threeColorRoot = Child(sum.gameObject, "ThreeColorRoot");
        sum.inputColors = new[]
        {
            Sprite(sum.commonRoot, "InputColor0", -75, 0),
            Sprite(sum.commonRoot, "InputColor1", -150, 0),
            Sprite(sum.threeColorRoot, "InputColor2", -225, 0),
        };
        sum.colorSum = Sprite(sum.commonRoot, "Sum", 75, 0);
        return sum;
    }

    static void BuildHowToPlayComplete()
    {
        var panel = Panel("PanelHowToPlayComplete");
        var menu = Button(panel, "MainMenuButton", null, null, "MAIN MENU", -150, -100);
        Add<HowToPlayCompleteButton>(menu).returnState = eGameStateType.MainMenu;
        var play = Button(panel, "PlayButton", null, null, "PLAY", 150, -100);
        Add<HowToPlayCompleteButton>(play).returnState = eGameStateType.Challenge;
    }

    static void BuildPractice(HowToPlayController howToPlay)
    {
        var panel = Panel("PanelPractice");
        var practice = Add<PracticeController>(panel);
        practice.howToPlayController = howToPlay;
        practice.scaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.3f), new Keyframe(1, 1));
        practice.scaleTime = 0.3f;
        practice.scaleFactor = 1;

        var grid = Add<UIGrid>(Child(panel, "Grid", -300, 250));
        grid.maxPerLine = 7;
        // The template each colour's swatch is cloned from: "Swatch" (coloured) and "Locked" are looked up by name.
        var swatch = Button(grid.gameObject, "ColorSwatch", panel, "OnClickSwatch", null);
        swatch.transform.localScale = Vector3.one;
        Sprite(swatch, "Swatch").transform.localScale = new Vector3(80, 80, 1);
        Sprite(swatch, "Locked");
        practice.colorSwatchTemplate = swatch;
        practice.selectionSprite = Sprite(panel, "Selection");

        practice.colorSumController = ColorSum(panel, 0, 60);
        practice.explanationLabel = Label(panel, "ExplanationLabel", "", 0, 130);
        Button(panel, "GridButton", panel, "ToggleGrid", "COLORS", -500, 300);
        Button(panel, "BackButton", panel, "OnClickBack", "BACK", 500, 300);
    }
}
