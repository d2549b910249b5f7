/*
 * Keeps a mute icon in step with DataManager.muted. Start picks the sprite. ToggleMute asks
 * GameManager to switch the mute state, gives light haptic feedback on iPhone and Android, and
 * reruns Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private Image _image;
    [SerializeField] private Sprite _muteSprite;
    [SerializeField] private Sprite _unmuteSprite;
    #endregion

    #region UnityMethods
    private void Start()
    {
        _image.sprite = DataManager.muted ? _muteSprite : _unmuteSprite;
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Toggles whether the game is muted or unmuted. Updates the UI.
    /// </summary>
    public void ToggleMute()
    {
        GameManager.Instance.ToggleMute();

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            IOSNative.StartHapticFeedback(HapticFeedbackTypes.LIGHT);
        }

        // Rerunning Start re-reads DataManager.muted after the toggle, so the icon shows whatever
        // state ToggleMute left.
        Start();
    }
    #endregion
}
