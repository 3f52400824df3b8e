/*
 * Fires one pooled projectile per call from fireTrans, and turns an optional model transform to a
 * horizontal aim angle set by its manager.
 */
using UnityEngine;

public class Cannon : MonoBehaviour
{
    [SerializeField]
    private Transform modelTrans;
    public int damage;


    [SerializeField]
    private Transform fireTrans;
    private string poolName = "Projectile";

    private void Awake()
    {
        if(fireTrans == null)
            fireTrans = transform;
    }
    public void SetPoolName(string name)
    {
        poolName = name;
    }

    public void Fire(float offsetAngle, ELayerType myType, float forcePower = 40f)
    {
        GameObject fireObject = null;
        if (ObjectPoolManager.TryGetNextObject(poolName, fireTrans.position, Quaternion.identity, out fireObject))
        {
            Projectile proj = fireObject.GetComponent<Projectile>();
            proj.SetProejctile(myType);
            proj.damage = damage;
            // The offset flips sign when this cannon's local rotation has a negative y component.
            // The pitch is then that angle added to a fixed -13 degrees.
            float resultAngle = transform.localRotation.y < 0 ? -offsetAngle : offsetAngle;
            fireTrans.localRotation = Quaternion.Euler(-13f + resultAngle, 0, 0);
            proj.Fire(fireTrans.forward, forcePower);
        }
    }
    public void SetAngle(float angle)
    {
        if (modelTrans)
        {
            modelTrans.localRotation = Quaternion.Euler(0, angle, 0);
        }
    }
}
