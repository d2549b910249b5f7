using System;

/// <summary>
/// The level list items of one chapter, edited as a field of the owning component.
/// </summary>
[Serializable]
public class ChapterList
{
    #region SerializeFields
    public LevelListItem[] levels;
    #endregion

    #region PublicMethods
    public int length => levels.Length;

    /// <summary>
    /// Shows the saved state of the level at the 0-based index.
    /// </summary>
    public void SetLevelData(int index, LevelSaveData data)
    {
        levels[index].UpdateState(data);
    }
    #endregion
}
