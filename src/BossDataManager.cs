/*
 * Indexes BossData entries set in the Inspector by their EBoss id so GetBossData can find them.
 * Awake fills the dictionary and publishes the latest awakened component as Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BossData
{
    public EBoss id;
    public GameObject bossSrc;
    public Sprite bossIcon;    
}

public class BossDataManager : MonoBehaviour
{
    public static BossDataManager Instance;
    public List<BossData> bossDataList = new List<BossData>();

    // Dictionary에 쉽게 찾아갈 수 있도록..
    private Dictionary<EBoss, BossData> bossDataDic = new Dictionary<EBoss, BossData>(new EBossComparer());

    private void Awake()
    {
        Instance = this;

       
        foreach (BossData bossData in bossDataList)
        {
            // When two entries share an id, the first in the list wins and later ones are skipped.
            if (!bossDataDic.ContainsKey(bossData.id))
            { 
                bossDataDic.Add(bossData.id, bossData);
            }
        }
    }    
    
    /// <summary>
    /// id에 해당하는 보스 데이터를 반환한다. 없으면 null
    /// </summary>
    public BossData GetBossData(EBoss id)
    {
        if (bossDataDic.ContainsKey(id) == false)
        {
            return null;
        }

        return bossDataDic[id];
    }
}
