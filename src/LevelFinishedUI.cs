/*
 * Drives the end-of-level results panel. Callers fill the three objective rows with
 * SetObjectiveText, SetObjectiveNumbers, SetObjectiveIcon and SetObjectiveCompletion, then call
 * ShowMenu. ShowMenu fades the canvas group in while the button strip slides up. Afterwards it
 * reveals each objective flagged as just completed with an icon fade, an FMOD one-shot and an
 * animator trigger. The _justCompleted flags carry that state from the setters to the reveal, so
 * SetObjectiveCompletion must run before ShowMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using FMODUnity;

public class LevelFinishedUI : MonoBehaviour
{
    #region Serialize UI
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private RectTransform _buttons;
    [SerializeField] private GameObject _regularButtons;
    [SerializeField] private GameObject _endChapterButton;
    [SerializeField] private Text[] _objectiveTexts;
    [SerializeField] private Image[] _objectiveStars;
    [SerializeField] private Image[] _objectiveIcons;
    [SerializeField] private Text[] _objectiveTextsNumbers;
    [SerializeField] private Animator[] _objectiveDoneAnimation;
    [SerializeField] private Animator _objectivesAnimation;
    [SerializeField] private Animator _maskAnimation;
    [SerializeField] private Color _objectiveStarColorNotDone;
    [SerializeField] private Color _objectiveStarColorDone;
    [SerializeField] private Sprite _objectiveOnSprite;
    [SerializeField] private Sprite _objectiveOffSprite;
    [SerializeField] private Font _bold;
    [SerializeField] private Font _light;
    [EventRef]
    public string ObjectiveDone;
    #endregion

    /// <summary>
    /// One flag per objective row, written by SetObjectiveCompletion and read by ShowMenuInternal.
    /// The size of 3 limits valid row indexes to 0 to 2, and any flagged row also needs an icon and
    /// a done-animation entry.
    /// </summary>
    private bool[] _justCompleted = new bool[3];

    #region Unity-Style Button Methods
    public void GotoMainMenu()
    {
        // Haptic feedback is requested only on iPhone and Android players; other platforms go
        // straight to hiding the panel.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
        }
        HideMenu();
        LevelManager.Instance.LoadLevelSelectionMenu();
    }

    public void GotoChapterEnd()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
        }
        HideMenu();
        LevelManager.Instance.LoadChapterEnd(LevelManager.Instance.lastUnlockedChapter);
    }

    public void Replay()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
        }
        HideMenu();
        LevelManager.Instance.ReloadLevel(false);
    }

    public void NextLevel()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||Application.platform == RuntimePlatform.Android)
        {
            IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
        }
        HideMenu();
        LevelManager.Instance.LoadNextLevel();
    }
    #endregion

    #region Public Methods
    public void SetObjectiveText(int index, string text)
    {
        _objectiveTexts[index].text = text;
    }
    public void SetObjectiveNumbers(int index, string text)
    {
        // Appends two spaces and the given text to the same Text that SetObjectiveText wrote, so
        // it must come after SetObjectiveText. For example, "Collect" followed by "3/5" gives
        // "Collect  3/5", and a second call appends again.
        _objectiveTexts[index].text += "  " + text;
    }

    public void SetChapterCompleted(bool completed)
    {
        _regularButtons.SetActive(!completed);
        _endChapterButton.SetActive(completed);
    }

    public void SetObjectiveCompletion(int index, bool completed, bool justCompleted)
    {
        // Every call first resets the row to its not-done look (off sprite, light font, not-done
        // icon colour), so a reused panel never keeps a previous level's state.
        _objectiveStars[index].sprite = _objectiveOffSprite;
        _objectiveTexts[index].font = _light;
        _objectiveIcons[index].color = _objectiveStarColorNotDone;

        _justCompleted[index] = justCompleted;
        
        if(completed)
        {
            _objectiveTexts[index].font = _bold;
            _objectiveStars[index].sprite = _objectiveOnSprite;

            // A just-completed objective keeps the not-done icon colour here. ShowMenuInternal
            // later fades only that colour's alpha to 1, so the icon appears in the not-done RGB.
            if (!justCompleted)
            {
                _objectiveIcons[index].color = _objectiveStarColorDone;
            }
            
        }
    }

    public void SetObjectiveIcon(int index, Sprite icon)
    {
        _objectiveIcons[index].sprite = icon;
    }

    public void SetObjectiveState(bool already, bool just)
    {
        // Already takes priority over just: when both are true, only the Skip trigger fires.
        if (already)
        {
            _objectivesAnimation.SetTrigger("Skip");
        }
        else if(just)
        {
            _objectivesAnimation.SetTrigger("Play");
        }
        else
        {
            _objectivesAnimation.SetTrigger("Reset");
        }
    }

    public void ShowMenu()
    {
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;

        // Stops every coroutine on this component, including Slide and alpha fades started by an
        // earlier show or hide, so the two never fight over alpha or position.
        StopAllCoroutines();
        StartCoroutine(ShowMenuInternal());
    }

    public void HideMenu()
    {
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;

        StopAllCoroutines();
        StartCoroutine(HideMenuInternal());
    }
    #endregion

    #region Internal Methods
    IEnumerator ShowMenuInternal()
    {
        _maskAnimation.SetTrigger("Expand");

        StartCoroutine(Slide(_buttons, -13, .2f));

        // Yielding the nested enumerator waits until the canvas alpha reaches 1 before any
        // objective reveal starts; the slide keeps running alongside it.
        yield return TransitionAlpha(1, .2f);

        for (int j = 0; j < 3; j++)
        {
            if (_justCompleted[j])
            {
                StartCoroutine(TransitionAlpha(j,1,.1f));
                RuntimeManager.PlayOneShot(ObjectiveDone, transform.position);
                _objectiveDoneAnimation[j].SetTrigger("Expand");
            }
        }
    }

    IEnumerator HideMenuInternal()
    {
        StartCoroutine(Slide(_buttons, -460, .2f));

        yield return TransitionAlpha(0, .2f);
    }

    IEnumerator Slide(RectTransform trans, float targetOffset, float transitionTime)
    {
        // Moves only the y of anchoredPosition and always writes x as 0. For example, going from y
        // -460 toward -13 starts with a gap of 447; the loop runs until the gap is at most 0.05,
        // then y is snapped to exactly -13.
        float diff = Mathf.Abs(trans.anchoredPosition.y - targetOffset);
        float rate = 0;

        while (diff > .05f)
        {
            float y = Mathf.SmoothDamp(trans.anchoredPosition.y, targetOffset, ref rate, transitionTime, 10000f, Time.unscaledDeltaTime);
            trans.anchoredPosition = new Vector2(0, y);
            diff = Mathf.Abs(y - targetOffset);
            yield return null;
        }
        trans.anchoredPosition = new Vector2(0, targetOffset);
    }

    IEnumerator TransitionAlpha(float targetAlpha, float transitionTime)
    {
        float diff = Mathf.Abs(_canvasGroup.alpha - targetAlpha);
        float rate = 0;

        while (diff > 0.05f)
        {
            // Speed is capped at 10 alpha units per second, and unscaled time keeps the fade
            // running while timeScale is 0.
            _canvasGroup.alpha = Mathf.SmoothDamp(_canvasGroup.alpha, targetAlpha, ref rate, transitionTime, 10, Time.unscaledDeltaTime);
            diff = Mathf.Abs(_canvasGroup.alpha - targetAlpha);
            yield return null;
        }

        _canvasGroup.alpha = targetAlpha;
    }

    IEnumerator TransitionAlpha(int index, float targetAlpha, float transitionTime)
    {
        float diff = Mathf.Abs(_objectiveIcons[index].color.a - targetAlpha);
        float rate = 0;

        Color temp = _objectiveIcons[index].color;

        while (diff > 0.05f)
        {
            temp.a = Mathf.SmoothDamp(temp.a, targetAlpha, ref rate, transitionTime, 1000, Time.unscaledDeltaTime);
            _objectiveIcons[index].color = temp;
            diff = Mathf.Abs(temp.a - targetAlpha);
            yield return null;
        }

        temp.a = targetAlpha;
        _objectiveIcons[index].color = temp;
    }
    #endregion
}
