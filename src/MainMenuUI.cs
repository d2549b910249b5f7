/*
 * Runs the main menu scene. Start sizes the canvas and, on first entry, starts the intro
 * animation. Play advances a three-step sequence: skipping the intro, starting the cutscene, then
 * opening level selection. Update maps Escape to closing credits or showing the exit prompt,
 * tracked by _exitMenuFadedIn and GameManager's game state. Canvas-group fades use a SmoothDamp
 * loop in unscaled time.
 */
using UnityEngine;
using System.Collections;


public class MainMenuUI : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private CanvasGroup _fadeInCanvasGroupExitGame;
    [SerializeField] private CanvasGroup _fadeInCanvasGroupMainMenu;
    [SerializeField] private CanvasGroup _fadeOutCanvasGroupCredit;
    [SerializeField] private GameObject tapAnywhere;
    [SerializeField] private Animator _animator;
    [SerializeField] private Animator _cutsceneAnimator;
    [SerializeField] private Animator _playerNCutsceneAnimator;
    

    public bool isAnimationDone ;

    #endregion

    private bool _exitMenuFadedIn;
    private bool firstTime;

    [SerializeField] private Canvas mainCanvas;
    #region UnityMethods
    private void Start()
    {
        // Canvas width is 1080 times the narrower of 16:9 and the window aspect, and height stays
        // 1080. A 2340x1080 screen (about 2.17) gives 1920 wide, while a 2048x1536 screen (about
        // 1.33) gives 1440.
        float targetAspect = 16.0f / 9.0f;

        // determine the game window's current aspect ratio
        float windowAspect = (float)Screen.width / Screen.height;

        // the canvas takes the narrower of the two aspects
        float canvasAspect = Mathf.Min(targetAspect, windowAspect);

        float currentSize = canvasAspect * 1080;

        mainCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(currentSize, 1080);

        
        // justStarted is cleared here, so enabling the intro animator and copying
        // DataManager.firstTime happen only on the first entry; on later entries firstTime stays
        // false.
        if (GameManager.Instance.justStarted)
        {
            _animator.enabled = true;
            GameManager.Instance.justStarted = false;
            firstTime = DataManager.firstTime;
        }
    }

    

    public void Play()
    {
       

        // The first press skips the intro: it shows the menu group, moves the camera, and sets
        // isAnimationDone so later presses take the other branch.
        if(!isAnimationDone)
        {
            
            _animator.enabled = false;
            _fadeInCanvasGroupMainMenu.alpha = 1;
            _fadeInCanvasGroupMainMenu.interactable = true;
            StartCoroutine(TransitionCamera());
            isAnimationDone = true;
        }
        else 
        {
            AnalyticsManager.Instance.TutorialFunelSteps("step01");
            // Every later press logs step01. The second press starts the cutscene and fades out
            // the menu and credits. Once the cutscene object is active, presses leave for level
            // selection only when firstTime is false, and otherwise do nothing here.
            if(!_cutsceneAnimator.gameObject.activeSelf)
            {
                _animator.enabled = false;
                _cutsceneAnimator.gameObject.SetActive(true);
                _playerNCutsceneAnimator.SetTrigger("Following light");
                 StartCoroutine(TransitionAlpha(0, .2f, _fadeInCanvasGroupMainMenu));
                  StartCoroutine(TransitionAlpha(0, .2f, _fadeOutCanvasGroupCredit));
            }
            else if (!firstTime)
            {
                _playerNCutsceneAnimator.gameObject.GetComponent<cutsceneMusicManger>().StopCutsceneMusic();
                LevelManager.Instance.LoadLevelSelectionMenu();
            }
              
        }
        
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // While the exit prompt is showing, Escape is ignored until ChangeAlphaFadeOut clears
            // the flag. In the credits state, Escape closes credits instead of opening the prompt.
            if (!_exitMenuFadedIn)
            {
                if(GameManager.Instance.gameState == GameState.Credit)
                {
                    ChangeAlpha();
                }
                else
                {
                    ChangeAlphaFadeIn();
                    Debug.Log("exit game menu ");
                    _exitMenuFadedIn = true;
                }
                
            }
        }
    }
    public void ChangeAlphaFadeIn()
    {
        _fadeInCanvasGroupExitGame.interactable = true;
        _fadeInCanvasGroupExitGame.blocksRaycasts = true;

        StartCoroutine(TransitionAlpha(1, 0.2f, _fadeInCanvasGroupExitGame));
    }

    public void ChangeAlphaFadeOut()
    {
        _fadeInCanvasGroupExitGame.interactable = false;
        _fadeInCanvasGroupExitGame.blocksRaycasts = false;
        _exitMenuFadedIn = false;
        StartCoroutine(TransitionAlpha(0, .2f, _fadeInCanvasGroupExitGame));
    }

    IEnumerator TransitionAlpha(float targetAlpha, float transitionTime, CanvasGroup canvasGroup)
    {
        float diff = Mathf.Abs(canvasGroup.alpha - targetAlpha);
        float rate = 0;

        // Stops once within 0.05 of the target, then snaps to it exactly; unscaled time lets fades
        // run while timeScale is 0.
        while (diff > 0.05f)
        {
            canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, targetAlpha, ref rate, transitionTime, 10, Time.unscaledDeltaTime);
            diff = Mathf.Abs(canvasGroup.alpha - targetAlpha);
            yield return null;
        }

        canvasGroup.alpha = targetAlpha;
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void ChangeAlpha()
    {
        Debug.Log("ChangeAlpha alpha");

        // Like ShowOrHideCredit, this sets gameState back, so the next Escape opens the exit prompt.
        GameManager.Instance.gameState = GameState.MainMenu;
        _fadeInCanvasGroupMainMenu.interactable = true;
        _fadeInCanvasGroupMainMenu.blocksRaycasts = true;

        _fadeOutCanvasGroupCredit.interactable = false;
        _fadeOutCanvasGroupCredit.blocksRaycasts = false;

        // This variant fades the credits group out and then, if the main menu group is below full
        // alpha, fades it back in.
        StartCoroutine(TransitionAlpha2CanvasGroup(0, 0.2f, _fadeOutCanvasGroupCredit));
    }

    public void CrossPromotion()
    {
        Application.OpenURL("http://www.games-publisher.example");
    }

    IEnumerator TransitionAlpha2CanvasGroup(float targetAlpha, float transitionTime, CanvasGroup canvasGroup)
    {
        float diff = Mathf.Abs(canvasGroup.alpha - targetAlpha);
        float rate = 0;

        while (diff > 0.05f)
        {
            canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, targetAlpha, ref rate, transitionTime, 10, Time.unscaledDeltaTime);
            diff = Mathf.Abs(canvasGroup.alpha - targetAlpha);
            yield return null;
        }
        
        canvasGroup.alpha = targetAlpha;

        if (_fadeInCanvasGroupMainMenu.alpha < 1)
        {
            StartCoroutine(TransitionAlpha(1, 0.2f, _fadeInCanvasGroupMainMenu));
        }
    }

    IEnumerator TransitionCamera()
    {
        // Eases the camera's local y to a fixed target with a 0.2 s smooth time, keeping x and z,
        // then snaps it.
        float diff = Mathf.Abs(Camera.main.transform.localPosition.y - -8.824747f);
        float rate = 0;

        float y = Camera.main.transform.localPosition.y;
        while (diff > 0.05f)
        {
            y = Mathf.SmoothDamp(y, -8.824747f, ref rate, 0.2f, 10000f, Time.unscaledDeltaTime);
            diff = Mathf.Abs(y - -8.824747f);
            Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, y, Camera.main.transform.localPosition.z);
            yield return null;
        }
        y = -8.824747f;
        Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, y, Camera.main.transform.localPosition.z);

        // diff is reused as a countdown: starting at 2, it loses unscaled frame time until it
        // drops to 0.05, giving a wait of about 1.95 s before the tap prompt appears.
        diff = 2f;
        while (diff > 0.05f)
        {
            diff -= Time.unscaledDeltaTime;
            yield return null;
        }

        tapAnywhere.SetActive(true);
    }
    #endregion
}
