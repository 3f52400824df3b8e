/*
 * Shows the player's main ship as a 3D model inside the UI, lists its stats and the next upgrade
 * price, and performs the paid upgrade. On enable it rebuilds the model, refreshes the texts and
 * button colours, and lays out the HP area. After that, LateUpdate redraws the HP bar, the
 * regeneration countdown and that layout every frame. MainUpgrade checks gold through
 * isCanUpgrade, raises the level, rescales current HP to the new maximum, charges the price of the
 * level it left and refreshes the texts. Each hundredth level below the cap swaps to a new tier
 * model behind a timed flash sequence, and other levels play a short scale pulse.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainShipPanel : MonoBehaviour
{
    [SerializeField] private Transform shipModelPositionTrans;
    private Flag shipFlag;
    private GameObject modelObj;
    private Transform modelTrans;
    /// <summary>
    /// Index of the "UI" layer, cached in Awake and assigned to every transform of each model that
    /// ModelRefresh spawns.
    /// </summary>
    private int uiLayer;

    /// <summary>
    /// Price table indexed by level minus one and loaded once in Awake; isCanUpgrade, MainUpgrade
    /// and DataRefresh all read it with the same clamped index.
    /// </summary>
    private MainUpgradePrice upgradeMainPriceData;
    [SerializeField] private Text currentHpText;
    [SerializeField] private Text leftTimeText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text healthText;
    [SerializeField] private Text damageText;
    [SerializeField] private Text cannonCountText;
    [SerializeField] private Text coolTimeText;
    [SerializeField] private Text priceText;
    [SerializeField] private Image currentHpTop;
    [SerializeField] private GameObject healSpeechObj;
    [SerializeField] private GameObject hpBarObj;
    [SerializeField] private RectTransform modelRectTransform;
    /// <summary>
    /// DataRefresh tints all of these together, and at the level cap element 0 is also centred and
    /// relabelled "MAX".
    /// </summary>
    [SerializeField] private Graphic[] BtnTexts;
    [SerializeField] private Image btnImg;
    [SerializeField] private Image btnCoinImg;
    [SerializeField] private GameObject oriDirectionalLightObj;
    [SerializeField] private GameObject upgradeDirectionalLightObj;
    [SerializeField] private Light upgradeDirectionalLight;
    [SerializeField] private ParticleSystem upgradePs;
    [SerializeField] private ParticleSystem upgradeParticleSystem;
    [SerializeField] private RectTransform circleWhiteRect;
    [SerializeField] private Image circleWhiteImage;
    /// <summary>
    /// Active only while EvolutionAction runs, from its first step until the light has faded back
    /// down.
    /// </summary>
    [SerializeField] private GameObject touchblockObj;

    private ShipBaseData myBaseData;

    private void Awake()
    {
        uiLayer = LayerMask.NameToLayer("UI");
        upgradeMainPriceData = Resources.Load<MainUpgradePrice>("Data/MainUpgradePrice");
    }

    private void OnEnable()
    {
        ModelRefresh();
        DataRefresh();
        HpCheckLayoutSet();

        TutorialManager.Instance.StartTutorial("upgradepopup");

        // Nothing in this class switches the lights back; OriginalLightBack is the public way to
        // restore the scene light.
        upgradeDirectionalLightObj.SetActive(true);
        oriDirectionalLightObj.SetActive(false);
    }

    public void OriginalLightBack()
    {
        upgradeDirectionalLightObj.SetActive(false);
        oriDirectionalLightObj.SetActive(true);
    }



    private void HpCheckLayoutSet()
    {
        // At full HP the bar, heal bubble and countdown are hidden, and the HP text and model move
        // up by 87 units (y -186 to -99 and -21 to 66) into the freed space.
        if (GameManager.Instance.playerShip.myHealth.HpRatio >= 1)
        {
            hpBarObj.SetActive(false);
            healSpeechObj.SetActive(false);
            leftTimeText.gameObject.SetActive(false);
            currentHpText.rectTransform.anchoredPosition3D = new Vector3(+18, -99, -3000);
            modelRectTransform.anchoredPosition3D = new Vector3(+7f, +66, -200);
        }
        else
        {
            hpBarObj.SetActive(true);
            healSpeechObj.SetActive(true);
            leftTimeText.gameObject.SetActive(true);
            currentHpText.rectTransform.anchoredPosition3D = new Vector3(+18, -186, -3000);
            modelRectTransform.anchoredPosition3D = new Vector3(+7f, -21, -200);
        }
    }

    public void MainUpgrade()
    {
        if (isCanUpgrade())
        {
            // Captured before the increment, so the gold charged below is the price of the level
            // being left, which is the same price isCanUpgrade checked.
            ObscuredInt selectedShipLevel = PlayerInfo.Instance.myData.mainShipLevel;
            // Read before the level rises so HP keeps the same fraction of the new maximum: at 50%
            // with a max of 1000, the ship gets 600 if PlayerShipHpMax reads 1200 after the
            // increment.
            float rateOfCurrentPlayerShipHp = GameManager.Instance.playerShip.myHealth.HpRatio;
            PlayerInfo.Instance.myData.mainShipLevel++;

            if (GameManager.Instance.playerShip)
            {
                // The cast truncates, so 0.333 × 1000 gives 333.
                int playerHp = (int)(PlayerInfo.Instance.PlayerShipHpMax * rateOfCurrentPlayerShipHp);

                PlayerInfo.Instance.myData.lastLeftHp = playerHp;
                GameManager.Instance.playerShip.myHealth.SetHealthPoint(playerHp, PlayerInfo.Instance.PlayerShipHpMax);
            }

            // A multiple of 100 below the cap moves to the next tier: level 200 gives 200/100+1 =
            // tier 3, capped at 10. The ship in play gets the new model at once, while the panel
            // model is swapped partway through EvolutionAction.
            if ((int)PlayerInfo.Instance.myData.mainShipLevel % 100 == 0 &&
                (int)PlayerInfo.Instance.myData.mainShipLevel != ConstValue.ShipLevelMax)
            {
                EShipMain shipType = (EShipMain)Mathf.Min((int)PlayerInfo.Instance.myData.mainShipLevel / 100 + 1, 10);
                var mainData = ShipDataManager.Instance.GetMainData(shipType);
                GameManager.Instance.playerShip.SpawnShipModel(mainData.modelSrc, ELayerType.Player);
                StartCoroutine(EvolutionAction());
            }
            else
            {
                // Any running scale tween is killed first. The model then grows to 1.15 over 0.07
                // s and settles back to 1 over 0.12 s.
                modelTrans.DOKill();
                modelTrans.DOScale(1.15f, 0.07f).OnComplete(() =>
                {
                    modelTrans.DOScale(1f, 0.12f);
                });
                upgradePs.Play();
            }

            // The clamp keeps the price index within 0..999, so level 1 reads entry 0.
            selectedShipLevel = Mathf.Clamp(selectedShipLevel - 1, 0, 999);
            var needGold = upgradeMainPriceData.dataArray[selectedShipLevel].Gold;

            PlayerInfo.Instance.AddMoney(EMonenyType.gold, -needGold);
            // The save comes after both the level rise and the gold deduction. DataRefresh then
            // shows the next price and rechecks affordability for the button colour.
            PlayerInfo.Instance.SaveData();
            DataRefresh();
            
            AudioManager.Instance.PlaySFX("ui_upgrade");
        }
    }

    /// <summary>
    /// Timed tier-change sequence. Particles play and the light ramps to 60 over 2.5 s. A white
    /// circle then grows from zero over 0.13 s, and the panel model is rebuilt when it reaches full
    /// scale. After 1 s the circle fades out over 2 s while the light returns to 1.2, and input is
    /// unblocked when that light fade ends.
    /// </summary>
    IEnumerator EvolutionAction()
    {
        touchblockObj.SetActive(true);

        upgradeParticleSystem.Play();
        upgradeDirectionalLight.DOIntensity(60f, 2.5f);

        yield return new WaitForSeconds(2.5f);
        circleWhiteRect.gameObject.SetActive(true);
        circleWhiteImage.color = Color.white;
        circleWhiteRect.localScale = Vector3.zero;
        circleWhiteRect.DOScale(1f, 0.13f).SetEase(Ease.InCirc).OnComplete(() =>
         {
             ModelRefresh();
         });

        yield return new WaitForSeconds(1f);
        circleWhiteImage.DOColor(new Color(1, 1, 1, 0), 2f).OnComplete(() =>
        {
            circleWhiteRect.gameObject.SetActive(false);
        });
        upgradeDirectionalLight.DOIntensity(1.2f, 2f).OnComplete(() =>
         {
             touchblockObj.SetActive(false);
         });
    }

    /// <summary>
    /// Returns false at the level cap. Otherwise it returns true when gold covers the price at
    /// index level−1, clamped to 0..999, so level 5 reads entry 4.
    /// </summary>
    private bool isCanUpgrade()
    {
        if ((int)PlayerInfo.Instance.myData.mainShipLevel == ConstValue.ShipLevelMax)
        {
            return false;
        }

        bool value = true;
        int selectedShipLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;
        selectedShipLevel = Mathf.Clamp(selectedShipLevel - 1, 0, 999);
        long needGold = upgradeMainPriceData.dataArray[selectedShipLevel].Gold;

        if (PlayerInfo.Instance.myData.gold < needGold)
        {
            value = false;
        }
        return value;
    }


    /// <summary>
    /// Replaces the panel model with the one for the current tier, level/100+1 clamped to 1..10, so
    /// level 250 gives tier 3. The local transform is reset so the model sits exactly on the
    /// anchor, and every child goes to the UI layer. The selected flag material is applied only
    /// when FlagManager finds the id.
    /// </summary>
    private void ModelRefresh()
    {
        if (modelObj != null) Destroy(modelObj);
        EShipMain shipType = (EShipMain)Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel / 100 + 1, 1, 10);
        var mainData = ShipDataManager.Instance.GetMainData(shipType);
        modelObj = Instantiate(mainData.modelSrc, shipModelPositionTrans);
        modelTrans = modelObj.transform;
        modelTrans.localScale = Vector3.one;
        modelTrans.localRotation = Quaternion.identity;
        modelTrans.localPosition = Vector3.zero;

        Transform[] childTrans = modelObj.GetComponentsInChildren<Transform>();
        shipFlag = modelObj.GetComponentInChildren<Flag>();

        foreach (var child in childTrans)
        {
            child.gameObject.layer = uiLayer;
        }

        //Setting Flag
        FlagInfo info;
        if (FlagManager.Instance.GetFlagInfo(PlayerInfo.Instance.myData.selectedFlagId, out info))
            shipFlag.SetFlag(info.flagMaterial);

        // Runs on every model rebuild, including the one inside EvolutionAction.
        GameManager.Instance.playerShipController.GenerateCannonRange();
    }

    private void DataRefresh()
    {
        ObscuredInt selectedShipLevel = PlayerInfo.Instance.myData.mainShipLevel;
        myBaseData = ShipDataManager.Instance.GetShipBaseData(EShipType.Main);

        // At the cap the price and coin icon are hidden and the first button label is centred and
        // set to "MAX".
        if ((int)PlayerInfo.Instance.myData.mainShipLevel == ConstValue.ShipLevelMax)
        {
            priceText.gameObject.SetActive(false);
            btnCoinImg.gameObject.SetActive(false);
            BtnTexts[0].rectTransform.anchoredPosition = Vector2.zero;
            BtnTexts[0].GetComponent<Text>().text = "MAX";
            levelText.text = "Lv.MAX";
        }
        else
        {
            levelText.text = string.Format("Lv.{0}", selectedShipLevel);
        }

        // Same tier formula as ModelRefresh. The sub-ship entry falls back to LEVEL_01 when the
        // tier has no entry or no model.
        int tier = Mathf.Clamp((int)selectedShipLevel / 100 + 1, 1, 10);
        var selectedModelData = ShipDataManager.Instance.GetSubShipData(myBaseData.id, (EShipSub)tier);
        if (selectedModelData == null || selectedModelData.modelSrc == null)
        {
            selectedModelData = ShipDataManager.Instance.GetSubShipData(myBaseData.id, EShipSub.LEVEL_01);
        }

        var data = ShipDataManager.Instance.GetShipSheetData(myBaseData.id, selectedShipLevel);
        healthText.text = Numbering.Convert(data.health);
        damageText.text = Numbering.Convert(data.attack);
        cannonCountText.text = "x" + ShipDataManager.Instance.GetMainData((EShipMain)tier).cannonCount.ToString();

        // From here the variable holds the level-1 index, which both the cooldown table and the
        // price table use.
        selectedShipLevel = Mathf.Clamp(selectedShipLevel - 1, 0, 999);

        coolTimeText.text = string.Format("{0}Sec", ShipDataManager.Instance.mainShipData.dataArray[selectedShipLevel].Firecooltime.ToString("F1"));

        var needGold = upgradeMainPriceData.dataArray[selectedShipLevel].Gold;
        priceText.text = Numbering.Convert(needGold);

        // Green means affordable and grey means not; the tint only signals this, because
        // MainUpgrade rechecks isCanUpgrade itself.
        if (isCanUpgrade())
        {
            //can Upgrade button color
            btnImg.color = myColor.GetColor(0, 188, 64, 255);

            foreach (var text in BtnTexts)
            {
                text.color = Color.white;
            }
            btnCoinImg.color = Color.white;
        }
        else
        {
            //can't Upgrade button color
            btnImg.color = myColor.GetColor(122, 122, 122, 255);

            foreach (var text in BtnTexts)
            {
                text.color = myColor.GetColor(182, 182, 182, 255);
            }
            btnCoinImg.color = myColor.GetColor(122, 122, 122, 255);
        }
    }

    /// <summary>
    /// Runs every frame while the panel is enabled, so HP changes made elsewhere show without any
    /// event.
    /// </summary>
    private void LateUpdate()
    {
        CurrentHpRefresh();
    }

    private void CurrentHpRefresh()
    {
        int currentHp = GameManager.Instance.playerShip.myHealth.HP;
        int maxHp = GameManager.Instance.playerShip.myHealth.HP_MAX;
        float currentHpRatio = GameManager.Instance.playerShip.myHealth.HpRatio;

        currentHpTop.fillAmount = currentHpRatio;
        currentHpText.text = string.Format("{0} / {1}", Numbering.Convert(currentHp), Numbering.Convert(maxHp));

        float startPointTime = 0;
        float fullHpTime = ConstValue.HealthRegenerationTime;
        // The countdown treats regeneration as linear over HealthRegenerationTime: with 600 s and
        // 25% HP, 150 s are counted as done and 450 s remain, shown as "07 : 30".
        startPointTime = fullHpTime * currentHpRatio;

        float leftTime = fullHpTime - startPointTime;
        leftTimeText.text = string.Format("{0:00} : {1:00}", (int)(leftTime / 60), (int)(leftTime % 60));
        // The layout is re-evaluated each frame, so the bar and countdown disappear on the frame
        // HP reaches full.
        HpCheckLayoutSet();
    }
}
