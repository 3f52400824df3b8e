/*
 * Slows and damages ships inside a sunken-area trigger. It counts each ship's colliders, so
 * EnterSunken fires on the first collider in and ExitSunken when the last one leaves. Every 1 s a
 * ship loses 85% of its speed and takes damage. The player's ship is spared while the inventory
 * skill reaches level 2.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Sunken : MonoBehaviour
{
	[HideInInspector]
	public Transform transform;

	private const float intervalTime = 1.0f;

	/// <summary>
	/// count is how many of the ship's colliders are inside, and time is the seconds gathered
	/// toward the next hit.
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
		// Values are written back during the loop, so the loop walks a copy of the keys.
		var keyList = shipDic.Keys.ToList();
		foreach (var key in keyList)
		{
			// Unity reports destroyed ships as null, so they are skipped.
			if (key == null)
				continue;

			var overlap = shipDic[key];
			overlap.time += Time.fixedDeltaTime;
			if (overlap.time >= intervalTime)
			{
				overlap.time -= intervalTime;
				if (key == GameManager.Instance.playerShip)
				{
					if (isPassiveActive)
						continue;

					CameraShakeManager.Instance.CameraShake(0.25f, 0.8f, true);
				}

				//³»±¸µµ °¨¼Ò 20-01-22
				key.rigidbody.velocity *= 0.15f;

				// Deals one hundredth of HP_MAX, at least 1.
				var damage = Mathf.Max(1, key.myHealth.HP_MAX / 100);
				key.myHealth.Hit(damage);
			}
			shipDic[key] = overlap;
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		var ship = col.GetComponent<ShipBase>();
		if (ship == null)
			ship = col.GetComponentInParent<ShipBase>();
		if (ship == null)
			ship = col.GetComponentInChildren<ShipBase>();
		if (ship == null)
			return;

		if (!shipDic.ContainsKey(ship))
		{
			shipDic.Add(ship, new Overlap { count = 1, time = 0 });
			var sctrl = ship.GetComponent<ShipController>();
			if (sctrl != null)
			{
				sctrl.EnterSunken();
				var skills = SailorDataManager.Instance.skill_avoidEnvironment;
				if (skills.Count > 0)
				{
					var myEnvSkill = MyInventoryDataManager.Instance.GetMySailorData(skills[0]);
					// Level 2 is enough here.
					isPassiveActive = myEnvSkill.isHave && myEnvSkill.level >= 2;
				}
			}
		}
		else
		{
			var overlap = shipDic[ship];
			// A second collider of the same ship only raises the count.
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
					sctrl.ExitSunken();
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
