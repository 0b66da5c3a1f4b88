/*
 * On each enable, syncs the AchievementsManager singleton's state and passes its list entries, by
 * index, to the serialized achievement rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class AchievementController : MonoBehaviour
{
    [SerializeField]
    private MainData mainData;
    [SerializeField]
    private List<AchievementItem> achievementItems = new List<AchievementItem>();


    void FetchData()
    {
        AchievementsManager.Instance.SyncAchievementsState();
        List<AchievementItem.AchievementInfo> achievementList = AchievementsManager.Instance.achievementList;
        // Only the shorter list's length is used, so any surplus rows or entries are left as they
        // were.
        int count = Mathf.Min(achievementItems.Count, achievementList.Count);
        for (int i = 0; i < count; i++)
        {
            achievementItems[i].Init(achievementList[i]);
        }
    }

    void OnEnable()
    {
        FetchData();
    }

    void ClearData()
    {
    }

}
