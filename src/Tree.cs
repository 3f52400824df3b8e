/*
 * Runs the Tree boss. Awake registers four patterns with no condition methods. Start sizes health
 * and damage from the boss level, then turns toward the player while idle, and Die waits a fixed
 * four seconds before removal and reward. The triple attack and swipe only set animator
 * parameters, with TreeEventerListener switching the warning and Hit objects. The two branch
 * attacks instead place warning markers, wait 2.2 s, and then spawn TreeBranch objects carrying
 * their damage.
 */
using System.Collections;
using UnityEngine;

public class Tree : Boss
{
    private Animator anim;
    
    public GameObject circleWarnObj;
    public Hit circleHitObj;
    
    public GameObject quadWarnObj;
    public Hit quadHitObj;
    
    public GameObject sawWarnObj;
    public Hit sawHitObj;

	[SerializeField] private GameObject branchSrc;
	[SerializeField] private GameObject branchQuadWarnSrc;
	[SerializeField] private GameObject branchCircleWarnSrc;

    public int damage;
    private int branchDamageVertical;
    private int branchDamageHorizontal;
    private int sawDamage;
    private int punchDamage;

    protected override void Awake()
    {
        base.Awake();
        anim = GetComponentInChildren<Animator>();
        AddPattern(18.0f, 100.0f, TripleAttack, 10.0f);
        AddPattern(18.0f, 100.0f, SwipeAttack, 5.0f);
        AddPattern(13.0f, 100.0f, SpawnBranchOnWater, 6.5f);
        AddPattern(13.0f, 100.0f, SpawnBranchFromMe, 0.0f);
    }

    private void DataCalculation()
    {
        
        // Level 1 maps to row 0 and main type 1; level 150 maps to row 149 and type 2.
        int bossLv = Mathf.Clamp(status.bossLevel - 1, 0, 999);
        EShipMain eMain = (EShipMain)Mathf.Clamp(status.bossLevel / 100 + 1, 1, 10);

        MainShipDataData mainShipData = ShipDataManager.Instance.mainShipData.dataArray[bossLv];
        ShipMainData shipMainData = ShipDataManager.Instance.GetMainData(eMain);

        int totalDamage = (int)((mainShipData.Attack * shipMainData.cannonCount / mainShipData.Firecooltime));

        // Uses integer division: with Health 630, branches deal 63, the saw 90 and the punch 70.
        branchDamageVertical = mainShipData.Health / 10;
        branchDamageHorizontal = mainShipData.Health / 10;

        sawDamage = mainShipData.Health / 7;
        punchDamage = mainShipData.Health / 9;

        float enemyHp = EnemySpawnManager.Instance.EnemyHealthFactor;
        // With a damage of 50 and a factor of 1, this gives 50 × 1.9 × 100 = 9500 points.
        myHealth.SetHealthPoint((int)(totalDamage * 1.9f * 100.0f * enemyHp));

        sawHitObj.damage = sawDamage;
        // The quad Hit takes the saw value.
        quadHitObj.damage = sawDamage;
        circleHitObj.damage = punchDamage;
    }
    
    private IEnumerator Start()
    {
        DataCalculation();
        ShipBase playerShip = GameManager.Instance.playerShip;
        
        while (true)
        {
            if (playerShip == null)
            {
                playerShip = GameManager.Instance.playerShip;
                yield return null;
            }
            else
            {
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    var toPlayer = playerShip.transform.position - transform.position;
                    transform.forward = Vector3.Lerp(transform.forward, toPlayer.normalized, Time.deltaTime * 1.5f);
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
        yield return new WaitForSeconds(4.0f);

        Destroy(gameObject);
        
        SpawnReward();
    }

    /// <summary>
    /// Writes one value to all three Hit objects, replacing the per-attack values set by
    /// DataCalculation.
    /// </summary>
    public void SetDamage(int dmg)
    {
        damage = dmg;
        circleHitObj.damage = damage;
        quadHitObj.damage = damage;
        sawHitObj.damage = damage;
    }

    /// <summary>
    /// The Animator picks the attack from AttackType; 1 is the triple attack and 2 the swipe.
    /// </summary>
    private void AttackTrigger(int type)
    {
        anim.SetTrigger("Attack");
        anim.SetInteger("AttackType", type);
    }

    private void TripleAttack()
    {
        AttackTrigger(1);
    }

    private void SwipeAttack()
    {
        AttackTrigger(2);
    }

    private TreeBranch SpawnBranch(Vector3 pos, Quaternion rot)
    {
        var obj = Instantiate(branchSrc, pos, rot);
        return obj.GetComponent<TreeBranch>();
    }

    private void SpawnBranchFromMe()
    {
        StartCoroutine("FromMeRoutine");
    }
    
    IEnumerator FromMeRoutine()
    {
        // Spawns 3 to 5 branches, and keeps their rotations so each branch follows the heading its
        // warning showed.
        int count = Random.Range(3, 6);
        Quaternion[] rot = new Quaternion[count];
        for (int i = 0; i < count; ++i)
        {
            rot[i] = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
            var offset = rot[i] * Vector3.forward;
            // The warning lies flat just above the water, 60 units out, and is destroyed after 2.2
            // s, when the branches appear.
            Destroy(Instantiate(branchQuadWarnSrc, transform.position + offset * 60.0f + Vector3.up * 0.1f, rot[i] * Quaternion.Euler(90.0f, 0.0f, 0.0f)), 2.2f);
        }

        yield return new WaitForSeconds(2.2f);
        
        AudioManager.Instance.PlaySFX("tree_branch");
        for (int i = 0; i < count; ++i)
        {
            // Branches start at the Tree and grow outward along the warned heading.
            SpawnBranch(transform.position + Vector3.up * 2.0f, rot[i]).SetDamage(branchDamageHorizontal);
        }
    }
    
    private void SpawnBranchOnWater()
    {
        StartCoroutine("FromWater");
    }
    
    IEnumerator FromWater()
    {
        int count = Random.Range(5, 8);
        Vector3[] spawnPos = new Vector3[count];
        for (int i = 0; i < count; ++i)
        {
            var offset = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward;
            // Points lie up to 45 units from the player ship and are saved now, so branches rise
            // where the warnings were, not where the ship is later.
            spawnPos[i] = GameManager.Instance.playerShip.transform.position + offset * Random.Range(0.0f, 45.0f);
            spawnPos[i].y = 0.1f;
            Destroy(Instantiate(branchCircleWarnSrc, spawnPos[i], Quaternion.Euler(90.0f, 0.0f, 0.0f)), 2.2f);
        }

        yield return new WaitForSeconds(2.2f);
        
        AudioManager.Instance.PlaySFX("tree_branch");
        for (int i = 0; i < count; ++i)
        {
            // Pitched -90 so the forward axis points up; the branch starts 1 below the surface and
            // grows upward.
            SpawnBranch(spawnPos[i] + Vector3.up * -1.0f, Quaternion.Euler(-90.0f, Random.Range(0.0f, 360.0f), 0.0f)).SetDamage(branchDamageVertical);
        }
    }
}
