/*
 * Spawns a suicide-bomb enemy ship at this weapon's position and rotation once per cooldown while
 * in combat. CombatRoutine fires whenever isFireReady is set and the target is alive, then clears
 * the flag and zeroes coolTimeTotal. LateUpdate counts that total back up to coolTime and sets the
 * flag again.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BombSpawner : WeaponBase
{
    private float coolTime = 2f;
    private float coolTimeTotal;
    private bool isFireReady = true;

    protected override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// If no ShipBase is found, the method returns early and coolTime stays at its initial 2
    /// seconds. Otherwise the cooldown is fixed at 10 seconds.
    /// </summary>
    private void Start()
    {
        if (myShip == null)
            myShip = GetComponentInParent<ShipBase>();
        if (myShip == null)
            return;
        var data = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, myShip.myLevel);
        coolTime = 10f;
        isFireReady = true;
        coolTimeTotal = coolTime;
    }
    private void OnDestroy()
    {
    }
    protected override void CombatMode()
    {
        // Stopping before starting keeps a single CombatRoutine running when combat mode is
        // entered again.
        StopCoroutine("CombatRoutine");
        StartCoroutine("CombatRoutine");
    }
    protected override void FollowMode()
    {
        StopCoroutine("CombatRoutine");
    }
    public override bool IsTargetPosible(Transform target)
    {
        return true;
    }

    private void LateUpdate()
    {
        if (isFireReady)
            return;
        coolTimeTotal += Time.deltaTime;
        float coolTimeScale = Mathf.Clamp01(coolTimeTotal / coolTime);


        if (coolTimeTotal >= coolTime)
        {
            isFireReady = true;
        }
    }
    public override void Fire()
    {
        if (myShip.IsDie)
        {
            return;
        }
        int shipLevel = myShip.myLevel;
        // One is subtracted, the result is clamped to 0..999, and one is added back, so level 0
        // spawns at 1, level 5 at 5 and level 1500 at 1000.
        shipLevel = Mathf.Clamp(shipLevel - 1, 0, 999);
        ShipBase bomb = EnemySpawnManager.Instance.Spawn(EShipType.SuicideBomb, shipLevel + 1);
        bomb.transform.position = this.transform.position;
        bomb.transform.rotation = this.transform.rotation;

        StartCoroutine(FireCoroutine());
    }
    IEnumerator FireCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
    }
    IEnumerator CombatRoutine()
    {
        while (true)
        {
            if (targetEnemy == null)
                yield return null;
            else if (targetEnemy.myShip != null && targetEnemy.myShip.IsDie)
                yield return null;
            // 명중 했는지에 대한 값없이 바로 재장전
            else
            {
                if (isFireReady)
                {
                    Fire();
                    isFireReady = false;
                    coolTimeTotal = 0;
                }
                yield return null;
            }
        }
    }
}
