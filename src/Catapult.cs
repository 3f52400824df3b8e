/*
 * Throws pooled gas barrels at the target from a lever arm animated with DOTween. A barrel waits
 * in the lever's bowl until LookAtTarget finds the cooldown elapsed and the ship facing the target
 * within 10 degrees. Fire then swings the lever and ThrowBarrel releases the barrel near the top
 * of the swing. The lever's return loads the next barrel and sets isReady again.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class Catapult : WeaponBase
{
    [SerializeField]
    private Transform leverTrans;
    [SerializeField]
    private Transform leverBowlTrans;


    private float coolTime = 7f;
    private Transform poolObjParentTrans;



    private Barrel barrel;

    private float coolTimeTotal;

    bool isReady = true;
    private void Start()
    {
        isReady = true;

        coolTime = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, myShip.myLevel).fireCoolTime;
        // A barrel still in the bowl when the ship is destroyed goes back under its pool parent
        // and is deactivated, so it is not destroyed with the ship as a child.
        myShip.beforeDestroyAction += () => 
        {
            if(barrel != null)
            {
                if(poolObjParentTrans != null)
                {
                    if(barrel.transform.parent != poolObjParentTrans)
                    {
                        barrel.transform.SetParent(poolObjParentTrans);
                        barrel.gameObject.SetActive(false);
                    }
                }
            }
        };
    }
    protected override void CombatMode()
    {
        StartCoroutine("LookAtTarget");
        isReady = true;
    }
    protected override void FollowMode()
    {
        StopCoroutine("LookAtTarget");
    }
    private void Spawn()
    {
        // Only one barrel is held at a time. Its pool parent is remembered so the barrel can be
        // returned there when thrown or when the ship dies.
        GameObject obj = null;
        if (barrel != null)
            return;

        if (ObjectPoolManager.TryGetNextObject("GasBarrel", leverBowlTrans.transform.position, Quaternion.identity, out obj))
        {
            Transform objTrans = obj.transform;
            poolObjParentTrans = objTrans.parent;
            barrel = obj.GetComponent<Barrel>();
            barrel.SetProejctile(myType);
            barrel.damage = myShip.Damage;
            objTrans.SetParent(leverBowlTrans);
            objTrans.localRotation = Quaternion.identity;
            objTrans.localScale = Vector3.one;
        }
    }

    public override void Fire()
    {
        if (barrel == null)
        {
            Spawn();
        }
        isReady = false;
        StartCoroutine(ThrowBarrel());

        Vector3 pos = targetEnemy.transform.position;

        // The lever swings to 80 degrees over 2 seconds, waits 0.6, then returns over 2.3. At
        // least 4.9 seconds therefore pass before isReady is set again, whatever the cooldown.
        leverTrans.DOLocalRotate(new Vector3(80, 0, 0), 2f).SetEase(Ease.OutElastic).OnComplete(() =>
                {
                    leverTrans.DOLocalRotate(Vector3.zero, 2.3f).SetDelay(0.6f).OnComplete(() =>
                    {
                        barrel = null;
                        Spawn();
                        isReady = true;
                    });
                });
    }
    IEnumerator ThrowBarrel()
    {
        // If the target is gone by the release, the barrel goes where the target was at Fire.
        Vector3 targetPos = targetEnemy.transform.position;
        // The barrel is released once the lever's pitch passes 75 degrees during the swing. If no
        // barrel was loaded, nothing is thrown.
        yield return new WaitUntil(() => leverTrans.localRotation.eulerAngles.x > 75);
        if (barrel)
        {
            barrel.transform.SetParent(poolObjParentTrans);
        }
        if (barrel)
        {
            barrel.Fire(leverBowlTrans.position, targetEnemy ? targetEnemy.transform.position : targetPos);
        }
    }

    public override bool IsTargetPosible(Transform target)
    {
        return true;
    }

    IEnumerator LookAtTarget()
    {
        while (true)
        {
            if(targetEnemy == null)
                yield return null;
            else if (isPause)
                yield return null;
            else if (!isReady)
                yield return null;
            else
            {
                Vector3 targetPivot = targetEnemy.transform.position - transform.position;
                targetPivot.y = 0;
                targetPivot.Normalize();
                // The timer only grows while below coolTime, so it holds there until the ship
                // turns within 10 degrees. Subtracting rather than zeroing keeps any extra
                // fraction. Time spent not ready, paused or without a target does not count.
                if(coolTimeTotal >= coolTime)
                {
                    if (Vector3.Angle(myShip.transform.forward, targetPivot) < 10)
                    {
                        coolTimeTotal -= coolTime;
                        Fire();
                    }
                }
                else
                {
                    coolTimeTotal += Time.deltaTime;
                }
                yield return null;
            }
        }
    }
}
