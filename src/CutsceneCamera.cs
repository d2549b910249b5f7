/*
 * Awake finds the Player-tagged object and switches off its child transforms from index 2 on.
 * Start adds an FMOD Studio listener to the main camera if it has none, calls
 * PlayCharacterAndCloud, and resumes the game. PlayCharacterAndCloud disables the cutscene
 * animator and re-enables the player's controllers, animator and children, the player's input
 * outside the named scene, the level animator and the camera controller, and it hides the start
 * tutorial.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneCamera : MonoBehaviour {
  public Animator LevelAnimation;
  public Animator CutsceneController;
  public CameraController CameraController;
  PlayerMovementController_01 player_01;
  CharacterController2D_01 CharacterController2D_01;
  Transform[] childGameObjects;
  [SerializeField] private GameObject _tutorialWrapperAtStart;

  public void Awake() {
    GameObject player = GameObject.FindGameObjectWithTag("Player");
    player_01 = player.GetComponent<PlayerMovementController_01>();
    CharacterController2D_01 =
      player.GetComponent<CharacterController2D_01>();
    childGameObjects = player_01.GetComponentsInChildren<Transform>();
    // GetComponentsInChildren lists the player's own transform first, so entries 0 and 1 stay
    // active while the rest start hidden.
    for (int i = 2; i < childGameObjects.Length; i++) {
      childGameObjects[i].gameObject.SetActive(false);
    }
  }

  void Start() {
    if (Camera.main.GetComponent<FMODUnity.StudioListener>() == null) {
      // The Unity listener is disabled so the camera doesn't keep both listeners on.
      Camera.main.GetComponent<AudioListener>().enabled = false;
      Camera.main.gameObject.AddComponent<FMODUnity.StudioListener>();
    }

    PlayCharacterAndCloud();
    GameManager.Instance.ResumeGame();
  }

  public void PlayCharacterAndCloud() {
    CutsceneController.enabled = false;
    Camera.main.GetComponent<CameraController>().CameraFollowParametrChange();
    if (player_01) {
      if (SceneManager.GetActiveScene().name !=
        "Phase2_Level_1") {
        player_01.GetComponent<InputManager>().enabled = true;
        player_01.GetComponent<InputHandler>().enabled = true;
      }

      CharacterController2D_01.enabled = true;
      player_01.enabled = true;
      player_01.GetComponentInChildren<Animator>().enabled = true;
      for (int i = 2; i < childGameObjects.Length; i++) {
        childGameObjects[i].gameObject.SetActive(true);
      }
    }

    if (LevelAnimation) {
      LevelAnimation.enabled = true;
    }

    if (_tutorialWrapperAtStart) {
      _tutorialWrapperAtStart.SetActive(false);
    }

    CameraController.enabled = true;
  }
}
