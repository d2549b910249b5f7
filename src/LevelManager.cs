using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One per session like GameManager. Knows the levels and the current one, loads the level scenes
/// and records a finished level. Method arguments are 0-based; currentChapter and
/// CurrentLevelIndex are 1-based.
/// </summary>
public class LevelManager : MonoBehaviour
{
    #region Singleton
    private static LevelManager _instance;

    public static LevelManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("LevelManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LevelManager>();
            }
            return _instance;
        }
    }
    #endregion

    #region Fields
    public int currentChapter = 1;
    public int CurrentLevelIndex = 1;
    public LevelData currentLevel;

    /// <summary>
    /// The 0-based chapter whose last level was finished most recently.
    /// </summary>
    public int lastUnlockedChapter;

    private LevelsData _levels;
    #endregion

    #region UnityMethods
    private void Awake()
    {
        _levels = JsonUtility.FromJson<LevelsData>(Resources.Load<TextAsset>("Levels").text);
        currentLevel = _levels.chapters[currentChapter - 1].levels[CurrentLevelIndex - 1];
    }
    #endregion

    #region Progress
    /// <summary>
    /// Every objective done in the save, over all levels.
    /// </summary>
    public int objectivesDone
    {
        get
        {
            int done = 0;
            for (int chapter = 0; chapter < _levels.chapters.Length; chapter++)
            {
                for (int level = 0; level < _levels.chapters[chapter].levels.Length; level++)
                {
                    foreach (bool objective in GetLevelData(chapter, level).isObjectiveDone)
                    {
                        done += objective ? 1 : 0;
                    }
                }
            }
            return done;
        }
    }

    /// <summary>
    /// The objectives done needed to unlock the chapter after this 0-based one.
    /// </summary>
    public int GetChapterRequirement(int chapter)
    {
        return _levels.chapterRequirements[chapter];
    }

    /// <summary>
    /// The saved data itself, so what the UI reads is what is saved.
    /// </summary>
    public LevelSaveData GetLevelData(int chapter, int level)
    {
        return DataManager.GetLevelData(chapter, level);
    }

    public LevelSaveData GetCurrentLevelData()
    {
        return GetLevelData(currentChapter - 1, CurrentLevelIndex - 1);
    }

    /// <summary>
    /// The level's goal is reached: saves the result, unlocks what comes next and shows the level's
    /// LevelFinishedUI. objectives holds the three objectives done in this run.
    /// </summary>
    public void CompleteLevel(bool[] objectives)
    {
        int chapter = currentChapter - 1;
        int level = CurrentLevelIndex - 1;
        var data = GetLevelData(chapter, level);
        bool allDoneBefore = true;
        bool anyJustDone = false;
        var justDone = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            allDoneBefore &= data.isObjectiveDone[i];
            justDone[i] = objectives[i] && !data.isObjectiveDone[i];
            anyJustDone |= justDone[i];
            data.isObjectiveDone[i] |= objectives[i];
        }
        data.isCompleted = true;

        bool chapterLastLevel = level == _levels.chapters[chapter].levels.Length - 1;
        if (!chapterLastLevel)
        {
            GetLevelData(chapter, level + 1).isUnlocked = true;
        }
        else
        {
            if (chapter + 1 < _levels.chapters.Length)
            {
                GetLevelData(chapter + 1, 0).isUnlocked = true;
            }
            lastUnlockedChapter = chapter;
        }
        DataManager.SaveLevelData();

        var finishedUI = FindObjectOfType<LevelFinishedUI>();
        for (int i = 0; i < 3; i++)
        {
            finishedUI.SetObjectiveText(i, currentLevel.objectives[i].description);
            finishedUI.SetObjectiveIcon(i, currentLevel.objectives[i].icon);
            finishedUI.SetObjectiveCompletion(i, data.isObjectiveDone[i], justDone[i]);
        }
        finishedUI.SetObjectiveState(allDoneBefore, anyJustDone);
        finishedUI.SetChapterCompleted(chapterLastLevel);
        finishedUI.ShowMenu();
    }
    #endregion

    #region Scenes
    public void LoadLevelSelectionMenu()
    {
        SceneManager.LoadScene("LevelSelection");
    }

    public void LoadLevelFromChapter(int chapter, int level)
    {
        currentChapter = chapter + 1;
        CurrentLevelIndex = level + 1;
        currentLevel = _levels.chapters[chapter].levels[level];
        SceneManager.LoadScene("Phase" + currentChapter + "_Level_" + CurrentLevelIndex);
    }

    /// <summary>
    /// The next level of the current chapter.
    /// </summary>
    public void LoadNextLevel()
    {
        LoadLevelFromChapter(currentChapter - 1, CurrentLevelIndex);
    }

    /// <summary>
    /// Loads the current level again; from the pause menu the paused game is resumed first.
    /// </summary>
    public void ReloadLevel(bool fromPause)
    {
        if (fromPause)
        {
            GameManager.Instance.ResumeGame();
        }
        LoadLevelFromChapter(currentChapter - 1, CurrentLevelIndex - 1);
    }

    public void LoadChapterEnd(int chapter)
    {
        SceneManager.LoadScene("Phase" + (chapter + 1) + "_End");
    }
    #endregion
}
