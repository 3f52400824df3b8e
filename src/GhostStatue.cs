/*
 * Builds a statue enemy with 80% of the player's main ship health, a floating health bar and four
 * ghost ships around it. Health events drive the bar and Die. Die runs once, kills the spawned
 * ships and starts DieRoutine, whose tweens shake, swell and sink the statue before it is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GhostStatue : MonoBehaviour
{
    Health myHealth;
    [SerializeField] GameObject ghostEnemySrc;
    [SerializeField] Transform handTrans;
    [SerializeField] Transform heartTrans;
    [SerializeField] ParticleSystem heartExplosionPS;
    [SerializeField] ParticleSystem heartIdlePs;
    [SerializeField] List<ShipBase> myShipList;

    private bool isDie;
    private HpBar hpBar;

    private void Awake()
    {
        myHealth = GetComponent<Health>();
        myShipList = new List<ShipBase>();

        // 생성된 개체 관리
        EnemySpawnManager.Instance.AddOnlyHealth(myHealth);

        myHealth.AddDieAction(Die);
        myHealth.AddHealAction(HpBarRefresh);
        myHealth.AddHitAction(HpBarRefresh);
        myHealth.AddHpSetAction(HpBarRefresh);

        // The index is level minus one, so mainShipLevel must be at least 1. A row Health of 1000
        // gives the statue (int)(1000 * 0.8) = 800.
        MainShipDataData data = ShipDataManager.Instance.mainShipData.dataArray[PlayerInfo.Instance.myData.mainShipLevel - 1];
        int hp = (int)(data.Health * 0.8f);
        myHealth.SetHealthPoint(hp);
    }

    private void Start()
    {
        if (hpBar == null)
        {
            hpBar = HpBarManager.Instance.Generate(ELayerType.Enemy, true);
        }
        if (hpBar != null)
        {
            hpBar.SetGauge(myHealth.HpRatio);
        }

        // 섬 들어간 상태면 없앤다
        if (GameManager.Instance.IsInIsland)
        {
            Destroy(gameObject);
            return;
        }

        // The ghost ships go to the four diagonal corners 10 units out on x and z, all turned 180
        // degrees about y.
        float range = 10f;
        Vector3 myPos = transform.position;
        Vector3 pos1 = myPos + new Vector3(-range, 0, range);
        Vector3 pos2 = myPos + new Vector3(range, 0, range);
        Vector3 pos3 = myPos + new Vector3(-range, 0, -range);
        Vector3 pos4 = myPos + new Vector3(range, 0, -range);

        Quaternion rot = Quaternion.Euler(0f, -180, 0f);
        SpawnEnemy(pos1, rot);
        SpawnEnemy(pos2, rot);
        SpawnEnemy(pos3, rot);
        SpawnEnemy(pos4, rot);
    }

    private void HpBarRefresh()
    {
        if (hpBar)
        {
            hpBar.SetGauge(myHealth.HpRatio);
        }
    }

    private void LateUpdate()
    {
        if (hpBar)
        {
            // This runs in LateUpdate so the bar follows the position after this frame's movement,
            // one unit below the statue.
            Vector3 pos = transform.position + new Vector3(0f, -1f, 0);
            hpBar.SetPosition(pos);
        }
    }

    void OnEnable()
    {
        if (hpBar)
        {
            hpBar.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (hpBar)
        {
            hpBar.gameObject.SetActive(false);
        }
    }

    void SpawnEnemy(Vector3 pos, Quaternion rot)
    {
        ShipBase ship;
        // The ship is spawned at the origin and moved afterwards. It is kept in myShipList so Die
        // can take it down with the statue.
        ShipGenerator.Instance.SpawnEnemy(Vector3.zero, Quaternion.identity, out ship);
        ship.SpawnShipModel(ghostEnemySrc, ELayerType.Enemy);
        ship.SetBaseData(ShipDataManager.Instance.GetShipBaseData(EShipType.Ghost));
        // 주력함 레벨로 생성됨.
        ship.SetLevel(PlayerInfo.Instance.myData.mainShipLevel);
        EnemySpawnManager.Instance.AddOnlyHealth(ship.myHealth);

        ship.transform.position = pos;
        ship.transform.rotation = rot;

        myShipList.Add(ship);
        GameManager.Instance.AddObject(ship.gameObject);
    }

    void Die()
    {
        // 이미 죽은상태면 더이상 진행하지 않음.
        if (isDie)
        {
            return;
        }
        // This is set before anything else, so a repeated die callback cannot destroy the bar or
        // kill the ships twice.
        isDie = true;

        if (hpBar)
        {
            Destroy(hpBar.gameObject);
        }

        foreach (ShipBase item in myShipList)
        {
            item.Die();
        }

        heartTrans.GetComponent<Animator>().enabled = false;
        heartIdlePs.gameObject.SetActive(false);

        StartCoroutine(DieRoutine());
    }

    IEnumerator DieRoutine()
    {
        // The shake and the swell both last 2 s. When the swell ends, the hand sinks 7 units over
        // 2 s and the object is destroyed at about 4 s. The heart therefore hides and bursts at
        // 2.5 s, while the hand is still sinking.
        heartTrans.DOShakePosition(2f, 0.8f, 80, 360, false, true);
        heartTrans.DOScale(4f, 2f).OnComplete(() =>
        {
            handTrans.DOLocalMoveY(-7f, 2f).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        });

        yield return new WaitForSeconds(2.5f);
        heartTrans.gameObject.SetActive(false);

        heartExplosionPS.Emit(40);
    }
}
