/*
 * Drives the level selection scene through the shared test base: each test opens it, issues text
 * commands such as presses, swipes and waits, and then reads component state, the save file or the
 * log. Several tests build progress first, either by playing levels through commands or by editing
 * the data returned from DataManager before the scene opens, since the scene reads that progress
 * when it loads. Carousel positions are read as the container's x, which moves by 1800 per
 * chapter, so 0 is chapter one and -5400 chapter four.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level selection, its chapter carousel, the store and the log viewer.
/// </summary>
public class LevelSelectionTests : GameTest
{
    /// <summary>
    /// Goes through Load so the scene has run its first frame before any assertion; calling it
    /// again reloads the scene, which then re-reads progress edited in memory.
    /// </summary>
    private static void OpenLevels() => Load(() => LevelManager.Instance.LoadLevelSelectionMenu());

    /// <summary>
    /// Horizontal anchored position, used here for the carousel container.
    /// </summary>
    private static float X(string name) => Get<RectTransform>(name).anchoredPosition.x;

    /// <summary>
    /// Reads whether emission is on, which is how the carousel marks the current chapter's
    /// particles.
    /// </summary>
    private static bool Emitting(string name) => Get<ParticleSystem>(name).emission.enabled;

    #region Menu
    [Fact]
    public void EachMenuButtonShowsOnlyItsPanel()
    {
        OpenLevels();
        var panels = new[] { "StartPanel", "SettingsPanel", "CreditsPanel", "LevelsPanel" };

        foreach (var (method, panel) in new[] { ("ShowSettings", "SettingsPanel"), ("ShowCredits", "CreditsPanel"), ("ShowStart", "StartPanel"), ("ShowLevels", "LevelsPanel") })
        {
            Run("press MainMenu " + method);
            // Where(Active) keeps only the active panels, so equality with a one-item array means
            // that panel is shown and the other three are hidden.
            Assert.Equal(new[] { panel }, panels.Where(Active));
        }
    }

    [Fact]
    public void MuteIsSavedAppliedAndShownWithAHapticTapOnPhones()
    {
        OpenLevels();
        // Set after the scene loads but before the press, so the phone branch is taken and the one
        // haptic request below is counted.
        Application.platform = RuntimePlatform.Android;

        Run("press MainMenu ShowSettings", "press MuteButton ToggleMute");
        // The last audio runtime call shows the mute state was applied, and the save file is read
        // from disk to show it was written.
        Assert.Equal("mute True", FMODUnity.RuntimeManager.calls.Last());
        Assert.Contains("\"muted\": true", SaveFile);
        Assert.Equal("mute", Get<Image>("MuteButton").sprite.name);
        Assert.Equal(1, IOSNative.requests);

        Run("press MuteButton ToggleMute");
        Assert.Equal("mute False", FMODUnity.RuntimeManager.calls.Last());
        Assert.Equal("unmute", Get<Image>("MuteButton").sprite.name);
    }
    #endregion

    #region Level list
    [Fact]
    public void TheLevelListShowsTheSavedProgress()
    {
        // Plays from a fresh save: two Play presses and the cutscene End reach level one, finished
        // with all three objectives, then level two with only the first, then back to the level
        // selection.
        Run("press MainMenuUI Play", "press MainMenuUI Play", "activate End", "finish 1 1 1", "press LevelFinishedUI NextLevel",
            "finish 1 0 0", "press LevelFinishedUI GotoMainMenu", "wait 0.1");

        Assert.Equal("LevelSelection", Scene);
        Assert.True(Get<CanvasGroup>("Level1_1").interactable);
        Assert.True(Program.Find("Level1_1").GetComponentInChildren<ParticleSystem>().emission.enabled);
        var second = Program.Find("Level1_2");
        Assert.False(second.GetComponentInChildren<ParticleSystem>().emission.enabled);
        // Level two's three child images: the first at full alpha, the other two dimmed to
        // 100/255.
        Assert.Equal(new[] { 1f, 100f / 255f, 100f / 255f }, second.GetComponentsInChildren<Image>().Select(i => i.color.a));
        // Level three was unlocked by finishing level two, so it shows at full alpha, while level
        // four stays locked at half alpha and ignores input.
        Assert.Equal(1, Get<CanvasGroup>("Level1_3").alpha);
        Assert.Equal(0.5f, Get<CanvasGroup>("Level1_4").alpha);
        Assert.False(Get<CanvasGroup>("Level1_4").interactable);
    }

    [Fact]
    public void ALevelItemLoadsItsLevel()
    {
        OpenLevels();

        // Item names are one-based: Level2_3 loads Phase2_Level_3 with currentChapter 2 and
        // CurrentLevelIndex 3.
        Run("press Level2_3 OnButtonPress");

        Assert.Equal("Phase2_Level_3", Scene);
        Assert.Equal(2, LevelManager.Instance.currentChapter);
        Assert.Equal(3, LevelManager.Instance.CurrentLevelIndex);
    }

    [Fact]
    public void AChapterEndItemLoadsThatChaptersEnd()
    {
        OpenLevels();

        Run("press ChapterEnd3 OnButtonPress");

        Assert.Equal("Phase3_End", Scene);
    }
    #endregion

    #region Carousel
    [Fact]
    public void TheCarouselOpensOnChapterOneWithTheLockedChaptersSayingWhatTheyNeed()
    {
        OpenLevels();

        // Container at 0 means chapter one; of the four backgrounds only the first is visible.
        Assert.Equal(0, X("Container"));
        Assert.Equal(new[] { 1f, 0, 0, 0 }, Enumerable.Range(1, 4).Select(c => Get<SpriteRenderer>("Background" + c).color.a));
        Assert.Equal(1, Get<Image>("Dot1").color.a);
        Assert.True(Emitting("Particles1"));
        Assert.Equal(1, Get<CanvasGroup>("Lock2").alpha);
        Assert.Equal(new[] { "Lock" }, Triggers("Lock2"));
        // With no progress saved, chapter two needs chapter one finished and 20 objectives.
        Assert.Equal("Finish chapter 1 and Complete 20 more objectives to unlock this chapter", Get<Text>("Message").text);
    }

    [Fact]
    public void ASwipeChangesChapterWithItsDotsParticlesPaywallAndLock()
    {
        OpenLevels();

        // Moving from x 1500 to 1000 swipes left, which advances one chapter to -1800 once the
        // one-second wait lets the move settle; chapter two shows the paywall because nothing has
        // been bought.
        Run("swipe 1500 1000", "wait 1");

        Assert.Equal(-1800, X("Container"));
        Assert.Equal(1, Get<Image>("Dot2").color.a);
        Assert.Equal(100f / 255f, Get<Image>("Dot1").color.a);
        Assert.True(Emitting("Particles2"));
        Assert.False(Emitting("Particles1"));
        Assert.True(Active("PayWall"));
        Assert.Equal(1, Get<CanvasGroup>("LockOverlay").alpha);
        Assert.True(Get<CanvasGroup>("LockOverlay").blocksRaycasts);
    }

    [Fact]
    public void SwipesNeedTwentyUnitsOneWayAreDampedPastTheEndsAndStayWithinTheChapters()
    {
        OpenLevels();

        // A 40-unit swipe leaves the carousel on chapter one.
        Run("swipe 1000 960", "wait 1");
        Assert.Equal(0, X("Container"));

        // A rightward swipe past chapter one shifts the container only partway, between 1 and 300,
        // and the wait lets it return to 0.
        Run("swipe 1000 1500");
        Assert.InRange(X("Container"), 1, 300);
        Run("wait 1");
        Assert.Equal(0, X("Container"));

        Run("swipe 1000 900", "wait 1");
        Assert.Equal(-1800, X("Container"));

        // From -1800 the first two left swipes reach -5400, and the third leaves it there because
        // chapter four is the last.
        Run("swipe 1000 500", "wait 1", "swipe 1000 500", "wait 1", "swipe 1000 500", "wait 1");
        Assert.Equal(-5400, X("Container"));
        // A rightward 100-unit swipe steps back one chapter: -5400 + 1800 = -3600.
        Run("swipe 900 1000", "wait 1");
        Assert.Equal(-3600, X("Container"));
    }

    [Fact]
    public void EachLockedChapterSaysWhatItStillNeeds()
    {
        // Completes the 14 levels of chapter one with one objective each, 14 objectives in all, so
        // of the 20 needed 6 remain.
        for (int level = 0; level < 14; level++)
        {
            var data = DataManager.GetLevelData(0, level);
            data.isCompleted = true;
            data.isObjectiveDone[0] = true;
        }
        OpenLevels();
        Assert.Equal("Complete 6 more objectives to unlock this chapter", Program.Find("Lock2").GetComponentInChildren<Text>().text);

        // level / 14 and level % 14 spread 20 levels over chapter one and the first six of chapter
        // two, each with all three objectives, 60 in total. That opens chapter two, leaves chapter
        // three waiting only on chapter two being finished, and leaves chapter four needing 40
        // more, so 100.
        for (int level = 0; level < 20; level++)
        {
            DataManager.GetLevelData(level / 14, level % 14).isObjectiveDone = new[] { true, true, true };
        }
        OpenLevels();
        Assert.Equal(0, Get<CanvasGroup>("Lock2").alpha);
        Assert.Equal("Finish chapter 2 to unlock this chapter", Program.Find("Lock3").GetComponentInChildren<Text>().text);
        Assert.Equal("Finish chapter 3 and Complete 40 more objectives to unlock this chapter", Program.Find("Lock4").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void UnlockingAChapterClearsItsTextsAndPlaysLockThenUnlockTwoSecondsLater()
    {
        OpenLevels();

        // After 1.5 seconds Lock2 has its opening Lock trigger plus a second Lock from the unlock;
        // the Unlock trigger is added by 2.1 seconds.
        Run("press Chapters UnlockChapter 1", "wait 1.5");
        Assert.Equal("", Get<Text>("Message").text);
        Assert.Equal(new[] { "Lock", "Lock" }, Triggers("Lock2"));

        Run("wait 0.6");
        Assert.Equal("Unlock", Triggers("Lock2").Last());
    }
    #endregion

    #region Store
    [Fact]
    public void TheStoreRefusesThePurchaseAndTheResultDialogShows()
    {
        OpenLevels();
        Run("swipe 1500 1000");
        // ??= keeps only the first log message, which is the purchase failure checked below.
        string log = null;
        Application.logMessageReceived += (message, stackTrace, type) => log ??= message;

        Run("press Chapters Purchase");

        Assert.Equal("OnPurchaseFailed: " + Purchaser.chapter_unlock_ProductIDNonConsumable + ", PaymentDeclined", log);
        Assert.False(Active("PayWall"));
        Assert.True(Active("PurchaseResult"));
        Assert.False(GameManager.Instance.fullGame);
    }

    [Fact]
    public void APurchaseFailsBeforeTheStoreIsReadyAndOnceProcessedOpensEveryChapterForTheSession()
    {
        // Runs only 0.02 seconds instead of Load's 0.04, so the purchase is pressed earlier than
        // in the other store test; the result dialog still shows.
        LevelManager.Instance.LoadLevelSelectionMenu();
        Run("wait 0.02");
        Run("press Chapters Purchase");
        Assert.True(Active("PurchaseResult"));

        // Calls ProcessPurchase directly with the chapter unlock product, bypassing the store.
        var product = new Product(new ProductDefinition(Purchaser.chapter_unlock_ProductIDNonConsumable, ProductType.NonConsumable));
        Get<Purchaser>("Purchaser").ProcessPurchase(new PurchaseEventArgs(product));
        Assert.True(GameManager.Instance.fullGame);
        Run("swipe 1500 1000");
        Assert.False(Active("PayWall"));

        LevelManager.Instance.currentChapter = 3;
        // currentChapter 3 reopens the carousel at -3600, two chapter widths of 1800.
        OpenLevels();
        Assert.Equal(-3600, X("Container"));

        // fullGame is false again after a restart, so the purchase is not read back from the save.
        Restart();
        Assert.False(GameManager.Instance.fullGame);
    }
    #endregion

    [Fact]
    public void TheLogViewerListsLogsAndExceptionsAndMovesByAScreen()
    {
        OpenLevels();
        var list = Program.Find("LogList").transform;
        // The first log entry, with its dark background and its 1000 by 80 size.
        var first = list.Cast<Transform>().First().gameObject;
        Assert.Equal("j: 0 and i: 0", first.GetComponentInChildren<Text>().text);
        Assert.Equal(new Color(.1f, .1f, .1f), first.GetComponent<Image>().color);
        Assert.Equal(new Vector2(1000, 80), first.GetComponent<RectTransform>().sizeDelta);

        // Passes a chapter index past the four chapters so UnlockChapter throws; the exception is
        // listed last in red with its type and stack trace.
        Run("press Chapters UnlockChapter 4");
        var last = list.Cast<Transform>().Last().gameObject;
        Assert.Equal(new Color(.8f, 0, 0), last.GetComponent<Image>().color);
        Assert.StartsWith("IndexOutOfRangeException", last.GetComponentInChildren<Text>().text);
        Assert.Contains("at ChapterScrolling.UnlockChapter", last.GetComponentInChildren<Text>().text);

        Run("press LogUI Show");
        // Show moves the viewer up by 1080, one screen height of the 1920 by 1080 canvas, and Hide
        // returns it to 0.
        Assert.Equal(1080, Get<RectTransform>("LogUI").anchoredPosition.y);
        Run("press LogUI Hide");
        Assert.Equal(0, Get<RectTransform>("LogUI").anchoredPosition.y);
    }
}
