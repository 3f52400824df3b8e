/*
 * Drives the main ship's upgrade button, with gold prices read from mainUpgradePriceData at row
 * level - 1. Refresh shows the current and next level and the price. It greys out and disables the
 * button when gold falls short. Upgrade checks the level cap and the gold, then raises the level,
 * rescales health, swaps the model on each hundredth level, charges the gold and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class UI_ShipUpgrade : MonoBehaviour
{
    [SerializeField] private Text levelNowText = null;
    [SerializeField] private Text levelNextText = null;
    [SerializeField] private Text upgradePriceText = null;

    private Button myButton;
    private Image btnImage;
    [SerializeField] private Graphic[] whiteGraphics = null;
    [SerializeField] private Graphic[] yellowGraphics = null;

    private void Awake()
    {
        // Refresh uses both components, and Unity runs Awake before OnEnable, so they are set by
        // the first Refresh.
        myButton = GetComponent<Button>();
        btnImage = GetComponent<Image>();
    }
    private void OnEnable()
    {
        Refresh();
    }

    public void Upgrade()
    {
        int nowLevel = PlayerInfo.Instance.myData.mainShipLevel;
        // The price table is indexed from 0, so level 1 reads row 0.
        long upgradePrice = ShipDataManager.Instance.mainUpgradePriceData.dataArray[nowLevel - 1].Gold;

        if (nowLevel < ConstValue.ShipLevelMax && PlayerInfo.Instance.myData.gold >= upgradePrice)
        {
            // The level rises before gold is taken, then Refresh reads the next price. Health keeps
            // its ratio of the new maximum and each hundredth level brings the next model, as in
            // UI_MainShipPanel.MainUpgrade.
            float hpRatio = GameManager.Instance.playerShip.myHealth.HpRatio;
            PlayerInfo.Instance.myData.mainShipLevel = nowLevel + 1;
            PlayerInfo.Instance.myData.lastLeftHp = (int)(PlayerInfo.Instance.PlayerShipHpMax * hpRatio);
            GameManager.Instance.playerShip.myHealth.SetHealthPoint(PlayerInfo.Instance.myData.lastLeftHp, PlayerInfo.Instance.PlayerShipHpMax);
            // Going to level 200 picks EShipMain value 200 / 100 + 1 = 3; Mathf.Min keeps the
            // value at or below 10.
            if ((nowLevel + 1) % 100 == 0)
                GameManager.Instance.playerShip.SpawnShipModel(ShipDataManager.Instance.GetMainData((EShipMain)Mathf.Min((nowLevel + 1) / 100 + 1, 10)).modelSrc, ELayerType.Player);
            PlayerInfo.Instance.AddMoney(EMonenyType.gold, -upgradePrice, true, 0f, 0.5f);
            Refresh();
        }
    }

    /// <summary>
    /// Disabling the Button component stops clicks without hiding it. Grey tones mark a button the
    /// player can't afford; green, yellow and white mark one they can.
    /// </summary>
    private void Refresh()
    {
        int nowLevel = PlayerInfo.Instance.myData.mainShipLevel;

        if (levelNowText)
        {
            levelNowText.text = string.Format("Lv.{0}", nowLevel);
        }

        if (levelNextText)
        {
            levelNextText.text = string.Format("Lv.{0}", nowLevel + 1);
        }

        // Read at every level, including ConstValue.ShipLevelMax.
        long upgradePrice = ShipDataManager.Instance.mainUpgradePriceData.dataArray[nowLevel - 1].Gold;
        
        if (upgradePriceText)
        {
            upgradePriceText.text = Numbering.Convert(upgradePrice);
        }

        if (PlayerInfo.Instance.myData.gold < upgradePrice)
        {
            myButton.enabled = false;
            btnImage.color = myColor.GetColor(111, 111, 111);
            
            foreach (Graphic g in yellowGraphics)
            {
                g.color = myColor.GetColor(170, 170, 170);
            }

            foreach (Graphic g in whiteGraphics)
            {
                g.color = myColor.GetColor(170, 170, 170);
            }
        }
        else
        {
            myButton.enabled = true;
            btnImage.color = myColor.GetColor(0, 188, 64);
            
            foreach (Graphic g in yellowGraphics)
            {
                g.color = myColor.GetColor(255, 255, 0);
            }
            
            foreach (Graphic g in whiteGraphics)
            {
                g.color = Color.white;
            }
        }
    }
}
