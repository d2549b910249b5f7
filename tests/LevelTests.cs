/*
 * Plays single levels, the chapter end and the retired replay through the shared test base,
 * checking timing, UI positions, animator triggers, audio and analytics calls, and what reaches
 * the save file. Levels are loaded by zero-based chapter and level index, and finishes are issued
 * as "finish" commands whose three flags say which objectives were done. Saved progress is checked
 * both in the JSON on disk and, after Restart, in the data read back from it, so the tests cover
 * both writing and reading the save.
 */
using System.Linq;
using System.Text.Json;
using FMODUnity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level, its result, the chapter end and the retired replay; then the rules of
/// progress and saving under them.
/// </summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Indices are zero-based while scene names are one-based: (0, 2) loads Phase1_Level_3.
    /// </summary>
    private static void PlayLevel(int chapter, int level) => Load(() => LevelManager.Instance.LoadLevelFromChapter(chapter, level));

    /// <summary>
    /// Parses the save file afresh on each call, so it sees only what has been written to disk;
    /// indices 0 and 1 are chapter one's first two levels in these tests.
    /// </summary>
    private static JsonElement SavedLevel(int index) => JsonDocument.Parse(SaveFile).RootElement.GetProperty("levels")[index];

    /// <summary>
    /// Vertical anchored position, used for panels that slide in and out.
    /// </summary>
    private static float Y(string name) => Get<RectTransform>(name).anchoredPosition.y;

    #region Level start
    [Fact]
    public void TapToStartWakesThePlayerAndCameraResumesAndSendsTheFunnelStep()
    {
        PlayLevel(0, 1);
        Assert.True(Get<ParticleSystem>("Particles1").emission.enabled);
        // Particles1 already emits, but its object stays inactive until the tap activates it.
        Assert.False(Active("Particles1"));
        Assert.NotNull(Camera.main.GetComponent<StudioListener>());
        // Paused after loading, so the tap has to resume time: timeScale is 1 afterwards.
        GameManager.Instance.PauseGame();

        Run("press StartToPlay PlayCharacterAndCloud", "wait 2");

        var player = Program.Find("Player");
        Assert.True(player.GetComponent<PlayerMovementController_01>().enabled);
        Assert.True(player.GetComponent<InputManager>().enabled);
        Assert.True(player.GetComponent<CharacterController2D_01>().JustTapToStart);
        Assert.True(Active("Particles1"));
        Assert.False(Active("Tutorial"));
        Assert.Equal(1, Time.timeScale);
        // Only the step11 funnel event is sent, and within the two seconds the camera settles at x
        // 4 to two decimal places and z -10.
        Assert.Equal(new[] { "TutorialFunelSteps step=step11" }, Analytics.events);
        Assert.Equal(4, Camera.main.transform.position.x, 2);
        Assert.Equal(-10, Camera.main.transform.position.z);
    }

    [Fact]
    public void ACutsceneLevelStartsByItselfLeavingInputAloneOnlyInChapterTwo()
    {
        // Paused before loading to show that the cutscene level itself restores timeScale 1.
        GameManager.Instance.PauseGame();
        PlayLevel(1, 0);

        Assert.False(Get<Animator>("Cutscene").enabled);
        Assert.True(Get<CameraController>("MainCamera").enabled);
        Assert.True(Get<PlayerMovementController_01>("Player").enabled);
        // In chapter index 1 the player moves but input stays off; chapter index 2 below enables
        // it.
        Assert.False(Get<InputManager>("Player").enabled);
        Assert.False(Active("Tutorial"));
        Assert.Equal(1, Time.timeScale);

        PlayLevel(2, 0);
        Assert.True(Get<InputManager>("Player").enabled);
    }
    #endregion

    #region Pause menu
    [Fact]
    public void PauseStopsTimeAndShowsTheLevelsObjectivesAndResumeBringsTheHudBack()
    {
        PlayLevel(0, 0);
        // Finishes level one with its first objective, replays and starts again, so the pause menu
        // has saved progress to show.
        Run("press StartToPlay PlayCharacterAndCloud", "finish 1 0 0", "press LevelFinishedUI Replay", "wait 0.1", "press StartToPlay PlayCharacterAndCloud");
        // Set to a phone platform so the pause makes one haptic request.
        Application.platform = RuntimePlatform.IPhonePlayer;

        Run("press InGameUI Pause", "wait 2");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, IOSNative.requests);
        Assert.Equal(1, Get<CanvasGroup>("PauseMenu").alpha);
        // After two seconds the buttons settle at -13 and the HUD is moved up to 180.
        Assert.Equal(-13, Y("PauseButtons"));
        Assert.Equal(180, Y("HUD"));
        Assert.Equal(new[] { "objective_on", "objective_off", "objective_off" }, Enumerable.Range(1, 3).Select(i => Get<Image>("PauseObjective" + i).sprite.name));
        Assert.Equal("Reach the end", Program.Find("PauseObjective1").GetComponentInChildren<Text>().text);
        Assert.Equal("end", Get<Image>("PauseObjectiveIcon1").sprite.name);

        Run("press InGameUI Resume", "wait 2");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Get<CanvasGroup>("PauseMenu").alpha);
        Assert.Equal(0, Y("HUD"));

        // Resuming through GameManager instead of the button must also bring the HUD back to 0 and
        // make it interactable.
        Run("press InGameUI Pause");
        GameManager.Instance.ResumeGame();
        Run("wait 2");
        Assert.Equal(0, Y("HUD"));
        Assert.True(Get<CanvasGroup>("HUD").interactable);
    }

    [Fact]
    public void ThePauseMenusButtonsReplayLeaveAndMoveTheReplayButton()
    {
        PlayLevel(0, 0);
        Run("press InGameUI ShowReplayButton", "wait 1");
        // Shown at -100, hidden at 80.
        Assert.Equal(-100, Y("ReplayButton"));
        Run("press InGameUI HideReplayButton", "wait 1");
        Assert.Equal(80, Y("ReplayButton"));
        Run("press InGameUI SetCameraForCanvas");
        Assert.Same(Camera.main, Get<Canvas>("InGameUI").worldCamera);

        var player = Program.Find("Player");
        Run("press InGameUI Pause", "press InGameUI Replay");
        // Unity's bool conversion gives false for a destroyed object, showing that Replay reloaded
        // the scene instead of resetting it.
        Assert.False(player);
        Assert.Equal("Phase1_Level_1", Scene);
        Assert.Equal(1, Time.timeScale);

        Run("press InGameUI GotoMainMenu");
        Assert.Equal("LevelSelection", Scene);
    }

    [Fact]
    public void LeavingALevelDropsItsResumeListener()
    {
        PlayLevel(0, 0);
        Run("press InGameUI Pause");
        // Loads another level while the first is still paused, so ResumeGame could reach a
        // listener left from the unloaded level; it must not throw.
        PlayLevel(0, 1);

        Assert.Null(Record.Exception(() => GameManager.Instance.ResumeGame()));
    }
    #endregion

    #region Level finished
    [Fact]
    public void FinishingALevelSavesItAndShowsTheResultWithJustDoneObjectivesFadingIn()
    {
        PlayLevel(0, 0);

        // Flags 1 0 1 mark the first and third objectives done.
        Run("finish 1 0 1", "wait 2");

        Assert.True(SavedLevel(0).GetProperty("isCompleted").GetBoolean());
        // Whitespace is stripped so the check does not depend on how the save is indented.
        Assert.Equal("[true,false,true]", SavedLevel(0).GetProperty("isObjectiveDone").GetRawText().Replace(" ", "").Replace("\n", ""));
        Assert.True(SavedLevel(1).GetProperty("isUnlocked").GetBoolean());
        Assert.Equal(1, Get<CanvasGroup>("LevelFinishedUI").alpha);
        Assert.Equal(-13, Y("FinishedButtons"));
        Assert.Equal("Reach the end", Get<Text>("ObjectiveText1").text);
        // Done objectives use the bold font, a full-alpha icon and the objective_on star; the
        // missed one is light, at 0.2 alpha, with the star icon.
        Assert.Equal(new[] { "bold", "light", "bold" }, Enumerable.Range(1, 3).Select(i => Get<Text>("ObjectiveText" + i).font.name));
        Assert.Equal(new[] { "objective_on", "objective_off", "objective_on" }, Enumerable.Range(1, 3).Select(i => Get<Image>("Star" + i).sprite.name));
        Assert.Equal(new[] { 1, 0.2f, 1 }, Enumerable.Range(1, 3).Select(i => Get<Image>("ObjectiveIcon" + i).color.a));
        Assert.Equal("star", Get<Image>("ObjectiveIcon2").sprite.name);
        Assert.Equal(new[] { "Play" }, Triggers("Objectives"));
        // One ObjectiveDone sound per done objective, two here.
        Assert.Equal(2, RuntimeManager.calls.Count(c => c == "play event:/UI/ObjectiveDone"));
        Assert.True(Active("RegularButtons"));
        Assert.False(Active("EndChapterButton"));

        Run("press LevelFinishedUI SetObjectiveNumbers 0 3/5");
        // The number is appended after two spaces.
        Assert.Equal("Reach the end  3/5", Get<Text>("ObjectiveText1").text);

        Run("press LevelFinishedUI NextLevel");
        Assert.Equal("Phase1_Level_2", Scene);
    }

    [Fact]
    public void AChaptersLastLevelUnlocksTheNextChapterAndLeadsToItsEnd()
    {
        // Index 13 is chapter one's fourteenth and last level; finishing it unlocks chapter two's
        // first level yet leaves lastUnlockedChapter at 0, and shows the chapter end button
        // instead of the regular ones.
        PlayLevel(0, 13);
        Run("finish 1 1 1");
        Assert.True(DataManager.GetLevelData(1, 0).isUnlocked);
        Assert.Equal(0, LevelManager.Instance.lastUnlockedChapter);
        Assert.True(Active("EndChapterButton"));
        Assert.False(Active("RegularButtons"));
        Run("press LevelFinishedUI GotoChapterEnd");
        Assert.Equal("Phase1_End", Scene);

        PlayLevel(0, 13);
        // Finishing again with no objectives fires Skip, since this level's objectives were all
        // saved done above; chapter four's last level, never played here, fires Reset.
        Run("finish 0 0 0");
        Assert.Equal(new[] { "Skip" }, Triggers("Objectives"));

        PlayLevel(3, 13);
        Run("finish 0 0 0");
        Assert.Equal(new[] { "Reset" }, Triggers("Objectives"));
        Run("press LevelFinishedUI GotoChapterEnd");
        Assert.Equal("Phase4_End", Scene);
    }

    [Fact]
    public void ProgressMuteAndFirstTimeSurviveARestart()
    {
        Assert.True(DataManager.firstTime);
        Assert.False(DataManager.muted);
        Assert.True(LevelManager.Instance.GetLevelData(0, 0).isUnlocked);
        Assert.False(LevelManager.Instance.GetLevelData(0, 1).isUnlocked);

        // Finishes level one twice, first with flags 1 0 0, then after a replay with 0 1 0.
        Run("press MainMenuUI Play", "press MainMenuUI Play", "activate End", "finish 1 0 0", "press LevelFinishedUI Replay", "wait 0.1", "finish 0 1 0");
        GameManager.Instance.ToggleMute();
        Restart();

        Assert.False(DataManager.firstTime);
        Assert.True(DataManager.muted);
        // Mute is both read back and applied to the audio runtime on restart.
        Assert.Contains("mute True", RuntimeManager.calls);
        // Done objectives accumulate across finishes into [true, true, false], and objectivesDone
        // counts the two.
        Assert.Equal(new[] { true, true, false }, LevelManager.Instance.GetLevelData(0, 0).isObjectiveDone);
        Assert.True(LevelManager.Instance.GetLevelData(0, 1).isUnlocked);
        Assert.Equal(2, LevelManager.Instance.objectivesDone);
    }
    #endregion

    [Fact]
    public void TheBlinkingImageFadesOutAndBackIn()
    {
        PlayLevel(0, 0);

        // Samples the image every 0.1 seconds for four seconds.
        var alphas = Enumerable.Range(0, 40).Select(i =>
        {
            Run("wait 0.1");
            return Get<Image>("Blink").color.a;
        }).ToList();

        // Requires a mid alpha, a near-transparent sample that is not the first, and a near-opaque
        // sample after it, which together show a fade out followed by a fade back in.
        var faded = alphas.FindIndex(a => a < .05f);
        Assert.Contains(alphas, a => a > .2f && a < .8f);
        Assert.True(faded > 0);
        Assert.Contains(alphas.Skip(faded), a => a > .9f);
    }

    [Fact]
    public void TheChapterEndOpensTheLevelSelection()
    {
        // Index 0 loads chapter one's end scene.
        Load(() => LevelManager.Instance.LoadChapterEnd(0));

        Run("press Fadelinn Fade");

        Assert.Equal("LevelSelection", Scene);
    }

    [Fact]
    public void TheRetiredReplayReloadsTheSceneByItsBuildIndex()
    {
        PlayLevel(0, 2);
        var player = Program.Find("Player");

        // Reloading Phase1_Level_3 by build index destroys the old player and ends on the same
        // scene.
        Run("press RetiredReplay onClick");

        Assert.False(player);
        Assert.Equal("Phase1_Level_3", Scene);
    }
}
