/*
 * Builds an island from its IslandStatus: it places the island and puts a Docking prefab on the
 * chosen DockingPos child. An uncleared island then spawns its guard fleet with the dock off,
 * while one already cleared just turns the dock on. Guards report deaths through RemoveEnemy. When
 * the last one dies while the player lives, the island is saved as cleared, the dock opens, the
 * reward popup shows and scaled time stops. TryRespawn rebuilds a damaged fleet, and
 * spawnEnemyList is the shared record of live guards.
 */
using System.Collections.Generic;

using UnityEngine;

public class Island : MonoBehaviour
{
    public Docking myDock { get; private set; }
    private DockingPos[] dockingPos;
    private GameObject dockingSrc;

    public IslandStatus status;
    [SerializeField]
    private List<ShipBase> spawnEnemyList;

    private GameObject islandSignSrc;
    public int GetCurrentEnemyCount
    {
        get
        {
            if (spawnEnemyList == null)
                return 0;
            return spawnEnemyList.Count;
        }
    }

    private void Awake()
    {
        dockingPos = GetComponentsInChildren<DockingPos>();
        dockingSrc = Resources.Load<GameObject>("Prefabs/Docking");
        islandSignSrc = Resources.Load<GameObject>("Prefabs/IslandShipObject");
    }

    private void OnEnable()
    {
        // When re-enabled, a cleared island turns its dock back on, which restarts the bubble
        // particles.
        if (myDock != null)
        {
            if (PlayerInfo.Instance.GetIsClearIsland(status.islandId))
            {
                myDock.DockingActive(true);
            }
        }
    }

    public void SetIslandData(IslandStatus data)
    {
        status = data;
        transform.position = data.islandPosition;
        transform.rotation = data.islandRotation;
        // SetIslandData may run before Awake has cached these, so both are loaded on demand.
        if (dockingPos == null)
        {
            dockingPos = GetComponentsInChildren<DockingPos>();
        }
        if (dockingSrc == null)
        {
            dockingSrc = Resources.Load<GameObject>("Prefabs/Docking");
        }

        // With -1 or no DockingPos children no dock is created. Other values are clamped, so 5
        // with three children uses index 2.
        if (dockingPos.Length != 0 && status.selectedDockNumber != -1)
        {
            int number = Mathf.Clamp(status.selectedDockNumber, 0, dockingPos.Length - 1);
            if (dockingSrc != null)
            {
                var dockingObj = Instantiate(dockingSrc, dockingPos[number].transform);
                myDock = dockingObj.GetComponent<Docking>();
                myDock.myIsland = this;

                Transform dockTrans = dockingObj.transform;
                dockTrans.localRotation = Quaternion.identity;
                dockTrans.localPosition = Vector3.zero;
            }
        }

        // Without a dock or a GameManager the island is only positioned and no fleet is spawned.
        if (myDock == null)
            return;
        if (GameManager.Instance == null)
            return;

        // An uncleared island gets a fresh list and fleet with its dock closed; a cleared one only
        // opens its dock.
        spawnEnemyList = new List<ShipBase>();
        if (!PlayerInfo.Instance.GetIsClearIsland(status.islandId))
        {
            myDock.DockingActive(false);
            Spawn();
        }
        else
        {
            myDock.DockingActive(true);
        }
    }
    public void TryRespawn()
    {

        if (myDock == null)
            return;
        if (GameManager.Instance == null)
            return;
        if (PlayerInfo.Instance.GetIsClearIsland(status.islandId))
            return;

        // Compares the planned total with the live count. With 5 planned and 5 alive nothing
        // happens; with 3 alive, those 3 are destroyed and 5 are spawned. If the last guard died
        // while the player was dead, the list is empty but the island is not cleared, so it is
        // refilled here.
        int totalEnemyCount = 0;
        foreach (var datum in status.spawnList)
        {
            totalEnemyCount += datum.count;
        }
        //여기서 관리되는 몬스터 총 숫자가 변하지 않았으면 리스폰 시도 안함
        if (totalEnemyCount == spawnEnemyList.Count)
        {
            return;
        }

        AllEnemiesDestroy();
        Spawn();
    }

    private void AllEnemiesDestroy()
    {
        for (int i = 0; i < spawnEnemyList.Count; i++)
        {
            Destroy(spawnEnemyList[i].gameObject);
        }
        spawnEnemyList.Clear();
    }

