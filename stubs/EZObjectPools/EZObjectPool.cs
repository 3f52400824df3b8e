// Stand-in for the EZObjectPools asset: a real pool of inactive Template clones kept as children of the pool object.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public string PoolName;
        public int PoolSize = 10;
        public bool AutoResize;
        public bool InstantiateOnAwake = true;
        public List<GameObject> ObjectList = new List<GameObject>();

        void Awake()
        {
            if (InstantiateOnAwake) while (ObjectList.Count < PoolSize && Template != null) AddObject();
        }

        GameObject AddObject()
        {
            var obj = Instantiate(Template, transform);
            obj.SetActive(false);
            ObjectList.Add(obj);
            return obj;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            obj = null;
            ObjectList.RemoveAll(o => o == null);
            foreach (var o in ObjectList) if (!o.activeSelf) { obj = o; break; }
            if (obj == null && Template != null && (ObjectList.Count < PoolSize || AutoResize)) obj = AddObject();
            if (obj == null) return false;
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot) => TryGetNextObject(pos, rot, out _);

        public void AllInActive()
        {
            foreach (var o in ObjectList) if (o != null) o.SetActive(false);
        }
    }
}
