/*
 * Drifting tornado with a limited life. On enable it picks a random direction and a speed from 0.2
 * to 2, then stays hidden and harmless for a random 0–5 s. After that it turns its collider and
 * particles on, and 15 s later shuts them off and destroys itself 5 s after that. Ships inside
 * lose 85% of their speed and take damage every 0.8 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tornado : MonoBehaviour
{
	[HideInInspector]
	public Transform transform;

	/// <summary>
	/// Maps each ship inside to its seconds gathered toward the next hit. Unlike the counting
	/// volumes, the first exit event removes the ship.
	/// </summary>
	private Dictionary<ShipBase, float> shipDic = new Dictionary<ShipBase, float>();

	private Vector3 myMoveDir;

	[SerializeField]
	private ParticleSystem[] myParticles;

	private const float intervalTime = 0.8f;

	private float moveSpeed = 1f;

	private Collider myCollider;

	private void Awake()
	{
		transform = GetComponent<Transform>();
		myCollider = GetComponent<Collider>();
	}

	private void OnEnable()
	{
		// Yaw is uniform over 0–360° on the ground plane.
		myMoveDir = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
		moveSpeed = UnityEngine.Random.Range(0.2f, 2f);
		foreach (var ps in myParticles)
		{
			ps.Stop();
		}

		myCollider.enabled = false;
		StartCoroutine(StartRandomDelay());
	}

	/// <summary>
	/// Overrides the random direction, so it must be called after OnEnable to take effect.
	/// </summary>
	public void SetDirection(Vector3 dir)
	{
		myMoveDir = dir;
	}

	private IEnumerator StartRandomDelay()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 5f));
		myCollider.enabled = true;
		foreach (var ps in myParticles)
		{
			ps.Play();
		}

		// The life timer starts only once the tornado becomes active.
		Invoke("InActive", 15f);
	}

	private void InActive()
	{
		// Drops all ships at once, since no exit events follow after the collider is disabled.
		shipDic.Clear();

		foreach (var ps in myParticles)
		{
			ps.Stop();
		}

		myCollider.enabled = false;

		// The 5 s delay lets the stopped particles fade before the object goes.
		Destroy(gameObject, 5f);
	}

	private void FixedUpdate()
	{
		var keyList = shipDic.Keys.ToList();
		foreach (var key in keyList)
		{
			if (key == null)
				continue;

			var overlap = shipDic[key];
			overlap += Time.fixedDeltaTime;
			if (overlap >= intervalTime)
			{
				//³»±¸µµ °¨¼Ò 20-01-22
				key.rigidbody.velocity *= 0.15f;

				// Keeps the remainder so hits stay 0.8 s apart.
				overlap -= intervalTime;
				var damage = Mathf.Max(1, key.myHealth.HP_MAX / 100);
				key.myHealth.Hit(damage);

				if (key == GameManager.Instance.playerShip)
				{
					// The shake lasts one interval, so it matches the hit rhythm.
					CameraShakeManager.Instance.CameraShake(0.25f, intervalTime, true);
				}
			}
			shipDic[key] = overlap;
		}
	}

	private void Update()
	{
		transform.Translate(myMoveDir * Time.deltaTime * moveSpeed, Space.World);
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

		// A ship entering again with another collider does not reset its timer.
		if (!shipDic.ContainsKey(ship))
		{
			shipDic.Add(ship, 0f);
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
			shipDic.Remove(ship);
		}
	}
}
