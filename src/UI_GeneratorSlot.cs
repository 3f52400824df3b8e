/*
 * Shows one ship type in the sub ship production list and runs its production. SetData registers
 * the type with UI_GeneratorManager, which hands back the shared CoolTimeData this slot reads.
 * RequestGenerate checks sub ship capacity and restarts that countdown; when the manager sees it
 * expire, it calls Generate, which defers RealGenerate to add the ship and release its reserved
 * count. Check redraws level, time label, lock state and buttons. LateUpdate updates the gauge,
 * remaining time and diamond price every frame while production runs.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Linq;

public class UI_GeneratorSlot : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Image generateGauge;
    [SerializeField] private Text[] nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text generateLeftTimeText;
    [SerializeField] private Image priceButtonImage;
    [SerializeField] private Text spawnText;
    [SerializeField] private Text spawnPriceText;
    [SerializeField] private Text diamondText;
    [SerializeField] private Text needCountText;
    [SerializeField] private Text generateTimeText;
    [SerializeField] private GameObject buyButtonObject;
    [SerializeField] private GameObject diaCompleteButtonObject;
    [SerializeField] private GameObject lockObjectsObj;
    [SerializeField] private Text lockMessage;
    [SerializeField] private GameObject newObj;
    [SerializeField] private Button spawnBtn;

    bool isHave = false;
    EShipType shipType = new EShipType();
    ShipBaseData shipData;
    CoolTimeData coolData;
    SubShipUpgradePrice upgradePriceData;

    /// <summary>
    /// Set by TutoDataSet; makes RequestGenerate register no completion callback and use the
    /// unreduced production time.
    /// </summary>
    bool isTutoSlot = false;
    private void Awake()
    {
        generateGauge.gameObject.SetActive(false);
        upgradePriceData = ShipDataManager.Instance.subShipUpgradePrice;
    }
    private void OnEnable()
    {
        // coolData is set only by SetData or TutoDataSet; until then the slot skips both Check and
        // the money subscription.
        if(coolData == null)
        {
            return;
        }
        Check();
        PlayerInfo.Instance.onMoneyModify += Check;
    }

    private void OnDisable()
    {
        PlayerInfo.Instance.onMoneyModify -= Check;

        // Hiding the slot clears its new flag, so the badge shows only until the list is first
        // closed.
        if (PlayerInfo.Instance.GetIsNew(shipType))
        {
            //신규 제거
            PlayerInfo.Instance.SetIsNew(shipType, false);
        }
    }
    StringBuilder sb = new StringBuilder();
    public void SetData(EShipType shipType)
    {
        this.shipType = shipType;
        shipData = ShipDataManager.Instance.GetShipBaseData(this.shipType);
        int generateTime = shipData.generateTime;

        var needSkillsData = SailorDataManager.Instance.skill_subshipSpawntime;
        // Only the first sailor listed for the spawn-time skill counts. Level 1 cuts 20 percent
        // and level 2 cuts 40 percent, so 100 s becomes 80 or 60 s; other levels change nothing.
        // Max keeps at least 1 s: 1 s at level 1 truncates to 0 and becomes 1.
        if (needSkillsData.Count > 0)
        {
            var sailorData = MyInventoryDataManager.Instance.GetMySailorData(needSkillsData[0]);
            if (sailorData.isHave)
            {
                switch (sailorData.level)
                {
                    case 1:
                        generateTime = Mathf.Max(1, (int)(generateTime - generateTime * 0.2f));
                        break;
                    case 2:
                        generateTime = Mathf.Max(1, (int)(generateTime - generateTime * 0.4f));
                        break;
                }
            }
        }

        // On the first registration for this type a persisted cooldown is restored, and if it has
        // already finished, Generate runs right away.
        UI_GeneratorManager.Instance.AddGenerateAction(this.shipType, generateTime, Generate, out coolData);

        // Every 100 levels make one tier from 1 to 10: level 250 gives tier 3, level 0 gives tier
        // 1, and level 1000 or more stays at tier 10.
        EShipSub subLevel = (EShipSub)(Mathf.Clamp(PlayerInfo.Instance.GetShipLevel(this.shipType) / 100 + 1, 1, 10));
        iconImage.sprite = ShipDataManager.Instance.GetSubShipData(this.shipType, subLevel).icon;
        foreach (var name in nameText)
        {
            name.font = LanguageManager.Instance.getLanguageFont();
            name.text = LanguageManager.Instance.translate(shipData.shipName);
        }
        Check();
    }
    public void Refresh()
    {
        Check();
    }
    //보조배 생산완료 시
    public void Generate()
    {
        //기존 쿨타임 제거
        CoolTimeManager.DeleteCoolTime(shipData.id.ToString());

        // Invoke with zero delay runs RealGenerate later rather than inside the manager's Update
        // loop that called Generate.
        Invoke("RealGenerate", 0f);
    }

    void RealGenerate()
    {
        AudioManager.Instance.PlaySFX("ship_spawn");
        // Clamped at 0 because a cooldown restored on first registration finishes here without
        // ever having added to the reserved count.
        PlayerInfo.Instance.myData.reserveShipCount -= shipData.useCount;
        PlayerInfo.Instance.myData.reserveShipCount = Mathf.Max(0, PlayerInfo.Instance.myData.reserveShipCount);
        PlayerInfo.Instance.SaveData();
        //보조배의 레벨은 10개의 티어로 나누어져있으며, 1부터 시작한다. 그즉, 0부터 99는 1티어 입니다.
        MyShipInventory newShip = MyInventoryDataManager.Instance.AddNewShip(shipType, true);
        // If AddNewShip returns null, the gauge and buttons are left as they are and only Check
        // runs.
        if (newShip != null)
        {
            GameManager.Instance.playerShipController.AddSubShip(newShip);
            generateGauge.gameObject.SetActive(false);
            diaCompleteButtonObject.SetActive(false);
            buyButtonObject.SetActive(true);
        }
        Check();
    }
    public void UseDiamondComplete()
    {
        // At 10 seconds per diamond, rounded down with a minimum of 1, 95 s left costs 9 diamonds
        // and 5 s left costs 1.
        int leftTime = coolData.LeftTotalSeconds;
        //데이타는 10초당 1다이아.
        int useDiamond = Mathf.Max(1, leftTime / 10);

        //사용할 다이아가 충분하면 감소.
        if (PlayerInfo.Instance.myData.diamond >= useDiamond)
        {
            AudioManager.Instance.PlaySFX("use_diamond");
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -useDiamond, true, 0f, 0.5f);

            // Deactivated first so the manager's Update does not also fire Generate for this
            // entry.
            coolData.isActive = false;

            CoolTimeManager.DeleteCoolTime(shipType.ToString());
            Generate();

            buyButtonObject.SetActive(true);
            diaCompleteButtonObject.SetActive(false);

            GoogleAnalyticsV3.instance.LogEvent(
                                                  "다이아 사용",// category
                                                  "보조배 소환", // action
                                                  "보조배 소환", // label
                                                  1);// value
        }
        else
        {
            Debug.Log("스토어 팝업");
        }
    }
    //생산 요청.
    public void RequestGenerate()
    {
        //남은 슬롯이 없을 경우
        if (PlayerInfo.Instance.UseShipCount + shipData.useCount > PlayerInfo.Instance.MaxSubShipCount)
        {
            //보조배 슬롯 팝업
            var spawnListManager = this.GetComponentInParent<UI_SpawnShipListManager>();
            if (spawnListManager != null)
            {
                spawnListManager.Alarm();
            }
            AudioManager.Instance.PlaySFX("error");
            return;
        }
        // Reached only when the ship's useCount fits: with 8 in use, useCount 3 and a cap of 10,
        // the total of 11 would already have returned above.
        if (IsCanSpawn())
        {
            int generateTime = shipData.generateTime;

            // This is the same sailor reduction as in SetData, so the restarted countdown matches
            // the time that Check displays.
            var needSkillsData = SailorDataManager.Instance.skill_subshipSpawntime;
            if (needSkillsData.Count > 0)
            {
                var sailorData = MyInventoryDataManager.Instance.GetMySailorData(needSkillsData[0]);
                if (sailorData.isHave)
                {
                    switch (sailorData.level)
                    {
                        case 1:
                            generateTime = Mathf.Max(1, (int)(generateTime - generateTime * 0.2f));
                            break;
                        case 2:
                            generateTime = Mathf.Max(1, (int)(generateTime - generateTime * 0.4f));
                            break;
                    }
                }
            }

            // The tutorial slot registers no callback, so when its timer ends the manager only
            // deactivates the entry and this slot spawns nothing.
            if (isTutoSlot)
            {
                UI_GeneratorManager.Instance.AddGenerateAction(shipType, shipData.generateTime, null, out coolData);
            }
            else
            {
                UI_GeneratorManager.Instance.AddGenerateAction(shipType, generateTime, Generate, out coolData);
            }
            // The gauge starts full and LateUpdate drains it as LeftTimeRatio falls.
            generateGauge.gameObject.SetActive(true);
            generateGauge.fillAmount = 1f;
            buyButtonObject.SetActive(false);
            diaCompleteButtonObject.SetActive(true);
            PlayerInfo.Instance.SaveData();
            AudioManager.Instance.PlaySFX("ship_spawn_request");
        }
    }
    public void Check()
    {
        int generateTime = shipData.generateTime;

        // The same reduction again, used here only for the time label.
        var needSkillsData = SailorDataManager.Instance.skill_subshipSpawntime;
        if (needSkillsData.Count > 0)
        {
            var sailorData = MyInventoryDataManager.Instance.GetMySailorData(needSkillsData[0]);
            if (sailorData.isHave)
            {
                switch (sailorData.level)
                {
                    case 1:
                        generateTime = Mathf.Max(1, (int)(generateTime - generateTime * 0.2f));
                        break;
                    case 2:
                        generateTime = Mathf.Max(1, (int)(generateTime - generateTime * 0.4f));
                        break;
                }
            }
        }

        int level = PlayerInfo.Instance.GetShipLevel(shipType);
        levelText.text = "Lv. " + level.ToString();
        needCountText.text = shipData.useCount.ToString();
        newObj.SetActive(PlayerInfo.Instance.GetIsNew(shipType));
        // Whole minutes and zero-padded seconds: 125 s shows as 2:05.
        generateTimeText.text = string.Format("{0}:{1:00}", generateTime / 60, generateTime % 60);
        isHave = PlayerInfo.Instance.IsHaveSubShip(shipType);
        if (isHave)
        {
            int subLevel = Mathf.Clamp(level / 100 + 1, 1, 10);
            ShipSubData shipSubData = ShipDataManager.Instance.GetSubShipData(shipData.id, (EShipSub)subLevel);
            // Falls back to the tier-1 data when the computed tier has no entry or no model.
            if(shipSubData == null || shipSubData.modelSrc == null)
            {
                shipSubData = ShipDataManager.Instance.GetSubShipData(shipData.id, EShipSub.LEVEL_01);
            }

            //넘어가면서 레벨을 갱신하니까 내려줌
            level = Mathf.Clamp(level - 1, 0, 999);
            ShipDataManager.Instance.GetShipSheetData(shipData.id, level);

            if(upgradePriceData == null)
            {
                upgradePriceData = ShipDataManager.Instance.subShipUpgradePrice;
            }
            lockObjectsObj.SetActive(false);
            // For an owned ship, a running countdown shows the gauge and the diamond button;
            // otherwise the spawn button shows.
            if (coolData.isActive)
            {
                generateGauge.gameObject.SetActive(true);
                float ratio = coolData.LeftTimeRatio;
                generateGauge.fillAmount = ratio;
                buyButtonObject.SetActive(false);
                diaCompleteButtonObject.SetActive(true);
            }
            else
            {
                generateGauge.gameObject.SetActive(false);
                buyButtonObject.SetActive(true);
                diaCompleteButtonObject.SetActive(false);

                if (IsCanSpawn())
                {
                    //UI.Color 컴포넌트 어떻게 가져오는지 몰라서 하드코딩
                    spawnText.color = Color.white;
                    priceButtonImage.color = myColor.GetColor(0, 188, 64, 255);
                    spawnBtn.enabled = true;
                }
                else
                {
                    spawnText.color = new Color(1, 1, 1, 0.4f);
                    priceButtonImage.color = myColor.GetColor(118, 203, 161, 255);
                    spawnBtn.enabled = false;
                }
            }
        }
        else
        {
            // When the ship is not owned, both buttons hide and the lock shows cleared islands
            // against the island count needed to unlock it.
            diaCompleteButtonObject.SetActive(false);
            buyButtonObject.SetActive(false);
            lockObjectsObj.SetActive(true);

            lockMessage.text = string.Format("{0} / {1}", PlayerInfo.Instance.ClearIslandCount, shipData.unlockIslandCount);
        }
    }
    private void LateUpdate()
    {
        if (coolData == null)
        {
            return;
        }

        if (!coolData.isActive)
        {
            if (generateGauge.gameObject.activeSelf)
            {
                generateGauge.gameObject.SetActive(false);
            }
        }
        else
        {
            float ratio = coolData.LeftTimeRatio;
            generateGauge.fillAmount = ratio;

            // The price matches the one UseDiamondComplete charges, so 95 s left shows 9.
            int leftTime = coolData.LeftTotalSeconds;

            //10초에 1다이아라서 최소한 1다이아 소모
            diamondText.text = Mathf.Max(1, leftTime / 10).ToString();

            // The builder is reused each frame; 65 s left shows as 01:05.
            sb.Length = 0;
            sb.Append(string.Format("{0:D2}:{1:D2}", leftTime / 60, leftTime % 60));
            generateLeftTimeText.text = sb.ToString();
        }
    }
    bool IsCanSpawn()
    {
        return true;
    }
    bool IsCanStudy()
    {
        return true;
    }
    public void TutoDataSet()
    {
        isTutoSlot = true;
        shipType = EShipType.Normal;
        shipData = ShipDataManager.Instance.GetShipBaseData(shipType);

        EShipSub subLevel = (EShipSub)(Mathf.Clamp(PlayerInfo.Instance.GetShipLevel(shipType) / 100 + 1, 1, 10));
        iconImage.sprite = ShipDataManager.Instance.GetSubShipData(shipType, subLevel).icon;

        foreach (var name in nameText)
        {
            name.text = shipData.shipName;
        }
        generateTimeText.text = string.Format("{0}:{1:00}", shipData.generateTime / 60, shipData.generateTime % 60);

        // Reads the manager's dictionary directly, so an entry for EShipType.Normal must already
        // be registered by that type's SetData, or this throws KeyNotFoundException.
        coolData = UI_GeneratorManager.Instance.coolTimeData[shipType];

        Check();
    }
}
