/*
 * Holds three Transform references to anchor points on a ship body.
 */
using UnityEngine;

public class ShipBody : MonoBehaviour
{
    public Transform laboTrans;
    public Transform factoryTrans;
    public Transform factoryUniqueTrans;
}
