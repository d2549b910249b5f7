/*
 * Swaps between two canvas groups for the credits screen. ChangeAlpha records Credit or MainMenu
 * as the game state, which MainMenuUI's Escape handling reads. It then makes the fade-in group
 * interactive and the fade-out group inert, fades the latter to 0 and, once that finishes, fades
 * the former up to 1.
 */
using System.Collections;
using UnityEngine;

public class ShowOrHideCredit : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private CanvasGroup _fadeInCanvasGroup;
    [SerializeField] private CanvasGroup _fadeOutCanvasGroup;
    #endregion

    #region PublicMethods
    public void ChangeAlpha(bool showCredit)
    {
        if(showCredit)
        {
            GameManager.Instance.gameState = GameState.Credit;
        }
        else
        {
            GameManager.Instance.gameState = GameState.MainMenu;
        }

        Debug.Log("ChangeAlpha alpha");

        _fadeInCanvasGroup.interactable = true;
        _fadeInCanvasGroup.blocksRaycasts = true;

        _fadeOutCanvasGroup.interactable = false;
        _fadeOutCanvasGroup.blocksRaycasts = false;

        StartCoroutine(TransitionAlpha(0, 0.2f, _fadeOutCanvasGroup));
    }
    #endregion

    #region CoroutineMethods
    IEnumerator TransitionAlpha(float targetAlpha, float transitionTime, CanvasGroup canvasGroup)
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

        // The chained call brings alpha to 1 and then finds this check false, so the chain ends
        // after one fade-in.
        if (_fadeInCanvasGroup.alpha < 1)
        {
            StartCoroutine(TransitionAlpha(1, 0.2f, _fadeInCanvasGroup));
        }
    }
    #endregion
}
