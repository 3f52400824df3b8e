/*
 * Island boss that registers four attack patterns in Awake: volcano meteors, a spawned ship, a
 * torpedo fan and a gas cloud. In Start it sizes their damage and its own health from the main
 * ship table row for its boss level. Each pattern spawns prefabs and passes them the computed
 * damage, and the torpedo and gas attacks show warning objects first. On death the cannons blow up
 * one by one, then the boss is destroyed and its reward spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IslandBoss : Boss
{
    [SerializeField] ParticleSystem volcanoParticle;
    [SerializeField] GameObject volcanoSrc;
    [SerializeField] GameObject warnTorpedoSrc;
    [SerializeField] GameObject torpedoSrc;
    [SerializeField] GameObject circleWarnObj;
    [SerializeField] GameObject gasParticleObj;
    [SerializeField] GameObject gasSmokeSrc;
    [SerializeField] GameObject cannonExploSrc;

    IslandBossCannon[] myCannons
    {
        get; set;
    }
    List<ShipBase> mySpawnShipList = new List<ShipBase>();
    List<GameObject> warnObjList = new List<GameObject>();

    int cannonDamage;
    int volcanoDamage;
    int volcanoGasDamage;
    int torpedoDamage;

    protected override void Awake()
    {
        base.Awake();

        myCannons = GetComponentsInChildren<IslandBossCannon>();

        AddPattern(13f, 150f, VolcanoFire);
        AddPattern(35f, 150f, SpawnShip);
        AddPattern(25f, 150f, Torpedo);
        AddPattern(50f, 150f, EmitGas);
    }

    /// <summary>
    /// Reads the row at bossLevel minus one and a main ship type of bossLevel / 100 + 1, clamped to
    /// 1..10, so level 250 reads row 249 with type 3. For Attack 10, cannonCount 4 and Firecooltime
    /// 2, eachDamage is 40 and totalDamage 20. With a factor of 1, health becomes 20 * 1.9 * 150 =
    /// 5700.
    /// </summary>
    void DataCalculation()
    {
        // 보스 도감형 데이터임.
        int dataIndex = Mathf.Clamp(status.bossLevel - 1, 0, 999);
        EShipMain shipType = (EShipMain)Mathf.Clamp((status.bossLevel) / 100 + 1, 1, 10);
        MainShipDataData mainShipData = ShipDataManager.Instance.mainShipData.dataArray[dataIndex];
        ShipMainData sdata = ShipDataManager.Instance.GetMainData(shipType);

        int eachDamage = mainShipData.Attack * sdata.cannonCount;
        int totalDamage = (int)(eachDamage / mainShipData.Firecooltime);

        // Each attack's damage is a fraction of the row's Health, using integer division. A Health
        // of 3000 gives cannon 100, volcano 120, gas 100 and torpedo 107.
        cannonDamage = mainShipData.Health / 30;
        volcanoDamage = mainShipData.Health / 25;
        volcanoGasDamage =  mainShipData.Health / 30;
        torpedoDamage = mainShipData.Health / 28;

        // This pushes the damage into every child cannon collected in Awake. The cannons read it
        // only when they fire.
        foreach (IslandBossCannon item in myCannons)
        {
            item.damage = cannonDamage;
        }

        float factor = EnemySpawnManager.Instance.EnemyHealthFactor;
        myHealth.SetHealthPoint((int)(totalDamage * 1.9f * 150f * factor));
    }

    void Start()
    {
        DataCalculation();
    }

    protected override void Die()
    {
        base.Die();

        if (isDie)
        {
            return;
        }
        isDie = true;

        StartCoroutine(DieRoutine());
    }

    IEnumerator DieRoutine()
    {
        volcanoParticle.Play();

        for (int i = 0; i < myCannons.Length; i++)
        {
            if (myCannons[i] != null)
            {
                // Each remaining cannon gets an explosion and a 0.2 s pause. After another 0.7 s,
                // the final blast is scaled 20 times and placed 5 units up.
                Instantiate(cannonExploSrc, myCannons[i].transform.position, Quaternion.identity);
                Destroy(myCannons[i]);
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return new WaitForSeconds(0.7f);

        // Destroy takes effect at the end of the frame, so the explosion and reward lines after it
        // still run.
        Destroy(gameObject);
        GameObject go = Instantiate(cannonExploSrc, transform.position + Vector3.up * 5, Quaternion.identity);
        go.transform.localScale = Vector3.one * 20f;
        SpawnReward();
    }

    void VolcanoFire()
    {
        volcanoParticle.Play();

        // The int overload excludes the upper bound, so 20 to 29 meteors land in random
        // directions, 35 to 90 units from the boss.
        int fireCount = Random.Range(20, 30);
        for (int i = 0; i < fireCount; i++)
        {
            Vector3 pos = transform.position;

            Vector3 added = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
            float range = Random.Range(35f, 90f);

            pos += added * range;

            GameObject vol = Instantiate(volcanoSrc, pos, Quaternion.identity);
            Meteor meteor = vol.GetComponent<Meteor>();
            vol.GetComponentInChildren<Hit>().damage = volcanoDamage;
            meteor.StartFallingDown(Random.Range(2f, 8f));
        }
    }

    void SpawnShip()
    {
        Vector3 pos = transform.position;

        Vector3 added = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
        pos += added * 30f;
        pos.y = 0;
        ShipBase ship = EnemySpawnManager.Instance.Spawn(EShipType.Normal, 1000);
        ship.transform.position = pos;
        ship.transform.forward = added;
        // This removes the ship from the list when it is destroyed. The this != null check skips
        // the work if the boss itself is already gone.
        ship.beforeDestroyAction += () =>
        {
            if(this != null && mySpawnShipList.Contains(ship)) { mySpawnShipList.Remove(ship); }
        };
        mySpawnShipList.Add(ship);
    }

    void Torpedo()
    {
        // Started by name, so the method name must stay TorpedoRoutine.
        StartCoroutine("TorpedoRoutine");
    }

    IEnumerator TorpedoRoutine()
    {
        float offsetAngle = 15f;

        ShipBase player = GameManager.Instance.playerShip;
        if(player == null)
        {
            yield break;
        }
        Vector3 centerDir = player.transform.position - transform.position;
        centerDir.Normalize();

        // Gives five directions at -30, -15, 0, 15 and 30 degrees around the line to the player.
        // The same directions are reused after the 1.5 s warning, so the torpedoes follow the aim
        // taken before it, not the player's new position. Torpedoes start 17 units out.
        for (int i = -2; i <= 2; i++)
        {
            Vector3 torpedoDir = Quaternion.Euler(0f, offsetAngle * i, 0f) * centerDir;
            GameObject obj = Instantiate(warnTorpedoSrc, transform.position + Vector3.up * 0.1f, Quaternion.identity);
            obj.transform.forward = torpedoDir;
            warnObjList.Add(obj);
        }

        yield return new WaitForSeconds(1.5f);

        foreach (GameObject item in warnObjList)
        {
            Destroy(item);
        }

        for (int i = -2; i <= 2; i++)
        {
            Vector3 torpedoDir = Quaternion.Euler(0f, offsetAngle * i, 0f) * centerDir;
            GameObject go = Instantiate(torpedoSrc, transform.position + torpedoDir * 17, Quaternion.identity);
            go.GetComponent<Hit>().damage = torpedoDamage;
            go.transform.forward = torpedoDir;
        }
    }

    void EmitGas()
    {
        StartCoroutine(GasRoutine());
    }

    IEnumerator GasRoutine()
    {
        // The circle warning shows for 2 s. Afterwards the gas particle object stays on, and the
        // smoke prefab deals continuous damage.
        circleWarnObj.SetActive(true);
        yield return new WaitForSeconds(2f);
        circleWarnObj.SetActive(false);
        gasParticleObj.SetActive(true);

        GameObject go = Instantiate(gasSmokeSrc, transform.position, Quaternion.identity);
        go.GetComponent<HitContinuous>().damage = volcanoGasDamage;
    }
}
