/*
 * Shows more fire particle objects as the parent Health's HP drops. Awake subscribes HpCheck to
 * that Health's hit, heal and HP-set events and caches the child particle systems. Start hides
 * every fire, and one frame later moves the particle objects to the Default layer; HpCheck puts
 * them back on that layer each time it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipBurnFire : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> fireParticleObjs = new List<GameObject>();
    private Health myHealth;
    private ParticleSystem[] particles;
    private int defaultLayer;
    void Awake()
    {
        defaultLayer = LayerMask.NameToLayer("Default");
        myHealth = GetComponentInParent<Health>();
        if (myHealth != null)
        {
            myHealth.AddHitAction(HpCheck);
            myHealth.AddHealAction(HpCheck);
            myHealth.AddHpSetAction(HpCheck);
        }
        else
        {
            Debug.Log("Health is null");
        }
        particles = GetComponentsInChildren<ParticleSystem>();
    }
    void Start()
    {
        foreach (var fire in fireParticleObjs)
        {
            fire.SetActive(false);
        }
        StartCoroutine(NextFrame());
    }
    IEnumerator NextFrame()
    {
        // Yielding null resumes on the next frame, so the layer change happens after the current
        // frame's Start calls.
        yield return null;
        foreach (var particle in particles)
        {
            particle.gameObject.layer = defaultLayer;
        }
    }
    /// <summary>
    /// The divisor is 100 / (count + 1), truncated; the lit count is the fire count minus the floor
    /// of HP × 150 over that divisor. With 3 fires the divisor is 25: a ratio of 1.0 lights none,
    /// 0.4 lights one, 0.2 lights two and 0 lights all three. Fires fill in list order from index
    /// 0.
    /// </summary>
    void HpCheck()
    {
        float remainFire = 1f / (fireParticleObjs.Count + 1);
        int remainCount = (int)(myHealth.HpRatio * 150) / ((int)(remainFire * 100));
        remainCount = fireParticleObjs.Count - remainCount;
        for (int i = 0; i < fireParticleObjs.Count; i++)
        {
            if (i < remainCount)
            {
                if (!fireParticleObjs[i].activeSelf)
                {
                    fireParticleObjs[i].SetActive(true);
                }
            }
            else
            {
                if (fireParticleObjs[i].activeSelf)
                {
                    fireParticleObjs[i].SetActive(false);
                }
            }

        }
        foreach (var particle in particles)
        {
            particle.gameObject.layer = defaultLayer;
        }
    }
}
