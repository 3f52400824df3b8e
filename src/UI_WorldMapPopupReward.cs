/*
 * Shows one island reward: its value as a converted number string and the icon UI_Manager gives
 * for its reward type.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_WorldMapPopupReward : MonoBehaviour
{
    [SerializeField] Text myText;
    [SerializeField] Image myIcon;

    public void SetData(IslandRewardData data)
    {
        myText.text = Numbering.Convert(data.rewardValue);
        myIcon.sprite = UI_Manager.Instance.GetMoneyIcon(data.rewardType);
    }
}
