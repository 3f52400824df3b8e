/*
 * A singleton that, at Awake, finds every EZObjectPool under its GameObject, indexes them by
 * PoolName and survives scene loads, so callers can take pooled objects by pool name through
 * static methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
    public static ObjectPoolManager Instance
    {
        get { return sInstance; }
        private set { }
    }

    public Dictionary<string, EZObjectPools.EZObjectPool> objectPoolTable;

    static ObjectPoolManager sInstance;

    public static bool ContainsKeyTable(string name)
    {
        return Instance.objectPoolTable.ContainsKey(name);
    }

    public static bool TryGetNextObject(string name, Vector3 pos, Quaternion rot, out GameObject obj)
    {
        // Returns false with obj set to null when no pool has that name; otherwise it returns the
        // pool's own result.
        if (ContainsKeyTable(name))
        {
            return Instance.objectPoolTable[name].TryGetNextObject(pos, rot, out obj);
        }
        else
        {
            obj = null;
            return false;
        }
    }
    
    public static void TryGetNextObject(string name, Vector3 pos, Quaternion rot)
    {
        // An unknown name spawns nothing and raises no error.
        if (ContainsKeyTable(name))
        {
            Instance.objectPoolTable[name].TryGetNextObject(pos, rot);
        }
    }

    void Awake()
    {
        if (sInstance == null)
        {
            sInstance = this;

            DontDestroyOnLoad(gameObject);

            objectPoolTable = new Dictionary<string, EZObjectPools.EZObjectPool>();

            var objPools = GetComponentsInChildren<EZObjectPools.EZObjectPool>();
            for (int i = 0; i < objPools.Length; i++)
            {
                // Dictionary.Add throws if two child pools share a PoolName.
                objectPoolTable.Add(objPools[i].PoolName, objPools[i]);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void AllDisable()
    {
        foreach (var item in objectPoolTable)
        {
            item.Value.AllInActive();
        }
    }
}
