using System;
using UnityEngine;

/// <summary>
/// A plain serializable class, edited as a field of the owning component. Each method shows exactly
/// one of the four panels, so a new panel must be hidden in every method.
/// </summary>
[Serializable]
public class MainMenuView
{
    #region SerializeFields
    public UIPanel settings;
    public UIPanel credits;
    public UIPanel levelSelection;
    public UIPanel start;
    #endregion

    #region ClassMethods
    /// <summary>
    /// Shows the settings panel, hides all other panels
    /// </summary>
    public void ShowSettings()
    {
        settings.Show();
        credits.Hide();
        levelSelection.Hide();
        start.Hide();
    }

    /// <summary>
    /// Shows the credits panel, hides all other panels
    /// </summary>
    public void ShowCredits()
    {
        settings.Hide();
        credits.Show();
        levelSelection.Hide();
        start.Hide();
    }

    /// <summary>
    /// Shows the level selection panel, hides all other panels
    /// </summary>
    public void ShowLevelSelection()
    {
        settings.Hide();
        credits.Hide();
        levelSelection.Show();
        start.Hide();
    }

    /// <summary>
    /// Shows the start panel, hides all other panels
    /// </summary>
    public void ShowStart()
    {
        settings.Hide();
        credits.Hide();
        levelSelection.Hide();
        start.Show();
    }
    #endregion
}
