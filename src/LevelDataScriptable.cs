/*
 * Overwrites every LevelData when the asset loads: level i gets wayNumber 2i + 5, and star j gets
 * threshold (j + 1) × 1000. Level 2 therefore has 9 ways and, with the default five stars,
 * thresholds 1000 to 5000, replacing any inspector values.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class LevelDataScriptable : ScriptableObject
{
    public List<LevelData> levelDatas = new List<LevelData>();
    void OnEnable()
    {
        for (int i = 0, count = levelDatas.Count; i < count; i++)
        {
            levelDatas[i].wayNumber = i * 2 + 5;
            int starsCount = levelDatas[i].starsPoint.Length;
            int[] starsPoint = levelDatas[i].starsPoint;
            for (int j = 0; j < starsCount; j++)
            {
                starsPoint[j] = (j + 1) * 1000;
            }
        }
    }
}

[System.Serializable]
public class LevelData
{
    public int wayNumber;
    public int[] starsPoint = new int[5];
}
