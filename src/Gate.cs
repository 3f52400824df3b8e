/*
 * Controls a gate between worlds. Closing it with SetDoor(false) spawns its guard fleet and starts
 * a distance watch that shows the gate enemy panel. Each guard's death reports back through
 * RemoveEnemy, and when none remain the gate records cleared doors and opens with a tween. An open
 * gate's doorCollider lets a ship enter, which locks input, pauses enemy spawning and glides ship
 * and camera into the gate. The ship then accelerates until it has travelled 40 units, and the
 * world chosen by direction and gateStatus.worldNum loads behind a black screen. spawnEnemyList is
 * shared by the spawning, removal, respawn and counting code.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;

public class Gate : MonoBehaviour
{
    [SerializeField]
    private Transform leftDoor;
    [SerializeField]
    private Transform rightDoor;
    [SerializeField]
    public Collider doorCollider;
    [SerializeField]
    private GameObject[] openedObjects;
    [SerializeField]
    private int direction;

    /// <summary>
    /// Live guards for this gate; rebuilt from scratch by every EnemySpawn call and shrunk by
    /// RemoveEnemy.
    /// </summary>
    private List<ShipBase> spawnEnemyList;

    public GateStatus gateStatus;
    private GameObject gateShipObjectSrc;

    /// <summary>
    /// Both ranges are stored squared to compare with sqrMagnitude. The panel shows inside 90 units
    /// (8100) and hides beyond 95 (9025), so a player hovering around 92 units does not make it
    /// flicker.
    /// </summary>
    private float disappearCombatDist = 95.0f * 95.0f;
    private float startCombatDist = 90.0f * 90.0f;

    public int AliveEnemyCount { get { return spawnEnemyList.Count; } }

    /// <summary>
    /// Planned fleet size, summed from the count fields of the spawn list; entries with counts 1
    /// and 3 give 4.
    /// </summary>
    public int TotalEnemyCount
    {
        get
        {
            int result = 0;
            for (int i = 0; i < gateStatus.enemySpawnList.Count; i++) result += gateStatus.enemySpawnList[i].count;
            return result;
        }
    }

    public int Direction { get { return direction; } private set { direction = value; } }

    private void Awake()
    {
        gateShipObjectSrc = Resources.Load<GameObject>("Prefabs/GateShipObject");
    }

    public void SetDirection(int dir)
    {
        Direction = dir;
    }

    public void SetDoor(bool isOpen)
    {
        for (int i = 0; i < openedObjects.Length; i++)
        {
            openedObjects[i].SetActive(isOpen);
        }
        // Sets the open pose instantly, at the same angles Open tweens to, and enables the passage
        // trigger.
        if (isOpen)
        {
            leftDoor.localRotation = Quaternion.Euler(0, 130.0f, 0);
            rightDoor.localRotation = Quaternion.Euler(0, 50.0f, 0);

            doorCollider.enabled = true;
        }
        else
        {
            // Closing re-arms the gate: the doors shut, the passage trigger turns off, a new fleet
            // is spawned and the distance watch begins.
            leftDoor.localRotation = Quaternion.identity;
            rightDoor.localRotation = Quaternion.Euler(0, 180.0f, 0);

            doorCollider.enabled = false;
            EnemySpawn();
            StartCoroutine(NearCheck());
        }
    }

    public void Open()
    {
        print("문 열리는 끼이이이익 소리");
        // Both doors turn over 6 seconds. The passage trigger and opened objects are enabled only
        // when the right door's tween completes, so a ship cannot pass through mid-animation.
        leftDoor.DOLocalRotate(new Vector3(0, 130.0f, 0), 6.0f).SetEase(Ease.Linear);
        rightDoor.DOLocalRotate(new Vector3(0, 50.0f, 0), 6.0f).SetEase(Ease.Linear).OnComplete(
            () =>
            {
                print("문 다 열렸을때 철컥 비슷한소리");
                doorCollider.enabled = true;
                foreach (var item in openedObjects)
                {
                    item.SetActive(true);
                }
            });
    }

    private IEnumerator NearCheck()
    {
        // With no spawned guards the distance watch ends at once.
        if (spawnEnemyList.Count <= 0) yield break;

        var renderer = GetComponentInChildren<MeshRenderer>();
        var statusPanel = UI_Manager.Instance.ui_mainGame.ui_gateEnemyStatus;
        var wait = new WaitForSeconds(0.3f);
        // Polls every 0.3 s and retries each frame while the player ship is missing. The panel
        // opens only if it is not already showing. The inner loop then holds until the player is
        // beyond 95 units, hides the panel and falls back to waiting for the next approach.
        while (true)
        {
            var player = GameManager.Instance.playerShip;
            if (player == null)
            {
                yield return null;
                continue;
            }

            if ((player.transform.position - transform.position).sqrMagnitude < startCombatDist && statusPanel.gameObject.activeSelf == false)
            {
                statusPanel.gameObject.SetActive(true);
                statusPanel.SetGate(this);
                while (true)
                {
                    player = GameManager.Instance.playerShip;
                    if (player == null)
                    {
                        yield return null;
                        continue;
                    }
                    if ((player.transform.position - transform.position).sqrMagnitude > disappearCombatDist)
                    {
                        statusPanel.gameObject.SetActive(false);
                        break;
                    }
                    yield return wait;
                }
            }
            yield return wait;
        }
    }


    private void OnTriggerEnter(Collider col)
    {
        // Any collider with a ShipController among its parents starts the passage sequence.
        ShipController sc = col.GetComponentInParent<ShipController>();
        if (sc != null)
        {
            // Travel state is cancelled and saved here so the old destination is not carried into
            // the next world.
            sc.SetAutoDriveMode(false);
            PlayerInfo.Instance.myData.destinationIslandId = -1;
            GameManager.Instance.playerShipController.SetDestination(null);
            GameManager.Instance.worldManager.RefreshDestination(null);
            PlayerInfo.Instance.SaveData();

            if (UI_Manager.Instance.ui_worldMap.gameObject.activeSelf)
            {
                UI_Manager.Instance.WorldMapSetActive(false);
            }
            // Disabling the trigger first stops a second contact from restarting the sequence
            // while the ship is still inside it.
            doorCollider.enabled = false;

            // Clears the field, blocks touch input and pauses new spawns for the transition.
            EnemySpawnManager.Instance.DestroyAllEnemies();
            UI_Manager.Instance.TouchPanelActive(false);
            UI_Manager.Instance.SetTouchBlock(true);
            EnemySpawnManager.Instance.isSpawnPause = true;
            sc.StopNearIslandCheck();
            GameManager.Instance.playerShip.isBoundaryNoUse = true;
            GameManager.Instance.playerShip.rigidbody.velocity = Vector3.zero;
            GameManager.Instance.playerShip.SetTargetAngle(-999);
            // Subtracting forward * -2 puts the ship 2 units in front of the gate along its
            // forward axis, turned to the gate's yaw over 2.5 s.
            sc.transform.DOMove(transform.position - transform.forward * -2.0f, 2.5f, false);
            sc.transform.DORotate(new Vector3(0, transform.eulerAngles.y, 0), 2.5f);
            FollowTarget ft = GameManager.Instance.followTarget;
            ft.isPause = true;
            // The camera target is paused and moved onto the gate over 3 s. The zoom and the push
            // through start only when its rotation completes, after the ship's 2.5 s move has
            // already finished.
            ft.transform.DOMove(transform.position, 3.0f, false).SetEase(Ease.InOutQuad);
            ft.transform.DORotate(new Vector3(0, transform.eulerAngles.y, 0), 3.0f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                EnterPlayerBefore();
                StartCoroutine(EnterPlayer());
            });
        }
    }

    private void EnterPlayerBefore()
    {
        ShipController shipController = GameManager.Instance.playerShipController;
        FollowTarget ft = GameManager.Instance.followTarget;
        // Over 6 s the camera pivot moves back and up and the orthographic size shrinks to 32,
        // while EnterPlayer drives the ship forward.
        ft.cameraPivot.DOLocalMove(new Vector3(0, 130.0f, -661f), 6.0f, false).SetEase(Ease.InOutCubic);
        ft.cameraPivot.DOLocalRotate(new Vector3(10.0f, 0, 0), 6.0f).SetEase(Ease.InOutCubic);
        Camera.main.DOOrthoSize(32, 6.0f).SetEase(Ease.InOutCubic);
    }

    public void TryEnemyRespawn()
    {
        // Only a partly surviving fleet is rebuilt: the remaining ships are destroyed and a full
        // fleet is spawned again. A gate whose guards are all dead has a count of 0 and stays
        // clear.
        if (spawnEnemyList != null && spawnEnemyList.Count > 0)
        {
            foreach (var spawnEnemy in spawnEnemyList)
            {
                if (spawnEnemy != null)
                {
                    Destroy(spawnEnemy.gameObject);
                }
            }
            spawnEnemyList.Clear();
            EnemySpawn();
        }
    }

    private IEnumerator EnterPlayer()
    {
        WaitForFixedUpdate waitFixed = new WaitForFixedUpdate();
        ShipBase player = GameManager.Instance.playerShip;
        ShipController shipController = GameManager.Instance.playerShipController;
        Vector3 startPos = player.transform.position;
        // Each fixed step applies Acceleration(6) and measures straight-line distance from where
        // the push began. Past 40 units the loop ends after asking for a 2 s black screen whose
        // callback loads the target world.
        while (true)
        {
            player.Acceleration(6.0f);
            float dist = (startPos - player.transform.position).magnitude;
            if (dist > 40.0f)
            {
                UI_Manager.Instance.BlackScreenOn(2.0f, () =>
                {
                    GameManager.Instance.LoadWorld(direction, gateStatus.worldNum);
                }, true);
                break;
            }
            yield return waitFixed;
        }
    }

    private void EnemySpawn()
    {
        spawnEnemyList = new List<ShipBase>();
        ShipEnemyController shipEnemyController = null;

        float SPAWN_RADIUS = 20;
        int level = gateStatus.enemyLevel;
        var sData = gateStatus.enemySpawnList;
        for (int i = 0; i < gateStatus.enemySpawnList.Count; i++)
        {
            // Every group starts from the same point, 25 units behind the gate (against its
            // forward), flattened to y = 0.
            Vector3 spawnPos = (this.transform.position) + (this.transform.forward * -25) + new Vector3(0, 0, 0);
            spawnPos.y = 0;
            // A WhaleShiDae entry spawns exactly one ship whatever its count, and its controller
            // is kept. Later entries then become that ship's sub ships, so order in enemySpawnList
            // matters: entries listed before it spawn as independent ships.
            if (sData[i].shipType == EShipType.WhaleShiDae)
            {
                ShipBase spawnship = EnemySpawnManager.Instance.Spawn(sData[i].shipType, level);
                shipEnemyController = spawnship.GetComponent<ShipEnemyController>();
                shipEnemyController.SetGoBackPlace(spawnPos);
                spawnship.transform.position = spawnPos;
                spawnship.transform.SetParent(transform);
                spawnship.transform.forward = -transform.forward;
                spawnship.SetBaseData(ShipDataManager.Instance.GetShipBaseData(sData[i].shipType));
                spawnship.SetLevel(level);
                spawnship.checkDelegate += RemoveEnemy;
                Instantiate(gateShipObjectSrc, spawnship.transform);
                spawnEnemyList.Add(spawnship);
            }
            else if (shipEnemyController != null)
            {
                //스폰
                shipEnemyController.SpawnSubShip(sData[i].count, sData[i].shipType, (shipBase) =>
                {
                    // Sub ships reach the list only through this callback, and they get the same
                    // removal hook and gate marker as directly spawned ships.
                    spawnEnemyList.Add(shipBase);
                    shipBase.checkDelegate += RemoveEnemy;

                    Instantiate(gateShipObjectSrc, shipBase.transform);
                });
            }
            else
            {
                // Independent ships: the first of a group sits at the shared point, and each later
                // one gets a fresh random offset of up to 20 units on x and z. For example, a
                // count of 3 gives one ship at the centre and two scattered around it.
                for (int j = 0; j < sData[i].count; j++)
                {
                    ShipBase spawnship = EnemySpawnManager.Instance.Spawn(sData[i].shipType, level);
                    spawnship.transform.position = spawnPos;
                    spawnship.transform.forward = -transform.forward;
                    spawnship.transform.SetParent(this.transform);
                    spawnship.SetBaseData(ShipDataManager.Instance.GetShipBaseData(sData[i].shipType));
                    spawnship.SetLevel(level);
                    spawnship.checkDelegate += RemoveEnemy;
                    Instantiate(gateShipObjectSrc, spawnship.transform);

                    GameObject go = new GameObject();
                    Transform trans = go.transform;
                    trans.parent = spawnship.transform;
                    trans.position = spawnPos;
                    // The return point is the position this ship was spawned at; spawnPos is
                    // rerolled for the next ship only after it is set.
                    spawnship.GetComponent<ShipEnemyController>().SetGoBackPlace(spawnPos);
                    spawnPos = (this.transform.position) + (this.transform.forward * -25) + new Vector3(Random.Range(-SPAWN_RADIUS, SPAWN_RADIUS), 0, Random.Range(-SPAWN_RADIUS, SPAWN_RADIUS));
                    spawnPos.y = 0;

                    spawnEnemyList.Add(spawnship);
                }
            }

        }
    }

    /// <summary>
    /// Hooked to every spawned ship's checkDelegate; the Contains check ignores repeated reports
    /// and ships this gate does not own.
    /// </summary>
    private void RemoveEnemy(ShipBase ship)
    {
        if (spawnEnemyList.Contains(ship))
        {
            spawnEnemyList.Remove(ship);

            if (UI_Manager.Instance.ui_mainGame.ui_gateEnemyStatus.gameObject.activeSelf)
            {
                UI_Manager.Instance.ui_mainGame.ui_gateEnemyStatus.TextRefresh();
            }

            if (spawnEnemyList.Count <= 0)
            {
                var selectedWorldData = GameManager.Instance.worldManager.selectedWorldData;
                PlayerInfo.Instance.SetClearDoor(selectedWorldData.cubeNum, selectedWorldData.worldNum, Direction, true);

                // Worlds 1 to 6 of cube 1 are scanned, skipping the current one. Any gate index j
                // there that leads to the same target world is marked cleared as well.
                for (int i = 1; i <= 6; i++)
                {
                    if (i != selectedWorldData.worldNum)
                    {
                        var wData = GameManager.Instance.worldMaker.GetWorldData(1, i);
                        for (int j = 0; j < wData.gateList.Count; j++)
                        {
                            if (gateStatus.worldNum == wData.gateList[j].worldNum)
                            {
                                PlayerInfo.Instance.SetClearDoor(1, i, j, true);
                            }
                        }
                    }
                }

                var dstData = GameManager.Instance.worldMaker.GetWorldData(1, gateStatus.worldNum);
                // Only the first four gates of the destination world are checked. The first one
                // leading back to the current world is marked cleared, so the return door is
                // already open on arrival.
                for (int i = 0; i < 4; i++)
                {
                    if (selectedWorldData.worldNum == dstData.gateList[i].worldNum)
                    {
                        PlayerInfo.Instance.SetClearDoor(selectedWorldData.cubeNum, gateStatus.worldNum, i, true);
                        break;
                    }
                }
                // Opening also re-enables the passage trigger once the door tween ends.
                Open();
            }
        }
    }
}
