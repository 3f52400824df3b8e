/*
 * Indexes sailor definitions by grade and by ability, and draws random sailors as reward-box
 * contents. Awake builds a dictionary and the grade and ability lists from sailorDataList. Start
 * then calls HaveCheck for each skill sailor, which moves it from the S list to the L list and, if
 * the player owns it, adds it to haveSkillList. GetRewardSailorList fills one to three slots per
 * box. For each slot it pairs a grade from GetSailorGrade with an ability pool from
 * GetSailorAbility. GetSailor then picks a member of that pool that fits the grade, is not already
 * drawn and passes IsCanGiveSailor.
 */
using System.Collections.Generic;
using UnityEngine;

public class SailorDataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; it is null until then and afterwards points at the instance that woke
    /// last.
    /// </summary>
    public static SailorDataManager Instance;

    /// <summary>
    /// Read only once, in Awake; entries added later reach neither the dictionary nor any grade or
    /// ability list.
    /// </summary>
    public List<SailorBaseData> sailorDataList = new List<SailorBaseData>();

    // 등급에 따른 등급 별 선원리스트
    [HideInInspector]
    public List<ESailor> cRankList = new List<ESailor>();
    [HideInInspector]
    public List<ESailor> bRankList = new List<ESailor>();
    [HideInInspector]
    public List<ESailor> aRankList = new List<ESailor>();
    /// <summary>
    /// HaveCheck moves skill sailors out of this list into lRankList, so an S-grade roll never
    /// returns them by grade alone.
    /// </summary>
    public List<ESailor> sRankList = new List<ESailor>();
    [HideInInspector]
    public List<ESailor> lRankList = new List<ESailor>();

    /// <summary>
    /// Pools for the four common abilities; GetSailorAbility hands one of them to GetSailor as the
    /// list to draw from.
    /// </summary>
    private List<ESailor> attackList = new List<ESailor>();
    private List<ESailor> cooltimeList = new List<ESailor>();
    private List<ESailor> accelerationList = new List<ESailor>();
    private List<ESailor> rotationList = new List<ESailor>();

    /// <summary>
    /// Pools for each skill ability, filled in Awake; GetSailorAbility returns one of these when
    /// its skill roll succeeds.
    /// </summary>
    public List<ESailor> skill_meteor = new List<ESailor>();
    public List<ESailor> skill_spark = new List<ESailor>();
    public List<ESailor> skill_windblast = new List<ESailor>();
    public List<ESailor> skill_avoidEnvironment = new List<ESailor>();
    public List<ESailor> skill_subshipUnLimit = new List<ESailor>();
    public List<ESailor> skill_enemyHealthDown = new List<ESailor>();
    public List<ESailor> skill_subshipSpawntime = new List<ESailor>();
    public List<ESailor> skill_timeIsGold = new List<ESailor>();

    /// <summary>
    /// Owned skill sailors, filled by HaveCheck. While this list is non-empty, GetSailorAbility
    /// makes its 1% skill roll, and GetSailor accepts any member whatever grade was rolled.
    /// </summary>
    [HideInInspector]
    public List<ESailor> haveSkillList = new List<ESailor>();

    /// <summary>
    /// Keyed by sailor id, with ESailorComparer deciding key equality.
    /// </summary>
    private Dictionary<ESailor, SailorBaseData> sailorDataDic = new Dictionary<ESailor, SailorBaseData>(new ESailorComparer());

    // 해당 선원의 데이터를 얻어오기
    public SailorBaseData GetSailorBaseData(ESailor id)
    {
        // Returns null for an unknown id, so a caller must check before reading fields.
        if (!sailorDataDic.ContainsKey(id))
            return null;

        return sailorDataDic[id];
    }

    private void Awake()
    {
        Instance = this;

        // 딕셔너리에 선원데이터를 넣고 등급별, 어빌리티별 리스트에 선원 데이터를 넣기
        foreach (SailorBaseData data in sailorDataList)
        {
            // Duplicate ids are skipped, so only the first definition for an id is indexed or
            // added to any list.
            if (!sailorDataDic.ContainsKey(data.id))
            {
                sailorDataDic.Add(data.id, data);

                // This id stays in the dictionary, so GetSailorBaseData still finds it. It joins
                // no ability pool, though, so GetSailor, which picks only from pools, never
                // returns it.
                if (data.id != ESailor.boatswain_s_inappp)
                {
                    // 등급에 따른 리스트
                    switch (data.grade)
                    {
                        case EGrade.cClass:
                            cRankList.Add(data.id);
                            break;
                        case EGrade.bClass:
                            bRankList.Add(data.id);
                            break;
                        case EGrade.aClass:
                            aRankList.Add(data.id);
                            break;
                        case EGrade.sClass:
                            sRankList.Add(data.id);
                            break;
                        // Any grade other than the four listed goes to lRankList. GetSailorGrade
                        // never rolls that grade, and GetSailor's grade switch has no case for it.
                        default:
                            lRankList.Add(data.id);
                            break;
                    }

                    // 어빌리티 타입에 따른 리스트
                    switch (data.abilityType)
                    {
                        // Abilities not listed in this switch are still in the dictionary but go
                        // into no pool.
                        case ESailorAbility.ATTACK:
                            attackList.Add(data.id);
                            break;
                        case ESailorAbility.COOLTIME:
                            cooltimeList.Add(data.id);
                            break;
                        case ESailorAbility.ACCELERATION:
                            accelerationList.Add(data.id);
                            break;
                        case ESailorAbility.ROTATION:
                            rotationList.Add(data.id);
                            break;
                        case ESailorAbility.Skill_Meteor:
                            skill_meteor.Add(data.id);
                            break;
                        case ESailorAbility.Skill_Spark:
                            skill_spark.Add(data.id);
                            break;
                        case ESailorAbility.Skill_Windblast:
                            skill_windblast.Add(data.id);
                            break;
                        case ESailorAbility.Skill_AvoidEnvironment:
                            skill_avoidEnvironment.Add(data.id);
                            break;
                        case ESailorAbility.Skill_SubshipUnLimit:
                            skill_subshipUnLimit.Add(data.id);
                            break;
                        case ESailorAbility.Skill_SubshipSpawnTime:
                            skill_subshipSpawntime.Add(data.id);
                            break;
                        case ESailorAbility.Skill_EnemyHealthDown:
                            skill_enemyHealthDown.Add(data.id);
                            break;
                        case ESailorAbility.Skill_TimeIsGold:
                            skill_timeIsGold.Add(data.id);
                            break;
                    }
                }
            }
        }
    }

    private void Start()
    {
        // Start runs after Awake, so every list is built before HaveCheck moves skill sailors
        // between them; only the eight skill abilities lead to a call.
        foreach (SailorBaseData data in sailorDataList)
        {
            switch (data.abilityType)
            {
                case ESailorAbility.Skill_Meteor:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_Spark:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_Windblast:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_AvoidEnvironment:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_SubshipUnLimit:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_SubshipSpawnTime:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_EnemyHealthDown:
                    HaveCheck(data.id);
                    break;
                case ESailorAbility.Skill_TimeIsGold:
                    HaveCheck(data.id);
                    break;
            }
        }
    }

    /// <summary>
    /// Requires the inventory manager to return data for the id, and reads the ability from that
    /// entry's baseData. The Contains checks keep repeated calls from changing the lists, so it can
    /// run again for the same sailor, for example after it is acquired.
    /// </summary>
    public void HaveCheck(ESailor sailor)
    {
        MySailorInventory mySailor = MyInventoryDataManager.Instance.GetMySailorData(sailor);
        bool isSkillSailor = false;

        switch (mySailor.baseData.abilityType)
        {
            case ESailorAbility.Skill_Meteor:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_Spark:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_Windblast:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_AvoidEnvironment:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_SubshipUnLimit:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_SubshipSpawnTime:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_EnemyHealthDown:
                isSkillSailor = true;
                break;
            case ESailorAbility.Skill_TimeIsGold:
                isSkillSailor = true;
                break;
        }
        if (isSkillSailor)
        {
            // Once an unowned skill sailor is in lRankList, which GetSailor does not check, it
            // cannot be drawn. An owned one is drawn through haveSkillList instead.
            if (sRankList.Contains(sailor))
            {
                sRankList.Remove(sailor);
            }
            if (!lRankList.Contains(sailor))
            {
                lRankList.Add(sailor);
            }

            if (mySailor.isHave)
            {
                if (!haveSkillList.Contains(sailor))
                {
                    haveSkillList.Add(sailor);
                }
            }
            
        }
    }

    /// <summary>
    /// Rolls a float in [0, 1000], both ends included, so the thresholds read as tenths of a
    /// percent. Up to 32 gives S (about 3.2%), up to 137 gives A (10.5%), up to 367 gives B (23%),
    /// and the rest gives C (63.3%). For example, a roll of 150 is past 137 but within 367 and
    /// yields B.
    /// </summary>
    public EGrade GetSailorGrade()
    {
        EGrade returnGrade;
        float rand = Random.Range(0.0f, 1000.0f);

        if (rand <= 32.0f)
        {
            returnGrade = EGrade.sClass;
        }
        else if (rand <= 137.0f)
        {
            returnGrade = EGrade.aClass;
        }
        else if (rand <= 367.0f)
        {
            returnGrade = EGrade.bClass;
        }
        else
        {
            returnGrade = EGrade.cClass;
        }

        return returnGrade;
    }

    /// <summary>
    /// Returns an ability and, through abilityList, the pool to draw from. The skill branch runs
    /// only when an owned skill sailor exists, and then only if a roll in [0, 100] lands at 1 or
    /// below. It returns the whole pool for the chosen sailor's ability, and GetSailor rejects
    /// unowned members because they sit in lRankList.
    /// </summary>
    public ESailorAbility GetSailorAbility(out List<ESailor> abilityList)
    {
        ESailorAbility returnAbility;

        bool isSkillSailor = false;
        if (haveSkillList.Count>0)
        {
            float skillSailorProb = Random.Range(0.0f, 100.0f);

            if (skillSailorProb <= 1.0f)
            {
                isSkillSailor = true;
            }
        }
        if (isSkillSailor)
        {
            // The integer Random.Range excludes its upper bound, so the index stays inside the
            // non-empty list.
            ESailor sailor = haveSkillList[Random.Range(0, haveSkillList.Count)];
            returnAbility = GetSailorBaseData(sailor).abilityType;

            switch (returnAbility)
            {
                case ESailorAbility.Skill_Meteor:
                    abilityList = skill_meteor;
                    break;
                case ESailorAbility.Skill_Spark:
                    abilityList = skill_spark;
                    break;

                case ESailorAbility.Skill_Windblast:
                    abilityList = skill_windblast;
                    break;

                case ESailorAbility.Skill_AvoidEnvironment:
                    abilityList = skill_avoidEnvironment;
                    break;

                case ESailorAbility.Skill_SubshipUnLimit:
                    abilityList = skill_subshipUnLimit;
                    break;

                case ESailorAbility.Skill_SubshipSpawnTime:
                    abilityList = skill_subshipSpawntime;
                    break;

                case ESailorAbility.Skill_EnemyHealthDown:
                    abilityList = skill_enemyHealthDown;
                    break;

                case ESailorAbility.Skill_TimeIsGold:
                    abilityList = skill_timeIsGold;
                    break;

                default:
                    abilityList = null;
                    Debug.Log("ability list is null");
                    break;
            }
        }
        else
        {
            // Common split on [0, 1000]: up to 466 gives ATTACK (46.6%), up to 732 COOLTIME
            // (26.6%), up to 898 ACCELERATION (16.6%), and the rest ROTATION (10.2%). For example,
            // a roll of 700 yields COOLTIME.
            float rand = Random.Range(0.0f, 1000.0f);

            if (rand <= 466.0f)
            {
                returnAbility = ESailorAbility.ATTACK;
                abilityList = attackList;
            }
            else if (rand <= 732.0f)
            {
                returnAbility = ESailorAbility.COOLTIME;
                abilityList = cooltimeList;
            }
            else if (rand <= 898.0f)
            {
                returnAbility = ESailorAbility.ACCELERATION;
                abilityList = accelerationList;
            }
            else
            {
                returnAbility = ESailorAbility.ROTATION;
                abilityList = rotationList;
            }
        }
        

        return returnAbility;
    }

    /// <summary>
    /// NONE and BRONZE give one slot, SILVER and GOLD two, BLACK three, and any other value an
    /// empty list. Each slot retries with a fresh grade and ability roll until GetSailor succeeds.
    /// After 100 failed attempts the slot becomes ESailor.END, so callers must handle END entries.
    /// </summary>
    public List<ESailor> GetRewardSailorList(ERewardBox rewardBoxGrade)
    {
        List<ESailor> returnSailor = new List<ESailor>();

        int callCount = 0;

        switch (rewardBoxGrade)
        {
            case ERewardBox.NONE:
                callCount = 1;
                break;
            case ERewardBox.BRONZE:
                callCount = 1;
                break;
            case ERewardBox.SILVER:
                callCount = 2;
                break;
            case ERewardBox.GOLD:
                callCount = 2;
                break;
            case ERewardBox.BLACK:
                callCount = 3;
                break;
        }

        for (int i = 0; i < callCount; i++)
        {
            int refreshCount = 0;

            EGrade grade = EGrade.cClass;
            ESailorAbility ability = ESailorAbility.ATTACK;
            List<ESailor> abilityList;
            ESailor getSailor;

            while (true)
            {
                grade = GetSailorGrade();
                ability = GetSailorAbility(out abilityList);

                // Passing returnSailor as the overlap list keeps a box from holding the same
                // sailor twice.
                if (GetSailor(grade, abilityList, out getSailor, returnSailor))
                {
                    returnSailor.Add(getSailor);
                    break;
                }
                else
                {
                    refreshCount++;
                }

                // Each failed attempt already covers up to 101 picks inside GetSailor, so one slot
                // can cost about 10,100 picks before falling back to END.
                if (refreshCount >= 100)
                {
                    getSailor = ESailor.END;
                    returnSailor.Add(getSailor);
                    break;
                }
            }

            
        }

        return returnSailor;
    }


    /// <summary>
    /// Draws random ids from abilityList until one fits. An owned skill sailor passes whatever the
    /// grade; any other id must be in the list for sailorGrade. A match is still rejected if it is
    /// in overlapCheckList or fails IsCanGiveSailor. abilityList must be non-empty, because
    /// Random.Range(0, 0) gives 0 and indexing an empty list throws.
    /// </summary>
    public bool GetSailor(EGrade sailorGrade, List<ESailor> abilityList, out ESailor getSailor, List<ESailor> overlapCheckList = null)
    {
        int refreshCount = 0;
        bool returnRes = true;
        getSailor = ESailor.END;

        while (true)
        {
            // Reset on each pass so an earlier rejection does not carry over to a new pick.
            returnRes = true;
            int randomNum = Random.Range(0, abilityList.Count);
            ESailor id = abilityList[randomNum];
            bool isFind = false;

            if (haveSkillList.Contains(id))
            {
                getSailor = id;
                isFind = true;
            }
            else
            {
                switch (sailorGrade)
                {
                    case EGrade.cClass:
                        if (cRankList.Contains(id))
                        {
                            isFind = true;
                            getSailor = id;
                        }
                        break;
                    case EGrade.bClass:
                        if (bRankList.Contains(id))
                        {
                            isFind = true;
                            getSailor = id;
                        }
                        break;
                    case EGrade.aClass:
                        if (aRankList.Contains(id))
                        {
                            isFind = true;
                            getSailor = id;
                        }
                        break;
                    case EGrade.sClass:
                        if (sRankList.Contains(id))
                        {
                            isFind = true;
                            getSailor = id;
                        }
                        break;
                }
            }

            if (isFind)
            {
                if (overlapCheckList != null && overlapCheckList.Contains(getSailor))
                {
                    returnRes = false;
                }

                if (!IsCanGiveSailor(getSailor))
                {
                    returnRes = false;
                }

                if (returnRes)
                {
                    break;
                }
            }

            refreshCount++;

            // The check comes after the increment, so up to 101 picks are made. On giving up,
            // getSailor still holds the last matched but rejected id, or END if nothing matched,
            // so only the false result signals failure.
            if (refreshCount > 100)
            {
                returnRes = false;
                break;
            }
        }

        return returnRes;
    }

    /// <summary>
    /// END is rejected before the inventory lookup. Otherwise a sailor can be given only while its
    /// owned level is below its definition's maxCount: with the default of 5, level 4 passes and
    /// level 5 does not.
    /// </summary>
    public bool IsCanGiveSailor(ESailor id)
    {
        if (id == ESailor.END)
        {
            return false;
        }

        bool canGive = true;

        MySailorInventory data = MyInventoryDataManager.Instance.GetMySailorData(id);

        if (data.level >= data.baseData.maxCount)
        {
            canGive = false;
        }

        return canGive;
    }
}
