/*
 * Grants a batch of money rewards and shows them as slots spawned one every 0.8 seconds under this
 * canvas. Each AddMoney call is delayed by its index times 0.8 to match when its slot appears, and
 * the canvas destroys itself some seconds after the last slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardCanvas : MonoBehaviour {
	[HideInInspector]
	public Transform transform;
	[SerializeField]
	private GameObject rewardSrc;
	private const float delay = 0.8f;
	private const float duration = 0.5f;

	private void Awake()
    {
        // Faces along the main camera's forward direction; this step is skipped when no camera is
        // tagged MainCamera.
        transform = GetComponent<Transform>();
		if(Camera.main != null)
		{
			transform.forward = Camera.main.transform.forward;
		}
	}

    private void SelfDestroy()
    {
		Destroy(gameObject);
    }
	
	public void AddReward(params Reward[] reward)
	{	
		// Example: three rewards give 3 * 0.8 + 3 = 5.4 seconds before SelfDestroy.
		Invoke("SelfDestroy", reward.Length * delay + 3);
        for (int i = 0; i < reward.Length; i++)
        {
            PlayerInfo.Instance.AddMoney(reward[i].moneyType, reward[i].amount, true, i * delay);
        }
		StartCoroutine(RewardRoutine(reward));
    }

	private IEnumerator RewardRoutine(Reward[] reward)
	{
		var wait = new WaitForSeconds( delay );
		int i = 0;
		while( i < reward.Length)
		{
			var slot = Instantiate(rewardSrc,  transform.position, Quaternion.identity, this.transform).GetComponent<RewardSlot>();
            slot.transform.localRotation = Quaternion.identity;
			slot.SetReward( reward[i]);			
			yield return wait;
            i++;
		}
	}
}
