// Stand-in for the game's Unity scene: the game-over, name-entry and high-score panels.
using UnityEngine;

public static partial class Scene
{
    static void BuildScores()
    {
        BuildGameOver("PanelGameOver", false);
        BuildGameOver("PanelGameOverEasy", true);
        BuildNameEntry();
        BuildHighScore();
        BuildMenuScores();
        BuildFacebook();
    }

    static void BuildGameOver(string name, bool easy)
    {
        var panel = Panel(name);
        Add<GameOverController>(panel);
        var root = Child(panel, "ButtonRoot");
        Slide(root, 0, -600);
        if (easy) Label(root, "ScoreLabel", "", 0, 150);
        Button(root, "PlayAgainButton", panel, "PlayAgain", "PLAY AGAIN", 0, 0);
        Button(root, "MainMenuButton", panel, "BackToMainMenu", "MAIN MENU", 0, -80);
    }

    static void BuildNameEntry()
    {
        var panel = Panel("PanelNameEntry");
        var entry = Add<NameEntryController>(panel);
        var root = Child(panel, "EntryRoot");
        Slide(root, 0, 700);
        entry.scoreLabel = Label(root, "ScoreLabel", "", 0, 250);
        entry.reportLabel = Label(root, "ReportLabel", "", 0, 200);
        entry.killerReportLabel = Label(root, "KillerReportLabel", "", 0, 150);
        var input = Child(root, "NameInput", 0, 60);
        input.transform.localScale = new Vector3(400, 60, 1);
        Add<BoxCollider>(input);
        entry.inputField = Add<UIInput>(input);
        entry.inputField.label = Label(input, "Label", "");

        var results = new[] { SubmitScoreResult.ListHighScores, SubmitScoreResult.PlayAgain, SubmitScoreResult.MainMenu };
        string[] names = { "SubmitButton", "SubmitPlayAgainButton", "SubmitMainMenuButton" };
        string[] texts = { "SUBMIT", "PLAY AGAIN", "MAIN MENU" };
        entry.submitButtons = new UIButton[3];
        for (int i = 0; i < 3; i++)
        {
            var button = Button(root, names[i], null, null, texts[i], -250 + 250 * i, -60);
            var submit = Add<SubmitNameButtonController>(button);
            submit.submitScoreResult = results[i];
            submit.nameEntryController = entry;
            entry.submitButtons[i] = button.GetComponent<UIButton>();
        }
    }

    static void BuildHighScore()
    {
        var panel = Panel("PanelHighScore");
        var scores = Add<HighScoreController>(panel);
        scores.fadeCurve = Linear();
        scores.selectedTabColor = new Color(1f, 0.47f, 0f, 1f);
        scores.leaderboardTypeBG = Sprite(panel, "LeaderboardTypeBG", 0, 300);
        scores.leaderboardTypeLabel = Label(panel, "LeaderboardTypeLabel", "", 0, 300);
        scores.statusLabel = Label(panel, "StatusLabel", "", 0, 0);

        var tabs = Child(panel, "Tabs", -450, 0);
        Slide(tabs, -600, 0);
        scores.localButtonMessage = Tab(tabs, "LocalButton", panel, "LOCAL", 150);
        scores.globalButtonMessage = Tab(tabs, "GlobalButton", panel, "GLOBAL", 75);
        scores.friendsButtonMessage = Tab(tabs, "FriendsButton", panel, "FRIENDS", 0);
        scores.gameCenterButtonMessage = Tab(tabs, "GameCenterButton", panel, "GAME CENTER", -75);
        scores.normalGameTypeButtonMessage = Tab(tabs, "ChallengeButton", panel, "CHALLENGE", -175);
        scores.insaneGameTypeButtonMessage = Tab(tabs, "InsanityButton", panel, "INSANITY", -250);

        scores.localGrid = Board(panel, "Local", false, out scores.localViewport, out scores.localBoxCollider, out scores.localViewportTransform);
        scores.globalGrid = Board(panel, "Global", false, out scores.globalViewport, out scores.globalBoxCollider, out scores.globalViewportTransform);
        scores.friendsGrid = Board(panel, "Friends", true, out scores.friendsViewport, out scores.friendsBoxCollider, out scores.friendsViewportTransform);
        scores.gameCenterGrid = Board(panel, "GameCenter", false, out scores.gameCenterViewport, out scores.gameCenterBoxCollider, out scores.gameCenterViewportTransform);
    }

    static UIButtonMessage Tab(GameObject parent, string name, GameObject panel, string text, float y)
    {
        return Button(parent, name, panel, "OnClickTabButton", text, 0, y).GetComponent<UIButtonMessage>();
    }

    // A scrolling list: the viewport (shown for its board only) holding the grid of rows and the
    // camera that drags over them. Score_01 is the row the controller copies.
    static UIGrid Board(GameObject panel, string name, bool pictures, out UIViewport viewport, out BoxCollider box, out Transform cameraTransform)
    {
        var board = Child(panel, name + "Viewport", 50, 200);
        viewport = Add<UIViewport>(board);
        box = Add<BoxCollider>(board);
        var gridObject = Child(board, name + "Grid");
        Add<UIPanel>(gridObject);
        var grid = Add<UIGrid>(gridObject);
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 40;
        var row = Child(gridObject, "Score_01");
        Label(row, "Name", "", -150, 0);
        Label(row, "Score", "", 150, 0);
        if (pictures)
        {
            var picture = Child(row, "ProfilePic", -300, 0);
            Add<UITexture>(picture);
            Add<FBProfilePic>(picture).autoDisableIfNotLoaded = true;
        }
        var cameraObject = Child(board, name + "Camera", 0, -200);
        Add<Camera>(cameraObject).orthographicSize = 200f / 360f;
        Add<UIDraggableCamera>(cameraObject).rootForBounds = gridObject.transform;
        cameraTransform = cameraObject.transform;
        return grid;
    }

    static void BuildMenuScores()
    {
        var panel = Panel("PanelMenuScores");
        var root = Child(panel, "BackButtonRoot", 500, -300);
        Slide(root, 400, 0);
        Button(root, "BackButton", null, "OnClickBack", "BACK");
    }

    static void BuildFacebook()
    {
        var panel = Panel("PanelFacebook");
        var facebook = Add<FacebookController>(panel);
        var root = Child(panel, "FacebookRoot", 450, 250);
        Slide(root, 400, 0);
        facebook.logInButton = Button(root, "LogInButton", panel, "OnLogIn", "LOG IN").GetComponent<UIButtonMessage>();
        facebook.logOutButton = Button(root, "LogOutButton", panel, "OnLogOut", "LOG OUT", 0, -80).GetComponent<UIButtonMessage>();
        var picture = Child(root, "ProfilePic", 0, 100);
        Add<UITexture>(picture);
        facebook.profilePic = Add<FBProfilePic>(picture);
    }
}
