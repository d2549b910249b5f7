/*
 * Builds the scenes in code. Register gives Host a builder method for each scene name, and each
 * builder creates that scene's GameObjects. Obj handles the parent, the RectTransform and the
 * active flag. Add attaches game components and fills their fields by reflection from name and
 * value pairs. Group, Image, Particles and MainCamera set up pieces shared by several scenes.
 * Level scene names follow the pattern Phase{chapter}_Level_{level}, as LevelManager loads them,
 * and the four chapter end scenes share one builder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code the way the scene would hold it: objects, the game's components and
/// their serialized fields as the inspector sets them.
/// </summary>
public static class Scenes
{
    #region Registration
    /// <summary>
    /// Registers every scene in build order.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("MainMenu", MainMenuScene);
        Host.RegisterScene("LevelSelection", LevelSelectionScene);
        for (int chapter = 1; chapter <= 4; chapter++)
        {
            for (int level = 1; level <= 14; level++)
            {
                // A for loop variable is one variable shared by every pass, so each lambda
                // captures its own copies. Capturing chapter and level directly would build every
                // scene as chapter 5, level 15, their values after the loops.
                int c = chapter, l = level;
                // Chapter 2, level 3 becomes "Phase2_Level_3", the name
                // LevelManager.LoadLevelFromChapter builds from its 1-based fields.
                Host.RegisterScene("Phase" + c + "_Level_" + l, () => LevelScene(c, l));
            }
        }
        for (int chapter = 1; chapter <= 4; chapter++)
        {
            // The end scenes differ only in name, so one builder serves all four.
            Host.RegisterScene("Phase" + chapter + "_End", ChapterEndScene);
        }
    }
    #endregion

    #region Scenes
    private static void MainMenuScene()
    {
        MainCamera();
        var canvas = Obj("Canvas", null, rect: true);
        // Menu, Credits and ExitPrompt start at alpha 0 and not interactable. They are handed
        // below to components as fade in and fade out targets.
        var menu = Group("Menu", canvas, 0, false);
        var credits = Group("Credits", canvas, 0, false);
        var exit = Group("ExitPrompt", canvas, 0, false);
        // The two credit switches mirror each other: ShowCredits has credits in and menu out, and
        // HideCredits the reverse.
        Add<ShowOrHideCredit>(Obj("ShowCredits", menu.gameObject), "_fadeInCanvasGroup", credits, "_fadeOutCanvasGroup", menu);
        Add<ShowOrHideCredit>(Obj("HideCredits", credits.gameObject), "_fadeInCanvasGroup", menu, "_fadeOutCanvasGroup", credits);
        var intro = Obj("Intro", canvas).AddComponent<Animator>();
        intro.enabled = false;
        // Cutscene is an inactive root, so PlayerNCutscene and its End child stay out of the
        // active hierarchy until Cutscene is activated.
        var cutscene = Obj("Cutscene", null, false).AddComponent<Animator>();
        var playerAndCutscene = Obj("PlayerNCutscene", cutscene.gameObject);
        Add<cutsceneMusicManger>(playerAndCutscene, "music", "event:/Music/Cutscene");
        Add<MainMenuEnd>(Obj("End", playerAndCutscene, false));
        Add<MainMenuUI>(Obj("MainMenuUI", canvas),
            "_fadeInCanvasGroupExitGame", exit, "_fadeInCanvasGroupMainMenu", menu,
            "_fadeOutCanvasGroupCredit", credits, "tapAnywhere", Obj("TapAnywhere", canvas, false),
            "_animator", intro, "_cutsceneAnimator", cutscene,
            "_playerNCutsceneAnimator", playerAndCutscene.AddComponent<Animator>(),
            "mainCanvas", canvas.AddComponent<Canvas>());
    }

    private static void LevelSelectionScene()
    {
        MainCamera();
        var canvas = Obj("Canvas", null, rect: true);
        // The active flag is n == "LevelsPanel", so only that panel starts active.
        var panels = new[] { "StartPanel", "SettingsPanel", "CreditsPanel", "LevelsPanel" }
            .Select(n => Obj(n, canvas, n == "LevelsPanel").AddComponent<UIPanel>()).ToArray();
        // The view takes the panels by index, in the order of the names above.
        Add<MainMenu>(Obj("MainMenu", canvas), "_view", new MainMenuView
        {
            start = panels[0], settings = panels[1], credits = panels[2], levelSelection = panels[3]
        });
        var mute = Obj("MuteButton", panels[1].gameObject);
        Add<MuteButton>(mute, "_image", mute.AddComponent<Image>(),
            "_muteSprite", Resources.Load<Sprite>("mute"), "_unmuteSprite", Resources.Load<Sprite>("unmute"));

        var levels = panels[3].gameObject;
        var carousel = Obj("Chapters", levels);
        var container = Obj("Container", carousel, rect: true);
        var chapters = new List<ChapterList>();
        for (int c = 1; c <= 4; c++)
        {
            var chapter = Obj("Chapter" + c, container);
            // ToArray runs the Select now, while c still holds this chapter; a lazy query would
            // read c later. The same ChapterList objects go to both LevelSelection and
            // ChapterScrolling.
            chapters.Add(new ChapterList { levels = Enumerable.Range(1, 14).Select(l => LevelItem(chapter, c, l)).ToArray() });
            // chapterIndex is 1-based here, as in LevelItem.
            Add<SpecialLevelItem>(Obj("ChapterEnd" + c, chapter), "chapterIndex", c);
        }
        Add<LevelSelection>(levels, "chapters", chapters);

        var particles = Enumerable.Range(1, 4).Select(c => Particles(Obj("Particles" + c, carousel))).ToArray();
        // There are five lock groups, all at alpha 0 and interactable. Index 0 is the overlay, and
        // indices 1 to 4 are Lock1 to Lock4.
        var locks = new[] { "LockOverlay", "Lock1", "Lock2", "Lock3", "Lock4" }.Select(n => Group(n, carousel, 0, true)).ToArray();
        // The overlay lets clicks pass through to what lies beneath it.
        locks[0].blocksRaycasts = false;
        // Only Lock2 to Lock4 get a Message text; Lock1 has none.
        for (int c = 2; c <= 4; c++)
        {
            Obj("Message", locks[c].gameObject).AddComponent<Text>();
        }
        var purchaser = Obj("Purchaser").AddComponent<Purchaser>();
        // Purchaser and ChapterScrolling refer to each other: the purchaser is passed in as a
        // field value, and Add's result is stored back in it. Dots are white at alpha 100/255,
        // about 0.39. lockAnimator skips the overlay, so it holds four animators.
        purchaser.chapterScrolling = Add<ChapterScrolling>(carousel, "purchaser", purchaser,
            "_container", container.GetComponent<RectTransform>(),
            "_chapterDots", Enumerable.Range(1, 4).Select(c => Image(Obj("Dot" + c, carousel), 100f / 255f)).ToArray(),
            "lockOverlay", locks,
            "lockAnimator", locks.Skip(1).Select(g => g.gameObject.AddComponent<Animator>()).ToArray(),
            "_canvasGroup", carousel.AddComponent<CanvasGroup>(),
            "_chapterBackgrounds", Enumerable.Range(1, 4).Select(c => Obj("Background" + c, carousel).AddComponent<SpriteRenderer>()).ToArray(),
            "_chapterParticles", particles,
            "chapters", chapters,
            "payWall", Obj("PayWall", levels, false).AddComponent<UIPanel>(),
            "purchasingResultDialog", Obj("PurchaseResult", levels, false).AddComponent<UIPanel>());

        var log = Obj("LogUI", canvas, rect: true);
        // LogItem is a root object, not under LogUI. It is given as uiItem with an Image and a
        // Text child.
        var item = Obj("LogItem", null, rect: true);
        item.AddComponent<Image>();
        Obj("Text", item).AddComponent<Text>();
        Add<LogUI>(log, "uiList", Obj("LogList", log), "uiItem", item);
    }

    /// <summary>
    /// Builds one entry such as Level2_5 under its chapter, with three opaque Objective images
    /// whose GameObjects become objectiveIdentifier. Both indices are set 1-based.
    /// </summary>
    private static LevelListItem LevelItem(GameObject chapter, int c, int l)
    {
        var item = Obj("Level" + c + "_" + l, chapter);
        return Add<LevelListItem>(item, "canvasGroup", item.AddComponent<CanvasGroup>(),
            "sparkles", Obj("Sparkles", item).AddComponent<ParticleSystem>(),
            "levelIndex", l, "chapterIndex", c,
            "objectiveIdentifier", Enumerable.Range(1, 3).Select(i => Image(Obj("Objective" + i, item), 1).gameObject).ToArray());
    }

    private static void LevelScene(int chapter, int level)
    {
        var camera = MainCamera();
        var cameraController = camera.AddComponent<CameraController>();
        // The camera controller and the player components start disabled.
        cameraController.enabled = false;
        var player = Obj("Player");
        // CameraController.CameraFollowParametrChange finds the object to follow by this tag.
        player.tag = "Player";
        player.transform.localPosition = new Vector3(4, 2, 0);
        player.AddComponent<PlayerMovementController_01>().enabled = false;
        player.AddComponent<CharacterController2D_01>().enabled = false;
        player.AddComponent<InputManager>().enabled = false;
        player.AddComponent<InputHandler>().enabled = false;
        Obj("Body", player).AddComponent<Animator>().enabled = false;
        Add<PlayerVFX>(player, "_chapterParticles", Enumerable.Range(1, 4).Select(c => Particles(Obj("Particles" + c, player))).ToArray());
        var levelAnimation = Obj("LevelAnimation").AddComponent<Animator>();
        levelAnimation.enabled = false;
        var tutorial = Obj("Tutorial");
        // Level 1 of chapters 2 to 4 gets a CutsceneCamera. Every other level, chapter 1 level 1
        // included, gets StartToPlay. Both receive the same animation, camera controller and
        // tutorial object.
        if (level == 1 && chapter > 1)
        {
            Add<CutsceneCamera>(Obj("CutsceneCamera"), "LevelAnimation", levelAnimation,
                "CutsceneController", Obj("Cutscene").AddComponent<Animator>(),
                "CameraController", cameraController, "_tutorialWrapperAtStart", tutorial);
        }
        else
        {
            Add<StartToPlay>(Obj("StartToPlay"), "LevelAnimation", levelAnimation,
                "CameraController", cameraController, "_tutorialWrapperAtStart", tutorial);
        }

        var ui = Obj("InGameUI", null, rect: true);
        ui.AddComponent<Canvas>();
        // PauseMenu starts hidden, not interactable and letting clicks through. PauseButtons
        // inside it has alpha 1 but shows only as far as its parent's alpha allows.
        var pause = Group("PauseMenu", ui, 0, false);
        pause.blocksRaycasts = false;
        var hud = Group("HUD", ui, 1, true);
        // ReplayButton is visible but not interactable.
        var replay = Group("ReplayButton", ui, 1, false);
        replay.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 80);
        var pauseButtons = Group("PauseButtons", pause.gameObject, 1, true);
        pauseButtons.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -460);
        // Each pause objective image gets a Text child; separate icon images go to
        // _pauseMenuObjectiveIcons.
        var objectives = Enumerable.Range(1, 3).Select(i => Image(Obj("PauseObjective" + i, pause.gameObject), 1)).ToArray();
        foreach (var objective in objectives)
        {
            Obj("Text", objective.gameObject).AddComponent<Text>();
        }
        Add<InGameUI>(ui, "_pauseMenu", pause, "_pauseMenuButtons", pauseButtons, "_HUD", hud, "_replayButton", replay,
            "_pauseMenuObjectives", objectives,
            "_pauseMenuObjectiveIcons", Enumerable.Range(1, 3).Select(i => Image(Obj("PauseObjectiveIcon" + i, pause.gameObject), 1)).ToArray(),
            "_objectiveOnSprite", Resources.Load<Sprite>("objective_on"), "_objectiveOffSprite", Resources.Load<Sprite>("objective_off"));

        // This root group starts hidden, not interactable and not blocking clicks.
        // LevelManager.CompleteLevel finds its LevelFinishedUI with FindObjectOfType, fills it and
        // calls ShowMenu.
        var finished = Group("LevelFinishedUI", null, 0, false);
        finished.blocksRaycasts = false;
        var buttons = Obj("FinishedButtons", finished.gameObject, rect: true);
        buttons.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -460);
        // Each star Image also carries one of the _objectiveDoneAnimation animators. Icons are
        // faded to alpha 0.2, matching the not-done star colour.
        var stars = Enumerable.Range(1, 3).Select(i => Image(Obj("Star" + i, finished.gameObject), 1)).ToArray();
        // EndChapterButton starts inactive beside RegularButtons. CompleteLevel tells the UI
        // through SetChapterCompleted whether the chapter's last level was finished.
        Add<LevelFinishedUI>(finished.gameObject, "_canvasGroup", finished, "_buttons", buttons.GetComponent<RectTransform>(),
            "_regularButtons", Obj("RegularButtons", buttons), "_endChapterButton", Obj("EndChapterButton", buttons, false),
            "_objectiveTexts", Enumerable.Range(1, 3).Select(i => Obj("ObjectiveText" + i, finished.gameObject).AddComponent<Text>()).ToArray(),
            "_objectiveStars", stars,
            "_objectiveIcons", Enumerable.Range(1, 3).Select(i => Image(Obj("ObjectiveIcon" + i, finished.gameObject), 0.2f)).ToArray(),
            "_objectiveTextsNumbers", Enumerable.Range(1, 3).Select(i => Obj("ObjectiveNumber" + i, finished.gameObject).AddComponent<Text>()).ToArray(),
            "_objectiveDoneAnimation", stars.Select(s => s.gameObject.AddComponent<Animator>()).ToArray(),
            "_objectivesAnimation", Obj("Objectives", finished.gameObject).AddComponent<Animator>(),
            "_maskAnimation", Obj("Mask", finished.gameObject).AddComponent<Animator>(),
            "_objectiveStarColorNotDone", new Color(1, 1, 1, 0.2f), "_objectiveStarColorDone", Color.white,
            "_objectiveOnSprite", Resources.Load<Sprite>("objective_on"), "_objectiveOffSprite", Resources.Load<Sprite>("objective_off"),
            "_bold", Resources.Load<Font>("bold"), "_light", Resources.Load<Font>("light"),
            "ObjectiveDone", "event:/UI/ObjectiveDone");

        var blink = Obj("Blink");
        // FadeInAndOut is given the Image on its own object.
        Add<FadeInAndOut>(blink, "sprite", blink.AddComponent<Image>());
        // Its [Obsolete(error)] attribute forbids naming the type in code.
        Obj("RetiredReplay").AddComponent(typeof(GameManager).Assembly.GetType("ReplayLevel"));
    }

    private static void ChapterEndScene()
    {
        // A chapter end scene holds only Fadelinn and two root groups: LinnImage visible and
        // interactable, LevelAndCredit hidden and not.
        Add<Fadelinn>(Obj("Fadelinn"), "_canvasGroupLinnImage", Group("LinnImage", null, 1, true),
            "_levelAndCredit", Group("LevelAndCredit", null, 0, false));
    }
    #endregion

    #region Helpers
    /// <summary>
    /// A null parent makes a root object, and rect adds the RectTransform that UI objects use. The
    /// active flag is applied last; a child of an inactive parent keeps activeSelf true but is not
    /// active in the hierarchy.
    /// </summary>
    private static GameObject Obj(string name, GameObject parent = null, bool active = true, bool rect = false)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        if (rect)
        {
            go.AddComponent<RectTransform>();
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Tagged MainCamera at z = -10. It is returned so LevelScene can add a CameraController to it.
    /// </summary>
    private static GameObject MainCamera()
    {
        var camera = Obj("MainCamera");
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        return camera;
    }

    /// <summary>
    /// blocksRaycasts keeps its default, so callers that need clicks to pass through set it to
    /// false themselves.
    /// </summary>
    private static CanvasGroup Group(string name, GameObject parent, float alpha, bool interactable)
    {
        var group = Obj(name, parent, rect: true).AddComponent<CanvasGroup>();
        group.alpha = alpha;
        group.interactable = interactable;
        return group;
    }

    /// <summary>
    /// The tint is white, so only alpha changes the image: 1 is opaque, 0.2 faded.
    /// </summary>
    private static Image Image(GameObject go, float alpha)
    {
        var image = go.AddComponent<Image>();
        image.color = new Color(1, 1, 1, alpha);
        return image;
    }

    private static ParticleSystem Particles(GameObject go)
    {
        var particles = go.AddComponent<ParticleSystem>();
        // emission is a module struct whose setters write through to its particle system, so
        // disabling it on this copy stops the system's own emission.
        var emission = particles.emission;
        emission.enabled = false;
        return particles;
    }

    /// <summary>
    /// Adds a component and sets its fields, private [SerializeField] ones included, from name and
    /// value pairs.
    /// </summary>
    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        // fields alternates names and values: "a", 1, "b", 2 sets a to 1 and b to 2. Each name
        // must be an instance field of T, public or not. GetField returns null for an unknown
        // name, so the SetValue call then throws.
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(component, fields[i + 1]);
        }
        return component;
    }
    #endregion
}
