/*
 * Meteor skill that counts as owned if any sailor in the meteor list is owned. On activation it
 * drops 30 meteors that deal no damage at random spots around the player, and one damaging meteor
 * on each enemy within 90 units. It also spawns a buff effect on the player and raises the
 * player's damage factor, which OverSkill resets while removing the effect. Meteor damage and the
 * skill's timings come from the ship's level data and the level of the first meteor sailor.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillMeteor : Skill
{
    private GameObject meteorFloorSrc;
    private GameObject meteorEnemySrc;

    private GameObject buffParticleSrc;
    private GameObject buffParticleObj;

    protected override void Awake()
    {
        base.Awake();

        meteorFloorSrc = Resources.Load<GameObject>("Prefabs/skill/MeteorFloor");
        meteorEnemySrc = Resources.Load<GameObject>("Prefabs/skill/MeteorEnemy");

        buffParticleSrc = Resources.Load<GameObject>("Prefabs/skill/Overheat");
    }

    /// <summary>
    /// Callbacks are registered in Start, after Awake, and are invoked by Skill.Active and
    /// SkillOver.
    /// </summary>
    private void Start()
    {
        AddActiveCallBack(ActiveSkill);

        AddSkillOverCallBack(OverSkill);
    }

    protected override void SetMyCoolTimeKey()
    {
        myCoolTimeKey = "SkillMeteor";
    }

    protected override bool IsHaveSkill()
    {
        // Returns true at the first owned sailor; null inventory entries count as not owned.
        bool isHave = false;

        foreach (ESailor type in SailorDataManager.Instance.skill_meteor)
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

    private void ActiveSkill()
    {
        int meteorAmount = 30; // 숫자 변경.
        float randomMinDelay = .3f;
        float randomMaxDelay = 3f;

        var player = GameManager.Instance.playerShip;

        // #0. enemy in 90 radius 범위 리스트. 
        List<Health> enemyHealthList_MaxRange = new List<Health>();

        foreach (var enemy in EnemySpawnManager.Instance.allEnemyHealthList)
        {
            if (enemy != null) 
            {
                var dir = player.transform.position - enemy.transform.position;

                // Range is the full 3D distance from the player at the moment of activation;
                // enemies that come into range later get no meteor.
                if (dir.magnitude <= 90)
                {
                    enemyHealthList_MaxRange.Add(enemy);
                }
            }
        }

        // #1. meteor floor ================================
        // + buff_particle on player.
        for (int i = 0; i < meteorAmount; i++)
        {
            var meteorObj = Instantiate(meteorFloorSrc);
            var meteor = meteorObj.GetComponent<Meteor>(); 

            var meteorTrans = meteorObj.transform;

            var originPos = Vector3.forward;

            // A random bearing around the vertical axis applied to forward gives a flat unit
            // direction; multiplied by a distance of 10 to 150, it spreads the 30 meteors over a
            // ring around the player.
            var origin = Quaternion.Euler(0, Random.Range(0f, 360f), 0);

            var calcPos = origin * originPos;

            var randomDistance = Random.Range(10f, 150f);

            meteorTrans.position = player.transform.position + (calcPos * randomDistance);

            meteor.StartFallingDown(Random.Range(randomMinDelay, randomMaxDelay));
        }

        buffParticleObj = Instantiate(buffParticleSrc, player.transform);

        // #2. meteor enemy and damageFactor ======================== 
        int shipLevel = Mathf.Clamp(((int)PlayerInfo.Instance.myData.mainShipLevel / 100) + 1, 1, 10);
        float buffScale = 1;

        switch (shipLevel)
        {
            case 1:
                buffScale = 5;
                break;
            case 2:
            case 3:
                buffScale = 5.6f;
                break;
            case 4:
            case 5:
                buffScale = 6.7f;
                break;
            case 6:
            case 7:
                buffScale = 7.5f;
                break;
            case 8:
            case 9:
                buffScale = 8.7f;
                break;
            case 10:
                buffScale = 10;
                break;
        }

        buffParticleObj.transform.localScale = Vector3.one * buffScale;


        // The tier doubles as the EShipMain value whose cannon count is used, while the fire cool
        // time comes from the exact ship level.
        EShipMain mainShipType = (EShipMain)shipLevel;
        int myShipLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;
        var shipSheetData = ShipDataManager.Instance.GetShipSheetData(EShipType.Main, myShipLevel);
        var shipMainData = ShipDataManager.Instance.GetMainData(mainShipType);
        // This is damage per unit of fire time across all cannons: Damage 100, 4 cannons and
        // fireCoolTime 2 give 200.
        int myDmg = (int)((player.Damage * shipMainData.cannonCount) / shipSheetData.fireCoolTime);


        // 멀 해도 데미지 너프 있음.
        float factor = 8;
        // Timings change here, inside the activation callback, so Skill.Active uses them for this
        // activation's cooldown entry and SkillOver timer; a level outside 1..5 keeps factor 8 and
        // the previous timings.
        if (SailorDataManager.Instance.skill_meteor.Count > 0)
        {
            var skillData = MyInventoryDataManager.Instance.GetMySailorData(SailorDataManager.Instance.skill_meteor[0]);
            switch (skillData.level)
            {
                case 1:
                    factor = 4;
                    durationTime = 20;
                    coolTime = 300;
                    player.DamageFactor = 1.2f;
                    break;
                case 2:
                    factor = 4.5f;
                    durationTime = 22;
                    coolTime = 280;
                    player.DamageFactor = 1.25f;
                    break;
                case 3:
                    factor = 5;
                    durationTime = 24;
                    coolTime = 260;
                    player.DamageFactor = 1.35f;
                    break;
                case 4:
                    factor = 5.5f;
                    durationTime = 26;
                    coolTime = 240;
                    player.DamageFactor = 1.45f;
                    break;
                case 5:
                    factor = 6f;
                    durationTime = 28f;
                    coolTime = 220;
                    player.DamageFactor = 1.5f;
                    break;
            }
        }

        // With myDmg 200 at level 3, each enemy meteor deals 200 * 5 = 1000.
        int meteorEnemyDmg = (int)(myDmg * factor);

        // 대상마다 #4.
        foreach (var health in enemyHealthList_MaxRange) 
        {
            // Parented to the enemy so the meteor follows it while falling; Meteor keeps its own
            // rotation fixed.
            var enemyMeteorObj = Instantiate(meteorEnemySrc, health.transform);
            var enemyMeteor = enemyMeteorObj.GetComponent<Meteor>();

            // 데미지, 체력.
            enemyMeteor.SetHealth(health);
            enemyMeteor.damage = meteorEnemyDmg;

            enemyMeteor.StartFallingDown(Random.Range(randomMinDelay, randomMaxDelay));
        }
    }

    /// <summary>
    /// The damage factor is reset to 1, not to a stored previous value.
    /// </summary>
    private void OverSkill()
    {
        GameManager.Instance.playerShip.DamageFactor = 1;

        if (buffParticleObj != null) 
        {
            Destroy(buffParticleObj);
            buffParticleObj = null;
        }
    }
}
