/*
 * Pulses an Image's alpha between 0 and 1 indefinitely. Each frame Update lerps toward
 * _targetAlpha by twice deltaTime of the remaining gap. Within 0.05 it sets the target exactly and
 * flips it with |target - 1|, so with the target starting at 0 the first pass fades out and the
 * next fades in.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInAndOut : MonoBehaviour {
  public Image sprite;
  private float _targetAlpha;
  [SerializeField] private float _startTime;
  private float _diff;
  private float _rate;

  // Use this for initialization
  void Start() {
    _diff = Mathf.Abs(sprite.color.a - _targetAlpha);
    _rate = 0;
  }

  // Update is called once per frame
  void Update() {
    if (_diff > .05f) {
      var alpha = Mathf.Lerp(
        sprite.color.a,
        _targetAlpha,
        Time.deltaTime * 2f);
      sprite.color = new Color(
        sprite.color.r,
        sprite.color.g,
        sprite.color.b,
        alpha);
      _diff = Mathf.Abs(alpha - _targetAlpha);
      Debug.Log(alpha + "dif" + _diff + "rate" + _rate);
    }
    else {
      sprite.color = new Color(
        sprite.color.r,
        sprite.color.g,
        sprite.color.b,
        _targetAlpha);
      _targetAlpha = Mathf.Abs(_targetAlpha - 1);
      _diff = Mathf.Abs(sprite.color.a - _targetAlpha);
    }
  }
}
