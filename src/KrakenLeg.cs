/*
 * Drives one kraken leg. The leg can aim at the player ship and attack on a timer, shows a range
 * marker, and knocks back ships it hits. It sinks away after an attack or when it dies. Awake
 * hooks Die into Health and HitAddForce into Hit. SetDamage then starts aiming, but only when a
 * Krakennon child exists. An attack runs AttackTrigger, then ColliderOn and AttackOff through
 * KrakenLegTrigger, and AttackOff schedules the sink and destroy. Die stops every coroutine and
 * model tween, so only the death sink runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class KrakenLeg : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;

    [SerializeField]
    Animator anim;
    [SerializeField]
    SpriteRenderer attackRange;
    [SerializeField]
    Collider attackCollider;

    [SerializeField]
    GameObject waterSplashObj;

    [SerializeField]
    Transform modelTrans;
    [SerializeField]
    Hit hit;

    [SerializeField]
    ParticleSystem burstParticle;

    public bool IsDie { get; private set; }
    public Health myHealth { get; private set; }

    [SerializeField]
    ParticleSystem swipeParticle;
    Krakennon krakennon;

    private void Awake()
    {
        transform = GetComponent<Transform>();
        anim = GetComponentInChildren<Animator>();

        // The range marker stays hidden until AttackTrigger shows it.
        if(attackRange)
            attackRange.gameObject.SetActive(false);

        myHealth = GetComponent<Health>();
        krakennon = GetComponentInChildren<Krakennon>();
        myHealth.AddDieAction(Die);

        if(hit != null)
            hit.hitAction += HitAddForce;

        if(EnemySpawnManager.Instance != null)
            EnemySpawnManager.Instance.AddOnlyHealth(myHealth);
    }

    public void SetDamage(int damage)
    {
        if(hit != null)
            hit.damage = damage;

        // Only a leg with a Krakennon child gets the aiming coroutine, so other legs attack only
        // when AttackTrigger is called some other way.
        if(krakennon != null)
        {
            krakennon.damage = damage;
            StartCoroutine(LookAtPlayer());
        }
    }

    /// <summary>
    /// Runs until the leg dies. The timer only advances while the player is within 45 units,
    /// so a far ship pauses the cooldown instead of resetting it.
    /// </summary>
    IEnumerator LookAtPlayer()
    {
        float totalTime = 0f;
        float coolTime = 4f;
        while (true)
        {
            if(GameManager.Instance.playerShip != null)
            {
                Vector3 dir = GameManager.Instance.playerShip.transform.position - transform.position;
                if(dir.magnitude > 45f)
                {
                    yield return null;
                    continue;
                }
                // Zeroing y keeps the turn around the vertical axis. The lerp factor of 3 per
                // second eases the leg toward the player over several frames.
                dir.y = 0f;
                transform.forward = Vector3.Lerp(transform.forward, dir.normalized, Time.deltaTime * 3f);

                totalTime += Time.deltaTime;
                if(totalTime >= coolTime)
                {
                    // Subtracting keeps the overshoot. With 4.03 accumulated, the next cycle
                    // starts at 0.03 rather than zero.
                    totalTime -= coolTime;
                    AttackTrigger(3);
                }
            }

            yield return null;
        }
    }

    void HitAddForce(Health health)
    {
        if(health.myShip)
        {
            // Velocity is zeroed first, so the push gives exactly 10 units per second along the
            // leg's facing, whatever the ship was doing.
            health.myShip.rigidbody.velocity = Vector3.zero;
            health.myShip.rigidbody.AddForce(transform.forward * 10f, ForceMode.VelocityChange);
        }
    }

    [ContextMenu("attack")]
    public void AttackTrigger(int type)
    {

        anim.SetTrigger("Attack");
        anim.SetInteger("AttackType", type);

        if(attackRange)
            attackRange.gameObject.SetActive(true);
    }

    public void ColliderOn()
    {
        if(attackCollider)
        {
            attackCollider.enabled = true;
        }
        if(attackRange)
        {
            var color = attackRange.color;
            color.a = 0f;
            // Fades the marker to transparent over 0.2 seconds once the hit window opens.
            attackRange.DOColor(color, 0.2f);
        }

        if(burstParticle != null)
            burstParticle.Emit(60);
    }
    public void AttackOff()
    {
        if(attackRange != null)
        {
            var color = attackRange.color;
            // Alpha goes back to 1 so the next AttackTrigger shows the marker opaque again.
            color.a = 1f;
            attackRange.color = color;
            attackRange.gameObject.SetActive(false);
        }

        if(attackCollider != null && attackCollider.enabled)
        {
            attackCollider.enabled = false;
        }

        // Every attack end schedules removal. DestroyRoutine waits 3 seconds, then sinks the model
        // to y -40 over 0.8 seconds. It shows the splash 0.3 seconds into the sink and destroys
        // the leg 1 second after that.
        StartCoroutine(DestroyRoutine());
    }

    IEnumerator DestroyRoutine()
    {
        yield return new WaitForSeconds(3f);
        modelTrans.DOMoveY(-40f, 0.8f);
        yield return new WaitForSeconds(0.3f);
        waterSplashObj.SetActive(true);
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    public void Die()
    {
        if(IsDie)
            return;

        IsDie = true;

        // Stops the aiming, a pending sink and a sink tween that may already be running so they
        // can't fight the death sink.
        StopAllCoroutines();
        modelTrans.DOKill();

        anim.SetTrigger("Die");

        if(attackRange != null)
        {
            attackRange.enabled = false;
            attackRange.gameObject.SetActive(false);
        }

        StartCoroutine(DieAction());
    }

    /// <summary>
    /// Waits until base layer 0 reaches the Dead state, then until that state has played through
    /// once (normalized time 1). It then pauses 1 second and sinks the model to y -10 over 0.6
    /// seconds before destroying the leg.
    /// </summary>
    IEnumerator DieAction()
    {
        AnimatorStateInfo info;
        while(true)
        {
            info = anim.GetCurrentAnimatorStateInfo(0);
            if(info.IsName("Dead"))
                break;
            yield return null;
        }
        while(true)
        {
            if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                break;
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        modelTrans.DOMoveY(-10f, 0.6f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

}
