/*
 * Runs a turtle boss built on Boss. Awake collects the leaf, flower, small-flower and collider
 * children and registers four attack patterns. Start scales each attack's damage and the boss's
 * health from the ship data row for its level. Each pattern drives child components: the leaves
 * swipe in turn, the small flowers fire seeds, and the big flower plays its gas or solar-beam
 * animations. On death the boss disables its colliders, shakes and sinks the model, makes a
 * splash, spawns a reward and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
public class Turtle : Boss
{
    private TurtleLeaf[] myLeafs;
    private TurtleFlower myFlower;
    [SerializeField] private TurtleSmallFlower[] mySmallFlowers;
    [SerializeField] private Transform modelTrans;
    [SerializeField] private HitContinuous solarBeam;
    [SerializeField] private Collider[] myColliders;

    int seedDamage;
    int leafDamage;
    int myGasDamage;
    int solarBeamDamage;

    protected override void Awake()
    {
        base.Awake();
        myLeafs = GetComponentsInChildren<TurtleLeaf>();
        myFlower = GetComponentInChildren<TurtleFlower>();
        myColliders = GetComponentsInChildren<Collider>();

        // Small flowers assigned in the inspector are kept, and only a null or empty array is
        // filled from children.
        if (mySmallFlowers == null || mySmallFlowers.Length == 0)
        {
            mySmallFlowers = GetComponentsInChildren<TurtleSmallFlower>();
        }

        // The numbers passed with each attack are read by Boss.AddPattern.
        AddPattern(20, 60, AttackLeaf);
        AddPattern(40, 80, SolarBeam, 10);
        AddPattern(30, 80, GasBurst, 20);
        AddPattern(40, 80, FireFlowerSeed, 30);
    }

    private void Start()
    {
        // Start runs after every Awake, so the children gathered in Awake are already cached here.
        DataCalculation();
    }

    private void DataCalculation()
    {
        // Level 250 gives table row 249 and ship tier 250/100+1 = 3. The row is clamped to 0..999
        // and the tier to 1..10.
        int bossDataIndex = Mathf.Clamp(status.bossLevel - 1, 0, 999);
        EShipMain shipTier = (EShipMain)(Mathf.Clamp(status.bossLevel / 100 + 1, 1, 10));

        MainShipDataData bossShipData = ShipDataManager.Instance.mainShipData.dataArray[bossDataIndex];
        ShipMainData shipMainData = ShipDataManager.Instance.GetMainData(shipTier);
        // DPS is attack times cannon count divided by fire cooldown, cut down to an int.
        int bossDPS = (int)(((bossShipData.Attack * shipMainData.cannonCount) / bossShipData.Firecooltime));

        // Each attack's damage is a fixed fraction of the boss ship's health, using integer
        // division. Health 1000 gives seed 50, leaf 40, gas 28 and beam 100.
        seedDamage = bossShipData.Health / 20;
        leafDamage = bossShipData.Health / 25;
        myGasDamage = bossShipData.Health / 35;
        solarBeamDamage = bossShipData.Health / 10;

        float difficulty = EnemySpawnManager.Instance.EnemyHealthFactor;

        // Boss health is DPS × 190 × the enemy health factor, so DPS 50 at factor 1 gives 9500.
        myHealth.SetHealthPoint((int)(bossDPS * 1.9f * 100 * difficulty));
        myFlower.SetDamage(myGasDamage);
        foreach(var sub in mySmallFlowers)
        {
            sub.damage = seedDamage;
        }

        foreach(var leaf in myLeafs)
        {
            leaf.SetDamage(leafDamage);
        }

        solarBeam.damage = solarBeamDamage;
    }

    protected override void Die()
    {
        // Checking isDie after the base call stops a repeated death from starting DieRoutine
        // twice.
        base.Die();
        if (isDie)
            return;

        isDie = true;
        StartCoroutine("DieRoutine");
    }

    private IEnumerator DieRoutine()
    {
        // The colliders are switched off first so the sinking body no longer collides.
        foreach(var collider in myColliders)
        {
            collider.enabled = false;
        }

        modelTrans.DOShakeScale(3.0f, 1.0f);

        // Timeline: a 3 s shake, a sink to -16.7 after 4 s, a sink to -33 after 5 more, a splash
        // 1.4 s later, then the reward and destroy 2 s after that, about 12.4 s in all.
        yield return new WaitForSeconds(4.0f);
        modelTrans.DOLocalMoveY(-16.7f, 2.0f);
        yield return new WaitForSeconds(5.0f);
        modelTrans.DOLocalMoveY(-33.0f, 2.0f);
        yield return new WaitForSeconds(1.4f);

        GameObject splashObj = null;

        // The splash is taken from the object pool just above the boss origin, laid flat and
        // scaled 5 times. If the pool gives none, the death sequence goes on without it.
        if(ObjectPoolManager.TryGetNextObject("WaterSplash03", transform.position + new Vector3(0, 0.05f, 0), Quaternion.Euler(-90, 0, 0), out splashObj))
        {
            splashObj.transform.localScale = Vector3.one * 5;
        }

        yield return new WaitForSeconds(2);

        SpawnReward();
        Destroy(this.gameObject);
    }

    bool isStaggeredVolley;
    private void FireFlowerSeed()
    {
        // Alternates on each call: the first call fires the flowers one by one, 0.2 s apart, and
        // the next fires them all at once.
        isStaggeredVolley = !isStaggeredVolley;
        if (isStaggeredVolley)
        {
            StartCoroutine("FireFlowerSeedRoutine");
        }
        else
        {
            foreach (var sub in mySmallFlowers)
            {
                sub.FireTrigger();
            }
        }
    }

    private IEnumerator FireFlowerSeedRoutine()
    {
        foreach (var sub in mySmallFlowers)
        {
            sub.FireTrigger();
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void GasBurst()
    {
        myFlower.SetTrigger("Gas");
    }

    private void AttackLeaf()
    {
        StartCoroutine(AttackLeafRoutine());
    }

    private IEnumerator AttackLeafRoutine()
    {
        // The leaves swipe in child order, 0.4 s apart.
        for (int i = 0; i < myLeafs.Length; i++)
        {
            myLeafs[i].Attack();
            yield return new WaitForSeconds(0.4f);
        }
    }

    private void SolarBeam()
    {
        StartCoroutine("SolarBeamRoutine");
    }

    private IEnumerator SolarBeamRoutine()
    {
        float totalTime = 0.0f;
        float duration = 4.0f;
        ShipBase playerShip = GameManager.Instance.playerShip;

        myFlower.SetTrigger("Charging");
        while (true)
        {
            // Waits until layer 0 of the flower's animator has entered the Charging state before
            // it starts aiming.
            if (myFlower.anim.GetCurrentAnimatorStateInfo(0).IsName("Charging") == false)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }

        while (true)
        {
            // Frames with no player ship are spent re-reading it, and they don't count toward the
            // 4 s of aiming.
            if (playerShip == null)
            {
                playerShip = GameManager.Instance.playerShip;
                yield return null;
            }
            else
            {
                totalTime += Time.deltaTime;

                Vector3 dir = playerShip.transform.position - transform.position;
                // Turns the whole boss toward the player, closing a share of the gap each frame
                // equal to Time.deltaTime × 3, about 0.05 at 60 fps.
                transform.forward = Vector3.Lerp(transform.forward, dir.normalized, Time.deltaTime * 3.0f);

                if (totalTime < duration)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }
        }

        // After aiming, the Attack trigger follows 1.5 s later and the End trigger 5 s after that.
        yield return new WaitForSeconds(1.5f);
        myFlower.SetTrigger("Attack");

        yield return new WaitForSeconds(5.0f);
        myFlower.SetTrigger("End");
    }
}
