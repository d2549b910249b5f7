/*
 * Fade asks the level manager to load the level selection menu. TransitionAlpha eases a canvas
 * group's alpha by SmoothDamp on unscaled time and sets it exactly within 0.05. Then, if the
 * level-and-credit group is still below 1, it starts again to fade that group in over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fadelinn : MonoBehaviour {
  [SerializeField] private CanvasGroup _canvasGroupLinnImage;
  [SerializeField] private CanvasGroup _levelAndCredit;

  public void Fade() {
    LevelManager.Instance.LoadLevelSelectionMenu();
  }

  private IEnumerator TransitionAlpha(
    float targetAlpha, float transitionTime, CanvasGroup canvasGroup) {
    float diff = Mathf.Abs(canvasGroup.alpha - targetAlpha);
    float rate = 0;
    while (diff > .05f) {
      canvasGroup.alpha = Mathf.SmoothDamp(
        canvasGroup.alpha,
        targetAlpha,
        ref rate,
        transitionTime,
        10f,
        Time.unscaledDeltaTime);
      diff = Mathf.Abs(canvasGroup.alpha - targetAlpha);
      yield return null;
    }

    canvasGroup.alpha = targetAlpha;

    if (_levelAndCredit.alpha < 1) {
      StartCoroutine(TransitionAlpha(1, 0.2f, _levelAndCredit));
    }
  }
}
