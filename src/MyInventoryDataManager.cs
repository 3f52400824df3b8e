/*
 * Keeps the player's owned ships, sailors and formations in one MyInventoryData object, mirrored
 * into lookup dictionaries, and stores it as JSON under one shared key in ObscuredPrefs, Google
 * cloud storage and the iCloud key-value store. Awake makes the first instance the singleton and
 * loads local data, creating a starter inventory if none exists; Start then hooks the cloud load
 * and save callbacks. Each load path rebuilds the dictionaries, re-fetches each sailor's baseData
 * from SailorDataManager, fills in missing sailor types and formations, and recalculates the
 * summed sailor abilities. Methods that change the inventory update the dictionary and the list
 * together and save right away.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using SA.iOS.Foundation;

#region Json My Inventory Data

/// <summary>
/// Root object that JsonUtility serializes; its three lists are the persisted state, and the
/// manager's dictionaries are rebuilt from them on each load.
/// </summary>
[System.Serializable]
public class MyInventoryData
{
    public List<MyShipInventory> myShipDataList = new List<MyShipInventory>();
    public List<MySailorInventory> mySailorDataList = new List<MySailorInventory>();
    public List<MyFormationData> myFormationList = new List<MyFormationData>();
}

/// <summary>
/// One owned ship; each of the three array slots holds a sailor id and a line index, and AddNewShip
/// writes -1 where nothing is assigned.
/// </summary>
[System.Serializable]
public class MyShipInventory
{
    /// <summary>
    /// Random id from AddNewShip that is unique among owned ships; it is the key of myShipDataDic.
    /// </summary>
    public int id;
    public EShipType shipType;
    public int[] equipSailerId = new int[3];
    public int[] lineIndex = new int[3];
    public int[] lineTempIndex = new int[3];
}

/// <summary>
/// Per-sailor progress record; after any load there is one for every ESailor below COUNT. haveCount
/// grows through AddSailor and is spent by UpgradeSailor.
/// </summary>
[System.Serializable]
public class MySailorInventory
{
    public ESailor sailorType;
    public ESailorStatus status;
    /// <summary>
    /// Overwritten from SailorDataManager on every load in the manager, so grade and ability type
    /// come from the current sailor tables rather than from the saved JSON.
    /// </summary>
    public SailorBaseData baseData;
    public bool isNew;
    /// <summary>
    /// Set to true only by UpgradeSailor in this code; AbilityRefresh skips sailors where it is
    /// false.
    /// </summary>
    public bool isHave;
    public int level = 0;
    public int haveCount = 0;
    public long exploreStartTick;
    public long exploreEndTick;
    public int exploreGrade;
    /// <summary>
    /// Number of copies the next upgrade uses, chosen by grade and then by current level; for
    /// example, an aClass sailor at level 2 needs 6. A level outside 0 to 4, or a grade not listed,
    /// gives 0.
    /// </summary>
    public int NextNeedCount
    {
        get
        {
            int needCount = 0;
            var grade = this.baseData.grade;
            switch (grade)
            {
                case EGrade.sClass:
                    // Skill_SubshipUnLimit sailors use their own table: 2 copies at level 0, then
                    // 5 for each of levels 1 to 4.
                    if ((this.baseData.abilityType == ESailorAbility.Skill_SubshipUnLimit) || (this.baseData.abilityType == ESailorAbility.Skill_SubshipUnLimit))
                    {
                        switch (this.level)
                        {
                            case 0: needCount = 2; break;
                            case 1: needCount = 5; break;
                            case 2: needCount = 5; break;
                            case 3: needCount = 5; break;
                            case 4: needCount = 5; break;
                        }
                    }
                    else
                    {
                        // Other sClass sailors need odd counts that rise by 2 per level: 1, 3, 5,
                        // 7, 9.
                        switch (this.level)
                        {
                            case 0: needCount = 1; break;
                            case 1: needCount = 3; break;
                            case 2: needCount = 5; break;
                            case 3: needCount = 7; break;
                            case 4: needCount = 9; break;
                        }
                    }

                    break;
                // aClass needs 2 × (level + 1), so level 4 needs 10.
                case EGrade.aClass:
                    switch (this.level)
                    {
                        case 0: needCount = 2; break;
                        case 1: needCount = 4; break;
                        case 2: needCount = 6; break;
                        case 3: needCount = 8; break;
                        case 4: needCount = 10; break;
                    }

                    break;
                // bClass needs 3 × (level + 1), so level 2 needs 9.
                case EGrade.bClass:
                    switch (this.level)
                    {
                        case 0: needCount = 3; break;
                        case 1: needCount = 6; break;
                        case 2: needCount = 9; break;
                        case 3: needCount = 12; break;
                        case 4: needCount = 15; break;
                    }

                    break;
                // cClass needs 5 × (level + 1), so level 3 needs 20.
                case EGrade.cClass:
                    switch (this.level)
                    {
                        case 0: needCount = 5; break;
                        case 1: needCount = 10; break;
                        case 2: needCount = 15; break;
                        case 3: needCount = 20; break;
                        case 4: needCount = 25; break;
                    }

                    break;
            }

            return needCount;
        }
    }

    /// <summary>
    /// Reads the row for the current level from the CrewUpgradePrice asset and returns the column
    /// for the sailor's grade; the asset is loaded through Resources on every access.
    /// </summary>
    public long UpgradePrice
    {
        get
        {
            var data = Resources.Load<CrewUpgradePrice>("Data/CrewUpgradePrice");
            // Clamping keeps high levels on the last row: with 5 rows, level 7 uses index 4. A
            // negative level uses row 0.
            int index = Mathf.Clamp(level, 0, data.dataArray.Length - 1);
            long price = 0;
            switch (baseData.grade)
            {
                case EGrade.aClass: price = data.dataArray[index].Ranka; break;
                case EGrade.bClass: price = data.dataArray[index].Rankb; break;
                case EGrade.cClass: price = data.dataArray[index].Rankc; break;
                case EGrade.sClass: price = data.dataArray[index].Ranks; break;
            }

            return price;
        }
    }
}

/// <summary>
/// Point split for one formation; the manager creates three of these when the saved list is empty.
/// </summary>
[System.Serializable]
public class MyFormationData
{
    public int attackPoint;
    public int healthPoint;
    public int speedPoint;

    /// <summary>
    /// Sum of the three allocations; for example, 2 + 3 + 1 gives 6.
    /// </summary>
    public int UseTotalPoint => attackPoint + healthPoint + speedPoint;
}
#endregion

public class MyInventoryDataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys its own GameObject, so this keeps
    /// pointing at the first one.
    /// </summary>
    public static MyInventoryDataManager Instance;
    public MyInventoryData myData;
    /// <summary>
    /// Id-to-ship lookup over the same objects held in myData.myShipDataList; the two must change
    /// together, as they do in AddNewShip and RemoveShip.
    /// </summary>
    public Dictionary<int, MyShipInventory> myShipDataDic = new Dictionary<int, MyShipInventory>();
    /// <summary>
    /// One record per sailor type, built with ESailorComparer and sharing objects with
    /// myData.mySailorDataList, so an edit here also changes what SaveData writes.
    /// </summary>
    public Dictionary<ESailor, MySailorInventory> mySailorDataDic = new Dictionary<ESailor, MySailorInventory>(new ESailorComparer());
    /// <summary>
    /// Maps an inventory record to the ship spawned for it. Keys compare by object reference, and
    /// this map is never saved.
    /// </summary>
    Dictionary<MyShipInventory, ShipBase> myShips = new Dictionary<MyShipInventory, ShipBase>();

    /// <summary>
    /// Summed bonuses from owned sailors; only AbilityRefresh sets them.
    /// </summary>
    public float AbilityAttack { get; private set; }
    public float AbilityCoolTime { get; private set; }
    public float AbilityAcceleration { get; private set; }
    public float AbilityRotation { get; private set; }

    /// <summary>
    /// Raised after AddSailor has saved, so listeners see the updated counts.
    /// </summary>
    public System.Action AddCrewAction;
    public System.Action UpgradeCrewAction;
    /// <summary>
    /// The same key is used for the local ObscuredPrefs copy and for both cloud stores.
    /// </summary>
    private const string MYINVENTORY = "INVENTORY";
    /// <summary>
    /// Exclusive upper bound for random ship ids.
    /// </summary>
    private const int MAX_ID = 1000000;

    /// <summary>
    /// Builds a new list from the spawned ships on each access, so callers can change it without
    /// touching the map.
    /// </summary>
    public List<ShipBase> SpawnShipList
    {
        get { return myShips.Values.ToList(); }
    }
    
    /// <summary>
    /// The first instance becomes the singleton and loads local data at once, so the inventory is
    /// filled before this object's Start subscribes to cloud callbacks.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            LoadData();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// GoogleCloudManager and ICloudManager instances must exist by this point. The handlers are
    /// added here and are never removed in this class.
    /// </summary>
    private void Start()
    {
        GoogleCloudManager.Instance.loadAction += GoogleCloudLoad;
        GoogleCloudManager.Instance.saveAction += GoogleCloudSave;
        ICloudManager.Instance.loadAction += ICloudLoad;
        ICloudManager.Instance.saveAction += ICloudSave;
        
    }

    /// <summary>
    /// Writes the whole inventory as JSON to Google cloud storage; it does nothing while myData is
    /// null.
    /// </summary>
    void GoogleCloudSave()
    {
        if (myData == null)
        {
            Debug.Log("myData is Null");
            return;
        }
        
        string json = JsonUtility.ToJson(myData);
        GoogleCloudManager.Instance.SetString(MYINVENTORY, json);
    }
    /// <summary>
    /// When a cloud copy exists, it replaces the local inventory, gets the same repairs as
    /// LoadData, is saved locally and has its abilities refreshed. With no cloud copy, the current
    /// local data is simply saved again.
    /// </summary>
    void GoogleCloudLoad()
    {
        var cloudData = GoogleCloudManager.Instance.GetString(MYINVENTORY, "");
        if (!string.IsNullOrEmpty(cloudData))
        {
            // The dictionaries are cleared first because they still hold objects from the previous
            // myData, which the parsed data replaces.
            mySailorDataDic.Clear();
            myShipDataDic.Clear();
            myData = JsonUtility.FromJson<MyInventoryData>(cloudData);

            //배 데이터 옮기기
            for (int i = 0; i < myData.myShipDataList.Count; i++)
            {
                // If two ships share an id, the dictionary keeps the first one, but both stay in
                // the list.
                if (!myShipDataDic.ContainsKey(myData.myShipDataList[i].id))
                {
                    myShipDataDic.Add(myData.myShipDataList[i].id, myData.myShipDataList[i]);
                }
            }

            //선원 데이터 옮기기
            for (int i = 0; i < myData.mySailorDataList.Count; i++)
            {
                // baseData is attached before indexing so that NextNeedCount, UpgradePrice and
                // AbilityRefresh read current grade and ability data.
                myData.mySailorDataList[i].baseData = SailorDataManager.Instance.GetSailorBaseData(myData.mySailorDataList[i].sailorType);
                if (!mySailorDataDic.ContainsKey(myData.mySailorDataList[i].sailorType))
                {
                    mySailorDataDic.Add(myData.mySailorDataList[i].sailorType, myData.mySailorDataList[i]);
                }
            }

            //선원데이터 비어있으면 새로 만들기.
            for (int i = 0; i < (int)ESailor.COUNT; i++)
            {
                // Any sailor type below COUNT that the saved data lacks gets an unowned level-0
                // record in both the dictionary and the list.
                var sailor = (ESailor) i;
                if (!mySailorDataDic.ContainsKey(sailor))
                {
                    var mySailor = new MySailorInventory();
                    mySailor.baseData = SailorDataManager.Instance.GetSailorBaseData(sailor);
                    mySailor.isHave = false;
                    mySailor.haveCount = 0;
                    mySailor.level = 0;
                    mySailor.sailorType = sailor;
                    mySailorDataDic.Add(sailor, mySailor);
                    if (!myData.mySailorDataList.Contains(mySailor))
                    {
                        myData.mySailorDataList.Add(mySailor);
                    }
                }
            }
            //포메이션 데이터 없을 경우 생성
            if (myData.myFormationList.Count <= 0)
            {
                // Three empty formations are created only when the saved list is empty; a
                // non-empty list is kept as it is.
                for (int i = 0; i < 3; i++)
                {
                    myData.myFormationList.Add(new MyFormationData());
                }
            }
            // Saves locally so that the next LoadData starts from the data just taken from the
            // cloud.
            SaveData();
            AbilityRefresh();

        }
        else
        {
            SaveData();
        }
    }

    /// <summary>
    /// Writes the same JSON as the local save to the iCloud key-value store under the shared key.
    /// </summary>
    private void ICloudSave()
    {
        if (myData == null)
        {
            Debug.Log("myData is Null");
            return;
        }
        
        string json = JsonUtility.ToJson(myData);
        ISN_NSUbiquitousKeyValueStore.SetString(MYINVENTORY, json);
        
        
        
    }
    /// <summary>
    /// Follows GoogleCloudLoad step for step, but reads from the iCloud key-value store.
    /// </summary>
    private void ICloudLoad()
    {
        var cloudData = ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(MYINVENTORY).StringValue;
        // An empty or missing string leaves the local inventory unchanged apart from a local save.
        if (!string.IsNullOrEmpty(cloudData))
        {
            mySailorDataDic.Clear();
            myShipDataDic.Clear();
            myData = JsonUtility.FromJson<MyInventoryData>(cloudData);

            //배 데이터 옮기기
            for (int i = 0; i < myData.myShipDataList.Count; i++)
            {
                if (!myShipDataDic.ContainsKey(myData.myShipDataList[i].id))
                {
                    myShipDataDic.Add(myData.myShipDataList[i].id, myData.myShipDataList[i]);
                }
            }

            //선원 데이터 옮기기
            for (int i = 0; i < myData.mySailorDataList.Count; i++)
            {
                myData.mySailorDataList[i].baseData = SailorDataManager.Instance.GetSailorBaseData(myData.mySailorDataList[i].sailorType);
                if (!mySailorDataDic.ContainsKey(myData.mySailorDataList[i].sailorType))
                {
                    mySailorDataDic.Add(myData.mySailorDataList[i].sailorType, myData.mySailorDataList[i]);
                }
            }

            //선원데이터 비어있으면 새로 만들기.
            for (int i = 0; i < (int)ESailor.COUNT; i++)
            {
                var sailor = (ESailor) i;
                if (!mySailorDataDic.ContainsKey(sailor))
                {
                    var mySailor = new MySailorInventory();
                    mySailor.baseData = SailorDataManager.Instance.GetSailorBaseData(sailor);
                    mySailor.isHave = false;
                    mySailor.haveCount = 0;
                    mySailor.level = 0;
                    mySailor.sailorType = sailor;
                    mySailorDataDic.Add(sailor, mySailor);
                    if (!myData.mySailorDataList.Contains(mySailor))
                    {
                        myData.mySailorDataList.Add(mySailor);
                    }
                }
            }
            //포메이션 데이터 없을 경우 생성
            if (myData.myFormationList.Count <= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    myData.myFormationList.Add(new MyFormationData());
                }
            }
            SaveData();
            AbilityRefresh();

        }
        else
        {
            SaveData();
        }
    }

    /// <summary>
    /// 내 인벤토리 전체 저장 및 불러오기
    /// </summary>
    /// 
    public void SaveData()
    {
        if (myData == null)
        {
            Debug.Log("myData is Null");
            return;
        }
        
        // Serializes myData with JsonUtility, writes it to ObscuredPrefs under the shared key,
        // then calls Save to write the prefs out now.
        string json = JsonUtility.ToJson(myData);
        ObscuredPrefs.SetString(MYINVENTORY, json);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Unlike the cloud loads, this does not clear the dictionaries; in this class it runs only
    /// from Awake, while they are still empty.
    /// </summary>
    public void LoadData()
    {
        string json = ObscuredPrefs.GetString(MYINVENTORY);
        if (!string.IsNullOrEmpty(json))
        {
            myData = JsonUtility.FromJson<MyInventoryData>(json);

            //배 데이터 옮기기
            for (int i = 0; i < myData.myShipDataList.Count; i++)
            {
                if (!myShipDataDic.ContainsKey(myData.myShipDataList[i].id))
                {
                    myShipDataDic.Add(myData.myShipDataList[i].id, myData.myShipDataList[i]);
                }
            }

            //선원 데이터 옮기기
            for (int i = 0; i < myData.mySailorDataList.Count; i++)
            {
                myData.mySailorDataList[i].baseData = SailorDataManager.Instance.GetSailorBaseData(myData.mySailorDataList[i].sailorType);
                if (!mySailorDataDic.ContainsKey(myData.mySailorDataList[i].sailorType))
                {
                    mySailorDataDic.Add(myData.mySailorDataList[i].sailorType, myData.mySailorDataList[i]);
                }
            }

            //선원데이터 비어있으면 새로 만들기.
            for (int i = 0; i < (int)ESailor.COUNT; i++)
            {
                var sailor = (ESailor) i;
                if (!mySailorDataDic.ContainsKey(sailor))
                {
                    var mySailor = new MySailorInventory();
                    mySailor.baseData = SailorDataManager.Instance.GetSailorBaseData(sailor);
                    mySailor.isHave = false;
                    mySailor.haveCount = 0;
                    mySailor.level = 0;
                    mySailor.sailorType = sailor;
                    mySailorDataDic.Add(sailor, mySailor);
                    if (!myData.mySailorDataList.Contains(mySailor))
                    {
                        myData.mySailorDataList.Add(mySailor);
                    }
                }
            }
            //포메이션 데이터 없을 경우 생성
            if (myData.myFormationList.Count <= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    myData.myFormationList.Add(new MyFormationData());
                }
            }
        }
        else
        {
            // First run: builds a fresh inventory with an unowned record for every sailor type,
            // three formations and one Normal ship placed automatically on lines, then saves it.
            myData = new MyInventoryData();
            myData.myShipDataList = new List<MyShipInventory>();
            myData.mySailorDataList = new List<MySailorInventory>();
            myData.myFormationList = new List<MyFormationData>();
            for (int i = 0; i < (int) ESailor.COUNT; i++)
            {
                //아직 보유하지 않은 선원 모두 추가
                var mySailor = new MySailorInventory();
                mySailor.baseData = SailorDataManager.Instance.GetSailorBaseData((ESailor) i);
                mySailor.isHave = false;
                mySailor.haveCount = 0;
                mySailor.level = 0;
                mySailor.sailorType = (ESailor) i;
                mySailorDataDic.Add((ESailor) i, mySailor);
                myData.mySailorDataList.Add(mySailor);
            }

            for (int i = 0; i < 3; i++)
            {
                //포메이션 3개 추가
                myData.myFormationList.Add(new MyFormationData());
            }

            //인벤토리는 최초 실행시 일반 선박 1척은 소유하고 시작
            AddNewShip(EShipType.Normal, true);
            //새로 만들었으니 저장.
            SaveData();
        }
        
        // Runs on both paths so the ability totals match the loaded or newly created data.
        AbilityRefresh();
    }

    /// <summary>
    /// 보유한 선원들의 스킬 적용 수치 다시 계산
    /// </summary>
    public void AbilityRefresh()
    {
        // Resets the four totals, then adds GetAbilityValue for each owned sailor to the total for
        // its ability type; other ability types and the boatswain_s_inappp sailor add nothing. For
        // example, owned aClass ATTACK sailors at levels 2 and 5 give AbilityAttack 3 + 5 = 8.
        AbilityAttack = 0;
        AbilityCoolTime = 0;
        AbilityAcceleration = 0;
        AbilityRotation = 0;
        foreach (var item in mySailorDataDic.Values)
        {
            if (item.isHave && item.baseData.id != ESailor.boatswain_s_inappp)
            {
                switch (item.baseData.abilityType)
                {
                    case ESailorAbility.ATTACK:
                        AbilityAttack += GetAbilityValue(item.baseData.abilityType, item.baseData.grade, item.level);
                        break;
                    case ESailorAbility.COOLTIME:
                        AbilityCoolTime += GetAbilityValue(item.baseData.abilityType, item.baseData.grade, item.level);
                        break;
                    case ESailorAbility.ACCELERATION:
                        AbilityAcceleration += GetAbilityValue(item.baseData.abilityType, item.baseData.grade, item.level);
                        break;
                    case ESailorAbility.ROTATION:
                        AbilityRotation += GetAbilityValue(item.baseData.abilityType, item.baseData.grade, item.level);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the bonus by grade and level in a table that is the same for all four ability
    /// types: levels 1 to 5 give aClass 2.5, 3, 3.5, 4, 5; bClass 1.5 to 3; cClass 1 to 2; sClass 4
    /// to 8. Level 0, levels above 5 and any other ability type give 0.
    /// </summary>
    public float GetAbilityValue(ESailorAbility abilityType, EGrade grade, int level)
    {
        float value = 0;
        // Level 0 is a sailor that has never been upgraded, since only UpgradeSailor raises the
        // level.
        if (level == 0)
        {
            return 0;
        }

        switch (abilityType)
        {
            case ESailorAbility.ATTACK:
                switch (grade)
                {
                    case EGrade.aClass:
                        
                        switch (level)
                        {
                            case 1: value = 2.5f;
                                break;
                            case 2: value =  3;
                                break;
                            case 3: value =  3.5f;
                                break;
                            case 4: value =  4;
                                break;
                            case 5: value =  5;
                                break;
                        }
                        break;

                    case EGrade.bClass:
                        switch (level)
                        {
                            case 1: value =  1.5f;
                                break;
                            case 2: value =  1.8f;
                                break;
                            case 3: value =  2.1f;
                                break;
                            case 4: value =  2.4f;
                                break;
                            case 5: value =  3;
                                break;
                        }
                        break;

                    case EGrade.cClass:
                        switch (level)
                        {
                            case 1: value =  1;
                                break;
                            case 2: value =  1.2f;
                                break;
                            case 3: value =  1.4f;
                                break;
                            case 4: value =  1.6f;
                                break;
                            case 5: value =  2;
                                break;
                        }
                        break;

                    case EGrade.sClass:
                        switch (level)
                        {
                            case 1: value =  4;
                                break;
                            case 2: value =  4.8f;
                                break;
                            case 3: value =  5.6f;
                                break;
                            case 4: value =  6.4f;
                                break;
                            case 5: value =  8;
                                break;
                        }

                        break;
                }

                break;
            case ESailorAbility.COOLTIME:
                switch (grade)
                {
                    case EGrade.aClass:
                        switch (level)
                        {
                            case 1: value =  2.5f;
                                break;
                            case 2: value =  3;
                                break;
                            case 3: value =  3.5f;
                                break;
                            case 4: value =  4;
                                break;
                            case 5: value =  5;
                                break;
                        }
                        break;

                    case EGrade.bClass:
                        switch (level)
                        {
                            case 1: value =  1.5f;
                                break;
                            case 2: value =  1.8f;
                                break;
                            case 3: value =  2.1f;
                                break;
                            case 4: value =  2.4f;
                                break;
                            case 5: value =  3;
                                break;
                        }
                        break;

                    case EGrade.cClass:
                        switch (level)
                        {
                            case 1: value =  1;
                                break;
                            case 2: value =  1.2f;
                                break;
                            case 3: value =  1.4f;
                                break;
                            case 4: value =  1.6f;
                                break;
                            case 5: value =  2;
                                break;
                        }
                        break;

                    case EGrade.sClass:
                        switch (level)
                        {
                            case 1: value =  4;
                                break;
                            case 2: value =  4.8f;
                                break;
                            case 3: value =  5.6f;
                                break;
                            case 4: value =  6.4f;
                                break;
                            case 5: value =  8;
                                break;
                        }
                        break;
                }

                break;
            case ESailorAbility.ACCELERATION:
                switch (grade)
                {
                    case EGrade.aClass:
                        switch (level)
                        {
                            case 1: value =  2.5f;
                                break;
                            case 2: value =  3;
                                break;
                            case 3: value =  3.5f;
                                break;
                            case 4: value =  4;
                                break;
                            case 5: value =  5;
                                break;
                        }
                        break;

                    case EGrade.bClass:
                        switch (level)
                        {
                            case 1: value =  1.5f;
                                break;
                            case 2: value =  1.8f;
                                break;
                            case 3: value =  2.1f;
                                break;
                            case 4: value =  2.4f;
                                break;
                            case 5: value =  3;
                                break;
                        }
                        break;

                    case EGrade.cClass:
                        switch (level)
                        {
                            case 1: value =  1;
                                break;
                            case 2: value =  1.2f;
                                break;
                            case 3: value =  1.4f;
                                break;
                            case 4: value =  1.6f;
                                break;
                            case 5: value =  2;
                                break;
                        }
                        break;

                    case EGrade.sClass:
                        switch (level)
                        {
                            case 1: value =  4;
                                break;
                            case 2: value =  4.8f;
                                break;
                            case 3: value =  5.6f;
                                break;
                            case 4: value =  6.4f;
                                break;
                            case 5: value =  8;
                                break;
                        }
                        break;
                }

                break;
            case ESailorAbility.ROTATION:
                switch (grade)
                {
                    case EGrade.aClass:
                        switch (level)
                        {
                            case 1: value =  2.5f;
                                break;
                            case 2: value =  3;
                                break;
                            case 3: value =  3.5f;
                                break;
                            case 4: value =  4;
                                break;
                            case 5: value =  5;
                                break;
                        }
                        break;

                    case EGrade.bClass:
                        switch (level)
                        {
                            case 1: value =  1.5f;
                                break;
                            case 2: value =  1.8f;
                                break;
                            case 3: value =  2.1f;
                                break;
                            case 4: value =  2.4f;
                                break;
                            case 5: value =  3;
                                break;
                        }
                        break;

                    case EGrade.cClass:
                        switch (level)
                        {
                            case 1: value =  1;
                                break;
                            case 2: value =  1.2f;
                                break;
                            case 3: value =  1.4f;
                                break;
                            case 4: value =  1.6f;
                                break;
                            case 5: value =  2;
                                break;
                        }
                        break;

                    case EGrade.sClass:
                        switch (level)
                        {
                            case 1: value =  4;
                                break;
                            case 2: value =  4.8f;
                                break;
                            case 3: value =  5.6f;
                                break;
                            case 4: value =  6.4f;
                                break;
                            case 5: value =  8;
                                break;
                        }
                        break;
                }

                break;
        }

        return value;
    }

    /// <summary>
    /// 선박 구매시에 인벤토리에 추가 및 저장
    /// </summary>
    /// <param name="shipType"></param>
    public MyShipInventory AddNewShip(EShipType shipType, bool autoEquip = false)
    {
        // Creates a ship with a random unused id and no sailors, adds it to both the dictionary
        // and the list, saves and returns it. With autoEquip, each of the three slots takes the
        // lowest line index that no owned ship uses in that slot.
        var newShip = new MyShipInventory();

        // Draws again until the id is free; Random.Range with int arguments excludes MAX_ID, so
        // ids run from 0 to 999999.
        int newId = Random.Range(0, MAX_ID);
        while (myShipDataDic.ContainsKey(newId))
        {
            newId = Random.Range(0, MAX_ID);
        }

        newShip.id = newId;
        newShip.shipType = shipType;

        List<int> lineList = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            newShip.equipSailerId[i] = -1;
            if (!autoEquip)
            {
                newShip.lineIndex[i] = -1;
            }
            else
            {
                //라인 자동 배치 일 경우 라인을 사용 중이지 않는 index 찾아오기
                for (int j = 0; j < ConstValue.Line_Max; j++)
                {
                    lineList.Add(j);
                }

                foreach (var item in myShipDataDic)
                {
                    if (lineList.Contains(item.Value.lineIndex[i]))
                    {
                        lineList.Remove(item.Value.lineIndex[i]);
                    }
                }

                // Returning here means the ship is neither registered nor saved, and any slots
                // already filled in this call are dropped with it.
                if (lineList.Count <= 0)
                {
                    return null;
                }
                
                newShip.lineIndex[i] = lineList[0];
                // lineTempIndex is set only on the auto path; otherwise it keeps its default of 0.
                newShip.lineTempIndex[i] = lineList[0]; 
                // Cleared so that the next slot rebuilds the full candidate range.
                lineList.Clear();
            }
        }
        myShipDataDic.Add(newShip.id, newShip);
        myData.myShipDataList.Add(newShip);
        SaveData();
        return newShip;
    }

    /// <summary>
    /// Adds count copies of a sailor and flags it as new, creating the record if the type is
    /// unknown, then saves and raises AddCrewAction. It leaves isHave and level unchanged; those
    /// change only in UpgradeSailor.
    /// </summary>
    public void AddSailor(ESailor sailor, int count)
    {
        SailorDataManager.Instance.HaveCheck(sailor);
        if (mySailorDataDic.ContainsKey(sailor))
        {
            var data = mySailorDataDic[sailor];
            data.haveCount += count;
            data.isNew = true;
            // Points each list slot whose baseData id matches at the dictionary's record, so
            // SaveData writes the new count.
            for (int i = 0; i < myData.mySailorDataList.Count; i++)
            {
                if (myData.mySailorDataList[i].baseData.id == sailor)
                {
                    myData.mySailorDataList[i] = data;
                }
            }
        }
        else
        {
            // Reached only for a type missing from the dictionary; after any load, every type
            // below COUNT already has a record.
            var data = new MySailorInventory();
            data.status = ESailorStatus.OnCall;
            data.sailorType = sailor;
            data.haveCount = count;
            data.isNew = true;
            data.baseData = SailorDataManager.Instance.GetSailorBaseData(sailor);
            mySailorDataDic.Add(sailor, data);
            myData.mySailorDataList.Add(data);
        }

        SaveData();
        AddCrewAction?.Invoke();
    }

    /// <summary>
    /// Spends NextNeedCount copies and raises the level by one, marking the sailor as owned on its
    /// first upgrade. It then refreshes abilities, saves, raises UpgradeCrewAction and plays the
    /// upgrade sound. It returns false only for an unknown sailor type.
    /// </summary>
    public bool UpgradeSailor(ESailor key)
    {
        if (mySailorDataDic.ContainsKey(key))
        {
            var data = mySailorDataDic[key];
            if (!data.isHave)
            {
                data.isHave = true;
            }
            // The cost is read before the level goes up, so it is the cost of the current level.
            // For example, an aClass sailor at level 1 with 5 copies spends 4, keeps 1 and reaches
            // level 2.
            data.haveCount -= data.NextNeedCount;
            data.level += 1;
            for (int i = 0; i < myData.mySailorDataList.Count; i++)
            {
                if (myData.mySailorDataList[i].baseData.id == key)
                {
                    myData.mySailorDataList[i] = data;
                }
            }
            // The refresh runs before the callback so that UpgradeCrewAction listeners see the new
            // ability totals.
            AbilityRefresh();
            SaveData();
            
            UpgradeCrewAction?.Invoke();
            
            AudioManager.Instance.PlaySFX("ui_upgrade");
            return true;
        }
        else
        {
            Debug.Log("Dont Have Weapon");
            return false;
        }
    }

    /// <summary>
    /// 배 판매시 사용. 인벤토리에서 제거
    /// </summary>
    /// <param name="id"></param>
    public void RemoveShip(int id)
    {
        // Removes the same object from both the list and the dictionary; an unknown id changes
        // nothing but still triggers a save.
        if (myShipDataDic.ContainsKey(id))
        {
            myData.myShipDataList.Remove(myShipDataDic[id]);
            myShipDataDic.Remove(id);
        }

        SaveData();
    }

    public MySailorInventory GetMySailorData(ESailor key)
    {
        // Returns null for a type with no record.
        if (mySailorDataDic.ContainsKey(key))
        {
            return mySailorDataDic[key];
        }

        return null;
    }

    public MyShipInventory GetMyShipData(int id)
    {
        // Returns null for an unknown id.
        if (myShipDataDic.ContainsKey(id))
        {
            return myShipDataDic[id];
        }

        return null;
    }

    public void AddSubShip(ShipBase ship)
    {
        // A second ship registered for the same record is ignored, so the first spawned ship stays
        // mapped.
        if (!myShips.ContainsKey(ship.InvenShipData))
        {
            myShips.Add(ship.InvenShipData, ship);
        }
    }

    public ShipBase GetShipBaseData(MyShipInventory key)
    {
        // Returns null when no ship has been spawned for this record.
        if (myShips.ContainsKey(key))
        {
            return myShips[key];
        }

        return null;
    }
    
    public void SpawnShipClear()
    {
        // Destroys the GameObject of each spawned ship and empties the map; Unity's null check
        // skips ships already destroyed elsewhere.
        var list = myShips.Values.ToList();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                Destroy(list[i].gameObject);
            }
        }
        myShips.Clear();
    }
}
