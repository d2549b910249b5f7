/*
 * Holds the level's player frozen until play begins. Awake caches the player's movement and
 * controller components and deactivates its child objects. Start makes sure the main camera
 * carries an FMOD StudioListener. PlayCharacterAndCloud turns on input, movement, animation and
 * camera following, hides this object, resumes the game and reports tutorial funnel steps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

public class StartToPlay : MonoBehaviour {

    #region Public Variables
    public Animator LevelAnimation;
    public CameraController CameraController;

    #endregion
    #region Private Variables
    private PlayerMovementController_01 player_01;
    private CharacterController2D_01 CharacterController2D_01;
    private Transform[] childGameObjects;
    #endregion
    #region SerializeFields
    [SerializeField] private GameObject _tutorialWrapperAtStart;
    #endregion
    #region UnityMethods
    public void Awake()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.GetComponent<PlayerVFX>().SetParticles();
        player_01 = player.GetComponent<PlayerMovementController_01>();
        CharacterController2D_01 = player.GetComponent<CharacterController2D_01>();
        // The array includes the player's own Transform; starting at index 2 leaves the first two
        // entries active, and PlayCharacterAndCloud reactivates the same range.
        childGameObjects = player_01.GetComponentsInChildren<Transform>();
        for (int i = 2; i < childGameObjects.Length ; i++)
        {
            childGameObjects[i].gameObject.SetActive(false);
        }
    }

    private void Start()
    {

        // The Unity AudioListener is disabled and a StudioListener added only when none exists, so
        // in that case the camera is expected to have an AudioListener.
        if (Camera.main.GetComponent<StudioListener>() == null)
        {
            Camera.main.GetComponent<AudioListener>().enabled = false;
            Camera.main.gameObject.AddComponent<StudioListener>();
        }
    }

    public void PlayCharacterAndCloud()
    {
        Camera.main.GetComponent<CameraController>().CameraFollowParametrChange();
        // Unity's object test is false when the component was never found or was destroyed, and
        // then the player setup is skipped.
        if (player_01)
        {
            // In the scene named Phase2_Level_1 the input components stay disabled; every other
            // scene enables them.
            if( SceneManager.GetActiveScene().name != "Phase2_Level_1")
            {
                player_01.GetComponent<InputManager>().enabled = true;
                player_01.GetComponent<InputHandler>().enabled = true;

            }
            CharacterController2D_01.enabled = true;
            player_01.enabled = true;
            player_01.GetComponentInChildren<Animator>().enabled = true;
            for (int i = 2; i < childGameObjects.Length; i++)
            {
                childGameObjects[i].gameObject.SetActive(true);
            }

            CharacterController2D_01.JustTapToStart = true;
        }

        if (LevelAnimation)
        {
            LevelAnimation.enabled = true;
        }
        if (_tutorialWrapperAtStart)
        {
            _tutorialWrapperAtStart.SetActive(false);
        }

        CameraController.enabled = true;
        // Deactivating this object does not stop the method, so the remaining lines still run.
        gameObject.SetActive(false);
        GameManager.Instance.ResumeGame();

        // Funnel steps are sent only when currentChapter is 1 and CurrentLevelIndex is 1 to 5;
        // other levels send none.
        if(LevelManager.Instance.CurrentLevelIndex == 1 && LevelManager.Instance.currentChapter == 1)
        {
            AnalyticsManager.Instance.TutorialFunelSteps("step05");

        }
        else if(LevelManager.Instance.CurrentLevelIndex == 2 && LevelManager.Instance.currentChapter == 1)
        {
            AnalyticsManager.Instance.TutorialFunelSteps("step11");

        }
        else if(LevelManager.Instance.CurrentLevelIndex == 3 && LevelManager.Instance.currentChapter == 1)
        {
            AnalyticsManager.Instance.TutorialFunelSteps("step15");

        }
        else if(LevelManager.Instance.CurrentLevelIndex == 4 && LevelManager.Instance.currentChapter == 1)
        {
            AnalyticsManager.Instance.TutorialFunelSteps("step19");

        }
        else if(LevelManager.Instance.CurrentLevelIndex == 5 && LevelManager.Instance.currentChapter == 1)
        {
            AnalyticsManager.Instance.TutorialFunelSteps("step24");

        }
    }
    #endregion


}
