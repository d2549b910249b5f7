using UnityEngine;

/// <summary>
/// This script will be on the first item at the main menu scene. It stops the cutscene music
/// and loads the first level the first time, otherwise the level selection menu.
/// </summary>

public class MainMenuEnd : MonoBehaviour
{
    #region UnityMethods
    private void Start()
    {
        // GetComponentInParent also checks this object, so cutsceneMusicManger may sit here or on
        // any parent.
        GetComponentInParent<cutsceneMusicManger>().StopCutsceneMusic();
        if(DataManager.firstTime)
        {
            LevelManager.Instance.LoadLevelFromChapter(0,0);
            // The flag is cleared and saved so only the first launch goes straight into level 0 of
            // chapter 0.
            DataManager.firstTime = false;
            DataManager.SaveLevelData();
        }
        else
        {
            LevelManager.Instance.LoadLevelSelectionMenu();
        }
    }
    #endregion
}
