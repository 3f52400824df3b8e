/*
 * Runs timed world events while the player is at sea. Each non-empty colour list gets its own
 * cooldown routine. That routine brings one random object from the list in from 200 units away,
 * then waits until the object reports it is inactive again. A second routine advances ghost and
 * tornado timers kept in player data, saving them each time an event fires. Time spent on an
 * island does not count toward any of them, and the ghost and tornado timers also stop during boss
 * fights.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentManager : MonoBehaviour
{
    public static EnvironmentManager Instance;

    private const float BLUE_COOLTIME = 194f;
    private const float RED_COOLTIME = 86f;
    private const float GREEN_COOLTIME = 68f;    

    private const string KEY_GHOSTSHIP = "GhostShipEvent";

    [SerializeField]
    List<EnvironmentObject> typeBlueList = new List<EnvironmentObject>();
    [SerializeField]
    List<EnvironmentObject> typeRedList = new List<EnvironmentObject>();
    [SerializeField]
    List<EnvironmentObject> typeGreenList = new List<EnvironmentObject>();

    [SerializeField]
    private GameObject tornadoSrc;

    void Awake()
    {
        Instance = this;

        if(typeBlueList.Count > 0)
            StartCoroutine(EnvironmentCoolTimeRoutine(typeBlueList, BLUE_COOLTIME));

        if (typeRedList.Count > 0)
            StartCoroutine(EnvironmentCoolTimeRoutine(typeRedList, RED_COOLTIME));

        if (typeGreenList.Count > 0)
            StartCoroutine(EnvironmentCoolTimeRoutine(typeGreenList, GREEN_COOLTIME));

        StartCoroutine(EtcEnvironmentRoutine());
    }

    IEnumerator EtcEnvironmentRoutine()
    {
        // This may be null this early; the loop looks it up again and skips tornadoes until it
        // exists, while the ghost timer keeps counting.
        ShipBase playerShip = GameManager.Instance.playerShip;

        while (true)
        {
            if (GameManager.Instance.IsInIsland || GameManager.Instance.IsBossFighting)
            {
                yield return null;
                continue;
            }

            PlayerInfo.Instance.myData.tornadoEventTotalTime += Time.deltaTime;
            PlayerInfo.Instance.myData.ghostEventTotalTime += Time.deltaTime;

            // Every 1600 counted seconds a ghost spawns; subtracting the interval keeps the
            // leftover time.
            if(PlayerInfo.Instance.myData.ghostEventTotalTime >= 1600f)
            {
                EnemySpawnManager.Instance.SpawnGhost();
                PlayerInfo.Instance.myData.ghostEventTotalTime -= 1600f;
                PlayerInfo.Instance.SaveData();
                AudioManager.Instance.PlaySFX("ghost_spawn");
            }

            if (playerShip == null)
            {
                playerShip = GameManager.Instance.playerShip;
                yield return null;
                continue;
            }
                
            if (PlayerInfo.Instance.myData.tornadoEventTotalTime >= 300f)
            {
                // Spawns 3 to 7 tornadoes (the integer upper bound is excluded), each within 50
                // degrees of the player's heading and 20 to 80 units ahead.
                int spawnCount = Random.Range(3, 8);

                for (int i = 0; i < spawnCount; ++i)
                {
                    Vector3 spawnVector = Quaternion.Euler(0f, Random.Range(-50f, 50f), 0f) * playerShip.transform.forward;
                    Vector3 spawnPos = playerShip.transform.position + spawnVector * Random.Range(20f, 80f);

                    Instantiate(tornadoSrc, spawnPos, Quaternion.identity);
                }

                PlayerInfo.Instance.myData.tornadoEventTotalTime -= 300f;
                PlayerInfo.Instance.SaveData();
            }

            yield return null;
        }
    }

    /// <summary>
    /// One instance runs per colour list, with its own timer, and the timer resets to 0 while on an
    /// island. After an event fires, isPause holds the timer until the chosen object's
    /// InactiveAction runs. That action re-parents the object here and clears the pause, so each
    /// list sends out one object at a time.
    /// </summary>
    IEnumerator EnvironmentCoolTimeRoutine(List<EnvironmentObject> list, float coolTime)
    {
        float totalTime = 0;
        bool isPause = false;

        while (true)
        {
            if (GameManager.Instance.IsInIsland)
            {
                totalTime = 0;
                yield return null;
                continue;
            }
            else if (isPause)
            {
                yield return null;
                continue;
            }

            totalTime += Time.deltaTime;

            if (totalTime > coolTime)
            {
                totalTime -= coolTime;

                int r = Random.Range(0, list.Count);
                EnvironmentObject environment = list[r];

                Vector3 vector = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;

                environment.gameObject.SetActive(true);

                environment.transform.position = this.transform.position + vector * 200f;
                // The object faces back toward the manager's position, turned 3 to 15 degrees to a
                // random side.
                environment.transform.forward = -(Quaternion.Euler(0f, Random.Range(3f, 15f) * (Random.value <= 0.5f ? -1 : 1), 0f) * vector);

                // Detached so that it stays in world space, independent of the manager, while it
                // is active.
                environment.transform.parent = null;
                environment.InactiveAction = () => {
                    environment.transform.parent = this.transform;
                    isPause = false;
                };

                isPause = true;
            }

            yield return null;
        }
    }
}
