/*
 * Expanding blast. A fixed-step coroutine started in Awake grows the sphere collider from 0 to 70
 * units over 3 s along animCurve, then disables it. Each ShipBase the collider touches takes
 * damage once. While enabled, it also listens to the player's hits and hides the shield effect
 * when shield energy reaches 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Windblast : MonoBehaviour
{
    private float targetRadius = 70;

    [HideInInspector]
    public SphereCollider sphereCollider;

    [SerializeField]
    private GameObject shieldParticleObj;

    [SerializeField]
    private AnimationCurve animCurve; // 변하는 모양
    [SerializeField]
    private Transform shieldTrans;

    public int damage;

    HashSet<ShipBase> overLapCheckSet = new HashSet<ShipBase>();

    private void Awake()
    {
        sphereCollider = GetComponent<SphereCollider>();

        StartCoroutine(FixedUpdateRoutine());

        CameraShakeManager.Instance.CameraShake(.6f, 1.5f, true);
    }

    private void OnEnable()
    {
        GameManager.Instance.playerShip.myHealth.AddHitAction(ShieldCheck);
    }
    private void OnDisable()
    {
        // Guarded so that disabling does not fail when the manager or the player ship no longer
        // exists.
        if (GameManager.Instance != null && GameManager.Instance.playerShip != null)
        {
            GameManager.Instance.playerShip.myHealth.RemoveHitAction(ShieldCheck);
        }
    }

    void ShieldCheck()
    {
        if(GameManager.Instance.playerShip.myHealth.SHIELD_ENERGY <= 0)
        {
            shieldParticleObj.SetActive(false);
        }
    }

    public void SetShieldScale(float scale)
    {
        shieldTrans.localScale = Vector3.one * scale;
    }

    IEnumerator FixedUpdateRoutine()
    {
        var wait = new WaitForFixedUpdate();

        yield return new WaitForSeconds(0.05f);

        float totalTime = 0;
        float duration = 3;

        while (true)
        {
            totalTime += Time.fixedDeltaTime;
            float nParam = totalTime / duration;

            nParam = animCurve.Evaluate(nParam);

            // Mathf.Lerp clamps the curve output to 0..1; with a linear curve, 1.5 s in gives a
            // radius of 35.
            sphereCollider.radius = Mathf.Lerp(0, targetRadius, nParam);

            if (totalTime >= duration)
            {
                break;
            }

            yield return wait;
        }

        sphereCollider.enabled = false;
    }

    private void OnCollisionEnter(Collision col)
    {
        ShipBase otherShip = col.gameObject.GetComponentInParent<ShipBase>();

        if (otherShip != null)
        {
            // The set limits each ship to one hit, even when several of its colliders or repeated
            // contacts report a collision.
            if (!overLapCheckSet.Contains(otherShip))
            {
                overLapCheckSet.Add(otherShip);

                otherShip.myHealth.Hit(damage);
            }
        }
    }
}
