/*
 * Keeps the player's saved state in one component that survives scene loads. That state is a
 * serializable MyData object plus many separate ObscuredPrefs entries for flags, ships, islands,
 * doors and bosses. SaveData writes MyData as one Base64 BinaryFormatter string under the MyData
 * key, and LoadData reads it back once, in the first Awake. GoogleCloudSave/Load and
 * ICloudSave/Load copy that string and the separate per-item keys to and from the two cloud
 * stores, and Start registers them as callbacks. AddMoney changes the real balance in myData at
 * once, while a coroutine for each currency moves the SHOW* display values toward it.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// Only one instance is kept: the first component to run Awake claims sInstance, and any later one
/// destroys its own GameObject.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    #region 충전기 중복실행 문제
    /// <summary>
    /// Assigned at the end of the first Awake; Awake tests it to tell the first instance from
    /// duplicates.
    /// </summary>
    private static PlayerInfo sInstance;
    public static PlayerInfo Instance
    {
        get
        {
            if (sInstance == null)
            {
                // AddComponent runs Awake before it returns. At that point sInstance is still
                // null, so Awake loads the data and assigns itself. The assignment here then
                // stores the same object.
                sInstance = new GameObject("@PlayerInfo").AddComponent<PlayerInfo>();
                DontDestroyOnLoad(sInstance.gameObject);
            }
            return sInstance;
        }
    }
    #endregion
    /// <summary>
    /// When set on the first instance, Awake wipes every ObscuredPrefs entry before LoadData runs,
    /// so LoadData takes the new-player branch.
    /// </summary>
    public bool dataDelete;
    /// <summary>
    /// Persisted as a whole by SaveData, so every field must stay serializable by BinaryFormatter.
    /// </summary>
    public MyData myData;
    private const string MYDATA = "MyData";

    /// <summary>
    /// Display copies of the balances. They are not saved and can lag behind myData while
    /// MoneyCoroutine animates them.
    /// </summary>
    public long SHOWGOLD { get; set; }
    public long SHOWFISH { get; set; }
    public long SHOWWOOD { get; set; }
    public long SHOWIRON { get; set; }
    public long SHOWDIAMOND { get; set; }

    //SNS 링크
    public string facebookURL { get; private set; }
    public string youtubeURL { get; private set; }

    /// <summary>
    /// Starts at 3 and is raised by the island-clear thresholds in ConstValue. For example, a clear
    /// count at or above island_clear_5 but below island_clear_6 gives 5. A count below
    /// island_clear_4 keeps 3.
    /// </summary>
    public int MaxSubShipCount
    {
        get
        {
            int defaultCount = 3;
            int islandClearCount = Instance.ClearIslandCount;
            if (islandClearCount >= ConstValue.island_clear_4 && islandClearCount < ConstValue.island_clear_5)
            {
                defaultCount = 4;
            }
            else if (islandClearCount >= ConstValue.island_clear_5 && islandClearCount < ConstValue.island_clear_6)
            {
                defaultCount = 5;
            }
            else if (islandClearCount >= ConstValue.island_clear_6 && islandClearCount < ConstValue.island_clear_7)
            {
                defaultCount = 6;
            }
            else if (islandClearCount >= ConstValue.island_clear_7)
            {
                defaultCount = 7;
            }

            int skillCount = 0;
            // Only the first sailor in skill_subshipUnLimit is checked. An empty list, or a sailor
            // that is not owned, adds nothing.
            var skillList = SailorDataManager.Instance.skill_subshipUnLimit;
            if (skillList.Count > 0)
            {
                MySailorInventory mySailorData = MyInventoryDataManager.Instance.GetMySailorData(skillList[0]);
                if (mySailorData.isHave)
                {
                    // Level 1 adds 1 and level 2 adds 2; any other level adds 0. So 5 from islands
                    // plus an owned level-2 sailor returns 7.
                    switch (mySailorData.level)
                    {
                        case 1:
                            skillCount = 1;
                            break;
                        case 2:
                            skillCount = 2;
                            break;
                    }
                }
            }

            return defaultCount + skillCount;
        }
    }

    /// <summary>
    /// Read from the main-ship sheet row for the current mainShipLevel, so it changes as soon as
    /// that level changes.
    /// </summary>
    public int PlayerShipHpMax { get { return ShipDataManager.Instance.GetShipSheetData(EShipType.Main, Instance.myData.mainShipLevel).health; } }

    /// <summary>
    /// Adds the useCount from the base data of each ship in myShipDataDic, then adds
    /// reserveShipCount.
    /// </summary>
    public int UseShipCount
    {
        get
        {
            int usedCount = 0;
            foreach (var item in MyInventoryDataManager.Instance.myShipDataDic)
            {
                ShipBaseData baseData = ShipDataManager.Instance.GetShipBaseData(item.Value.shipType);
                usedCount += baseData.useCount;
            }
            usedCount += myData.reserveShipCount;
            return usedCount;
        }
    }
    private void Awake()
    {
        if (sInstance == null)
        {
            // The wipe must run before LoadData, or the old blob would be loaded anyway.
            if (dataDelete)
            {
                Debug.Log("삭제완료");
                ObscuredPrefs.DeleteAll();
            }
            DontDestroyOnLoad(gameObject);
            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // LoadData must come first, because the SHOW copies and the date checks below read
            // myData.
            LoadData();

            //돈일 잠시 값을 저장시켜주기
            SHOWGOLD = myData.gold;
            SHOWFISH = myData.fish;
            SHOWWOOD = myData.wood;
            SHOWIRON = myData.iron;
            SHOWDIAMOND = myData.diamond;

            facebookURL = "https://social.example/gamestudio";
            youtubeURL = "https://video.example/channel/gamestudio";
            sInstance = this;

            //접속달이 없다면 접속달과 날짜를 현재달과 날짜로 업데이트 해준다 (이벤트 초기화 목적)
            if (myData.lastConnectedMonth == 0)
            {
                // A month of 0 means no visit date was ever stored, as with a new MyData, so the
                // date is stamped and today's pack is made buyable.
                myData.lastConnectedMonth = DateTime.Now.Month;
                myData.lastConnectedDay = DateTime.Now.Day;
                myData.isTodayPackCanBuy = true;
            }
            //접속달이 있다면 현재 달과 다른지 체크해준다(같은달이면 이벤트, 상점 등이 계속 진행되어야 하기 때문)
            else
            {
                // A different day resets the today-pack state. The month check below matters only
                // when the day number matches but the month differs: a last visit on the 5th of
                // one month and a launch on the 5th of another still reset.
                if (myData.lastConnectedDay != DateTime.Now.Day)
                {
                    myData.isTodayPackCanBuy = true;
                    myData.isRefreshTodayPack = false;
                    myData.todayPackRefreshCount = 0;
                }
                else if (myData.lastConnectedMonth != DateTime.Now.Month)
                {
                    //접속달이 현재달과 같지 않다면 안깔끔하게 정리됐던 오늘의 특가 관련 변수 초기화 (소형,중형,대형팩과 달리 과금화면에 따로 표시되지 않기 때문)
                    myData.isTodayPackCanBuy = true;
                    myData.isRefreshTodayPack = false;
                    myData.todayPackRefreshCount = 0;
                }
                // The current month and day are recorded in both of these branches.
                myData.lastConnectedMonth = DateTime.Now.Month;
                myData.lastConnectedDay = DateTime.Now.Day;
            }
            // Persists the date stamp and any reset flags right away.
            SaveData();
        }
        else
            Destroy(gameObject);
    }
    /// <summary>
    /// Fills the ship list that CheckSubShip walks, in this order, so CheckSubShip finds no ships
    /// before Start has run. It also subscribes the save and load handlers to both cloud managers,
    /// which decide when to invoke them.
    /// </summary>
    private void Start()
    {
        spawnShipType.Add(EShipType.Normal);
        spawnShipType.Add(EShipType.Rapid);
        spawnShipType.Add(EShipType.Cannon);
        spawnShipType.Add(EShipType.Gas);
        spawnShipType.Add(EShipType.Guide);
        spawnShipType.Add(EShipType.Multi);

        GoogleCloudManager.Instance.loadAction += GoogleCloudLoad;
        GoogleCloudManager.Instance.saveAction += GoogleCloudSave;
        ICloudManager.Instance.loadAction += ICloudLoad;
        ICloudManager.Instance.saveAction += ICloudSave;
    }
    /// <summary>
    /// Pushes the local state to the GoogleCloudManager store: the MyData blob, door flags, flags,
    /// sub-ships, boss clears and patrol cooldowns.
    /// </summary>
    private void GoogleCloudSave()
    {
        #region myData저장
        var myDataBinary = new BinaryFormatter();
        var myDataStream = new MemoryStream();
        myDataBinary.Serialize(myDataStream, myData);
        // Base64 turns the binary stream into text, because the cloud store is written with
        // SetString.
        GoogleCloudManager.Instance.SetString(MYDATA, Convert.ToBase64String(myDataStream.GetBuffer()));
        #endregion
        #region 섬 클리어 문
        // Cube 1 is fixed, with islands 1 to 6 and doors 0 to 3, giving 24 keys. For example,
        // island 3 and door 2 give "Cube1_Island_3_Door_2", the same key GetIsClearDoor reads
        // locally.
        for (int i = 1; i <= 6; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var key = string.Format(worldDoorClear, 1, i, j);//큐브 1번은 고정값이다
                bool value = GetIsClearDoor(1, i, j);
                GoogleCloudManager.Instance.SetBool(key, value);
            }
        }
        #endregion
        #region flag저장
        // For each flag in FlagManager's list, the ownership bool and the ad count are copied
        // under the same keys used in ObscuredPrefs.
        foreach (var flag in FlagManager.Instance.flagList)
        {
            var haveFlagKey = string.Format(flagKey, flag.id);
            var adsKey = string.Format(flagAdsKey, flag.id);
            GoogleCloudManager.Instance.SetBool(haveFlagKey, IsHaveFlag(flag.id));
            GoogleCloudManager.Instance.SetInt(adsKey, GetFlagAdsCount(flag.id));
        }
        #endregion
        #region 서브함선 저장
        // Covers EShipType values 1 through 13 cast from int, so value 0 is never synced. Keys
        // take the form "Ship_" plus the enum name plus "_IsHave" or "_Level".
        for (int i = 1; i < 14; i++)
        {
            var haveShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + haveKey;
            var levelShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + levelKey;
            GoogleCloudManager.Instance.SetBool(haveShipKey, IsHaveSubShip((EShipType)i));
            GoogleCloudManager.Instance.SetInt(levelShipKey, GetShipLevel((EShipType)i));
        }
        #endregion
        #region 월드 보스,포트롤 쿨타임 저장
        // Boss keys are used unchanged in the cloud. Each patrol cooldown is read locally from
        // COOLTIME_{patrolKey} but stored in the cloud under the bare patrolKey, with an empty
        // string when none is set.
        for (int i = 1; i <= 6; i++)
        {
            var worldData = GameManager.Instance.worldMaker.GetWorldData(1, i);
            //보스몬스터 key 저장
            foreach (var boss in worldData.bossStatusList)
            {
                GoogleCloudManager.Instance.SetBool(boss.bossKey, GetIsClearBoss(boss.bossKey));
            }
            //복시 몬스터 저장
            foreach (var patrol in worldData.patrolStatusList)
            {
                var cooltimeKey = string.Format(COOLTIMEKEY, patrol.patrolKey);
                GoogleCloudManager.Instance.SetString(patrol.patrolKey, ObscuredPrefs.GetString(cooltimeKey, ""));
            }
        }
        #endregion
    }
    /// <summary>
    /// Overwrites local state with the cloud copy. If the cloud has no MyData blob, the local
    /// myData is kept and simply saved again.
    /// </summary>
    private void GoogleCloudLoad()
    {
        #region myData로드
        string savedMyData = GoogleCloudManager.Instance.GetString(MYDATA, "");
        if (!string.IsNullOrEmpty(savedMyData))
        {
            var binary = new BinaryFormatter();
            var stream = new MemoryStream(Convert.FromBase64String(savedMyData));
            myData = (MyData)binary.Deserialize(stream);
            // Data loaded from the cloud gets a main ship level of at least 10, so a stored 3
            // becomes 10. LoadData only lifts a 0 to 1.
            if (myData.mainShipLevel < 10)
                myData.mainShipLevel = 10;

            // Saves before the SHOW values are refreshed, so the local prefs hold the cloud copy
            // even if a later step throws.
            SaveData();
            SHOWDIAMOND = myData.diamond;
            SHOWGOLD = myData.gold;
            SHOWFISH = myData.fish;
            SHOWWOOD = myData.wood;
            SHOWIRON = myData.iron;
        }
        else
            SaveData();
        #endregion
        #region 섬 클리어 문
        for (int i = 1; i <= 6; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var key = string.Format(worldDoorClear, 1, i, j);//큐브 1번은 고정값이다
                // A door key missing from the cloud reads as false, and SetClearDoor then writes
                // false. A door cleared locally becomes uncleared when the cloud lacks it.
                bool value = GoogleCloudManager.Instance.GetBool(key, false);
                SetClearDoor(1, i, j, value);
            }
        }
        #endregion
        #region flag로드
        foreach (var flag in FlagManager.Instance.flagList)
        {
            var haveFlagKey = string.Format(flagKey, flag.id);
            var adsKey = string.Format(flagAdsKey, flag.id);

            bool haveValue = GoogleCloudManager.Instance.GetBool(haveFlagKey, false);
            int flagAdsCount = GoogleCloudManager.Instance.GetInt(adsKey, 0);
            // BuyFlag with false removes ownership, so the cloud value replaces the local one in
            // both directions.
            BuyFlag(flag.id, haveValue);
            SetFlagAdsCount(flag.id, flagAdsCount);
        }
        #endregion
        #region 서브함선 로드
        for (int i = 1; i < 14; i++)
        {
            var haveShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + haveKey;
            var levelShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + levelKey;
            bool savedHaveValue = GoogleCloudManager.Instance.GetBool(haveShipKey, false);
            // A ship missing from the cloud is written as level 0 and not owned, while
            // GetShipLevel's own default for a missing key is 1.
            int savedLevelValue = GoogleCloudManager.Instance.GetInt(levelShipKey, 0);
            SetShipLevel((EShipType)i, savedLevelValue);
            BuySubShip((EShipType)i, savedHaveValue);
        }
        #endregion
        #region 월드 보스,포트롤 쿨타임 로드
        for (int i = 1; i <= 6; i++)
        {
            var worldData = GameManager.Instance.worldMaker.GetWorldData(1, i);
            //보스몬스터 key 로드
            foreach (var boss in worldData.bossStatusList)
            {
                bool savedValue = GoogleCloudManager.Instance.GetBool(boss.bossKey, false);
                SetClearBoss(boss.bossKey, savedValue);
            }
            //복시 몬스터 로드
            foreach (var patrol in worldData.patrolStatusList)
            {
                var cooltimeKey = string.Format(COOLTIMEKEY, patrol.patrolKey);
                // A missing cooldown in the cloud is written locally as an empty string under
                // COOLTIME_{patrolKey}.
                var savedValue = GoogleCloudManager.Instance.GetString(patrol.patrolKey, "");
                ObscuredPrefs.SetString(cooltimeKey, savedValue);
            }
        }
        #endregion
    }
    /// <summary>
    /// Mirrors GoogleCloudSave with the same keys and loops, but writes to
    /// ISN_NSUbiquitousKeyValueStore.
    /// </summary>
    private void ICloudSave()
    {
        #region myData저장
        var myDataBinary = new BinaryFormatter();
        var myDataStream = new MemoryStream();
        myDataBinary.Serialize(myDataStream, myData);
        SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetString(MYDATA, Convert.ToBase64String(myDataStream.GetBuffer()));
        #endregion
        #region 섬 클리어 문
        for (int i = 1; i <= 6; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var key = string.Format(worldDoorClear, 1, i, j);//큐브 1번은 고정값이다
                bool value = GetIsClearDoor(1, i, j);
                SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetBool(key, value);
            }
        }
        #endregion
        #region flag저장
        foreach (var flag in FlagManager.Instance.flagList)
        {

            var haveFlagKey = string.Format(flagKey, flag.id);
            var adsKey = string.Format(flagAdsKey, flag.id);
            SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetBool(haveFlagKey, IsHaveFlag(flag.id));
            SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetInt(adsKey, GetFlagAdsCount(flag.id));
        }
        #endregion
        #region 서브함선 저장
        for (int i = 1; i < 14; i++)
        {
            var haveShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + haveKey;
            var levelShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + levelKey;
            SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetBool(haveShipKey, IsHaveSubShip((EShipType)i));
            SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetInt(levelShipKey, GetShipLevel((EShipType)i));
        }
        #endregion
        #region 월드 보스,포트롤 쿨타임 저장
        for (int i = 1; i <= 6; i++)
        {
            var worldData = GameManager.Instance.worldMaker.GetWorldData(1, i);
            //보스몬스터 key 저장
            foreach (var boss in worldData.bossStatusList)
            {
                SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetBool(boss.bossKey, GetIsClearBoss(boss.bossKey));
            }
            //복시 몬스터 저장
            foreach (var patrol in worldData.patrolStatusList)
            {
                var cooltimeKey = string.Format(COOLTIMEKEY, patrol.patrolKey);
                SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.SetString(patrol.patrolKey, ObscuredPrefs.GetString(cooltimeKey, ""));
            }
        }
        #endregion
    }
    /// <summary>
    /// Mirrors GoogleCloudLoad, but reads each key through KeyValueStoreObjectForKey and its
    /// BoolValue, IntValue or StringValue. What a missing key yields depends on that object, not on
    /// defaults given here.
    /// </summary>
    private void ICloudLoad()
    {
        #region myData로드
        string savedMyData = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(MYDATA).StringValue;
        if (!string.IsNullOrEmpty(savedMyData))
        {
            var binary = new BinaryFormatter();
            var stream = new MemoryStream(Convert.FromBase64String(savedMyData));
            myData = (MyData)binary.Deserialize(stream);
            // Lifts the main ship level to at least 10, the same as the other cloud load.
            if (myData.mainShipLevel < 10)
                myData.mainShipLevel = 10;

            SaveData();
            SHOWDIAMOND = myData.diamond;
            SHOWGOLD = myData.gold;
            SHOWFISH = myData.fish;
            SHOWWOOD = myData.wood;
            SHOWIRON = myData.iron;
        }
        else
            SaveData();
        #endregion
        #region 섬 클리어 문
        for (int i = 1; i <= 6; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var key = string.Format(worldDoorClear, 1, i, j);//큐브 1번은 고정값이다
                var savedValue = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(key);
                SetClearDoor(1, i, j, savedValue.BoolValue);
            }
        }
        #endregion
        #region flag로드
        foreach (var flag in FlagManager.Instance.flagList)
        {
            var haveFlagKey = string.Format(flagKey, flag.id);
            var adsKey = string.Format(flagAdsKey, flag.id);

            SA.iOS.Foundation.ISN_NSKeyValueObject haveValue = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(haveFlagKey);
            SA.iOS.Foundation.ISN_NSKeyValueObject flagAdsCount = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(adsKey);
            BuyFlag(flag.id, haveValue.BoolValue);
            SetFlagAdsCount(flag.id, flagAdsCount.IntValue);
        }
        #endregion
        #region 서브함선 로드
        for (int i = 1; i < 14; i++)
        {
            var haveShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + haveKey;
            var levelShipKey = string.Format(shipKey, ((EShipType)i).ToString()) + levelKey;
            SA.iOS.Foundation.ISN_NSKeyValueObject savedHaveValue = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(haveShipKey);
            SA.iOS.Foundation.ISN_NSKeyValueObject savedLevelValue = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(levelShipKey);
            SetShipLevel((EShipType)i, savedLevelValue.IntValue);
            BuySubShip((EShipType)i, savedHaveValue.BoolValue);
        }
        #endregion
        #region 월드 보스,포트롤 쿨타임 로드
        for (int i = 1; i <= 6; i++)
        {
            var worldData = GameManager.Instance.worldMaker.GetWorldData(1, i);
            //보스몬스터 key 로드
            foreach (var boss in worldData.bossStatusList)
            {
                SA.iOS.Foundation.ISN_NSKeyValueObject savedValue = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(boss.bossKey);
                SetClearBoss(boss.bossKey, savedValue.BoolValue);
            }
            //복시 몬스터 로드
            foreach (var patrol in worldData.patrolStatusList)
            {
                var cooltimeKey = string.Format(COOLTIMEKEY, patrol.patrolKey);
                var savedValue = SA.iOS.Foundation.ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey(patrol.patrolKey);
                ObscuredPrefs.SetString(cooltimeKey, savedValue.StringValue);
            }
        }
        #endregion
    }
    /// <summary>
    /// Deserializes MyData from ObscuredPrefs if a blob exists; otherwise it builds a new player
    /// and saves at once.
    /// </summary>
    private void LoadData()
    {
        string savedMyData = ObscuredPrefs.GetString(MYDATA);
        if (!string.IsNullOrEmpty(savedMyData))
        {
            var binary = new BinaryFormatter();
            var stream = new MemoryStream(Convert.FromBase64String(savedMyData));
            myData = (MyData)binary.Deserialize(stream);
            // A stored main ship level of 0 is raised to 1. Any other value is kept.
            if (myData.mainShipLevel == 0) myData.mainShipLevel = 1;

        }
        else
        {
            // The new-player defaults are main ship level 10, 5000 gold, 50 diamonds and a
            // destination of -1. The player also gets the Normal and Rapid ships, flag 0, island 0
            // marked cleared, and a started cooldown on reward box slot 0.
            myData = new MyData();
            myData.mainShipLevel = 10;
            myData.gold = 5000;
            myData.diamond = 50;
            myData.destinationIslandId = -1;

            BuySubShip(EShipType.Normal);
            BuySubShip(EShipType.Rapid);
            BuyFlag(0);
            SetClearIsland(0);//0번섬이 노말큐브로 시작에 무조건 클리어 해주어야함
            CoolTimeManager.AddCooltimeSecondFromNow("RewardBoxSlot_0", ConstValue.rewardFreeBoxTime);
            // Saving here means the next launch finds a blob and takes the other branch.
            SaveData();
        }

        // Lists with no stored value deserialize as null. Creating them here, in both branches,
        // lets callers use them without null checks.
        if (myData.storeGetRewardBoxList == null)
            myData.storeGetRewardBoxList = new List<RewardBoxStatus>();//변수만 추가해준경우

        if (myData.storeCardList == null)
            myData.storeCardList = new List<EGrade>();
    }
    /// <summary>
    /// Writes only myData. Flags, ships, doors, islands and bosses go to their own keys through
    /// their setters. ObscuredPrefs.Save is then called to commit the prefs.
    /// </summary>
    public void SaveData()
    {
        var binary = new BinaryFormatter();
        var stream = new MemoryStream();
        binary.Serialize(stream, myData);
        ObscuredPrefs.SetString(MYDATA, Convert.ToBase64String(stream.GetBuffer()));
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Each sound and music toggle saves at once, so the setting survives a crash or quit.
    /// </summary>
    public void SoundOn()
    {
        myData.isSoundOn = true;
        SaveData();
    }
    public void SoundOff()
    {
        myData.isSoundOn = false;
        SaveData();
    }
    public void MusicOn()
    {
        myData.isMusicOn = true;
        SaveData();
    }
    public void MusicOff()
    {
        myData.isMusicOn = false;
        SaveData();
    }
    public delegate void eventCallBack();
    /// <summary>
    /// Called once per AddMoney, after myData changes and before saving. Listeners see the new
    /// balance while the SHOW values may still be animating.
    /// </summary>
    public eventCallBack onMoneyModify;
    #region 재화 관련
    #region 배 사용량 >= 보유량으로 인해 시작되는 쿨타임

    /// <summary>
    /// Local key pattern for patrol cooldown strings. Both cloud syncs build it from patrolKey.
    /// </summary>
    private const string COOLTIMEKEY = "COOLTIME_{0}";
    #endregion
    #region 코루틴 작업
    /// <summary>
    /// One handle per currency, so a new AddMoney for a currency stops only that currency's running
    /// animation.
    /// </summary>
    Coroutine ironCoroutine;
    Coroutine fishCoroutine;
    Coroutine goldCoroutine;
    Coroutine diamondCoroutine;
    Coroutine woodCoroutine;
    /// <summary>
    /// While true, MoneyCoroutine for gold waits before it starts animating. This class only reads
    /// the flag.
    /// </summary>
    public bool waitActionGold;//골드가 감소되는중이라서 기다림
    public bool waitActionDiamond;//다이아가 감소되는중이라서 기다림
    #endregion
    /// <summary>
    /// 돈 추가해주는 함수(duration 속도 수정 가능)
    /// </summary>
    /// <param name="moneyType"></param>
    /// <param name="money"></param>
    /// <param name="isSave"></param>
    /// <param name="delay"></param>
    /// <param name="duration">전부 filp(1이 올가려면 100% , 0.5초가 걸리려면 50% , 0.1초가 걸리면 10% , 감소할때는 음수만큼 0.1값을 넣어주면 된다)</param>
    public void AddMoney(EMonenyType moneyType, long money, bool isSave = true, float delay = 0f, float duration = 0.5f)
    {
        // The balance changes at once, and money may be negative. Stopping the old coroutine
        // leaves SHOW at its midway value, and the new run starts from there. Example: gold and
        // SHOWGOLD are 100; adding 50 animates 100→150. A second +50 at SHOWGOLD 125 sets gold to
        // 200 and animates 125→200.
        switch (moneyType)
        {
            case EMonenyType.diamond:
                myData.diamond += money;
                if (diamondCoroutine != null)
                    StopCoroutine(diamondCoroutine);
                diamondCoroutine = StartCoroutine(MoneyCoroutine(moneyType, delay, duration));
                break;
            case EMonenyType.fish:
                myData.fish += money;
                if (fishCoroutine != null)
                    StopCoroutine(fishCoroutine);
                fishCoroutine = StartCoroutine(MoneyCoroutine(moneyType, delay, duration));
                break;
            case EMonenyType.gold:
                myData.gold += money;
                if (goldCoroutine != null)
                    StopCoroutine(goldCoroutine);
                goldCoroutine = StartCoroutine(MoneyCoroutine(moneyType, delay, duration));
                break;
            case EMonenyType.iron:
                myData.iron += money;
                if (ironCoroutine != null)
                    StopCoroutine(ironCoroutine);
                ironCoroutine = StartCoroutine(MoneyCoroutine(moneyType, delay, duration));
                break;
            case EMonenyType.wood:
                myData.wood += money;
                if (woodCoroutine != null)
                    StopCoroutine(woodCoroutine);
                woodCoroutine = StartCoroutine(MoneyCoroutine(moneyType, delay, duration));
                break;
        }
        if (onMoneyModify != null)
            onMoneyModify();
        // Passing isSave false lets a caller batch several changes and call SaveData once.
        if (isSave)
            SaveData();
    }
    /// <summary>
    /// StartCoroutine runs this body up to its first yield right away, so the start and target
    /// values are captured when AddMoney calls, before any wait or delay.
    /// </summary>
    IEnumerator MoneyCoroutine(EMonenyType moneyType, float delay, float duration)
    {
        long startMoney = 0;
        long targetMoney = 0;
        switch (moneyType)
        {
            case EMonenyType.diamond:
                startMoney = SHOWDIAMOND;
                targetMoney = myData.diamond;
                break;
            case EMonenyType.fish:
                startMoney = SHOWFISH;
                targetMoney = myData.fish;
                break;
            case EMonenyType.gold:
                startMoney = SHOWGOLD;
                targetMoney = myData.gold;
                break;
            case EMonenyType.iron:
                startMoney = SHOWIRON;
                targetMoney = myData.iron;
                break;
            case EMonenyType.wood:
                startMoney = SHOWWOOD;
                targetMoney = myData.wood;
                break;
        }
        switch (moneyType)
        {
            case EMonenyType.gold:
                // Only gold and diamond have a hold flag; the other currencies go straight to the
                // delay.
                yield return new WaitUntil(() => waitActionGold == false);
                break;
            case EMonenyType.diamond:
                yield return new WaitUntil(() => waitActionDiamond == false);
                break;
        }

        float totalTime = 0;
        // Both the delay and the timing use unscaled real time, so a paused or slowed
        // Time.timeScale does not stall the count.
        yield return new WaitForSecondsRealtime(delay);
        while (true)
        {
            totalTime += Time.unscaledDeltaTime;
            // Progress is elapsed time divided by duration, clamped to 0–1. With the default 0.5
            // and 0.25 s elapsed, it is 0.5. A duration of 0 reaches 1 on the first frame with any
            // elapsed time.
            double progress = Mathf.Clamp01(totalTime / duration);
            var showMoney = myMathf.Lerp(startMoney, targetMoney, progress);
            switch (moneyType)
            {
                case EMonenyType.diamond:
                    SHOWDIAMOND = showMoney;
                    break;
                case EMonenyType.fish:
                    SHOWFISH = showMoney;
                    break;
                case EMonenyType.gold:
                    SHOWGOLD = showMoney;
                    break;
                case EMonenyType.iron:
                    SHOWIRON = showMoney;
                    break;
                case EMonenyType.wood:
                    SHOWWOOD = showMoney;
                    break;
            }
            // The value for progress 1 is written before the loop ends, so the last SHOW value is
            // the one the final step computes.
            if (progress >= 1d)
                break;
            yield return null;
        }
    }
    #endregion
    #region 깃발
    /// <summary>
    /// Flag state lives in its own prefs keys, outside myData. For example, flag 3 uses "Flag_3"
    /// and "Flag_3_ADS".
    /// </summary>
    private const string flagKey = "Flag_{0}";
    private const string flagAdsKey = "Flag_{0}_ADS";
    public bool IsHaveFlag(int flagId)
    {
        var key = string.Format(flagKey, flagId);
        return ObscuredPrefs.GetBool(key, false);
    }
    /// <summary>
    /// Passing false removes ownership; the cloud loads use this.
    /// </summary>
    public void BuyFlag(int flagId, bool isHave = true)
    {
        var key = string.Format(flagKey, flagId);
        ObscuredPrefs.SetBool(key, isHave);
    }
    public int GetFlagAdsCount(int flagId)
    {
        var key = string.Format(flagAdsKey, flagId);
        return ObscuredPrefs.GetInt(key, 0);
    }
    public void SetFlagAdsCount(int flagId, int count)
    {
        var key = string.Format(flagAdsKey, flagId);
        ObscuredPrefs.SetInt(key, count);
    }
    #endregion
    #region 서브함선
    /// <summary>
    /// Keys are built as "Ship_" plus the enum name plus a suffix, for example "Ship_Normal_IsHave"
    /// and "Ship_Normal_Level".
    /// </summary>
    private const string shipKey = "Ship_{0}";
    private const string levelKey = "_Level";
    private const string haveKey = "_IsHave";
    public bool IsHaveSubShip(EShipType shipType)
    {
        var key = string.Format(shipKey, shipType.ToString()) + haveKey;
        return ObscuredPrefs.GetBool(key, false);
    }
    public void BuySubShip(EShipType shipType, bool isHave = true)
    {
        var key = string.Format(shipKey, shipType.ToString()) + haveKey;
        ObscuredPrefs.SetBool(key, isHave);
    }
    /// <summary>
    /// Reused builder for GetShipLevel. It assembles "Ship_" + name + levelKey by hand, so it must
    /// stay in step with shipKey and SetShipLevel.
    /// </summary>
    private StringBuilder sb = new StringBuilder(64);
    public int GetShipLevel(EShipType shipType)
    {
        sb.Length = 0;
        sb.Append("Ship_");
        sb.Append(shipType.ToString());
        sb.Append(levelKey);

        // A ship with no stored level reads as 1.
        return ObscuredPrefs.GetInt(sb.ToString(), 1);
    }
    public void SetShipLevel(EShipType shipType, int level)
    {
        var key = string.Format(shipKey, shipType.ToString()) + levelKey;
        ObscuredPrefs.SetInt(key, level);
    }
    #region 잠금해제조건 조사
    /// <summary>
    /// Filled only in Start with six types; CheckSubShip walks it.
    /// </summary>
    List<EShipType> spawnShipType = new List<EShipType>();
    /// <summary>
    /// 클리어한 섬 갯수
    /// </summary>
    public int ClearIslandCount
    {
        get
        {
            int count = 0;
            // Checks island ids 0 to islandCount-1 in prefs on every access, so each call reads
            // all those keys again.
            for (int i = 0; i < ConstValue.islandCount; i++)
            {
                if (GetIsClearIsland(i))
                    count++;
            }
            return count;
        }
    }
    /// <summary>
    /// 서브함선을 다 확인해보면서 아직구매하지 않았는데 모든 조건을 만족할경우 돈없이 살수 있게 해준다
    /// </summary>
    public void CheckSubShip()
    {
        foreach (var item in spawnShipType)
        {
            if (!IsHaveSubShip(item))
            {
                ShipBaseData baseData = ShipDataManager.Instance.GetShipBaseData(item);
                if (ClearIslandCount >= baseData.unlockIslandCount)
                {
                    BuySubShip(item);
                    SetIsNew(item, true);
                    UI_Manager.Instance.ui_spawnShipManager.Refresh();
                    UI_Manager.Instance.ui_mainGame.ui_mainUpgradeMenu.NewOpen();
                }
            }
        }
    }
    #endregion
    #endregion
    #region 섬 클리어
    /// <summary>
    /// A key exists for each island id. SetClearIsland only ever writes true.
    /// </summary>
    private const string islandClear = "Cube_Island_{0}";
    public bool GetIsClearIsland(int islandId)
    {
        var key = string.Format(islandClear, islandId);
        return ObscuredPrefs.GetBool(key, false);
    }
    public void SetClearIsland(int islandId)
    {
        var key = string.Format(islandClear, islandId);
        ObscuredPrefs.SetBool(key, true);
    }
    #endregion
    #region 문 클리어
    /// <summary>
    /// The cube, island and door numbers fill the three slots in order. The cloud syncs always pass
    /// cube 1.
    /// </summary>
    private const string worldDoorClear = "Cube{0}_Island_{1}_Door_{2}";
    public bool GetIsClearDoor(int cube, int island, int door)
    {
        var key = string.Format(worldDoorClear, cube, island, door);
        return ObscuredPrefs.GetBool(key, false);
    }
    public void SetClearDoor(int cube, int island, int door, bool isClear = true)
    {
        var key = string.Format(worldDoorClear, cube, island, door);
        ObscuredPrefs.SetBool(key, isClear);
    }
    #endregion
    #region new 레이블 오픈 조사
    /// <summary>
    /// 아직 보건하지 않은 서브함선인지 체크
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool GetIsNew(EShipType type)
    {
        // The key is the enum name plus "_isNew"; a ship never marked reads as not new.
        return ObscuredPrefs.GetBool(type.ToString() + "_isNew", false);
    }
    public void SetIsNew(EShipType type, bool isNew)
    {
        ObscuredPrefs.SetBool(type.ToString() + "_isNew", isNew);
    }
    #endregion
    #region 보스관련
    /// <summary>
    /// Boss keys come whole from the world data and are used as prefs keys directly, and the cloud
    /// syncs use the same keys.
    /// </summary>
    public bool GetIsClearBoss(string key)
    {
        return ObscuredPrefs.GetBool(key, false);
    }
    public void SetClearBoss(string key, bool isClear)
    {
        ObscuredPrefs.SetBool(key, isClear);
    }
    #endregion
}
