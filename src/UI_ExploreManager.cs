/*
 * Keeps one ExploreTimeData per exploring sailor and fires each entry's callback from Update once
 * its time runs out. RefreshExplore feeds in sailors with Explore status, using the span between
 * their saved start and end ticks as the duration. Explore restores the remaining time from
 * CoolTimeManager under a per-sailor key and ignores sailors that already have an entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ExploreManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static UI_ExploreManager Instance;
    public Dictionary<ESailor, ExploreTimeData> coolTimeData = new Dictionary<ESailor, ExploreTimeData>();

    /// <summary>
    /// Filled with the sailor's enum name to build its CoolTimeManager key.
    /// </summary>
    private string sailorKey = "SailorExplore_{0}";
    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        RefreshExplore();
    }
    /// <summary>
    /// Puts every exploring sailor that has no timer yet on its saved cooldown, at start and after
    /// GoExplore. When a timer ends, the check popup opens for that sailor.
    /// </summary>
    public void RefreshExplore()
    {
        foreach (var sailor in MyInventoryDataManager.Instance.myData.mySailorDataList)
        {
            if (sailor.status != ESailorStatus.Explore) continue;
            // Example: saved start and end ticks ten minutes apart give a duration of 600.
            Explore(sailor, (int)System.TimeSpan.FromTicks(sailor.exploreEndTick - sailor.exploreStartTick).TotalSeconds, () =>
            {
                UI_Manager.Instance.ui_mainGame.ui_exploreCheckPopupManager.gameObject.SetActive(true);
                UI_Manager.Instance.ui_mainGame.ui_exploreCheckPopupManager.SetCrewData(sailor);
            }, out ExploreTimeData outData);
        }
    }
    // Update is called once per frame
    void Update () {
		foreach(var item in coolTimeData)
        {
            if(item.Value.LeftTimeRatio <= 0)
            {
                // The callback keeps firing every frame while the ratio stays at 0.
                item.Value.unityAction();
            }
        }
    }
    public void Explore(MySailorInventory sailorData, int generateTime, UnityEngine.Events.UnityAction generateCallBack, out ExploreTimeData outData)
    {
        // Stays null when the sailor already has an entry.
        outData = null;
        string key = string.Format(sailorKey, sailorData.sailorType.ToString());
        if (!coolTimeData.ContainsKey(sailorData.sailorType))
        {
            ExploreTimeData timeData = new ExploreTimeData();

            if (CoolTimeManager.HaveKey(key))
            {
                var leftTime = CoolTimeManager.GetLeftCoolTime(key);
                // An expired cooldown is deleted, and its ticks are left at 0. The same happens
                // when no key exists. LeftTimeRatio is then 0, so the callback fires on the next
                // Update.
                if (leftTime.TotalSeconds < 0)
                {
                    CoolTimeManager.DeleteCoolTime(key);
                }
                else
                {
                    timeData.startTicks = (System.DateTime.Now - leftTime).Ticks;
                    timeData.endTicks = (System.DateTime.Now + leftTime).Ticks;
                }
            }

            timeData.durationTime = generateTime;
            timeData.unityAction = generateCallBack;
            outData = timeData;
            coolTimeData.Add(sailorData.sailorType, timeData);
        }
    }
}
