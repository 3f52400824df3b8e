/*
 * Every coolTime seconds, launches a pooled HealObject at the most damaged health entry in the
 * ship's targetFinder. FindTarget, started in OnEnable, pauses while on an island or once the ship
 * is dead, counts the cooldown, then searches for a target and fires. SetLayer moves both the
 * weapon and its targetFinder to new layers and clears the finder.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Repair : WeaponBase
{
    float coolTimeTotal = 0;
    [SerializeField]
    float coolTime = 0;

    private void OnEnable()
    {
        StartCoroutine(FindTarget());
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public override void SetLayer(ELayerType type)
    {
        switch (type)
        {
            case ELayerType.Enemy:
                gameObject.layer = LayerMask.NameToLayer("Enemy");
                myShip.targetFinder.gameObject.layer = LayerMask.NameToLayer("PlayerProjectile");
                break;
            case ELayerType.Player:
                gameObject.layer = LayerMask.NameToLayer("Player");
                myShip.targetFinder.gameObject.layer = LayerMask.NameToLayer("EnemyProjectile");
                break;
        }

        myType = type;
        // Clearing drops entries that were gathered under the previous layer.
        myShip.targetFinder.Clear();
    }

    IEnumerator FindTarget() {

        yield return null;

        while (true) {

            if(GameManager.Instance.IsInIsland == true || myShip.IsDie) {
                yield return null;
                continue;
            }
            
            // Time spent on an island, after death or waiting in the target search below is not
            // counted toward the cooldown.
            coolTimeTotal += Time.deltaTime;

            // coolTime comes from the repair ship's prefab.
            if(coolTimeTotal >= coolTime) {

                Health target = null;
                // Starting at 1 and skipping full-health entries keeps only damaged ones. For
                // example, ratios 0.8 and 0.5 pick 0.5, and a tie keeps the earlier entry.
                float ratioMin = 1f;

                // Blocks until a damaged entry exists, rechecking every 0.3 seconds.
                while (true)
                {
                    if (myShip.targetFinder.HealthList == null)
                    {
                        Debug.Log("1");
                        yield return null;
                        continue;
                    }

                    foreach (var health in myShip.targetFinder.HealthList)
                    {
                        if (health == null)
                        {
                            continue;
                        }
                        else if (health == myShip)
                        {
                            continue;
                        }

                        if (health.HpRatio >= 1f)
                        {
                            continue;
                        }

                        if (health.HpRatio < ratioMin)
                        {
                            ratioMin = health.HpRatio;
                            target = health;
                        }
                    }

                    if (target != null)
                    {
                        break;
                    }

                    yield return new WaitForSeconds(0.3f);
                }


                GameObject bulletObj = null;
                // If the pool yields no object, no heal is sent but the cooldown below is still
                // spent.
                if (ObjectPoolManager.TryGetNextObject("HealObject", transform.position, Quaternion.identity, out bulletObj))
                {
                    HealObject bullet = bulletObj.GetComponent<HealObject>();
                    bullet.healAmount = myShip.Damage;
                    bullet.Fire(target);
                }

                // Subtracting keeps the overshoot; with a coolTime of 0 a heal goes out every
                // frame that a target exists.
                coolTimeTotal -= coolTime;
                target = null;
            }

            yield return null;

        }

    }
}
