/*
 * Moves an object forward at a fixed speed and switches it off once it drifts too far from the
 * player's ship, invoking InactiveAction first.
 */
using System;
using UnityEngine;

public class EnvironmentObject : MonoBehaviour
{
	[SerializeField]
	private float moveSpeed = 3f;

	[HideInInspector]
	public Transform transform;

	/// <summary>
	/// Compared with a squared distance, so this equals 255 world units.
	/// </summary>
	private float MAX_DISTANCE = 65025f;

	public Action InactiveAction;

	private void Awake()
	{
		transform = GetComponent<Transform>();
	}

	private void Update()
	{
		transform.Translate(transform.forward * Time.deltaTime * moveSpeed, Space.World);
	}

	private void LateUpdate()
	{
		if (GameManager.Instance.playerShip == null)
			return;

		var sqrDist = (GameManager.Instance.playerShip.transform.position - transform.position).sqrMagnitude;

		if (sqrDist > MAX_DISTANCE)
		{
			if (InactiveAction != null)
				InactiveAction.Invoke();

			gameObject.SetActive(false);
		}
	}
}
