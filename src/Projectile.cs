/*
 * Base for pooled shots: Awake caches components and layer indices, OnEnable resets a reused shot,
 * a Fire overload launches it and CheckFloor watches for the sea. A Health reached by trigger or
 * collision goes through Hit, which scales damage, shows a number, plays the hit effect, hides the
 * model and schedules SelfInactive two seconds later; reaching the floor height instead spawns a
 * splash and deactivates after two seconds. Subclasses replace the Fire overloads, Particle,
 * BeforeInactive and the trigger handler, and SetProejctile sets the side that decides both the
 * collision layers and how damage is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;
    [HideInInspector]
    public Rigidbody rigidbody;
    [HideInInspector]
    public int damage;
    [HideInInspector]
    public Collider collider;
    [SerializeField]
    protected Transform modelTrans;
    [SerializeField]
    private ParticleSystem ps;
    /// <summary>
    /// Every Transform under this object, itself included, gathered once so SetProejctile can
    /// relayer the whole model.
    /// </summary>
    private Transform[] trans;
    private int enemyProjectileLayer;
    private int playerProjectileLayer;

    private ELayerType myLayerType;

    void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody>();
        collider = GetComponent<Collider>();
        if (modelTrans == null)
        {
            modelTrans = transform.Find("Model");
        }
        ps = GetComponentInChildren<ParticleSystem>();

        trans = GetComponentsInChildren<Transform>();

        enemyProjectileLayer = LayerMask.NameToLayer("EnemyProjectile");
        playerProjectileLayer = LayerMask.NameToLayer("PlayerProjectile");
    }

    protected virtual void OnEnable()
    {
        // A pooled shot may be re-enabled before an earlier SelfInactive fired; cancelling keeps
        // that old timer from switching off the new flight.
        if (IsInvoking("SelfInactive"))
        {
            CancelInvoke("SelfInactive");
        }

        if (ps)
        {
            ps.Play();
        }
        if (modelTrans)
        {
            modelTrans.gameObject.SetActive(true);
        }
        if (collider)
        {
            collider.enabled = true;
        }
        if (rigidbody)
        {
            rigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// 시작위치에서 도착위치로 발사 (하위 클래스에서 구현)
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    public virtual void Fire(Vector3 startPos, Vector3 endPos)
    {

    }

    /// <summary>
    /// 목표를 쫓아가는 투사체 발사 (하위 클래스에서 구현)
    /// </summary>
    public virtual void Fire()
    {

    }
    /// <summary>
    /// 방향과 힘으로 발사
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="power"></param>
    public virtual void Fire(Vector3 dir, float power)
    {
        // Zeroing first makes the launch velocity exactly dir × power, whatever the pooled body
        // was still carrying.
        rigidbody.velocity = Vector3.zero;
        rigidbody.AddForce(dir * power, ForceMode.VelocityChange);

        CheckFloor();
    }

    protected void CheckFloor()
    {
        // Each call starts another watcher coroutine; coroutines stop when the object deactivates.
        StartCoroutine(CheckFloorCoroutine());
    }

    protected virtual void BeforeWaterDisappear()
    {
    }

    /// <summary>
    /// 바다하고 충돌했는지 체크하는 코루틴
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckFloorCoroutine()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            if (transform.position.y <= ConstValue.floorHeight)
            {
                BeforeWaterDisappear();
                string name = "";
                // Integer Random.Range excludes its upper bound, so this picks 1 or 2, one of the
                // two splash names.
                switch (Random.Range(1, 3))
                {
                    case 1:
                        name = "WaterSplash02";
                        break;
                    case 2:
                        name = "WaterSplash03";
                        break;
                }
                
                Vector3 particlePos = transform.position;
                // The splash sits just above the water rather than at the sunken shot's height.
                particlePos.y = 0.1f;
                GameObject particle = null;
                // With no free splash the projectile falls in without one.
                if (ObjectPoolManager.TryGetNextObject(name, particlePos, Quaternion.Euler(-90, 0, 0), out particle))
                {
                    particle.transform.localScale = Vector3.one * 1.5f;
                }

                break;
            }
            yield return wait;
        }

        // Waits so trails and the splash can play before BeforeInactive and deactivation.
        yield return new WaitForSeconds(2);
        BeforeInactive();
        gameObject.SetActive(false);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        Health health = other.GetComponent<Health>();
        if (health == null)
        {
            health = other.GetComponentInParent<Health>();
        }

        if (health)
        {
            Hit(transform.position, health);
            return;
        }
        Debug.Log("health is NULL");
    }

    protected virtual void OnCollisionEnter(Collision other)
    {
        Health health = other.transform.GetComponent<Health>();
        if (health == null)
        {
            health = other.transform.GetComponentInParent<Health>();
        }

        if (health)
        {
            // The first contact point places the damage number where the body struck.
            Hit(other.contacts[0].point, health);
            return;
        }
        Debug.Log("health is NULL");
    }
    private void Hit(Vector3 hitPos, Health health)
    {
        if (IsInvoking("SelfInactive"))
        {
            CancelInvoke("SelfInactive");
        }

        // Restarting the timer makes the last hit decide when the shot switches off.
        Invoke("SelfInactive", 2f);

        CameraShakeManager.Instance.CameraShake(0.1f, 0.2f, true);

        if (health)
        {
            bool isPlayer = false;
            bool isCritical = false;

            if (myLayerType == ELayerType.Player)
            {
                isPlayer = true;
            }

            if (isPlayer)
            {
                // Only player shots can crit, when Random.value is at or above 0.7, roughly a 30%
                // chance; integer halving turns 10 into 15 and 3 into 4.
                if (Random.value >= 0.7f)
                {
                    isCritical = true;
                    damage += damage / 2;
                }
            }

            // Applies a ±10% spread, truncated: 15 × 0.05 = 0.75 adds 0, and 15 × −0.08 = −1.2
            // removes 1; the result never drops below 1.
            damage = Mathf.Max(1, damage + (int)(damage * Random.Range(-0.1f, 0.1f)));
            health.Hit(damage);

            // Raises the number three units so it shows above the hull.
            hitPos += new Vector3(0, 3, 0);

            switch(myLayerType)
            {
                case ELayerType.Enemy:
                    UI_Manager.Instance.DamageUIGenerate(EDamageType.HITME, hitPos, damage);
                    break;
                case ELayerType.Player:
                    if (isCritical)
                    {
                        UI_Manager.Instance.DamageUIGenerate(EDamageType.CRITICAL, hitPos, damage);
                    }
                    else
                    {
                        UI_Manager.Instance.DamageUIGenerate(EDamageType.NORMAL, hitPos, damage);
                    }
                    break;
            }

            Particle(); //피격이펙트!

            if (modelTrans)
            {
                modelTrans.gameObject.SetActive(false);
            }
            if (ps)
            {
                ps.Stop();
            }
            // Turning off the collider and making the body kinematic halts the shot and prevents
            // further hits while it waits for SelfInactive.
            collider.enabled = false;
            rigidbody.velocity = Vector3.zero;
            rigidbody.isKinematic = true;

            return;
        }
        Debug.Log("health is NULL");
    }

    protected virtual void BeforeInactive()
    {

    }
    private void SelfInactive()
    {
        BeforeInactive();
        this.gameObject.SetActive(false);
    }
    protected virtual void Particle()
    {
        ObjectPoolManager.TryGetNextObject("HitFireParticle", transform.position, Quaternion.identity);
    }

    /// <summary>
    /// 발사한 쪽(아군/적군)에 따라 투사체와 자식 오브젝트들의 Layer를 설정
    /// </summary>
    /// <param name="layer"></param>
    public void SetProejctile(ELayerType layer)
    {
        myLayerType = layer;

        // A value matching neither case leaves layer 0.
        int projLayer = 0;
        switch (layer)
        {
            case ELayerType.Enemy:
                projLayer = enemyProjectileLayer;
                break;
            case ELayerType.Player:
                projLayer = playerProjectileLayer;
                break;
        }
        // Uses the indices from Awake, so this only works after Awake has run.
        foreach (var tran in trans)
        {
            tran.gameObject.layer = projLayer;
        }
    }
}
