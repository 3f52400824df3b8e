/*
 * Drives a spawned shark that charges straight ahead for two seconds and then homes on the player
 * ship with physics forces until it dies. It dies either through its Health or when its own Hit
 * raises hitAction, and both paths end in the same sink-and-destroy step.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SharkMouse : MonoBehaviour
{
	[HideInInspector] public Transform transform;
	[HideInInspector] public Rigidbody rigidbody;
	
	private Collider[] colliders;
	
	public Health myHealth { get; private set; }
	
	private bool isDie;

	private Hit myHit;
	private Animator anim;

	private void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
		transform = GetComponent<Transform>();
		myHealth = GetComponent<Health>();
		anim = GetComponentInChildren<Animator>();
		myHit = GetComponentInChildren<Hit>();
		colliders = GetComponentsInChildren<Collider>();

		// Both callbacks lead to Die, and its isDie guard stops a second run if both fire.
		myHealth.AddDieAction(Die);
		myHit.hitAction += HitAction;
	}

	private void Die()
	{
		if (isDie)
			return;
		isDie = true;
		anim.enabled = false;
		foreach (var v in colliders)
		{
			v.enabled = false;
		}
		// Colliders are turned off and velocity is zeroed so physics and further hits do not fight
		// the sinking tween.
		rigidbody.velocity = Vector3.zero;
		
		transform.DOMoveY(-10.0f, 2.0f).OnComplete(() => { Destroy(gameObject, 2.0f); });
	}

	private void HitAction(Health health)
	{
		Die();
	}

	void Start()
	{
		StartCoroutine(FollowPlayer());
	}

	public void SetDamage(int dmg)
	{
		myHit.damage = dmg;
	}

	IEnumerator FollowPlayer()
	{
		ShipBase playerShip = GameManager.Instance.playerShip;
		WaitForFixedUpdate wait = new WaitForFixedUpdate();

		float totalTime = 0.0f;
		float duration = 2.0f;
		
		while (true)
		{
			totalTime += Time.fixedDeltaTime;
			// Applies a forward acceleration of 4.7 each fixed step for the first 2 s of fixed
			// time, with no steering.
			rigidbody.AddForce(transform.forward * 4.7f, ForceMode.Acceleration);
			if (totalTime > duration)
				break;

			yield return wait;
		}
		
		while (true)
		{
			if (isDie)
				break;

			if (playerShip == null)
			{
				playerShip = GameManager.Instance.playerShip;
				yield return null;
			}
			else
			{
				var pos = playerShip.transform.position - transform.position;
				// Turns only part of the way toward the player each step rather than snapping, and
				// the thrust of 8 to 20 is rolled again each step.
				transform.forward = Vector3.Lerp(transform.forward, pos.normalized, Time.deltaTime);
				rigidbody.AddForce(transform.forward * Random.Range(8.0f, 20.0f), ForceMode.Acceleration);

				yield return wait;
			}
		}
	}
}
