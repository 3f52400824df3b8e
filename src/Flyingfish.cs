/*
 * After a 4–5 s delay, fires the animator's Jump trigger every 5 s for as long as the object stays
 * enabled.
 */
using System.Collections;
using UnityEngine;

public class Flyingfish : MonoBehaviour
{
	private Animator anim;

	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		StartCoroutine(JumpRoutine());
	}

	private IEnumerator JumpRoutine()
	{
		var firstDelay = Random.Range(4f, 5f);
		var coolTime = 5f;
		var totalTime = 0f;

		yield return new WaitForSeconds(firstDelay);

		while (true)
		{
			totalTime += Time.deltaTime;
			if (totalTime > coolTime)
			{
				// Subtracting keeps the leftover time, so the jumps stay spaced 5 s apart on
				// average.
				totalTime -= coolTime;
				anim.SetTrigger("Jump");
			}

			yield return null;
		}
	}
}
