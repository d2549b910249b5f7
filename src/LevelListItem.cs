using UnityEngine;
using UnityEngine.UI;

public class LevelListItem : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private ParticleSystem sparkles;
    public int levelIndex;
    public int chapterIndex;

    [SerializeField] private GameObject[] objectiveIdentifier = new GameObject[3];
    #endregion

    #region PublicMethods
    /// <summary>
    /// Updates the state of this level list item
    /// </summary>
    /// <param name="data">The data to update with</param>
    public void UpdateState(LevelSaveData data)
    {
        // Locked levels can't be pressed and show at half alpha.
        canvasGroup.interactable = data.isUnlocked;
        canvasGroup.alpha = data.isUnlocked ? 1f : 0.5f;

        var emission = sparkles.emission;
        // Sparkles start on and each unfinished objective ANDs them off, so they stay on only when
        // all three are done.
        emission.enabled = true;

        for (int i = 0; i < 3; i++)
        {
            // Unfinished objectives show at alpha 100/255, about 0.39.
            objectiveIdentifier[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, data.isObjectiveDone[i] ? 1f : 100f / 255f);
            emission.enabled &= data.isObjectiveDone[i];
        }
    }

    /// <summary>
    /// Called on button presses. Loads the level.
    /// </summary>
    public void OnButtonPress()
    {
        // Inspector indices are 1-based and LevelManager takes 0-based ones. Chapter 2, level 3
        // becomes (1, 2).
        LevelManager.Instance.LoadLevelFromChapter(chapterIndex - 1, levelIndex - 1);
    }
    #endregion
}
