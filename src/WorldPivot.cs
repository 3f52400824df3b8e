using UnityEngine;

/// <summary>
/// Marks a position in the map-making scene (WorldMaker.startPosition). It has no behaviour.
/// </summary>
public class WorldPivot : MonoBehaviour
{
}
