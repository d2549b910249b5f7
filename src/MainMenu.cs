/*
 * Button-facing wrapper that forwards each call to MainMenuView, which shows one panel and hides
 * the other three.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private MainMenuView _view;
    #endregion

    #region UnityMethods
    public void ShowLevels()
    {
        _view.ShowLevelSelection();
    }

    public void ShowCredits()
    {
        _view.ShowCredits();
    }

    public void ShowSettings()
    {
        _view.ShowSettings();
    }

    public void ShowStart()
    {
        _view.ShowStart();
    }
    #endregion
}
