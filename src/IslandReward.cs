/*
 * Shows one money reward as the icon UI_Manager returns for its money type, next to the amount
 * formatted by Numbering.Convert.
 */
using UnityEngine;
using UnityEngine.UI;

public class IslandReward : MonoBehaviour {
	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Text amountText;

	public void SetReward(EMonenyType moneyType, int amount)
	{
		amountText.text = Numbering.Convert(amount);		
		iconImage.sprite = UI_Manager.Instance.GetMoneyIcon(moneyType);	
	}
}
