using UnityEngine;

/// <summary>
/// A panel of the menus that is shown or hidden with its own object.
/// </summary>
public class UIPanel : MonoBehaviour
{
    #region PublicMethods
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
