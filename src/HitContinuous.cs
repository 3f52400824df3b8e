/*
 * Damage zone that hits a Health at once on entry and then every interval seconds while it stays
 * inside; leaving or disabling the object stops the ticks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class HitContinuous : MonoBehaviour
{
    private Collider collider;

    public float interval = 1f;
    public System.Action<Health> hitAction;

    /// <summary>
    /// Seconds gathered since each inside Health's last tick.
    /// </summary>
    private Dictionary<Health, float> healthDic = new Dictionary<Health, float>();

    public int damage;

    void Awake()
    {
        collider = GetComponent<Collider>();
    }

    void OnTriggerEnter(Collider other)
    {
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

        if (healthDic.ContainsKey(sHealth) == false)
        {
            if (hitAction != null)
            {
                hitAction(sHealth);
            }

            sHealth.Hit(damage);
            // Starting at zero after the entry hit means that, with interval 1, hits land at 0, 1
            // and 2 seconds of stay.
            healthDic.Add(sHealth, 0f);
        }
    }

    void Update()
    {
        // Iterates a copy of the keys since values are rewritten in the loop; a destroyed Health
        // tests null and is skipped.
        foreach (var s in healthDic.Keys.ToList())
        {
            if (s != null)
            {
                healthDic[s] += Time.deltaTime;
                if (healthDic[s] >= interval)
                {
                    // Subtracting instead of zeroing keeps leftover time, so ticks don't drift
                    // later with frame length.
                    healthDic[s] -= interval;
                    s.Hit(damage);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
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

        // Uses the same three-step lookup as entry, so a ship resolves to the key it was stored
        // under.
        if (sHealth != null && healthDic.ContainsKey(sHealth))
        {
            healthDic.Remove(sHealth);
        }
    }

    void OnDisable()
    {
        healthDic.Clear();
    }
}
