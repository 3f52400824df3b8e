/*
 * Expands a spherical shock from zero to 60 units over 3 s each time it is enabled, damaging each
 * ship it touches once per activation. It then turns off its collider and disables itself a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SirenEmp : MonoBehaviour
{
    [HideInInspector] public SphereCollider sphereCollider;
    [SerializeField] private AnimationCurve animCurve;

    public int damage;

    private float targetRadius = 60.0f;
    private HashSet<ShipBase> hitShipSet = new HashSet<ShipBase>();
    
    private void Awake()
    {
        sphereCollider = GetComponent<SphereCollider>();
    }

    private void OnEnable()
    {
        sphereCollider.enabled = true;
        sphereCollider.radius = 0.0f;
        
        // Cleared on each activation so a ship hit by the previous pulse can be hit again.
        hitShipSet.Clear();
        StartCoroutine(FixedUpdateRoutine());
    }

    private IEnumerator FixedUpdateRoutine()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        yield return new WaitForSeconds(0.05f);
        float totalTime = 0.0f;
        float duration = 3.0f;
        while (true)
        {
            totalTime += Time.fixedDeltaTime;
            float rate = totalTime / duration;
            // The curve shapes the growth: at 1.5 s the rate is 0.5, which gives a radius of 30
            // for a linear curve.
            rate = animCurve.Evaluate(rate);
            
            sphereCollider.radius = Mathf.Lerp(0.0f, targetRadius, rate);
            
            // Checked after the radius is set, so the final step still applies the curve's end
            // value.
            if (totalTime >= duration)
                break;
            
            yield return wait;
        }
        sphereCollider.enabled = false;
        yield return new WaitForSeconds(1.0f);
        gameObject.SetActive(false);
    }

    private void OnCollisionEnter(Collision col)
    {
        ShipBase ship = col.gameObject.GetComponentInParent<ShipBase>();
        if (ship != null && !hitShipSet.Contains(ship))
        {
            hitShipSet.Add(ship);
            ship.myHealth.Hit(damage);
        }
    }
}
