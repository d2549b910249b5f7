/*
 * Runs the in-game pause menu, HUD and replay button by sliding their RectTransforms vertically
 * and fading the pause menu, all on unscaled time so the motion doesn't depend on Time.timeScale.
 * Each CanvasGroup's interactable flag serves as its shown state, so Show and Hide return early
 * when already in that state. The running slide or fade for each element is kept in a field and
 * stopped before a new one starts, so reversing mid-animation replaces it. Public handlers add a
 * light haptic tap on iPhone and macOS players before pausing, resuming or loading through the
 * managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour {
  [SerializeField] private CanvasGroup _pauseMenu;
  [SerializeField] private CanvasGroup _pauseMenuButtons;
  [SerializeField] private CanvasGroup _HUD;
  [SerializeField] private CanvasGroup _replayButton;

  [SerializeField] private Image[] _pauseMenuObjectives;
  [SerializeField] private Image[] _pauseMenuObjectiveIcons;
  [SerializeField] private Sprite _objectiveOnSprite;
  [SerializeField] private Sprite _objectiveOffSprite;

  private Coroutine pauseFadeCoroutine;
  private Coroutine pauseSlideCoroutine;
  private Coroutine hudSlideCoroutine;
  private Coroutine replaySlideCoroutine;

  private void Start() {
    // Resuming from anywhere re-shows the HUD. When Resume has already called ShowHUD, this second
    // call returns early because the HUD is interactable.
    GameManager.Instance.gameResumed.AddListener(ShowHUD);
  }

  public void SetCameraForCanvas() {
    GetComponent<Canvas>().worldCamera = Camera.main;
  }

  /// <summary>
  /// Pause hides the HUD before bringing in the menu; Resume reverses that order and only then
  /// resumes the game.
  /// </summary>
  public void Pause() {
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
      Application.platform == RuntimePlatform.OSXPlayer) {
      IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
    }
    GameManager.Instance.PauseGame();
    HideHUD();
    ShowPauseMenu();
  }

  public void Resume() {
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
      Application.platform == RuntimePlatform.OSXPlayer) {
      IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
    }
    HidePauseMenu();
    ShowHUD();
    GameManager.Instance.ResumeGame();
  }

  public void GotoMainMenu() {
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
      Application.platform == RuntimePlatform.OSXPlayer) {
      IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
    }
    HideHUD();
    HidePauseMenu();
    LevelManager.Instance.LoadLevelSelectionMenu();
  }

  public void Replay() {
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
      Application.platform == RuntimePlatform.OSXPlayer) {
      IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
    }
    ShowHUD();
    HidePauseMenu();
    LevelManager.Instance.ReloadLevel(true);
  }

  public void ShowPauseMenu() {
    if (_pauseMenu.interactable) {
      return;
    }

    var levelData = LevelManager.Instance.GetCurrentLevelData();

    // Fills exactly three objective slots. Each gets an on or off sprite from the level's
    // completion flags, plus description text and an icon from the current level's objectives.
    for (int i = 0; i < 3; i++) {
      _pauseMenuObjectives[i].sprite = levelData.isObjectiveDone[i]
        ? _objectiveOnSprite
        : _objectiveOffSprite;
      _pauseMenuObjectives[i].GetComponentInChildren<Text>().text =
        LevelManager.Instance.currentLevel.objectives[i].description;
      _pauseMenuObjectiveIcons[i].sprite =
        LevelManager.Instance.currentLevel.objectives[i].icon;
    }

    _pauseMenu.interactable = true;
    _pauseMenu.blocksRaycasts = true;

    if (pauseSlideCoroutine != null) {
      StopCoroutine(pauseSlideCoroutine);
    }

    // Pause buttons rest at y = -13 when shown and -460 when hidden; the replay button uses -100
    // and 80, and the HUD uses 0 and 180.
    pauseSlideCoroutine = StartCoroutine(
      Slide(
        _pauseMenuButtons.GetComponent<RectTransform>(),
        -13f,
        0.2f));

    if (pauseFadeCoroutine != null) {
      StopCoroutine(pauseFadeCoroutine);
    }

    pauseFadeCoroutine = StartCoroutine(ShowPauseInternal());
  }

  public void HidePauseMenu() {
    // Mirrors ShowPauseMenu but skips the objective refresh.
    if (!_pauseMenu.interactable) {
      return;
    }

    _pauseMenu.interactable = false;
    _pauseMenu.blocksRaycasts = false;

    if (pauseSlideCoroutine != null) {
      StopCoroutine(pauseSlideCoroutine);
    }

    pauseSlideCoroutine = StartCoroutine(
      Slide(
        _pauseMenuButtons.GetComponent<RectTransform>(),
        -460f,
        0.2f));

    if (pauseFadeCoroutine != null) {
      StopCoroutine(pauseFadeCoroutine);
    }

    pauseFadeCoroutine = StartCoroutine(HidePauseInternal());
  }

  public void HideReplayButton() {
    if (!_replayButton.interactable) {
      return;
    }

    if (replaySlideCoroutine != null) {
      StopCoroutine(replaySlideCoroutine);
    }

    replaySlideCoroutine = StartCoroutine(
      Slide(_replayButton.GetComponent<RectTransform>(), 80, 0.1f));
    // The flag flips at once rather than when the slide ends, so a Show during the slide passes
    // its guard and reverses it.
    _replayButton.interactable = false;
    _replayButton.blocksRaycasts = false;
  }

  public void ShowReplayButton() {
    if (_replayButton.interactable) {
      return;
    }

    if (replaySlideCoroutine != null) {
      StopCoroutine(replaySlideCoroutine);
    }

    replaySlideCoroutine = StartCoroutine(
      Slide(_replayButton.GetComponent<RectTransform>(), -100f, 0.1f));
    _replayButton.interactable = true;
    _replayButton.blocksRaycasts = true;
  }

  public void ShowHUD() {
    if (_HUD.interactable) {
      return;
    }

    if (hudSlideCoroutine != null) {
      StopCoroutine(hudSlideCoroutine);
    }

    hudSlideCoroutine = StartCoroutine(
      Slide(_HUD.GetComponent<RectTransform>(), 0f, 0.15f));
    _HUD.interactable = true;
    _HUD.blocksRaycasts = true;
  }

  public void HideHUD() {
    if (!_HUD.interactable) {
      return;
    }

    if (hudSlideCoroutine != null) {
      StopCoroutine(hudSlideCoroutine);
    }

    hudSlideCoroutine = StartCoroutine(
      Slide(_HUD.GetComponent<RectTransform>(), 180f, 0.15f));
    _HUD.interactable = false;
    _HUD.blocksRaycasts = false;
  }

  /// <summary>
  /// Fades alpha to 0 with SmoothDamp at most 10 per second, stops once within 0.05 and sets 0
  /// exactly; ShowPauseInternal mirrors this toward 1.
  /// </summary>
  private IEnumerator HidePauseInternal() {
    float diff = Mathf.Abs(_pauseMenu.alpha);
    float rate = 0;

    while (diff > .05f) {
      _pauseMenu.alpha = Mathf.SmoothDamp(
        _pauseMenu.alpha,
        0f,
        ref rate,
        0.2f,
        10f,
        Time.unscaledDeltaTime);
      diff = Mathf.Abs(_pauseMenu.alpha);
      yield return null;
    }

    _pauseMenu.alpha = 0;
  }

  private IEnumerator ShowPauseInternal() {
    float diff = Mathf.Abs(_pauseMenu.alpha - 1f);
    float rate = 0;

    while (diff > .05f) {
      _pauseMenu.alpha = Mathf.SmoothDamp(
        _pauseMenu.alpha,
        1f,
        ref rate,
        0.2f,
        10f,
        Time.unscaledDeltaTime);
      diff = Mathf.Abs(_pauseMenu.alpha - 1f);
      yield return null;
    }

    _pauseMenu.alpha = 1f;
  }

  /// <summary>
  /// Animates only y, holding x at its value when the slide began, and sets the exact target once
  /// within 0.05 units.
  /// </summary>
  private IEnumerator Slide(
    RectTransform trans, float targetOffset, float transitionTime) {
    float diff = Mathf.Abs(trans.anchoredPosition.y - targetOffset);
    float rate = 0;
    float constX = trans.anchoredPosition.x;

    while (diff > .05f) {
      var y = Mathf.SmoothDamp(
        trans.anchoredPosition.y,
        targetOffset,
        ref rate,
        transitionTime,
        10000,
        Time.unscaledDeltaTime);
      trans.anchoredPosition = new Vector2(constX, y);
      diff = Mathf.Abs(y - targetOffset);
      yield return null;
    }

    trans.anchoredPosition = new Vector2(constX, targetOffset);
  }
}
