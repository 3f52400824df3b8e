/*
 * Runs the Siren boss. Awake registers its attack patterns with the Boss base. Start sizes health
 * and attack damage from the boss level, then keeps turning toward the player while idle. Die
 * plays the death animation before removal and reward. Most attacks only set a damage value and
 * animator parameters, and SirenEventListener switches the Hit, EMP and warning objects through
 * the public fields here, while PlayHarp damages the player directly.
 */
using System.Collections;
using UnityEngine;

public class Siren : Boss
{
    public Hit harpHit;
    
    public GameObject harpWarnObj;
    public GameObject empWarnObj;
    public GameObject circleWarnObj;
   
    public SirenEmp sirenEmp;
    private Animator anim;

    private int harpThrowDamage;
    private int harpDownDamage;
    private int shockDamage;
    private int playHarpDamage;

    /// <summary>
    /// Kept squared so it can be compared with sqrMagnitude without taking a square root.
    /// </summary>
    private float nearDistSqr = 55.0f * 55.0f; // 55미터.
    /// <summary>
    /// Cleared once the player has come within 40, which is what unlocks PlayHarp.
    /// </summary>
    private bool isNeverComeNear = true;
    
    [SerializeField] private ParticleSystem harpParticleSystem;
    
    [SerializeField] private GameObject tornadoSrc;
    
    protected override void Awake()
    {
        base.Awake();
        anim = GetComponentInChildren<Animator>();
        
        // The first four patterns pass a condition method; MakeTornado is registered without one.
        AddPattern(12.0f, 100.0f, HarpAttack, 8.0f, isNear);
        AddPattern(15.0f, 100.0f, ThrowHarp, 0.0f, isNear);
        AddPattern(20.0f, 100.0f, Emp, 0.0f, isNear);
        AddPattern(1.0f, 300.0f, PlayHarp, 0.0f, canPlayHarp);
        
        AddPattern(35.0f, 100.0f, MakeTornado);
    }

    private bool isNear()
    {
        var ship = GameManager.Instance.playerShip;
        if (ship != null)
        {
            var dist = transform.position - ship.transform.position;
            if (dist.sqrMagnitude < nearDistSqr)
                return true;
            else
                return false;
        }
        else
            return false;
    }

    private bool canPlayHarp()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            var ship = GameManager.Instance.playerShip;
            if (ship != null)
            {
                var dist = transform.position - ship.transform.position;
                if (isNeverComeNear)
                {
                    // Reaching within 40 only flips the flag and still answers false, and until
                    // then every call falls through to the final false.
                    if (dist.sqrMagnitude < 40.0f * 40.0f)
                    {
                        isNeverComeNear = false;
                        return false;
                    }
                }
                else
                {
                    // After that, playing is allowed while idle and farther than 55, so the harp
                    // answers a player who came close and then moved away.
                    if (dist.sqrMagnitude > nearDistSqr)
                        return true;
                    else
                        return false;
                }
            }
            else
                return false;
        }
        else
            return false;

        return false;
    }
    
    private void DataCalculation()
    {
        // Level 1 maps to row 0 and main type 1; level 250 maps to row 249 and main type 3 (250 /
        // 100 + 1), with the type clamped to 1..10.
        int bossLv = Mathf.Clamp(status.bossLevel - 1, 0, 999);
        EShipMain eMain = (EShipMain)Mathf.Clamp(status.bossLevel / 100 + 1, 1, 10);

        MainShipDataData mainShipData = ShipDataManager.Instance.mainShipData.dataArray[bossLv];
        ShipMainData shipMainData = ShipDataManager.Instance.GetMainData(eMain);

        int damage = (int)((mainShipData.Attack * shipMainData.cannonCount / mainShipData.Firecooltime));

        // Uses integer division: with Health 1200 the four attacks deal 100, 100, 60 and 40.
        harpThrowDamage = mainShipData.Health / 12;
        harpDownDamage = mainShipData.Health / 12;
        shockDamage = mainShipData.Health / 20;
        playHarpDamage = mainShipData.Health / 30;
        
        float healthFactor = EnemySpawnManager.Instance.EnemyHealthFactor;
        // With a damage of 50 and a factor of 1, the boss gets 50 × 1.9 × 120 = 11400 points.
        myHealth.SetHealthPoint((int)(damage * 1.9f * 120.0f * healthFactor));
    }

    private IEnumerator Start()
    {
        DataCalculation();
        ShipBase playerShip = GameManager.Instance.playerShip;
        
        while (true)
        {
            if (playerShip == null)
            {
                // Waits a frame and reads again until a player ship exists.
                playerShip = GameManager.Instance.playerShip;
                yield return null;
            }
            else
            {
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    var pos = playerShip.transform.position - transform.position;
                    // Turns only in the Idle state, so each attack keeps the facing it started
                    // with.
                    transform.forward = Vector3.Lerp(transform.forward, pos.normalized, Time.deltaTime * 2.0f);
                }

                yield return null;
            }
        }
    }

    protected override void Die()
    {
        base.Die();
        if (isDie)
            return;

        isDie = true;
        anim.SetTrigger("Die");
        StartCoroutine(DieRoutine());
    }

    IEnumerator DieRoutine()
    {
        // Gives the Die trigger time to switch state before normalizedTime is polled, since the
        // old state's time could otherwise end the loop at once.
        yield return new WaitForSeconds(0.5f);
        while (true)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                break;
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);
        
        // Destroy takes effect at the end of the frame, so SpawnReward still runs.
        Destroy(gameObject);
        
        SpawnReward();
    }

    private void ThrowHarp()
    {
        // Both harp attacks share harpHit, so the damage is set before each trigger.
        harpHit.damage = harpThrowDamage;
        anim.SetTrigger("Attack");
        anim.SetInteger("AttackType", 1);
    }
    
    private void HarpAttack()
    {
        harpHit.damage = harpDownDamage;
        anim.SetTrigger("Attack");
        anim.SetInteger("AttackType", 2);
    }
    
    private void Emp()
    {
        // SirenEmp applies this value in its collision handler once EmpOn enables it.
        sirenEmp.damage = shockDamage;
        anim.SetTrigger("Attack");
        anim.SetInteger("AttackType", 3);
    }
    
    private void PlayHarp()
    {
        var player = GameManager.Instance.playerShip;
        if (player != null)
        {
            AudioManager.Instance.PlaySFX("boss_harp");
            // Hits the player's health directly, with no projectile or collider involved.
            player.myHealth.Hit(playHarpDamage);
            harpParticleSystem.Play();
        }
    }

    private void MakeTornado()
    {
        // Spawns 4 to 6 tornadoes.
        int tornadoCount = Random.Range(4, 7);

        for (int i = 0; i < tornadoCount; ++i)
        {
            // Picks a random heading on the horizontal plane; each tornado starts 10 units out
            // along it and is sent outward in that direction.
            Vector3 offset = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward;
            Vector3 spawnPos = transform.position + offset * 10.0f;
            var obj = Instantiate(tornadoSrc, spawnPos, Quaternion.identity);
            Tornado tornado = obj.GetComponent<Tornado>();
            tornado.SetDirection(offset);
            
        }
    }
}
