using System;

/// <summary>
/// The saved progress of one level.
/// </summary>
[Serializable]
public class LevelSaveData
{
    #region Fields
    public bool isUnlocked;
    public bool isCompleted;
    public bool[] isObjectiveDone = new bool[3];
    #endregion
}
