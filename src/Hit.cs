/*
 * One-shot damage trigger: each Health it touches is hit once per enable, with hittingAction and
 * then hitAction fired first, and with isOnlyOnceAttack the collider shuts after the first victim.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hit : MonoBehaviour
{
    new private Collider collider;

    public bool isOnlyOnceAttack;
    public System.Action<Health> hitAction;
    public System.Action hittingAction;

    public int damage;
    private HashSet<Health> healthOverlapCheck = new HashSet<Health>();
    void Awake()
    {
        collider = GetComponent<Collider>();
    }

    void OnTriggerEnter(Collider other)
    {
        // Looks for Health on the collider, then its parents, then its children; a collider with
        // none is ignored.
        Health sHealth = other.GetComponent<Health>();
        if (sHealth == null)
        {
            sHealth = other.GetComponentInParent<Health>();
            if (sHealth == null)
            {
                sHealth = other.GetComponentInChildren<Health>();
                if (sHealth == null)
                {
                    return;
                }
            }
        }
        if(healthOverlapCheck.Contains(sHealth) == false)
        {
            if(hittingAction != null)
            {
                hittingAction();
            }

            if(hitAction != null)
            {
                hitAction(sHealth);
            }
            
            sHealth.Hit(damage);
            // Recording the Health stops a ship with several colliders from taking the damage more
            // than once.
            healthOverlapCheck.Add(sHealth);

            if(isOnlyOnceAttack)
            {
                // Disabling the collider stops all further trigger events, not just repeats on
                // this Health.
                collider.enabled = false;
            }
        }
    }

    void OnDisable()
    {
        // Clearing here, and opening again the trigger that isOnlyOnceAttack shut, lets a pooled
        // hit box damage the same ships again after it is reused.
        this.healthOverlapCheck.Clear();
        if (isOnlyOnceAttack)
        {
            collider.enabled = true;
        }
    }
}
