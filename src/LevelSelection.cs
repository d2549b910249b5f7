/*
 * On Start, walks every chapter list and every level slot in it, handing each slot the save data
 * LevelManager returns for chapter position i and level position j, both counted from 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelection : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private List<ChapterList> chapters;
    #endregion

    #region UnityMethods
    public void Start()
    {
        for (int i = 0; i < chapters.Count;i++)
        {
            for (int j = 0; j < chapters[i].length; j++)
            {
                Debug.Log("j: " + j + " and i: " + i);
                chapters[i].SetLevelData(j, LevelManager.Instance.GetLevelData(i, j));
            }
        }
    }
    #endregion
}
