/*
 * Holds an ordered list of Transforms assigned in the Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipLineList : MonoBehaviour
{
    public List<Transform> lineList;
}
