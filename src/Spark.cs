/*
 * Damages every Health inside the trigger at a fixed interval. OnTriggerEnter and OnTriggerExit
 * add and remove targets, each starting with a zero timer. FixedUpdate advances each timer, and
 * when it passes 0.8 s it deals damage, spawns a hit effect and shakes the camera. Targets whose
 * ship has died are skipped with their timer held, and destroyed targets are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spark : MonoBehaviour
{
    [SerializeField]
    private Transform electricSpherePivotTrans;

    const float intervalTime = 0.8f;

    Dictionary<Health, float> enemyDic = new Dictionary<Health, float>();
    private GameObject sparkParticleSrc;
    [HideInInspector]
    public int damage;
    [HideInInspector]
    public Collider collider;

    private void Awake()
    {
        sparkParticleSrc = Resources.Load<GameObject>("Prefabs/skill/SparkHit");
    }

    private void Start()
    {
        collider = GetComponent<Collider>();
        (collider as SphereCollider).radius = ConstValue.CannonRange * (1 / transform.localScale.x);
    }

    private void FixedUpdate()
    {
        // Iterates a copy of the keys because the loop writes and removes dictionary entries.
        var keyList = new List<Health>(enemyDic.Keys);
        foreach (var key in keyList)
        {
            if (key != null) 
            {
                if(key.myShip != null && key.myShip.IsDie)
                {
                    continue;
                }

                float elapsedTime = enemyDic[key];
                elapsedTime += Time.fixedDeltaTime;

                if (elapsedTime >= intervalTime)
                {
                    // Subtracting keeps the remainder, so ticks stay 0.8 s apart; the first hit
                    // lands 0.8 s after a target enters.
                    elapsedTime -= intervalTime;

                    key.Hit(damage);

                    Vector3 electricDir = key.transform.position - electricSpherePivotTrans.position;

                    Transform sparkParticle = Instantiate(sparkParticleSrc).transform;
                    sparkParticle.position = key.transform.position;
                    sparkParticle.forward = electricDir.normalized;

                    // The effect's length follows the distance from the pivot: 40 units gives
                    // scale 5.
                    float scale = electricDir.magnitude / 8f;
                    sparkParticle.localScale = Vector3.one * scale;

                    CameraShakeManager.Instance.CameraShake(0.2f, 1.5f, true);
                    AudioManager.Instance.PlaySFX("spark_hit");
                }

                enemyDic[key] = elapsedTime;
            }
            else
            {
                enemyDic.Remove(key);
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        Health health = other.GetComponentInParent<Health>();
        if (health != null)
        {
            if (!enemyDic.ContainsKey(health))
            {
                enemyDic.Add(health, 0);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Health health = other.GetComponentInParent<Health>();
        if (health != null)
        {
            if (enemyDic.ContainsKey(health))
            {
                enemyDic.Remove(health);
            }
        }
    }
}
