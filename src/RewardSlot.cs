/*
 * Displays one Reward as the money-type icon from UI_Manager plus the amount formatted by
 * Numbering.Convert.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardSlot : MonoBehaviour {
	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Text amountText;

	public void SetReward(Reward reward)
	{
		amountText.text = Numbering.Convert(reward.amount);		
		iconImage.sprite = UI_Manager.Instance.GetMoneyIcon(reward.moneyType);	
	}
}
