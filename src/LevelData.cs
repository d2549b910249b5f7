using System;
using UnityEngine;

/// <summary>
/// The levels as Resources/Levels.json holds them: the chapters, and the objectives done that
/// chapters 2, 3 and 4 need.
/// </summary>
[Serializable]
public class LevelsData
{
    public int[] chapterRequirements;
    public ChapterData[] chapters;
}

[Serializable]
public class ChapterData
{
    public LevelData[] levels;
}

[Serializable]
public class LevelData
{
    public ObjectiveData[] objectives;
}

[Serializable]
public class ObjectiveData
{
    public string description;
    public string iconName;

    public Sprite icon => Resources.Load<Sprite>(iconName);
}
