/*
 * Lets the player swipe a strip of four 1800-unit chapter panels and snaps it to one chapter on
 * release. Update follows a single finger and damps movement past either end. On release it calls
 * GoToChapter, which clamps the index, moves the dot highlight and particle emission, shows the
 * paywall or shared lock overlay, and sets the target that Update then eases toward. Backgrounds
 * fade by distance from their panel's rest spot. Start positions the strip and writes level data
 * and lock messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterScrolling : MonoBehaviour {
  /// <summary>
  /// Chapter n rests at x = 1800 - n * 1800. Chapter 1 rests at 0 and chapter 4 at -5400, which are
  /// the two bounds the drag damps against.
  /// </summary>
  private const float CHAPTER_WIDTH = 1800;
  public Purchaser purchaser;

  private Touch _touch;
  private bool _scrolling = false;
  private bool _dragging = false;

  /// <summary>
  /// Both flags arm once the swipe passes 50 reference units. After that, any frame moving right
  /// clears movingLeft and any frame moving left clears movingRight, so a flag still set at release
  /// means the finger kept that one direction.
  /// </summary>
  private bool movingLeft;
  private bool movingRight;

  private int _touchId;
  private float _touchStartPos;
  private float _startPos;

  private float _velocity;

  private float _targetPos;

  private int _currentChapter = 1;

  private bool _goingToUnlock;

  [SerializeField] private RectTransform _container;
  [SerializeField] private Image[] _chapterDots;
  /// <summary>
  /// Slot 0 is the overlay that GoToChapter fades. Start and UnlockChapter use slot n as the lock
  /// panel of 1-based chapter n, for n from 2 to 4.
  /// </summary>
  [SerializeField] private CanvasGroup[] lockOverlay = new CanvasGroup[5];
  [SerializeField] private Animator[] lockAnimator = new Animator[4];
  [SerializeField] private CanvasGroup _canvasGroup;
  [SerializeField] private SpriteRenderer[] _chapterBackgrounds = new SpriteRenderer[4];
  [SerializeField] private ParticleSystem[] _chapterParticles = new ParticleSystem[4];
  [SerializeField] List<ChapterList> chapters;

  [SerializeField] private UIPanel payWall;
  [SerializeField] private UIPanel purchasingResultDialog;
  private Coroutine alphaCoroutine;
  private Coroutine leafCoroutine;

  /// <summary>
  /// The argument is one less than the 1-based chapter being tested. For example, isLocked(2)
  /// decides chapter 3 from the objective requirement at index 1 and from level 13 of chapter index
  /// 1; failing either keeps it locked.
  /// </summary>
  private bool isLocked(int index) {
    return LevelManager.Instance.
             objectivesDone < LevelManager.Instance.
      GetChapterRequirement(index - 1) ||
           !LevelManager.Instance.GetLevelData(index - 1, 13).isCompleted;
  }

  // Use this for initialization
  void Start() {
    _currentChapter = LevelManager.Instance.currentChapter;

    if (GameManager.Instance.fullGame == false) {
      _currentChapter = 1;
    }

    // Chapter 3 gives x = 1800 - 5400 = -3600.
    _container.anchoredPosition = new Vector2(
      CHAPTER_WIDTH - _currentChapter * CHAPTER_WIDTH,
      _container.anchoredPosition.y);

    var emission = _chapterParticles[_currentChapter - 1].emission;
    emission.enabled = true;

    // Alpha falls linearly with distance from each panel's rest spot. At x = -3600, i = 2 gives 1
    // and i = 1 or 3 give 0; at x = -2700, i = 1 and i = 2 each get 0.5.
    for (int i = 0; i < 4; i++) {
      _chapterBackgrounds[i].color = new Color(
        1, 1, 1, Mathf.Clamp01(
          1 - Mathf.Abs(_container.anchoredPosition.x + i * CHAPTER_WIDTH) /
          CHAPTER_WIDTH));
    }

    // The first dot is dimmed and then the current one is lit, so on chapter 1 the second write
    // wins.
    _chapterDots[0].color = new Color(
      _chapterDots[0].color.r,
      _chapterDots[0].color.g,
      _chapterDots[0].color.b,
      100f / 255f);
    _chapterDots[_currentChapter - 1].color = new Color(
      _chapterDots[_currentChapter - 1].color.r,
      _chapterDots[_currentChapter - 1].color.g,
      _chapterDots[_currentChapter - 1].color.b,
      255f / 255f);

    for (int chap = 0; chap < chapters.Count; chap++) {
      for (int lvl = 0; lvl < chapters[chap].length; lvl++) {
        chapters[chap].SetLevelData(
          lvl,
          LevelManager.Instance.GetLevelData(chap, lvl));
      }

      // Only the first three chapters gate a next one: chapter index chap decides lockOverlay[chap
      // + 2] and lockAnimator[chap + 1].
      if (chap < 3) {
        if (isLocked(
          chap +
          1)) {
          lockOverlay[chap + 2].alpha = 1;
          lockAnimator[chap + 1].SetTrigger(
            "Lock");

          var texts = lockOverlay[chap + 2].GetComponentsInChildren<Text>();
          // The message names what is missing: met objectives leave only the chapter to finish, a
          // completed level 13 leaves only objectives, and otherwise both; a requirement of 20
          // with 15 done shows 5.
          if (LevelManager.Instance.
                objectivesDone >= LevelManager.Instance.
              GetChapterRequirement(chap)) {
            texts[0].text = "Finish chapter " + (chap +
              1) +
              " to unlock this chapter";
          }
          else if (LevelManager.Instance.GetLevelData(chap, 13).isCompleted) {
            texts[0].text =
              "Complete " + (LevelManager.Instance.GetChapterRequirement(chap) -
              LevelManager.Instance.objectivesDone) +
              " more objectives to unlock this chapter";
          }
          else {
            texts[0].text = "Finish chapter " + (chap +
                1) + " and Complete " +
              (LevelManager.Instance.GetChapterRequirement(
                 chap) -
               LevelManager.Instance.objectivesDone) +
              " more objectives to unlock this chapter";
          }
        }
        else {
          lockOverlay[chap + 2].alpha = 0;
        }
      }
    }
  }

  // Update is called once per frame
  void Update() {
    for (int i = 0; i < Input.touchCount; i++) {
      _touch = Input.GetTouch(i);
      if (_scrolling == false) {
        if (_touch.phase == TouchPhase.Began) {
          _scrolling = true;
          _dragging = false;
          movingLeft = movingRight = false;
          _touchId = _touch.fingerId;
          _startPos = _touch.position.x;
          _touchStartPos = _touch.position.x;
        }
      }
      else {
        if (_touch.fingerId != _touchId) {
          continue;
        }

        if (_touch.phase == TouchPhase.Moved) {
          // Past 50 reference units of total travel, the canvas group's buttons stop taking input
          // so the swipe isn't also read as a tap, and both direction flags arm.
          if (_canvasGroup.interactable) {
            if (Mathf.Abs(_touch.position.x - _touchStartPos) / Screen.width *
              1920f > 50) {
              _canvasGroup.interactable = false;
              movingLeft = true;
              movingRight = true;
            }
          }

          float diff = _touch.position.x - _startPos;
          // Converts pixels to a 1920-wide reference, so 10 pixels on a 960-wide screen becomes 20
          // units.
          diff = diff / Screen.width * 1920f;
          if (diff > 0) {
            movingLeft = false;
          }

          if (diff < 0) {
            movingRight = false;
          }

          _startPos = _touch.position.x;

          // This is the rubber band: the delta halves for every 180 units of overshoot, so 360
          // units beyond chapter 1 or chapter 4 divides it by 4.
          if (_container.anchoredPosition.x > 0) {
            diff /= Mathf.Pow(2, _container.anchoredPosition.x / 180f);
          }

          if (_container.anchoredPosition.x < -5400f) {
            diff /= Mathf.Pow(2, (-5400f - _container.anchoredPosition.x) /
              180f);
          }

          _container.anchoredPosition += new Vector2(diff, 0);

          _velocity = diff / Time.unscaledDeltaTime;
          var emission = _chapterParticles[_currentChapter - 1].emission;
          emission.enabled = false;

          for (int j = 0; j < 4; j++) {
            _chapterBackgrounds[j].color = new Color(
              1, 1, 1, Mathf.Clamp01(
                1 - Mathf.Abs(_container.anchoredPosition.x + j * CHAPTER_WIDTH) /
                CHAPTER_WIDTH));
          }
        }

        // A swipe that held one direction needs only 20 units, any other needs 200, and shorter
        // ones snap back. Moving the finger right goes to the previous chapter, and GoToChapter
        // clamps past the ends.
        if (_touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled) {
          _canvasGroup.interactable = true;

          var totalDiff = (_touch.position.x - _touchStartPos) / Screen.width *
            1920f;

          if (movingRight && totalDiff > 20) {
            GoToChapter(_currentChapter - 1);
          }
          else if (movingLeft && totalDiff < -20) {
            GoToChapter(_currentChapter + 1);
          }
          else {
            if (totalDiff < -200) {
              GoToChapter(_currentChapter + 1);
            }
            else if (totalDiff > 200) {
              GoToChapter(_currentChapter - 1);
            }
            else {
              GoToChapter(_currentChapter);
            }
          }
        }
      }
    }

    // Smoothing of about 0.2 s on unscaled time, so the ease is not tied to Time.timeScale.
    if (_dragging) {
      float newPos = Mathf.SmoothDamp(
        _container.anchoredPosition.x,
        _targetPos,
        ref _velocity,
        0.2f,
        1000000f,
        Time.unscaledDeltaTime);
      _container.anchoredPosition = new Vector2(
        newPos,
        _container.anchoredPosition.y);
      // (1 - chapter) * 1800 equals _targetPos, so within one unit the strip snaps exactly, stops
      // easing and restarts the chapter's particles.
      if (Mathf.Abs(newPos - (1 - _currentChapter) * CHAPTER_WIDTH) < 1) {
        _container.anchoredPosition = new Vector2(
          _targetPos,
          _container.anchoredPosition.y);
        _dragging = false;
        var emission = _chapterParticles[_currentChapter - 1].emission;
        emission.enabled = true;
      }

      for (int j = 0; j < 4; j++) {
        _chapterBackgrounds[j].color = new Color(
          1, 1, 1,
          Mathf.Clamp01(
            1 - Mathf.Abs(_container.anchoredPosition.x + j * CHAPTER_WIDTH) /
            CHAPTER_WIDTH));
      }
    }
  }

  /// <summary>
  /// Clamps the index to 1-4 and swaps the dot and particles only on a real change. It always
  /// starts the ease and frees touch tracking. Then it shows the paywall past chapter 1 without the
  /// full game, and fades in the raycast-blocking overlay when the chapter is locked.
  /// </summary>
  public void GoToChapter(int index) {
    //stop code from trying to go to a chapter outside 1-4
    if (index > 4) {
      index = 4;
    }

    if (index < 1) {
      index = 1;
    }

    if (index != _currentChapter) {
      if (leafCoroutine != null) {
        StopCoroutine(leafCoroutine);
      }

      StartCoroutine(
        ImageTransitionAlpha(
          _chapterDots[_currentChapter - 1],
          100f / 255f,
          0.15f));

      var emission = _chapterParticles[_currentChapter - 1].emission;
      emission.enabled = false;

      _currentChapter = index;
      leafCoroutine = StartCoroutine(
        ImageTransitionAlpha(_chapterDots[_currentChapter - 1], 1f, 0.15f));
    }

    _dragging = true;
    _scrolling = false;

    if (_currentChapter != 1 && GameManager.Instance.fullGame == false) {
      payWall.Show();
    }
    else {
      payWall.Hide();
    }

    if (_currentChapter == 1 || isLocked(_currentChapter - 1) == false) {
      if (alphaCoroutine != null) {
        StopCoroutine(alphaCoroutine);
      }

      lockOverlay[0].blocksRaycasts = false;
      alphaCoroutine = StartCoroutine(TransitionAlpha(0.0f, 0.2f));
    }
    else {
      if (alphaCoroutine != null) {
        StopCoroutine(alphaCoroutine);
      }

      lockOverlay[0].blocksRaycasts = true;
      alphaCoroutine = StartCoroutine(TransitionAlpha(1f, 0.2f));
    }

    _targetPos = CHAPTER_WIDTH - _currentChapter * CHAPTER_WIDTH;
  }

  /// <summary>
  /// index is the 1-based chapter minus one. The lock panel is shown with its texts cleared, Lock
  /// plays, and WaitAndPlay fires Unlock two unscaled seconds later.
  /// </summary>
  public void UnlockChapter(int index) {
    lockOverlay[index + 1].alpha = 1;
    var texts = lockOverlay[index + 1].GetComponentsInChildren<Text>();
    foreach (var txt in texts) {
      txt.text = string.Empty;
    }

    lockAnimator[index].SetTrigger("Lock");
    StartCoroutine(WaitAndPlay(index));
  }

  public void Purchase() {
    purchaser.BuyNonConsumable(Purchaser.chapter_unlock_ProductIDNonConsumable);
  }

  public void PurchaseDone() {
    GameManager.Instance.UnlockFullGame();
    payWall.Hide();
  }

  public void PurchaseFailed() {
    Debug.Log("PurchaseFailed");
    payWall.Hide();
    purchasingResultDialog.Show();
  }

  /// <summary>
  /// Moves the overlay alpha by SmoothDamp, capped at 10 per second on unscaled time, and sets it
  /// exactly once within 0.05; rate restarts at 0 on each run.
  /// </summary>
  private IEnumerator TransitionAlpha(
    float targetAlpha, float transitionTime) {
    float diff = Mathf.Abs(lockOverlay[0].alpha - targetAlpha);
    float rate = 0;
    while (diff > .05f) {
      lockOverlay[0].alpha = Mathf.SmoothDamp(
        lockOverlay[0].alpha,
        targetAlpha,
        ref rate,
        transitionTime,
        10f,
        Time.unscaledDeltaTime);
      diff = Mathf.Abs(lockOverlay[0].alpha - targetAlpha);
      yield return null;
    }

    lockOverlay[0].alpha = targetAlpha;
  }

  private IEnumerator WaitForRealSeconds(float seconds) {
    float timePassed = 0.0f;

    while (timePassed < seconds) {
      timePassed += Time.unscaledDeltaTime;
      yield return null;
    }
  }

  private IEnumerator WaitAndPlay(int index) {
    yield return WaitForRealSeconds(2);
    lockAnimator[index].SetTrigger("Unlock");
  }

  /// <summary>
  /// Keeps alpha in a local, re-reads only the RGB each frame, and sets the exact target once
  /// within 0.05.
  /// </summary>
  private IEnumerator ImageTransitionAlpha(
    Image img, float targetAlpha, float transitionTime) {
    float diff = Mathf.Abs(img.color.a - targetAlpha);
    float rate = 0;
    float alpha = img.color.a;
    while (diff > .05f) {
      alpha = Mathf.SmoothDamp(
        alpha,
        targetAlpha,
        ref rate,
        transitionTime,
        10f,
        Time.unscaledDeltaTime);
      diff = Mathf.Abs(alpha - targetAlpha);
      img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
      yield return null;
    }

    alpha = targetAlpha;
    img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
  }
}
