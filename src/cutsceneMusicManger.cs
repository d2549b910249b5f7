using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Plays the cutscene's music from the moment it starts until StopCutsceneMusic.
/// </summary>
public class cutsceneMusicManger : MonoBehaviour
{
    #region SerializeFields
    [EventRef]
    public string music;
    #endregion

    private EventInstance _musicInstance;

    #region UnityMethods
    private void Start()
    {
        _musicInstance = RuntimeManager.CreateInstance(music);
        _musicInstance.start();
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Lets the music fade out, then releases it.
    /// </summary>
    public void StopCutsceneMusic()
    {
        _musicInstance.stop(STOP_MODE.ALLOWFADEOUT);
        _musicInstance.release();
    }
    #endregion
}
