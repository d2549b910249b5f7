using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// One per session: made by Instance on first use and kept across scene loads. Holds the purchase,
/// the menu state, pause and mute.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Singleton
    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("GameManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GameManager>();
            }
            return _instance;
        }
    }
    #endregion

    #region Fields
    /// <summary>
    /// False until a purchase unlocks the full game; it is never read from a file or a setting.
    /// </summary>
    public bool fullGame;

    /// <summary>
    /// True until the first load of the main menu clears it.
    /// </summary>
    public bool justStarted = true;

    public GameState gameState = GameState.MainMenu;

    /// <summary>
    /// Invoked by ResumeGame. Listeners belong to the scene that added them and are dropped when a
    /// new scene loads.
    /// </summary>
    public UnityEvent gameResumed = new UnityEvent();
    #endregion

    #region UnityMethods
    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        RuntimeManager.MuteAllEvents(DataManager.muted);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        gameResumed.RemoveAllListeners();
    }
    #endregion

    #region PublicMethods
    public void UnlockFullGame()
    {
        fullGame = true;
    }

    public void PauseGame()
    {
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        gameResumed.Invoke();
    }

    /// <summary>
    /// Flips and saves the mute, and mutes or unmutes all sound.
    /// </summary>
    public void ToggleMute()
    {
        DataManager.muted = !DataManager.muted;
        DataManager.SaveLevelData();
        RuntimeManager.MuteAllEvents(DataManager.muted);
    }
    #endregion
}
