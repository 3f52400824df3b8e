/*
 * Spawns enemy ships in timed waves in front of the player's ship and keeps the registry of living
 * enemies that other code reads and edits. The SpawnEnemy coroutine, started in Start, counts
 * unpaused time and sizes each wave from the main ship level data. It picks a type for each ship
 * by a weighted roll, places it through SpawnEnemyModel, gives it a model, base data and level,
 * and registers it through AddEnemyList. spawnEnemyList holds the ships that count toward a
 * 15-ship cap, which is kept by culling the farthest ship. allEnemyHealthList also holds the
 * health of ships made by Spawn, and ghost and tutorial spawns are separate one-off entry points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemySpawnManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake overwrites it.
    /// </summary>
    public static EnemySpawnManager Instance;

    [SerializeField]
    private GameObject ghostParticleSrc;
    [SerializeField]
    private GameObject ghostHandSrc;

    /// <summary>
    /// Layer mask for the island raycast in SpawnEnemyModel; it is filled only in Start and holds 0
    /// until then.
    /// </summary>
    private int islandLayer;

    [SerializeField]
    public IslandSheetData islandSheet;

    /// <summary>
    /// Loaded in Awake; wave sizing reads its dataArray at the player's main ship level minus one,
    /// so level 1 is index 0.
    /// </summary>
    private MainShipData mainShipData;

    //±âº»ÀûÀÎ ÀûÀÇ exp, gold ¾ó¸¶ ¾îÂ÷ÇÇ. 
    private int spawnLevel = 0;

    /// <summary>
    /// Passed to SetLevel on spawned ships and used to pick the model tier, SpawnLevel / 100 + 1
    /// clamped to 1..10.
    /// </summary>
    public int SpawnLevel
    {
        get
        {
            return spawnLevel;
        }

        set
        {
            if(value != spawnLevel)
            spawnLevel = value;
        }
    }

    private void Awake()
    {
        Instance = this;

        mainShipData = Resources.Load<MainShipData>("Data/MainShipData");
    }

    /// <summary>
    /// Uses only the first sailor in the health-down skill list: if it is owned at level 1, 2 or 3
    /// the factor is 0.9, 0.85 or 0.8. An empty list, an unowned sailor or any other level gives 1.
    /// </summary>
    public float EnemyHealthFactor
    {
        get
        {
            float factor = 1f;
            var list = SailorDataManager.Instance.skill_enemyHealthDown;
            if (list.Count > 0)
            {
                MySailorInventory mySailor = MyInventoryDataManager.Instance.GetMySailorData(list[0]);
                if(mySailor.isHave)
                {
                    switch(mySailor.level)
                    {
                        case 1:
                            factor = 0.9f;
                            break;
                        case 2:
                            factor = 0.85f;
                            break;
                        case 3:
                            factor = 0.8f;
                            break;
                    }    
                }
            }

            return factor;
        }
    }

    private void Start()
    {
        // The coroutine yields a frame before doing anything else, so the island mask and list set
        // below are filled before it places a ship.
        StartCoroutine(SpawnEnemy());

        islandLayer = LayerMask.GetMask("Island");

        shipList.Add(EShipType.Normal);
        shipList.Add(EShipType.Cannon);
        shipList.Add(EShipType.Rapid);
        shipList.Add(EShipType.SuicideBomb);
        shipList.Add(EShipType.Guide);
        shipList.Add(EShipType.Multi);
    }

    private IEnumerator SpawnEnemy()
    {
        yield return null;

        yield return new WaitUntil(() => GameManager.Instance.playerShip != null);

        ShipBase playerShip = GameManager.Instance.playerShip;
        Transform playerTrans = playerShip.transform;

        float totalTime = 0;
        float coolTime = 37f;
        float firstWaveDelay = 5f;
        float spawnDistance = 90f;

        // Starting at 37 - 5 = 32 makes the first wave come after 5 seconds of counted time, and
        // every later wave 37 seconds apart.
        totalTime = coolTime - firstWaveDelay;

        while (true)
        {
            // No time is counted before the tutorial has been watched, while on an island, or
            // while isSpawnPause is set (it starts true). totalTime keeps its value through these
            // waits.
            if (!PlayerInfo.Instance.myData.isWatchedTutorial)
            {
                yield return null;
                continue;
            }

            if ((GameManager.Instance != null && GameManager.Instance.IsInIsland) || isSpawnPause)
            {
                yield return null;
                continue;
            }
            
            // The player ship is looked up again from GameManager when it is gone, and the frame
            // is skipped while there is no transform.
            if (playerShip == null)
                playerShip = GameManager.Instance.playerShip;

            if (playerTrans == null && playerShip != null)
                playerTrans = playerShip.transform;

            if (playerTrans == null)
            {
                yield return null;
                continue;
            }

            totalTime += Time.deltaTime;

            // Example: a SpawnLevel of 250 gives 250 / 100 + 1 = 3; levels 0..99 give 1, and 900
            // or more gives 10.
            int shipMainLevel = Mathf.Clamp(SpawnLevel / 100 + 1, 1, 10);

            if (totalTime >= coolTime)
            {
                // Subtracting instead of zeroing keeps the frame's overshoot, so the 37-second
                // rhythm does not drift.
                totalTime -= coolTime;

                // The whole part of Levelfactor is the base ship count, and its fraction, in
                // thousandths, is the chance of one extra ship. Example: 2.35 gives 2 ships, plus
                // a third when the roll is at most 350 of 1000, about 35% of the time.
                float factor = mainShipData.dataArray[(int)PlayerInfo.Instance.myData.mainShipLevel - 1].Levelfactor;
                int count = (int)factor;
                float extraShipChance = factor - count;
                extraShipChance *= 1000;

                if (UnityEngine.Random.Range(0f, 1000f) <= extraShipChance)
                    count++;

                // Allows at most one leader per wave.
                bool isCreateMainShip = false;

                for (int i = 0; i < count; ++i)
                {
                    // Once 15 or more enemies are listed, each new ship first removes the listed
                    // ship farthest from the player, compared by squared distance, through
                    // ShipDestroy(false).
                    if (IsCanSpawnLimit == false)
                    {
                        float maxDistance = 0f;
                        ShipBase maxDistanceShip = null;

                        foreach (ShipBase spawnEnemy in spawnEnemyList)
                        {
                            Vector3 vector = playerTrans.position - spawnEnemy.transform.position;
                            float distance = vector.sqrMagnitude;

                            if (maxDistance < distance)
                            {
                                maxDistanceShip = spawnEnemy;
                                maxDistance = distance;
                            }
                        }

                        if (maxDistanceShip != null)
                            maxDistanceShip.ShipDestroy(false);
                    }

                    spawnDistance = 70f;

                    bool isMainShip = false;

                    EShipType eShipType = EShipType.END;

                    // The cumulative bands on a 0..100 roll are: leader up to 12, Normal to 35,
                    // Rapid to 54, Cannon to 72, Gas to 78, Guide to 89, and Multi above that. A
                    // leader needs a wave of at least 3 ships and no leader yet; otherwise a roll
                    // of 12 or less falls into Normal, which then covers 35%.
                    float randomSpawn = Random.Range(0f, 100f);
                    float leaderProb = 12f;
                    float normalProb = 23f;
                    float rapidProb = 19f;
                    float cannonProb = 18f;
                    float gasProb = 6f;
                    float guideProb = 11f;


                    if (randomSpawn <= leaderProb && isCreateMainShip == false && count >= 3)
                    {
                        eShipType = EShipType.Main;
                        isCreateMainShip = true;
                        isMainShip = true;
                    }
                    else if (randomSpawn <= leaderProb + normalProb)
                    {

                        eShipType = EShipType.Normal;
                    }
                    else if (randomSpawn <= leaderProb + normalProb + rapidProb)
                    {
                        eShipType = EShipType.Rapid;
                    }
                    else if (randomSpawn <= leaderProb + normalProb + rapidProb + cannonProb)
                    {
                        eShipType = EShipType.Cannon;
                    }
                    else if (randomSpawn <= leaderProb + normalProb + rapidProb + cannonProb + gasProb)
                    {
                        eShipType = EShipType.Gas;
                    }
                    else if (randomSpawn <= leaderProb + normalProb + rapidProb + cannonProb + gasProb + guideProb)
                    {
                        eShipType = EShipType.Guide;
                    }
                    else
                    {
                        eShipType = EShipType.Multi;
                    }

                    ShipBase spawnShipBase;

                    // spawnDistance is a fixed 70: the ship spawns that far ahead of the player,
                    // pulled short of any island in the way.
                    SpawnEnemyModel(playerTrans, spawnDistance, out spawnShipBase);

                    if (i != 0)
                    {
                        // Every ship after the first is shifted to the player's right or left by a
                        // whole number of units from 8 to 29, times its index, so later ships
                        // spread wider. Example: i = 2 with a roll of 10 moves the ship 20 units.
                        Vector3 offsetPos = UnityEngine.Random.Range(8, 30) * i * playerTrans.right * (UnityEngine.Random.value < 0.5f ? 1 : -1);
                        spawnShipBase.transform.position += offsetPos;
                    }

                    if (isMainShip)
                    {
                        // The leader's model comes from the main ship table at the tier, falling
                        // back to LEVEL_01 when that tier has no modelSrc. enemyModelSrc is used
                        // in preference to modelSrc whenever it is set.
                        ShipMainData mainShip = ShipDataManager.Instance.GetMainData((EShipMain)shipMainLevel);

                        if (mainShip.modelSrc == null)
                            mainShip = ShipDataManager.Instance.GetMainData(EShipMain.LEVEL_01);

                        ShipBaseData shipBaseData = ShipDataManager.Instance.GetShipBaseData(EShipType.Main);

                        if (mainShip.enemyModelSrc != null)
                            spawnShipBase.SpawnShipModel(mainShip.enemyModelSrc, ELayerType.Enemy);
                        else
                            spawnShipBase.SpawnShipModel(mainShip.modelSrc, ELayerType.Enemy);

                        spawnShipBase.SetBaseData(shipBaseData);
                        spawnShipBase.SetLevel(SpawnLevel);

                        ShipEnemyController main = spawnShipBase.GetComponent<ShipEnemyController>();

                        //이미 생성된 array[i] 개수보다 큰지 검사(소환할 개수보다 크지 않으면 안됨)
                        int childCount = Mathf.Min(count - i - 1, 4);
                        // The leader takes up to 4 escorts from the wave's remaining slots, and
                        // advancing i counts them as spawned. Example: with count 5 and the leader
                        // at i = 0 there are 4 escorts and the wave ends; with count 3 and the
                        // leader at i = 1 there is 1 escort.
                        i += childCount;

                        for (int j = 0; j <childCount; ++j)
                        {
                            EShipType shipType = EShipType.Normal;
                            float childShipProb = UnityEngine.Random.Range(0f, 100f);

                            // Escort rolls use the same bands but can never give a leader, so a
                            // roll from 0 to 35 gives Normal.
                            if (childShipProb <= leaderProb + normalProb)
                            {
                                shipType = EShipType.Normal;
                            }
                            else if (childShipProb <= leaderProb + normalProb + rapidProb)
                            {
                                shipType = EShipType.Rapid;
                            }
                            else if (childShipProb <= leaderProb + normalProb + rapidProb + cannonProb)
                            {
                                shipType = EShipType.Cannon;
                            }
                            else if (childShipProb <= leaderProb + normalProb + rapidProb + cannonProb + gasProb)
                            {
                                shipType = EShipType.Gas;
                            }
                            else if (childShipProb <= leaderProb + normalProb + rapidProb + cannonProb + gasProb + guideProb)
                            {
                                shipType = EShipType.Guide;
                            }
                            else
                            {
                                shipType = EShipType.Multi;
                            }

                            // Escorts are created by the leader's controller; the callback levels
                            // each one and registers it, so escorts count toward the 15-ship cap
                            // too.
                            main.SpawnSubShip(1, shipType, delegate (ShipBase ship) {
                                ship.SetLevel(SpawnLevel);
                                AddEnemyList(ship);
                            });
                        }
                    }

                    if (isMainShip == false)
                    {
                        int r = UnityEngine.Random.Range(0, shipList.Count);
                        // Non-leaders use the sub ship data for their type at the same tier,
                        // falling back to LEVEL_01 when the entry or its modelSrc is missing.
                        ShipSubData shipSubData = ShipDataManager.Instance.GetSubShipData(eShipType, (EShipSub)shipMainLevel);
                        if (shipSubData == null || shipSubData.modelSrc == null)
                            shipSubData = ShipDataManager.Instance.GetSubShipData(eShipType, EShipSub.LEVEL_01);

                        ShipBaseData shipBaseData = ShipDataManager.Instance.GetShipBaseData(eShipType);

                        if (shipSubData.enemyModelSrc != null)
                            spawnShipBase.SpawnShipModel(shipSubData.enemyModelSrc, ELayerType.Enemy);
                        else
                            spawnShipBase.SpawnShipModel(shipSubData.modelSrc, ELayerType.Enemy);

                        spawnShipBase.SetBaseData(shipBaseData);
                        spawnShipBase.SetLevel(SpawnLevel);
                    }

                    // Each ship placed directly by this loop, leader included, starts its go-back
                    // routine with 60; escorts made through SpawnSubShip do not pass through here.
                    ShipEnemyController goBack = spawnShipBase.GetComponent<ShipEnemyController>();

                    //¸¶Áö¸· ´ÜÀÏ ÈÄ, °íÇâ ÀÚ±âÀÚ¸® µÞÂÊÀ¸·Î º¹±Í·çÆ¾ Ãß°¡
                    if (goBack != null)
                        goBack.StartGoBackStartPositionCoroutine(60);

                    AddEnemyList(spawnShipBase);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Starts the go-back routine on every listed enemy with 0.5 instead of the 60 given at spawn;
    /// ships made only through Spawn are not in this list.
    /// </summary>
    public void AllEnemiesGobackNow()
    {
        foreach (ShipBase enemy in spawnEnemyList)
        {
            ShipEnemyController goBack = enemy.GetComponent<ShipEnemyController>();

            if(goBack != null)
                goBack.StartGoBackStartPositionCoroutine(0.5f);
        }
    }

    /// <summary>
    /// Builds one enemy at the world origin, and the caller places it. Main and Elite use main ship
    /// data and other types use sub ship data, with the same tier rule and LEVEL_01 fallback as the
    /// waves. Only its Health is registered, so it stays out of spawnEnemyList, the cap and
    /// culling.
    /// </summary>
    public ShipBase Spawn(EShipType spawnType, int level)
    {
        ShipBase shipBase = null;

        int shipMainLevel = level;
        shipMainLevel = Mathf.Clamp(shipMainLevel / 100 + 1, 1, 10);


        ShipBaseData shipBaseData = ShipDataManager.Instance.GetShipBaseData(spawnType);

        ShipGenerator.Instance.SpawnEnemy(Vector3.zero, Quaternion.identity, out shipBase);

        if (spawnType == EShipType.Main || EShipType.Elite == spawnType)
        {
            ShipMainData mainShip = ShipDataManager.Instance.GetMainData((EShipMain)shipMainLevel);

            if(mainShip.modelSrc == null)
            mainShip = ShipDataManager.Instance.GetMainData(EShipMain.LEVEL_01);

            if (mainShip.enemyModelSrc != null)
                shipBase.SpawnShipModel(mainShip.enemyModelSrc, ELayerType.Enemy);
            else
                shipBase.SpawnShipModel(mainShip.modelSrc, ELayerType.Enemy);
        }
        else
        {
            ShipSubData subShip = ShipDataManager.Instance.GetSubShipData(spawnType, (EShipSub)shipMainLevel);
            
            if(subShip == null || subShip.modelSrc == null)
            subShip = ShipDataManager.Instance.GetSubShipData(spawnType, EShipSub.LEVEL_01);

            if(subShip.enemyModelSrc != null)
                shipBase.SpawnShipModel(subShip.enemyModelSrc, ELayerType.Enemy);
            else
                shipBase.SpawnShipModel(subShip.modelSrc, ELayerType.Enemy);
        }

        shipBase.SetBaseData(shipBaseData);
        shipBase.SetLevel(level);
       
        AddOnlyHealth(shipBase.myHealth);

        return shipBase;
    }

    /// <summary>
    /// Places a new enemy spawnRange units ahead of the player. If a ray along the heading hits an
    /// island first, the point moves to the hit and then 10 units out along the surface normal.
    /// Height is then forced to 0, and the ship faces the opposite way from the player's yaw.
    /// </summary>
    private void SpawnEnemyModel(Transform playerTrans, float spawnRange, out ShipBase shipBase)
    {
        Vector3 spawnPos = playerTrans.position + playerTrans.forward * spawnRange;

        RaycastHit raycastHit;

        if (Physics.Raycast(playerTrans.position, playerTrans.forward, out raycastHit, spawnRange, islandLayer))
        {
            spawnPos.x = raycastHit.point.x;
            spawnPos.z = raycastHit.point.z;
            spawnPos += raycastHit.normal * 10;
        }

        spawnPos.y = 0;

        Quaternion spawnRotation = Quaternion.Euler(0, playerTrans.rotation.eulerAngles.y + 180f, 0);

        ShipGenerator.Instance.SpawnEnemy(spawnPos, spawnRotation, out shipBase);
    }

    /// <summary>
    /// Health of every tracked enemy, including ships from Spawn that are not in spawnEnemyList.
    /// </summary>
    public List<Health> allEnemyHealthList = new List<Health>();
    /// <summary>
    /// Enemies that count toward the cap, can be culled and are recalled by AllEnemiesGobackNow;
    /// each ship appears at most once.
    /// </summary>
    public List<ShipBase> spawnEnemyList = new List<ShipBase>();
    /// <summary>
    /// Starts true, so waves do not begin until other code clears it.
    /// </summary>
    public bool isSpawnPause = true;

    public void DestroyAllEnemies()
    {
        for (int i = 0; i < spawnEnemyList.Count; ++i)
        {
            if (spawnEnemyList[i] != null)
            {
                // 해당 함수에서 자동으로 삭제함
                spawnEnemyList[i].ShipDestroy(false);

                // Stepping i back after each destroy rereads the slot that the next ship has moved
                // into; null entries are skipped and removed by the final Clear.
                --i;
            }
        }

        // Also cancels a pending ghost spawn; it is stopped by name because SpawnGhost starts it
        // by name.
        StopCoroutine("SpawnGhostRoutine");
        spawnEnemyList.Clear();
    }

    public bool IsCanSpawnLimit
    {
        get
        {
            // True while there is room, that is, while fewer than 15 ships are listed.
            return (spawnEnemyList.Count < 15);
        }
    }

    /// <summary>
    /// Adds the ship and its Health once each, so repeated calls change nothing.
    /// </summary>
    public void AddEnemyList(ShipBase enemy)
    {
        if (spawnEnemyList.Contains(enemy) == false)
        {
            spawnEnemyList.Add(enemy);
        }

        if (allEnemyHealthList.Contains(enemy.myHealth) == false)
        {
            allEnemyHealthList.Add(enemy.myHealth);
        }
    }

    /// <summary>
    /// Tracks a Health without putting its ship in spawnEnemyList, as Spawn needs.
    /// </summary>
    public void AddOnlyHealth(Health health)
    {
        if (allEnemyHealthList.Contains(health) == false)
        {
            allEnemyHealthList.Add(health);
        }
    }

    /// <summary>
    /// Removes each entry only if it is present, so it does nothing for a ship that is not tracked.
    /// </summary>
    public void RemoveEnemyList(ShipBase enemy)
    {
        if (spawnEnemyList.Contains(enemy))
        {
            spawnEnemyList.Remove(enemy);
        }

        if (allEnemyHealthList.Contains(enemy.myHealth))
        {
            allEnemyHealthList.Remove(enemy.myHealth);
        }
    }

    public void SpawnGhost()
    {
        StartCoroutine("SpawnGhostRoutine");
    }

    /// <summary>
    /// Puts a smoke effect near the player, waits 2 seconds and then places the ghost hand, unless
    /// the player has entered an island, in which case the smoke is destroyed. The base point is
    /// offset 8 units toward world -x and 48 toward world +z, not along the ship's heading. An
    /// island within 70 units along world forward turned 10 degrees moves the point 30 units from
    /// the hit, back toward the player.
    /// </summary>
    IEnumerator SpawnGhostRoutine()
    {
        ShipBase playerShip = GameManager.Instance.playerShip;

        if (playerShip == null)
            yield break;

        Vector3 playerPosition = GameManager.Instance.playerShip.transform.position;
        Quaternion rotation = Quaternion.Euler(0f, -10f, 0f);
        Vector3 direction = rotation * Vector3.forward;
        Vector3 spawnPos = playerPosition + (new Vector3(-8, 0, 48));
        int islandLayer = LayerMask.GetMask(new string[] {"Island"});
        RaycastHit hit;

        if (Physics.Raycast(playerPosition, direction, out hit, 70, islandLayer))
        {
            Vector3 dir = (playerPosition - hit.point);
            spawnPos = hit.point + dir.normalized * 30f;
        }

        // The smoke sits 10 units toward world -z and 11 units above the spawn point, facing -z
        // like the hand.
        Vector3 smokeSpawnPos = spawnPos + Quaternion.Euler(0f, -180f, 0f) * Vector3.forward * 10 + Vector3.up * 11f;
        GameObject smokeObj = Instantiate(ghostParticleSrc, smokeSpawnPos, Quaternion.Euler(0f, -180f, 0f));
        GameManager.Instance.AddObject(smokeObj);

        yield return new WaitForSeconds(2f);

        if(GameManager.Instance.IsInIsland)
        {
            Destroy(smokeObj);
            yield break;
        }

        GameObject ghostObj = Instantiate(ghostHandSrc, spawnPos, Quaternion.Euler(0f, -180f, 0f));
        GameManager.Instance.AddObject(ghostObj);
    }

    private List<EShipType> shipList = new List<EShipType>();

    /// <summary>
    /// Marks the goldbox tutorial as had and spawns a level 1 Normal ship 22 units ahead, with half
    /// health and DamageFactor 0. It is not added to spawnEnemyList here.
    /// </summary>
    public void TutorialEnemySpawn()
    {

        if (TutorialManager.Instance.IsHadTutorial("goldbox") == false)
        {
           TutorialManager.Instance.SetHadTutorial("goldbox");
        }

        Transform playerTrans = GameManager.Instance.playerShip.transform;

        ShipBase shipBase;

        SpawnEnemyModel(playerTrans, 22, out shipBase);

        ShipSubData subShip = ShipDataManager.Instance.GetSubShipData(EShipType.Normal, EShipSub.LEVEL_01);
        ShipBaseData shipBaseData = ShipDataManager.Instance.GetShipBaseData(EShipType.Normal);

        shipBase.SpawnShipModel(subShip.enemyModelSrc, ELayerType.Enemy);
        shipBase.SetBaseData(shipBaseData);
        shipBase.SetLevel(1);

        // Half of HP_MAX, rounded down by the cast: an HP_MAX of 101 gives 50.
        int hpValue = (int)(shipBase.myHealth.HP_MAX * 0.5f);
        shipBase.myHealth.SetHealthPoint(hpValue, hpValue);

        shipBase.DamageFactor = 0;
    }

    /// <summary>
    /// Spawns two level 1 Normal ships 22 units ahead, each moved 3 units in a random flat
    /// direction, at 60% of HP_MAX and with DamageFactor 0, and registers both.
    /// </summary>
    public void TutorialSecondEnemySpawn()
    {
        Transform playerTrans = GameManager.Instance.playerShip.transform;

        for (int i = 0; i < 2; ++i)
        {
            Vector3 offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));

            offset = offset.normalized * 3;

            ShipBase shipBase;

            SpawnEnemyModel(playerTrans, 22, out shipBase);

            shipBase.transform.position += offset;

            ShipSubData subShip = ShipDataManager.Instance.GetSubShipData(EShipType.Normal, EShipSub.LEVEL_01);
            ShipBaseData shipBaseData = ShipDataManager.Instance.GetShipBaseData(EShipType.Normal);

            shipBase.SpawnShipModel(subShip.enemyModelSrc, ELayerType.Enemy);
            shipBase.SetBaseData(shipBaseData);
            shipBase.SetLevel(1);

            int hpValue = (int)(shipBase.myHealth.HP_MAX * 0.6f);
            shipBase.myHealth.SetHealthPoint(hpValue, hpValue);

            shipBase.DamageFactor = 0f;

            AddEnemyList(shipBase);
        }
    }
}
