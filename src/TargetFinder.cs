/*
 * Keeps the set of Health objects whose colliders overlap this trigger. A coroutine prunes
 * destroyed entries every 0.4 seconds. Clear empties both collections and toggles the collider so
 * current overlaps are reported again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class TargetFinder : MonoBehaviour
{
    HashSet<Health> shipSet = new HashSet<Health>();
    /// <summary>
    /// How many of each ship's colliders are inside, so one leaving keeps a ship still partly in.
    /// </summary>
    Dictionary<Health, int> colliderCountDic = new Dictionary<Health, int>();
    /// <summary>
    /// Returns a new list on each call, so callers may change it without affecting the set.
    /// </summary>
    public List<Health> HealthList { get { return shipSet.ToList(); } }
    public HashSet<Health> HealthHashSet { get { return shipSet; } }
    [HideInInspector]
    public Collider collider;


    private void Awake()
    {
        collider = GetComponent<Collider>();
    }
    private void OnEnable()
    {
        StartCoroutine(ListCheck());
    }
    public void Clear()
    {
        StartCoroutine(ClearCoroutine());
    }
    IEnumerator ClearCoroutine()
    {
        // Clearing after a fixed step and re-enabling the collider a step later makes physics
        // report colliders still inside as new entries, which rebuilds both collections.
        yield return new WaitForFixedUpdate();
        shipSet.Clear();
        colliderCountDic.Clear();
        collider.enabled = false;
        yield return new WaitForFixedUpdate();
        collider.enabled = true;
    }
    private void OnTriggerEnter(Collider col)
    {
        Health health = col.GetComponentInParent<Health>();
        if(health != null)
        {
            if(!shipSet.Contains(health))
            {
                shipSet.Add(health);
                colliderCountDic[health] = 0;
            }
            colliderCountDic[health]++;
        }
        else
        {
            Debug.Log("ship is null");
        }
    }
    private void OnTriggerExit(Collider col)
    {
        Health health = col.GetComponentInParent<Health>();

        // Short-circuit order matters here: the count is only decremented for a Health already
        // tracked.
        if (health != null && shipSet.Contains(health) && --colliderCountDic[health] <= 0)
        {
            shipSet.Remove(health);
            colliderCountDic.Remove(health);
        }
    }
    IEnumerator ListCheck()
    {
        WaitForSeconds wait = new WaitForSeconds(0.4f);
        while (true)
        {
            Check();
            yield return wait;
        }
    }
    public void Check()
    {
        var checkSet = HealthList;
        for(int i = 0; i < checkSet.Count; i++)
        {
            // Unity's == reports a destroyed object as null, which is how destroyed targets are
            // found and removed.
            if(checkSet[i] == null && shipSet.Contains(checkSet[i]))
            {
                shipSet.Remove(checkSet[i]);
                colliderCountDic.Remove(checkSet[i]);
            }
        }
    }
}
