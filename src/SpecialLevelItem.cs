using UnityEngine;

public class SpecialLevelItem : MonoBehaviour
{
    #region SerializeFields
    public int chapterIndex;
    #endregion

    #region PublicMethods
    /// <summary>
    /// Loads the level attached to this item.
    /// </summary>
    public void OnButtonPress()
    {
        // chapterIndex is 1-based, so chapter 1 calls LoadChapterEnd(0).
        LevelManager.Instance.LoadChapterEnd(chapterIndex - 1);
    }
    #endregion
}
