/*
 * Exchanges fish for wood or iron in amounts set by two sliders as fractions of the player's fish.
 * The Refresh methods compute and show each trade and cache it. The Exchange methods apply the
 * cached amounts, save, zero their slider and rerun both Refresh methods, since the fish total has
 * changed. While the panel is open, OnEnable zeroes the labels and sliders and moves the money
 * displays under the panel; BackOriginalTrans moves them back.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class UI_Market : MonoBehaviour
{
    [SerializeField] private Text wood_FishText = null;
    [SerializeField] private Text wood_WoodText = null;
    [SerializeField] private Text iron_FishText = null;
    [SerializeField] private Text iron_IronText = null;
    [SerializeField] private Slider woodSlider = null;
    [SerializeField] private Slider ironSlider = null;
    [SerializeField] private Transform[] moneyGridTrans = null;
    [SerializeField] private Transform originalParent = null;

    /// <summary>
    /// Cached by WoodRefresh and IronRefresh and spent by the Exchange methods, so an exchange
    /// applies what was last computed, not a fresh read of the fish count.
    /// </summary>
    private long woodAmount;
    private long fishToWoodAmount;
    private long ironAmount;
    private long fishToIronAmount;

    void OnEnable()
    {
        wood_FishText.text = Numbering.Convert(0);
        wood_WoodText.text = Numbering.Convert(0);

        iron_FishText.text = Numbering.Convert(0);
        iron_IronText.text = Numbering.Convert(0);

        // Fish labels turn red when the player has no fish; both Refresh methods repeat this check
        // for both labels.
        if (PlayerInfo.Instance.myData.fish <= 0)
        {
            iron_FishText.color = Color.red;
            wood_FishText.color = Color.red;
        }
        else
        {
            iron_FishText.color = myColor.GetColor(19, 52, 132);
            wood_FishText.color = myColor.GetColor(19, 52, 132);
        }

        woodSlider.value = 0;
        ironSlider.value = 0;

        // The money displays are moved under this panel while it is open; BackOriginalTrans
        // returns them to originalParent.
        for (int i = 0; i < moneyGridTrans.Length; ++i)
        {
            moneyGridTrans[i].SetParent(transform);
        }
    }

    public void WoodRefresh()
    {
        // Fish times slider fraction, truncated: 1000 fish at 0.35 gives 350 fish, traded one to
        // one for 350 wood.
        fishToWoodAmount = (long)(PlayerInfo.Instance.myData.fish * (double)woodSlider.value);
        woodAmount = fishToWoodAmount;
        wood_FishText.text = Numbering.Convert(fishToWoodAmount);
        wood_WoodText.text = Numbering.Convert(woodAmount);

        if (PlayerInfo.Instance.myData.fish <= 0)
        {
            iron_FishText.color = Color.red;
            wood_FishText.color = Color.red;
        }
        else
        {
            iron_FishText.color = myColor.GetColor(19, 52, 132);
            wood_FishText.color = myColor.GetColor(19, 52, 132);
        }
    }

    public void WoodExchange()
    {
        PlayerInfo.Instance.AddMoney(EMonenyType.fish, -fishToWoodAmount, false, 0f, 0.5f);
        PlayerInfo.Instance.AddMoney(EMonenyType.wood, woodAmount, false, 0f, 0.5f);
        PlayerInfo.Instance.SaveData();

        // The slider goes to 0 and both Refresh methods run, so the labels show 0 and the iron
        // side is recomputed from the reduced fish count.
        woodSlider.value = 0;
        WoodRefresh();
        IronRefresh();
    }

    /// <summary>
    /// Steps of 0.05 clamped to [0, 1], so 0.98 + 0.05 gives 1 and twenty presses cover the whole
    /// range.
    /// </summary>
    public void WoodPlus()
    {
        float value = woodSlider.value;
        value = Mathf.Clamp01(value + 0.05f);
        woodSlider.value = value;
    }

    public void WoodMinus()
    {
        float value = woodSlider.value;
        value = Mathf.Clamp01(value - 0.05f);
        woodSlider.value = value;
    }

    public void IronRefresh()
    {
        fishToIronAmount = (long)(PlayerInfo.Instance.myData.fish * (double)ironSlider.value);
        // Three fish per iron, by integer division: 350 fish gives 116 iron, while IronExchange
        // takes all 350 fish.
        ironAmount = fishToIronAmount/3;
        iron_FishText.text = Numbering.Convert(fishToIronAmount);
        iron_IronText.text = Numbering.Convert(ironAmount);

        if (PlayerInfo.Instance.myData.fish <= 0)
        {
            iron_FishText.color = Color.red;
            wood_FishText.color = Color.red;
        }
        else
        {
            iron_FishText.color = myColor.GetColor(19, 52, 132);
            wood_FishText.color = myColor.GetColor(19, 52, 132);
        }
    }

    public void IronExchange()
    {
        PlayerInfo.Instance.AddMoney(EMonenyType.fish, -fishToIronAmount,false, 0f, 0.5f);
        PlayerInfo.Instance.AddMoney(EMonenyType.iron, ironAmount,false, 0f, 0.5f);
        PlayerInfo.Instance.SaveData();

        ironSlider.value = 0;
        WoodRefresh();
        IronRefresh();
    }

    public void IronPlus()
    {
        float value = ironSlider.value;
        value = Mathf.Clamp01(value + 0.05f);
        ironSlider.value = value;
    }

    public void IronMinus()
    {
        float value = ironSlider.value;
        value = Mathf.Clamp01(value - 0.05f);
        ironSlider.value = value;
    }

    public void BackOriginalTrans()
    {
        for (int i = 0; i < moneyGridTrans.Length; ++i)
        {
            moneyGridTrans[i].SetParent(originalParent);
        }
    }
}