    private void Spawn()
    {
        ShipEnemyController shipEnemyController = null;

        float SPAWN_RADIUS = 25;
        // The enemy level is the Enemylevelmax of the islandSheet row indexed by islandId.
        int level = EnemySpawnManager.Instance.islandSheet.dataArray[status.islandId].Enemylevelmax;
        for (int i = 0; i < status.spawnList.Count; i++)
        {
            // Positions are 55 units behind the dock plus a random offset of up to 25 on x and z,
            // flattened to y = 0. Each independent ship rerolls the position after it is placed.
            Vector3 spawnPos = (myDock.transform.position) + (myDock.transform.forward * -55) + new Vector3(Random.Range(-SPAWN_RADIUS, SPAWN_RADIUS), 0, Random.Range(-SPAWN_RADIUS, SPAWN_RADIUS));
            spawnPos.y = 0;
            // Same leader rule as gates: one WhaleShiDae ship per entry, and its controller turns
            // later entries into its sub ships.
            if (status.spawnList[i].shipType == EShipType.WhaleShiDae)
            {
                ShipBase spawnship = EnemySpawnManager.Instance.Spawn(status.spawnList[i].shipType, level);
                shipEnemyController = spawnship.GetComponent<ShipEnemyController>();
                shipEnemyController.SetGoBackPlace(spawnPos);
                spawnship.transform.position = spawnPos;
                spawnship.transform.SetParent(transform);
                spawnship.transform.forward = -myDock.transform.forward;
                spawnship.SetBaseData(ShipDataManager.Instance.GetShipBaseData(status.spawnList[i].shipType));
                spawnship.SetLevel(level);
                spawnship.checkDelegate += RemoveEnemy;
                Instantiate(islandSignSrc, spawnship.transform);
                spawnEnemyList.Add(spawnship);
            }
            else if (shipEnemyController != null)
            {
                //스폰
                shipEnemyController.SpawnSubShip(status.spawnList[i].count, status.spawnList[i].shipType, (shipBase) =>
                {
                    spawnEnemyList.Add(shipBase);
                    shipBase.checkDelegate += RemoveEnemy;

                    Instantiate(islandSignSrc, shipBase.transform);
                });
            }
            else
            {
                for (int j = 0; j < status.spawnList[i].count; j++)
                {
                    ShipBase spawnship = EnemySpawnManager.Instance.Spawn(status.spawnList[i].shipType, level);
                    spawnship.transform.position = spawnPos;
                    spawnship.transform.forward = -myDock.transform.forward;
                    spawnship.transform.SetParent(this.transform);
                    spawnship.SetBaseData(ShipDataManager.Instance.GetShipBaseData(status.spawnList[i].shipType));
                    spawnship.SetLevel(level);
                    spawnship.checkDelegate += RemoveEnemy;
                    Instantiate(islandSignSrc, spawnship.transform);

                    GameObject go = new GameObject();
                    Transform trans = go.transform;
                    trans.parent = spawnship.transform;
                    trans.position = spawnPos;
                    // The return point is set before spawnPos is rerolled for the next ship.
                    spawnship.GetComponent<ShipEnemyController>().SetGoBackPlace(spawnPos);
                    spawnPos = (myDock.transform.position) + (myDock.transform.forward * -55) + new Vector3(Random.Range(-SPAWN_RADIUS, SPAWN_RADIUS), 0, Random.Range(-SPAWN_RADIUS, SPAWN_RADIUS));
                    spawnPos.y = 0;

                    spawnEnemyList.Add(spawnship);
                }
            }
        }
    }

    private void RemoveEnemy(ShipBase ship)
    {
        // Contains ignores duplicate reports and ships this island does not own.
        if (spawnEnemyList.Contains(ship))
        {
            spawnEnemyList.Remove(ship);

            if (UI_Manager.Instance.ui_mainGame.ui_islandStatus != null)
            {
                UI_Manager.Instance.ui_mainGame.ui_islandStatus.RefreshLeftEnemyCount();
            }
            if (spawnEnemyList.Count <= 0)
            {
                //나 죽음 리턴 함
                if (GameManager.Instance.playerShip.IsDie)
                    return;

                // Reached only while the player ship is alive. The clear is recorded first, then
                // the dock opens, the status panel hides and the reward popup shows.
                PlayerInfo.Instance.SetClearIsland(status.islandId);
                myDock.DockingActive(true);

                if (UI_Manager.Instance.ui_mainGame.ui_islandStatus != null)
                {
                    UI_Manager.Instance.ui_mainGame.ui_islandStatus.gameObject.SetActive(false);
                }
                UI_Manager.Instance.ui_mainGame.ui_islandRewardPopup.gameObject.SetActive(true);
                UI_Manager.Instance.ui_mainGame.ui_islandRewardPopup.SetIslandData(status);
                if (UI_Manager.Instance.ui_worldMap.islandWorldmapDic.ContainsKey(status.islandId))
                {
                    UI_Manager.Instance.ui_worldMap.islandWorldmapDic[status.islandId].SetData(this);
                }
                //클리어 사운드
                AudioManager.Instance.PlaySFX("island_win");

                PlayerInfo.Instance.CheckSubShip();

                FlagManager.Instance.CheckIslandFlag();

                //시간 조정
                Time.timeScale = 0.0f;
                // Scaled game time is frozen just above. Analytics use the island id when nameText
                // is empty and the name otherwise, and a second event logs the total number of
                // cleared islands.
                if (status.nameText.Equals(""))
                {
                    GoogleAnalyticsV3.instance.LogEvent("섬 클리어", "Island " + status.islandId, "Level: " + PlayerInfo.Instance.myData.mainShipLevel.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV3.instance.LogEvent("섬 클리어", status.nameText, "Level: " + PlayerInfo.Instance.myData.mainShipLevel.ToString(), 1);
                }
                GoogleAnalyticsV3.instance.LogEvent("섬 클리어 갯수", "섬 클리어 갯수", PlayerInfo.Instance.ClearIslandCount.ToString(), 1);
            }
        }
    }
}
