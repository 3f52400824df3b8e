/*
 * Slows and damages ships while they stay inside this trigger volume. The two trigger handlers
 * keep one Overlap entry per ship, and FixedUpdate reads and updates those entries each physics
 * step. A ship's controller gets EnterBush on its first collider in and ExitBush when its last
 * collider leaves. isPassiveActive is read from the sailor inventory on entry and checked for the
 * player's ship.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Bush : MonoBehaviour
{
	[HideInInspector]
	public Transform transform;

	private const float intervalTime = 1.0f;

	/// <summary>
	/// Keyed by ship. count is how many of that ship's colliders are inside now, and time is the
	/// seconds gathered toward the next hit.
	/// </summary>
	private Dictionary<ShipBase, Overlap> shipDic = new Dictionary<ShipBase, Overlap>();

	private Collider myCollider;

	private bool isPassiveActive = false;

	private void Awake()
	{
		transform = GetComponent<Transform>();
		myCollider = GetComponent<Collider>();
	}

	private void FixedUpdate()
	{
		// The loop writes entries back into shipDic, so it walks a copied key list.
		var keyList = shipDic.Keys.ToList();
		foreach (var key in keyList)
		{
			if (key == null)
				continue;

			var overlap = shipDic[key];
			overlap.time += Time.fixedDeltaTime;
			if (overlap.time >= intervalTime)
			{
				// Subtracting keeps the leftover time, so with a 0.02 s step a hit lands every 50
				// steps.
				overlap.time -= intervalTime;
				if (key == GameManager.Instance.playerShip)
				{
					if (isPassiveActive)
						continue;

					CameraShakeManager.Instance.CameraShake(0.25f, 0.8f, true);
				}

				//³»±¸µµ °¨¼Ò 20-01-22
				key.rigidbody.velocity *= 0.15f;				

				// Deals a hundredth of max HP but never less than 1, so HP_MAX 50 still deals 1.
				var damage = Mathf.Max(1, key.myHealth.HP_MAX / 100);
				key.myHealth.Hit(damage);
				if (key == GameManager.Instance.playerShip)
				{
					CameraShakeManager.Instance.CameraShake(0.25f, 0.8f, true);
				}
			}
			shipDic[key] = overlap;
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		// Looks for the ship component on the collider, then its parents, then its children.
		var ship = col.GetComponent<ShipBase>();
		if (ship == null)
			ship = col.GetComponentInParent<ShipBase>();
		if (ship == null)
			ship = col.GetComponentInChildren<ShipBase>();
		if (ship == null)
			return;

		if (!shipDic.ContainsKey(ship))
		{
			shipDic.Add(ship, new Overlap { count = 1, time = 0 }); //20-01-22 ³ª¹«°¡ ¾Æ´Ï¶õ ¸»·Í Ã¼Å©
			var sctrl = ship.GetComponent<ShipController>();
			if (sctrl != null)
			{
				sctrl.EnterBush();
				var skills = SailorDataManager.Instance.skill_avoidEnvironment;
				if (skills.Count > 0)
				{
					var myEnvSkill = MyInventoryDataManager.Instance.GetMySailorData(skills[0]);
					// Set on every entry of the player's ship, so it follows the crew it has now.
					isPassiveActive = myEnvSkill.isHave && myEnvSkill.level >= 3;
				}
			}
		}
		else
		{
			var overlap = shipDic[ship];
			overlap.count++;//20-01-22 ³ª¹«°¡ ¾Æ´Ï¶õ ¸»·Í Ã¼Å©
			shipDic[ship] = overlap;
		}
	}

	private void OnTriggerExit(Collider col)
	{
		var ship = col.GetComponent<ShipBase>();
		if (ship == null)
			ship = col.GetComponentInParent<ShipBase>();
		if (ship == null)
			ship = col.GetComponentInChildren<ShipBase>();
		if (ship == null)
			return;

		if (shipDic.ContainsKey(ship))
		{
			var overlap = shipDic[ship];
			overlap.count--;
			if (overlap.count <= 0)
			{
				shipDic.Remove(ship);
				var sctrl = ship.GetComponent<ShipController>();
				if (sctrl != null)
					sctrl.ExitBush();
			}
			else
			{
				shipDic[ship] = overlap;
			}
		}
	}

	private struct Overlap
	{
		public int count;
		public float time;
	}
}
