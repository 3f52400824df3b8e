/*
 * Only caches the ShipBase on the same object when woken.
 */
using UnityEngine;

public class ShipEnemyPatrol : MonoBehaviour
{
    [SerializeField]
    private ShipBase myShip;

    private void Awake()
    {
        myShip = GetComponent<ShipBase>();
    }


 


}
