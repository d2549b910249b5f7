using System;
using UnityEngine;

/// <summary>
/// This script use for restart current scene
/// </summary>
[Obsolete("Use InGameMenu instead", true)]
public class ReplayLevel : MonoBehaviour
{
    #region UnityMethods
    public void onClick()
    {
        // Reloads the current scene by index. The obsolete attribute makes any code reference a
        // compile error.
        Application.LoadLevel(Application.loadedLevel);
    }
    #endregion
}
