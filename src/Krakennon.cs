/*
 * Fires every child Cannon from the KrakenProjectile pool at once. It copies the current damage
 * into each cannon before each volley, so later damage changes apply.
 */
using UnityEngine;

public class Krakennon : MonoBehaviour
{
    public int damage;

    Cannon[] myCannons;

    private void Awake()
    {
        myCannons = GetComponentsInChildren<Cannon>();
        foreach (Cannon c in myCannons)
        {
            c.SetPoolName("KrakenProjectile");
        }
    }

    public void Fire()
    {
        foreach (Cannon c in myCannons)
        {
            c.damage = damage;
            c.Fire(0f, ELayerType.Enemy, 20f);
        }
    }

}
