/*
 * A player skill that attaches a damaging wind object to the player ship and adds shield energy
 * while active. Availability depends on owning any sailor listed for the skill. ActiveSkill and
 * OverSkill are registered with the base Skill as its activation and end callbacks, and OverSkill
 * removes the shield and the wind object.
 */
using UnityEngine;

public class SkillWindblast : Skill
{
    private GameObject windblastSrc;
    private GameObject windObj;
    protected override void Awake()
    {
        base.Awake();
        windblastSrc = Resources.Load<GameObject>("Prefabs/skill/Windblast");
    }
    protected override void SetMyCoolTimeKey()
    {
        myCoolTimeKey = "SkillWindblast";
    }
    protected override bool IsHaveSkill()
    {
        bool ret = false;
        // Returns true as soon as one listed sailor is owned. An empty list or missing inventory
        // entries give false.
        foreach(ESailor sailor in SailorDataManager.Instance.skill_windblast)
        {
            MySailorInventory sailorData = MyInventoryDataManager.Instance.GetMySailorData(sailor);
            if(sailorData != null)
            {
                if(sailorData.isHave)
                {
                    ret = true;
                    break;
                }
            }
        }
        return ret;
    }
    private void Start()
    {
        AddActiveCallBack(ActiveSkill);
        AddSkillOverCallBack(OverSkill);
    }
    private void ActiveSkill()
    {
        // These defaults stay in effect only when no sailor is listed or the first listed sailor's
        // level is outside 1 to 5.
        durationTime = 20f;
        coolTime = 5f;

        ShipBase playerShip = GameManager.Instance.playerShip;
        // The wind is parented to the player ship so it moves with it.
        windObj = Instantiate(windblastSrc, playerShip.transform.position, Quaternion.identity, playerShip.transform);
        Windblast wind = windObj.GetComponent<Windblast>();

        // The shield size follows the main ship's 100-level tier: level 450 is tier 5, giving a
        // scale of 0.8.
        int shipLevel = Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel / 100 + 1, 1, 10);
        float shieldScale = 1f;
        switch (shipLevel)
        {
            case 1: shieldScale = 0.57f; break;
            case 2: shieldScale = 0.68f; break;
            case 3: shieldScale = 0.74f; break;
            case 4: case 5: shieldScale = 0.8f; break;
            case 6: case 7: case 8: shieldScale = 1f; break;
            case 9: shieldScale = 1.15f; break;
            case 10: shieldScale = 1.26f; break;
        }
        EShipMain mainEnumLevel = (EShipMain)shipLevel;

        int lv = (int)PlayerInfo.Instance.myData.mainShipLevel;
        SheetData sheetData = ShipDataManager.Instance.GetShipSheetData(EShipType.Main, lv);
        ShipMainData mainData = ShipDataManager.Instance.GetMainData(mainEnumLevel);
        // Damage 100 with 3 cannons and a 2 second fire cooldown gives 150. The level-1 factor of
        // 3 then makes the wind deal 450.
        int myDmg = (int)((playerShip.Damage * mainData.cannonCount) / sheetData.fireCoolTime);


        float skillDmgFactor = 3f;
        float shieldEnergyFactor = 0.1f;

        if (SailorDataManager.Instance.skill_windblast.Count > 0)
        {
            MySailorInventory sailorData = MyInventoryDataManager.Instance.GetMySailorData(SailorDataManager.Instance.skill_windblast[0]);
            switch (sailorData.level)
            {
                case 1:
                    skillDmgFactor = 3f;
                    durationTime = 30f;
                    coolTime = 120f;
                    shieldEnergyFactor = 0.1f; break;
                case 2:
                    skillDmgFactor = 3.25f;
                    durationTime = 30f;
                    coolTime = 115f;
                    shieldEnergyFactor = 0.15f; break;
                case 3:
                    skillDmgFactor = 3.5f;
                    durationTime = 30f;
                    coolTime = 110f;
                    shieldEnergyFactor = 0.2f; break;
                case 4:
                    skillDmgFactor = 3.75f;
                    durationTime = 30f;
                    coolTime = 105f;
                    shieldEnergyFactor = 0.25f; break;
                case 5:
                    skillDmgFactor = 4f;
                    durationTime = 30f;
                    coolTime = 100f;
                    shieldEnergyFactor = 0.3f; break;
            }
        }

        wind.damage = (int)(myDmg * skillDmgFactor);
        wind.SetShieldScale(shieldScale);

        // Shield energy is a fraction of maximum HP: 1000 HP at factor 0.1 adds 100.
        playerShip.myHealth.AddShieldEnergy((int)(playerShip.myHealth.HP_MAX * shieldEnergyFactor));
        AudioManager.Instance.PlaySFX("skill_windblast");
    }
    private void OverSkill()
    {
        GameManager.Instance.playerShip.myHealth.RemoveShield();
        if (windObj != null)
            Destroy(windObj);
    }
}
