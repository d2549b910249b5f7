/*
 * Checks the main menu scene that the shared test base loads on construction: the intro, the taps
 * that lead through the cutscene, the escape key, the credits and the outbound link. Tests that
 * need a returning player set DataManager fields, save and call Restart before acting.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The main menu.
/// </summary>
public class MainMenuTests : GameTest
{
    [Fact]
    public void TheOpeningCapsTheCanvasAtSixteenNinthsAndRunsTheIntroOnlyOnTheFirstMenuLoad()
    {
        // The base constructor's load is the first menu load, so the intro runs there and
        // justStarted is already cleared.
        Assert.True(Get<Animator>("Intro").enabled);
        Assert.False(GameManager.Instance.justStarted);

        // Even with a screen 2340 wide the canvas is 1920 by 1080, and this second load leaves the
        // intro disabled.
        Screen.width = 2340;
        Load(() => SceneManager.LoadScene("MainMenu"));

        Assert.Equal(new Vector2(1920, 1080), Get<RectTransform>("Canvas").sizeDelta);
        Assert.False(Get<Animator>("Intro").enabled);
    }

    [Fact]
    public void TapsSkipTheIntroThenStartTheCutsceneThenOpenTheLevels()
    {
        // Saved and restarted so the menu opens as for a returning player, where the third tap
        // leads to the level selection.
        DataManager.firstTime = false;
        DataManager.SaveLevelData();
        Restart();

        // The first tap skips the intro; TapAnywhere appears only after a further two seconds.
        Run("press MainMenuUI Play", "wait 1");
        Assert.False(Get<Animator>("Intro").enabled);
        Assert.Equal(1, Get<CanvasGroup>("Menu").alpha);
        Assert.Equal(-8.824747f, Camera.main.transform.localPosition.y);
        Assert.False(Active("TapAnywhere"));
        Run("wait 2");
        Assert.True(Active("TapAnywhere"));

        // The second tap starts the cutscene, its music and the step01 funnel event.
        Run("press MainMenuUI Play", "wait 1");
        Assert.Equal(new[] { "TutorialFunelSteps step=step01" }, Analytics.events);
        Assert.True(Active("Cutscene"));
        Assert.Equal(new[] { "Following light" }, Triggers("PlayerNCutscene"));
        Assert.Equal(0, Get<CanvasGroup>("Menu").alpha);
        Assert.Contains("start event:/Music/Cutscene", RuntimeManager.calls);

        Run("press MainMenuUI Play");
        Assert.Contains("stop event:/Music/Cutscene ALLOWFADEOUT", RuntimeManager.calls);
        Assert.Equal("LevelSelection", Scene);
    }

    [Fact]
    public void TheCutsceneEndPlaysTheFirstLevelOnTheFirstRunAndOpensTheLevelsAfterwards()
    {
        // On a first run the third tap stays on the main menu; only the cutscene's End goes on, to
        // level one, and saves firstTime as false.
        Run("press MainMenuUI Play", "press MainMenuUI Play", "press MainMenuUI Play");
        Assert.Equal("MainMenu", Scene);

        Run("activate End");
        Assert.Contains("stop event:/Music/Cutscene ALLOWFADEOUT", RuntimeManager.calls);
        Assert.Equal("Phase1_Level_1", Scene);
        Assert.Contains("\"firstTime\": false", SaveFile);

        Restart();
        // After a restart the same steps open the level selection instead.
        Run("press MainMenuUI Play", "press MainMenuUI Play", "activate End");
        Assert.Equal("LevelSelection", Scene);
    }

    [Fact]
    public void EscapeOpensTheExitPromptAgainOnlyOnceItIsClosedAndExitQuits()
    {
        Run("key Escape", "wait 1");
        Assert.Equal(1, Get<CanvasGroup>("ExitPrompt").alpha);

        // Fading the prompt out also makes it non-interactable, after which Escape can open it
        // again.
        Run("press MainMenuUI ChangeAlphaFadeOut", "wait 1");
        Assert.Equal(0, Get<CanvasGroup>("ExitPrompt").alpha);
        Assert.False(Get<CanvasGroup>("ExitPrompt").interactable);

        Run("key Escape", "wait 1");
        Assert.Equal(1, Get<CanvasGroup>("ExitPrompt").alpha);

        Run("press MainMenuUI ExitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void CreditsSwapWithTheMenuAndEscapeLeavesThem()
    {
        Run("press ShowCredits ChangeAlpha true", "wait 1");
        Assert.Equal(GameState.Credit, GameManager.Instance.gameState);
        Assert.Equal(1, Get<CanvasGroup>("Credits").alpha);
        Assert.Equal(0, Get<CanvasGroup>("Menu").alpha);

        // Escape from the credits returns to the menu without the exit prompt; only a second
        // Escape opens it.
        Run("key Escape", "wait 1");
        Assert.Equal(0, Get<CanvasGroup>("Credits").alpha);
        Assert.Equal(1, Get<CanvasGroup>("Menu").alpha);
        Assert.Equal(0, Get<CanvasGroup>("ExitPrompt").alpha);
        Run("key Escape", "wait 1");
        Assert.Equal(1, Get<CanvasGroup>("ExitPrompt").alpha);

        Run("press HideCredits ChangeAlpha false");
        Assert.Equal(GameState.MainMenu, GameManager.Instance.gameState);
    }

    [Fact]
    public void CrossPromotionOpensThePublishersPage()
    {
        Run("press MainMenuUI CrossPromotion");

        // Exactly one URL is opened.
        Assert.Equal(new[] { "http://www.games-publisher.example" }, Application.openedURLs);
    }
}
