/*
 * Spark skill that attaches a Spark area to the player ship on activation. It sets the area's
 * per-tick damage and scale from the ship tier and the level of the first spark sailor. It also
 * multiplies the player's acceleration, turn speed and current velocity. OverSkill sets the
 * acceleration and turn factors back to 1 and removes the area. Ownership uses the same
 * owned-sailor check as the meteor skill.
 */
using UnityEngine;

public class SkillSpark : Skill
{
    private GameObject sparkSrc;
    private GameObject sparkObj;

    protected override void Awake()
    {
        base.Awake();

        sparkSrc = Resources.Load<GameObject>("Prefabs/skill/Spark");
    }

    protected override void SetMyCoolTimeKey()
    {
        myCoolTimeKey = "SkillSpark";
    }

    protected override bool IsHaveSkill()
    {
        bool isHave = false;

        foreach (ESailor type in SailorDataManager.Instance.skill_spark)
        {
            var data = MyInventoryDataManager.Instance.GetMySailorData(type);
            if (data != null)
            {
                if (data.isHave)
                {
                    isHave = true;
                    break;
                }
            }
        }

        return isHave;
    }

    private void Start()
    {
        AddActiveCallBack(ActiveSkill);

        AddSkillOverCallBack(OverSkill);
    }

    private void ActiveSkill()
    {
        // Set on every activation before the level switch, because the switch writes durationTime
        // only for levels 1..5.
        durationTime = 20;
        // Fallback values for when no skill_spark sailors are set up.
        coolTime = 5;

        var player = GameManager.Instance.playerShip;

        // Placed at and parented to the player so the area moves with the ship.
        sparkObj = Instantiate(sparkSrc, player.transform.position, Quaternion.identity, player.transform);

        // The tier works as in the meteor skill, one per 100 ship levels clamped to 1..10; tiers 1
        // and 2 shrink the area to 0.57.
        int shipLevel = Mathf.Clamp(((int)PlayerInfo.Instance.myData.mainShipLevel / 100) + 1, 1, 10);
        float buffScale = 1;

        switch (shipLevel)
        {
            case 1:
            case 2:
                buffScale = 0.57f;
                break;
            case 3:
            case 4:
                buffScale = 0.74f;
                break;
            case 5:
            case 6:
                buffScale = 0.91f;
                break;
            case 7:
            case 8:
            case 9:
            case 10:
                buffScale = 1;
                break;
        }

        EShipMain mainShipType = (EShipMain)shipLevel;
        int myShipLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;
        var shipSheetData = ShipDataManager.Instance.GetShipSheetData(EShipType.Main, myShipLevel);
        var shipMainData = ShipDataManager.Instance.GetMainData(mainShipType);

        // Uses the same per-fire-time damage base as the meteor skill: Damage 100, 4 cannons and
        // fireCoolTime 2 give 200.
        int myDmg = (int)((player.Damage * shipMainData.cannonCount) / shipSheetData.fireCoolTime);

        // 멀 해도 데미지 너프 있음.
        float dmgFactor = 3f;
        float speedFactor = 1f;

        // Only the first sailor's level counts; at level 1 the area hits for 200 * 0.8 = 160 per
        // tick, lasts 15 s and cools down for 120 s.
        if (SailorDataManager.Instance.skill_spark.Count > 0)
        {
            var skillData = MyInventoryDataManager.Instance.GetMySailorData(SailorDataManager.Instance.skill_spark[0]);
            switch (skillData.level)
            {
                case 1:
                    dmgFactor = 0.8f;
                    durationTime = 15;
                    coolTime = 120;
                    speedFactor = 1.6f;
                    break;
                case 2:
                    dmgFactor = 0.9f;
                    durationTime = 15;
                    coolTime = 115;
                    speedFactor = 1.7f;
                    break;
                case 3:
                    dmgFactor = 1f;
                    durationTime = 15;
                    coolTime = 110;
                    speedFactor = 1.8f;
                    break;
                case 4:
                    dmgFactor = 1.1f;
                    durationTime = 15;
                    coolTime = 105;
                    speedFactor = 1.9f;
                    break;
                case 5:
                    dmgFactor = 1.2f;
                    durationTime = 15;
                    coolTime = 100;
                    speedFactor = 2f;
                    break;
            }
        }
        player.accelerationFactor = speedFactor;
        player.turnSpeedFactor = speedFactor;
        // The current velocity is scaled once at activation, e.g. by 1.6 at level 1; the two
        // factors act on later movement.
        player.rigidbody.velocity *= speedFactor;
        sparkObj.GetComponent<Spark>().damage = (int)(myDmg * dmgFactor);
        // The scale is set before the spark's Start runs, so the collider radius computed there
        // already accounts for it.
        sparkObj.transform.localScale = Vector3.one * buffScale;
    }

    private void OverSkill()
    {
        var player = GameManager.Instance.playerShip;
        player.accelerationFactor = 1f;
        player.turnSpeedFactor = 1f;

        if (sparkObj != null)
        {
            Destroy(sparkObj);
        }
    }
}
