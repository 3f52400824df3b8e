/*
 * Keeps this object on the "MiniMap" layer. It sets the layer when enabled, then checks at the end
 * of every frame and puts the layer back if anything changed it.
 */
using UnityEngine;

public class DestinationMinimap : MonoBehaviour
{
    private int layer;
    private void Awake()
    {
        layer = LayerMask.NameToLayer("MiniMap");
    }

    private void OnEnable()
    {
        gameObject.layer = layer;
    }

    System.Collections.IEnumerator Start()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        while (true)
        {
            yield return wait;
            if (gameObject.layer != layer)
            {
                gameObject.layer = layer;
            }
        }
    }
}
