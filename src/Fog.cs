/*
 * Tells a ship's controller when it enters or leaves the fog trigger, looking on the collider,
 * then its parents, then its children. Each enter or exit event makes one call.
 */
using UnityEngine;

public class Fog : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		var ship = col.GetComponent<ShipController>();
		if (ship == null)
			ship = col.GetComponentInParent<ShipController>();
		if (ship == null)
			ship = col.GetComponentInChildren<ShipController>();
		if (ship == null)
			return;

		ship.EnterFog();
	}

	private void OnTriggerExit(Collider col)
	{
		var ship = col.GetComponent<ShipController>();
		if (ship == null)
			ship = col.GetComponentInParent<ShipController>();
		if (ship == null)
			ship = col.GetComponentInChildren<ShipController>();
		if (ship == null)
			return;

		ship.ExitFog();
	}
}
