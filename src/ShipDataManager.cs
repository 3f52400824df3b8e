/*
 * Holds the ship configuration for a Unity scene: inspector-filled lists of base, main and sub
 * ship records, plus stat sheets loaded from Resources. Awake publishes the static Instance, loads
 * the sheets through SheetsInit, then copies each list into a dictionary keyed by id so lookups do
 * not scan lists. GetMainData and GetShipBaseData return null for unknown ids, while
 * GetSubShipData falls back to the normal LEVEL_01 record. GetShipSheetData turns a one-based
 * level into a row of the matching sheet. All lookups depend on Awake having run first.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class ShipBaseData
{
    public EShipType id;
    public string shipName;
    public ECombatStyle combatStyle;
    [Header("사용 인구")]
    public int useCount = 1;
    [Header("생산 시간(초 단위)")]
    public int generateTime = 3;
    [Header("언락 필요한 섬 수")]
    public int unlockIslandCount = 2;
}
[System.Serializable]
public class ShipMainData
{
    public EShipMain id;
    /// <summary>
    /// Player-side model prefab. TutorialSceneManager passes this to SpawnShipModel for the player
    /// ship, and enemyModelSrc is the separate prefab slot beside it.
    /// </summary>
    public GameObject modelSrc;
    public GameObject enemyModelSrc;
    public Sprite icon;
    public int cannonCount;
}
[System.Serializable]
public class ShipSubData
{
    public EShipSub id;
    public GameObject modelSrc;
    public GameObject enemyModelSrc;
    public Sprite icon;
    public int cannonCount;
}
public class ShipDataManager : MonoBehaviour
{
    /// <summary>
    /// Static field is null until this component's Awake runs. A later Awake on another instance
    /// would replace it.
    /// </summary>
    public static ShipDataManager Instance;
    [SerializeField]
    private List<ShipMainData> shipMainDataList = new List<ShipMainData>();
    /// <summary>
    /// Filled from shipMainDataList in Awake, and key matching uses the EShipMainComparer passed to
    /// the constructor.
    /// </summary>
    private Dictionary<EShipMain, ShipMainData> shipMainDic = new Dictionary<EShipMain, ShipMainData>(new EShipMainComparer());
    [SerializeField]
    private List<ShipBaseData> shipBaseDataList = new List<ShipBaseData>();
    private Dictionary<EShipType, ShipBaseData> shipBaseDataDic = new Dictionary<EShipType, ShipBaseData>(new EShipTypeComparer());
    [SerializeField]
    private List<ShipSubData> subNormalList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subSplashList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subRapidList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subRepairList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subFishingList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subSucideBombList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subGuideList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subHarpoonList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subMultiList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> subGasList = new List<ShipSubData>();
    [SerializeField]
    private List<ShipSubData> patrolBomberList = new List<ShipSubData>();
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subNormalDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subSplashDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subRapidDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subRepairDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subFishingDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subSucideBombDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subGuideDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subHarpoonDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subMultiDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> subGasDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    [SerializeField]
    private Dictionary<EShipSub, ShipSubData> patrolBomberDic = new Dictionary<EShipSub, ShipSubData>(new EShipSubComparer());
    /// <summary>
    /// Loaded in SheetsInit. Outside code can read it but not replace it.
    /// </summary>
    public SubShipUpgradePrice subShipUpgradePrice { get; private set; }
    public MainUpgradePrice mainUpgradePriceData;
    public EnemyReward enemyReward { get; private set; }
    /// <summary>
    /// Loaded in SheetsInit. GetShipSheetData reads it for the Main, Elite, Bomber and Ghost types.
    /// </summary>
    public MainShipData mainShipData { get; set; }
    /// <summary>
    /// Private stat sheet. SheetsInit loads it and GetShipSheetData reads it, as it does each sheet
    /// below.
    /// </summary>
    private SubCannonShipData cannonShipData { get; set; }
    private SubNormalShipData normalShipData { get; set; }
    private SubRapidShipData rapidShipData { get; set; }
    private SubSucideShipData suicideShipData { get; set; }
    private SubFishShipData fishShipData { get; set; }
    private SubHarpoonShipData harpoonShipData { get; set; }
    private SubGasShipData gasShipData { get; set; }
    private SubRepairShipData repairShipData { get; set; }
    private SubMultiShipData multiShipData { get; set; }
    private SubGuideShipData guideShipData { get; set; }

    // Singleton
    private void Awake()
    {
        // Instance is published before any data loads. Another component's Awake that calls the
        // lookups could still find empty dictionaries, because Unity does not fix Awake order
        // between objects by default.
        Instance = this;
        
        // Sheets load first. The dictionary building below does not use them, so the two steps do
        // not depend on each other.
        SheetsInit();
        // Dictionary.Add throws on a duplicate id. That exception stops Awake, so every dictionary
        // after the failing one stays empty. Ids must therefore be unique within each list.
        foreach (ShipMainData data in shipMainDataList)
        {
            shipMainDic.Add(data.id, data);
        }
        foreach (ShipBaseData data in shipBaseDataList)
        {
            shipBaseDataDic.Add(data.id, data);
        }
        // Each sub list is copied into the dictionary of the same category. Moving an entry to the
        // wrong list changes which ship type finds it.
        foreach (ShipSubData data in subNormalList)
        {
            subNormalDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subSplashList)
        {
            subSplashDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subRapidList)
        {
            subRapidDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subRepairList)
        {
            subRepairDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subFishingList)
        {
            subFishingDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subSucideBombList)
        {
            subSucideBombDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subGuideList)
        {
            subGuideDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subHarpoonList)
        {
            subHarpoonDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subMultiList)
        {
            subMultiDic.Add(data.id, data);
        }
        foreach (ShipSubData data in subGasList)
        {
            subGasDic.Add(data.id, data);
        }
        // patrolBomberList feeds the Bomber case of GetSubShipData.
        foreach (ShipSubData data in patrolBomberList)
        {
            patrolBomberDic.Add(data.id, data);
        }
    }

    /// <summary>
    /// Returns the registered record, or null when the id was not in shipMainDataList.
    /// </summary>
    public ShipMainData GetMainData(EShipMain level)
    {
        if (shipMainDic.ContainsKey(level))
        {
            return shipMainDic[level];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Chooses a dictionary by ship type, then looks up the sub level in it. Types with no case,
    /// such as Main, Elite or Ghost, and levels missing from the chosen dictionary both end with
    /// the normal LEVEL_01 record. For example, (Cannon, LEVEL_03) returns the splash entry for
    /// LEVEL_03 if one exists and otherwise normal LEVEL_01.
    /// </summary>
    public ShipSubData GetSubShipData(EShipType shipType, EShipSub level)
    {
        ShipSubData data = null;
        switch (shipType)
        {
            case EShipType.Normal:
                if (subNormalDic.ContainsKey(level))
                {
                    data = subNormalDic[level];
                }
                break;

            case EShipType.Cannon:
                // The Cannon type reads the splash dictionary. There is no cannon list of its own.
                if (subSplashDic.ContainsKey(level))
                {
                    data = subSplashDic[level];
                }
                break;

            case EShipType.Rapid:
                if (subRapidDic.ContainsKey(level))
                {
                    data = subRapidDic[level];
                }
                break;

            case EShipType.Repair:
                if (subRepairDic.ContainsKey(level))
                {
                    data = subRepairDic[level];
                }
                break;

            case EShipType.Fishing:
                if (subFishingDic.ContainsKey(level))
                {
                    data = subFishingDic[level];
                }
                break;

            case EShipType.SuicideBomb:
                if (subSucideBombDic.ContainsKey(level))
                {
                    data = subSucideBombDic[level];
                }
                break;

            case EShipType.Guide:
                if (subGuideDic.ContainsKey(level))
                {
                    data = subGuideDic[level];
                }
                break;

            case EShipType.Harpoon:
                if (subHarpoonDic.ContainsKey(level))
                {
                    data = subHarpoonDic[level];
                }
                break;

            case EShipType.Multi:
                if (subMultiDic.ContainsKey(level))
                {
                    data = subMultiDic[level];
                }
                break;

            case EShipType.Gas:
                if (subGasDic.ContainsKey(level))
                {
                    data = subGasDic[level];
                }
                break;

            // Bomber reads patrolBomberDic here, although GetShipSheetData reads Bomber stats from
            // the main ship sheet.
            case EShipType.Bomber:
                if (patrolBomberDic.ContainsKey(level))
                {
                    data = patrolBomberDic[level];
                }
                break;
        }
        // Fallback for every miss. The indexer throws KeyNotFoundException if subNormalList has no
        // LEVEL_01 entry, so that entry must always exist.
        if (data == null)
        {
            data = subNormalDic[EShipSub.LEVEL_01];
        }
        return data;
    }

    /// <summary>
    /// Returns null when shipBaseDataList had no entry for the type.
    /// </summary>
    public ShipBaseData GetShipBaseData(EShipType shipType)
    {
        if (shipBaseDataDic.ContainsKey(shipType))
        {
            return shipBaseDataDic[shipType];
        }
        return null;
    }

    /// <summary>
    /// Resources.Load paths are relative to a Resources folder. It returns null when an asset is
    /// missing or of another type. A null sheet surfaces only later, as a NullReferenceException
    /// when GetShipSheetData reads that type.
    /// </summary>
    private void SheetsInit()
    {
        mainShipData = Resources.Load<MainShipData>("Data/MainShipData");
        cannonShipData = Resources.Load<SubCannonShipData>("Data/SubCannonShipData");
        normalShipData = Resources.Load<SubNormalShipData>("Data/SubNormalShipData");
        rapidShipData = Resources.Load<SubRapidShipData>("Data/SubRapidShipData");
        suicideShipData = Resources.Load<SubSucideShipData>("Data/SubSucideShipData");
        fishShipData = Resources.Load<SubFishShipData>("Data/SubFishShipData");
        harpoonShipData = Resources.Load<SubHarpoonShipData>("Data/SubHarpoonShipData");
        gasShipData = Resources.Load<SubGasShipData>("Data/SubGasShipData");
        repairShipData = Resources.Load<SubRepairShipData>("Data/SubRepairShipData");
        multiShipData = Resources.Load<SubMultiShipData>("Data/SubMultiShipData");
        guideShipData = Resources.Load<SubGuideShipData>("Data/SubGuideShipData");
        subShipUpgradePrice = Resources.Load<SubShipUpgradePrice>("Data/SubShipUpgradePrice");
        enemyReward = Resources.Load<EnemyReward>("Data/EnemyReward");
    }

    /// <summary>
    /// The level is one-based. It is shifted to a zero-based row and clamped to 0..999, so level 0
    /// or below reads row 0 and level 5 reads row 4. A row past the end of the sheet's dataArray
    /// throws. Types with no case return the new SheetData untouched.
    /// </summary>
    public SheetData GetShipSheetData(EShipType shipType, int level)
    {
        SheetData sd = new SheetData();
        level = Mathf.Clamp(level - 1, 0, 999);
        switch (shipType)
        {
            // These four types share the main ship sheet. Their enemyAttack is copied from the
            // row's Attack, because this sheet is not read for a separate enemy attack column.
            case EShipType.Main:
            case EShipType.Elite:
            case EShipType.Bomber:
            case EShipType.Ghost:
                sd.attack = mainShipData.dataArray[level].Attack;
                sd.health = mainShipData.dataArray[level].Health;
                sd.level = mainShipData.dataArray[level].Level;
                sd.fireCoolTime = mainShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = mainShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = mainShipData.dataArray[level].Attack;
                break;

            case EShipType.Normal:
                sd.attack = normalShipData.dataArray[level].Attack;
                sd.health = normalShipData.dataArray[level].Health;
                sd.level = normalShipData.dataArray[level].Level;
                sd.fireCoolTime = normalShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = normalShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = normalShipData.dataArray[level].Enemyattack;
                break;

            case EShipType.Cannon:
                sd.attack = cannonShipData.dataArray[level].Attack;
                sd.health = cannonShipData.dataArray[level].Health;
                sd.level = cannonShipData.dataArray[level].Level;
                sd.fireCoolTime = cannonShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = cannonShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = cannonShipData.dataArray[level].Enemyattack;
                break;

            case EShipType.Rapid:
                sd.attack = rapidShipData.dataArray[level].Attack;
                sd.health = rapidShipData.dataArray[level].Health;
                sd.level = rapidShipData.dataArray[level].Level;
                sd.fireCoolTime = rapidShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = rapidShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = rapidShipData.dataArray[level].Enemyattack;
                break;

            // No fire cool time is read for this type, so fireCoolTime keeps whatever the
            // SheetData constructor left.
            case EShipType.SuicideBomb:
                sd.attack = suicideShipData.dataArray[level].Attack;
                sd.health = suicideShipData.dataArray[level].Health;
                sd.level = suicideShipData.dataArray[level].Level;
                sd.enemyHealth = suicideShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = suicideShipData.dataArray[level].Enemyattack;
                break;

            // Only attack, health and level are filled for Fishing. Repair and Harpoon below are
            // handled the same way, and their other fields stay at their constructed values.
            case EShipType.Fishing:
                sd.attack = fishShipData.dataArray[level].Attack;
                sd.health = fishShipData.dataArray[level].Health;
                sd.level = fishShipData.dataArray[level].Level;
                break;

            case EShipType.Gas:
                sd.attack = gasShipData.dataArray[level].Attack;
                sd.health = gasShipData.dataArray[level].Health;
                sd.level = gasShipData.dataArray[level].Level;
                sd.fireCoolTime = gasShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = gasShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = gasShipData.dataArray[level].Enemyattack;
                break;

            case EShipType.Repair:
                sd.attack = repairShipData.dataArray[level].Attack;
                sd.health = repairShipData.dataArray[level].Health;
                sd.level = repairShipData.dataArray[level].Level;
                break;

            case EShipType.Multi:
                sd.attack = multiShipData.dataArray[level].Attack;
                sd.health = multiShipData.dataArray[level].Health;
                sd.level = multiShipData.dataArray[level].Level;
                sd.fireCoolTime = multiShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = multiShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = multiShipData.dataArray[level].Enemyattack;
                break;
            case EShipType.Harpoon:
                sd.attack = harpoonShipData.dataArray[level].Attack;
                sd.health = harpoonShipData.dataArray[level].Health;
                sd.level = harpoonShipData.dataArray[level].Level;
                break;

            case EShipType.Guide:
                sd.attack = guideShipData.dataArray[level].Attack;
                sd.health = guideShipData.dataArray[level].Health;
                sd.level = guideShipData.dataArray[level].Level;
                sd.fireCoolTime = guideShipData.dataArray[level].Firecooltime;
                sd.enemyHealth = guideShipData.dataArray[level].Enemyhealth;
                sd.enemyAttack = guideShipData.dataArray[level].Enemyattack;
                break;
        }
        return sd;
    }
}
