using UnityEngine;

/// <summary>
/// The player's particles: one particle system per chapter.
/// </summary>
public class PlayerVFX : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private ParticleSystem[] _chapterParticles = new ParticleSystem[4];
    #endregion

    #region PublicMethods
    /// <summary>
    /// Only the current chapter's particle system emits.
    /// </summary>
    public void SetParticles()
    {
        for (int i = 0; i < _chapterParticles.Length; i++)
        {
            var emission = _chapterParticles[i].emission;
            emission.enabled = i == LevelManager.Instance.currentChapter - 1;
        }
    }
    #endregion
}
