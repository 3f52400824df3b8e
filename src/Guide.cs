/*
 * Launches pooled guided projectiles from a launcher transform that tilts up to fire and down to
 * reload. One projectile is kept loaded as a kinematic child of fireTrans. The CoolTime coroutine
 * calls Fire each cooldown, and FireDelay releases the projectile at the target, returns it to its
 * pool parent and loads the next one.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class Guide : WeaponBase
{
    [SerializeField]
    private float coolTime = 5f;
    [SerializeField]
    private string missilePoolName = "GuideProjectile_0";

    private Transform poolObjParentTrans;
    private GuideProjectile spawnedProjectile;

    private void SpawnProjectile()
    {
        if (spawnedProjectile != null)
            return;
        GameObject obj = null;
        if (ObjectPoolManager.TryGetNextObject(missilePoolName, Vector3.zero, Quaternion.identity, out obj))
        {
            // The pool parent is taken from the first projectile only and reused for all later
            // ones.
            if (poolObjParentTrans == null)
            {
                poolObjParentTrans = obj.transform.parent;
            }
            obj.transform.SetParent(fireTrans);
            spawnedProjectile = obj.GetComponent<GuideProjectile>();
            spawnedProjectile.transform.localPosition = Vector3.zero;
            spawnedProjectile.transform.localScale = Vector3.one;
            spawnedProjectile.transform.localRotation = Quaternion.identity;
            spawnedProjectile.rigidbody.isKinematic = true;
            spawnedProjectile.SetProejctile(myType);
        }
    }
    private void Start()
    {
        SpawnProjectile();
        // Inventory ships look up the sheet at the player's level for this type; other ships use
        // their own level.
        if (myShip.InvenShipData != null)
        {
            int shipLevel = PlayerInfo.Instance.GetShipLevel(myShip.baseData.id);
            var data = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, shipLevel);
            coolTime = data.fireCoolTime;
        }
        else
        {
            int shipLevel = PlayerInfo.Instance.GetShipLevel(myShip.baseData.id);
            var data = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, myShip.myLevel);
            coolTime = data.fireCoolTime;
        }
    }
    /// <summary>
    /// A projectile still loaded when the weapon is disabled is moved back under its pool parent,
    /// so it does not stay attached to this launcher.
    /// </summary>
    private void OnDisable()
    {
        if (spawnedProjectile != null)
        {
            if (poolObjParentTrans)
            {
                if (spawnedProjectile.transform.parent != poolObjParentTrans)
                {
                    spawnedProjectile.transform.SetParent(poolObjParentTrans);
                }

            }
        }
    }
    public override void Fire()
    {
        if (myShip.IsDie)
        {
            return;
        }
        // With nothing loaded, the call only loads a projectile, so that cooldown cycle fires
        // nothing.
        if (spawnedProjectile == null)
        {
            SpawnProjectile();
        }
        else
        {
            fireTrans.DOLocalRotate(new Vector3(-70, 0, 0), 0.8f).SetEase(Ease.Linear);
            StartCoroutine(FireDelay());
        }
    }
    /// <summary>
    /// The sequence takes at least 3.8 seconds and waits without limit for a target. The reference
    /// is cleared right after launch so that SpawnProjectile, which returns early while one is
    /// loaded, can load the next.
    /// </summary>
    IEnumerator FireDelay()
    {
        yield return new WaitForSeconds(1.2f);
        yield return new WaitUntil(()=>Target != null);
        spawnedProjectile.SetTarget(Target.transform);
        spawnedProjectile.transform.SetParent(poolObjParentTrans);
        spawnedProjectile.damage = myShip.Damage;
        spawnedProjectile.Fire();
        spawnedProjectile = null;
        yield return new WaitForSeconds(0.8f);
        fireTrans.DOLocalRotate(new Vector3(-15, 0, 0), 0.8f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(1f);
        SpawnProjectile();
    }

    public override bool IsTargetPosible(Transform target)
    {
        return true;
    }

    protected override void CombatMode()
    {
        StartCoroutine("CoolTime");
    }
    protected override void FollowMode()
    {
        StopCoroutine("CoolTime");
    }
    IEnumerator CoolTime()
    {
        // Starting at 2 seconds shortens the first wait: with coolTime 5, the first Fire comes
        // after 3 counted seconds.
        float coolTimeTotal = 2f;
        while(true)
        {
            if (targetEnemy == null)
                yield return null;
            else if (isPause)
                yield return null;
            else
            {
                coolTimeTotal += Time.deltaTime;
                if (coolTimeTotal >= coolTime)
                {
                    coolTimeTotal -= coolTime;
                    Fire();
                }
                yield return null;
            }
        }
    }
}
