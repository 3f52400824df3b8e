/*
 * Shows one ship's upgrade card and performs the upgrade. SetData stores the ship type and its
 * gold price table. DataRefresh then rebuilds the card from player data: icon tier, locked or
 * owned state, level, stats for the current level and the discounted gold price. IsCanSpawn
 * repeats the same level and price lookup to decide whether the button is enabled. Upgrade uses it
 * as a gate before raising the level of every matching live ship, charging gold, saving and
 * refreshing the card. The per-type price multiplier appears in all three places and must be kept
 * in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_ShipUpgradeSlot : MonoBehaviour
{
    [SerializeField] Image iconImage = default;
    [SerializeField] Text nameText = default;
    [SerializeField] Text levelText = default;
    [SerializeField] Text levelBeforeAfterText = default;
    
    [SerializeField] Text[] priceText = default;
    [SerializeField] Image[] priceIconImage = default;
    [SerializeField] CanvasGroup[] priceCanvasGroup = default;
    [SerializeField] GameObject levelMaxObj = default;
    [SerializeField] GameObject levelNotMaxObj = default;
    [SerializeField] Text hpText = default;
    [SerializeField] Text attackText = default;
    [SerializeField] Text cannonText = default;
    [SerializeField] Text coolTimeText = default;
    [SerializeField] Image buttonImage = default;
    [SerializeField] Button upgradeBtn = default;
    [SerializeField] UI_CustomButton upgradeCustomBtn = default;
    
    /// <summary>
    /// Set once by SetData; every other method reads it, so SetData must run first.
    /// </summary>
    EShipType myType = default;
    ShipBaseData myBaseData = default;

    /// <summary>
    /// Only one of these two tables is loaded, depending on whether myType is MAIN.
    /// </summary>
    SubShipUpgradePrice upgradePriceData = null;
    MainUpgradePrice upgradeMainPriceData = null;

    [SerializeField]
    CanvasGroup shipCanvasGroup = default;

    [SerializeField]
    GameObject[] haveObjs = default;
    [SerializeField]
    GameObject[] notHaveObjs = default;
    [SerializeField]
    Text unlockMessageText = default;

    public void SetData(EShipType type)
    {
        myType = type;

        if (myType == EShipType.MAIN)
        {
            upgradeMainPriceData = Resources.Load<MainUpgradePrice>("Data/MainUpgradePrice");
        }
        else
        {
            upgradePriceData = ShipDataManager.Instance.subShipUpgradePrice;
        }

        DataRefresh();
    }

    public void DataRefresh()
    {
        // 아이콘 이미지
        EShipSub shipLevel = (EShipSub)Mathf.Clamp((PlayerInfo.Instance.GetShipLevel(myType) / 100) + 1, 1, 10);
        // The icon tier is level / 100 + 1 with integer division, clamped to 1..10: level 250
        // gives tier 3, level 0 gives tier 1, and level 1000 or more gives tier 10.
        iconImage.sprite = ShipDataManager.Instance.GetSubShipData(myType, shipLevel).icon;

        // 기본 데이터 불러오기
        myBaseData = ShipDataManager.Instance.GetShipBaseData(myType);

        // 함선 레벨
        int level = 0;
        // Only sub ships can be locked; the main ship always takes the owned branch. A locked card
        // is dimmed and shows cleared islands against the count needed to unlock.
        if (myType != EShipType.MAIN && !PlayerInfo.Instance.IsHaveSubShip(myType))
        {
            shipCanvasGroup.alpha = 0.4f;
            foreach (GameObject obj in haveObjs)
            {
                obj.SetActive(false);
            }

            foreach (GameObject obj in notHaveObjs)
            {
                obj.SetActive(true);
            }

            unlockMessageText.text = string.Format("{0} / {1}", PlayerInfo.Instance.ClearIslandCount, myBaseData.unlockIslandCount);
        }
        else
        {
            foreach (GameObject obj in haveObjs)
            {
                obj.SetActive(true);
            }

            foreach (GameObject obj in notHaveObjs)
            {
                obj.SetActive(false);
            }

            shipCanvasGroup.alpha = 1f;
        }

        // Sub-ship levels below 1 are shown as 1; the main ship's stored level is used as is.
        level = Mathf.Max(1, PlayerInfo.Instance.GetShipLevel(myType));
        if (myType == EShipType.MAIN)
        {
            level = PlayerInfo.Instance.myData.mainShipLevel;
        }

        nameText.font = LanguageManager.Instance.getLanguageFont();
        nameText.text = LanguageManager.Instance.translate(myBaseData.shipName);

        // Only the label changes at the cap; the lookups below still use the numeric level.
        if (level >= ConstValue.ShipLevelMax)
        {
            levelText.text = string.Format("Lv. MAX");
        }
        else
        {
            levelText.text = string.Format("Lv. {0}", level);
        }

        // Falls back to the first tier's data when this tier has no entry or no model.
        ShipSubData shipSubData = ShipDataManager.Instance.GetSubShipData(myBaseData.id, shipLevel);
        if (shipSubData == null || shipSubData.modelSrc == null)
        {
            shipSubData = ShipDataManager.Instance.GetSubShipData(myBaseData.id, EShipSub.LEVEL_01);
        }

        // 스테이터스
        level = Mathf.Clamp(level - 1, 0, 999);
        // level is now a zero-based row index: a ship at level 5 reads price row 4 and the stat
        // sheet for level 5.
        SheetData shipStat = ShipDataManager.Instance.GetShipSheetData(myBaseData.id, level + 1);
        hpText.text = Numbering.Convert(shipStat.health);
        attackText.text = Numbering.Convert(shipStat.attack);

        if (myType == EShipType.MAIN)
        {
            // The main ship's cannon count comes from the main-ship table, indexed by the same
            // tier number.
            cannonText.text = "x" + ShipDataManager.Instance.GetMainData((EShipMain)shipLevel).cannonCount.ToString();
        }
        else
        {
            cannonText.text = "x" + shipSubData.cannonCount.ToString();
        }

        // Cool time is shown with one decimal, so 2 becomes 2.0Sec.
        coolTimeText.text = string.Format("{0}Sec", shipStat.fireCoolTime.ToString("F1"));

        long price = 0;

        // 가격
        if (myType == EShipType.MAIN)
        {
            price = upgradeMainPriceData.dataArray[level].Gold;
        }
        else
        {
            price = upgradePriceData.dataArray[level].Gold;
        }
        // Per-type discount on the table price, truncated by the long cast. A row of 999 gold
        // costs 399 for Normal, 499 for Cannon, Rapid and Gas, and 599 for Guide and Multi; other
        // types pay full price.
        switch (myBaseData.id)
        {
            case EShipType.Normal:
                price = (long)(price * 0.4f);
                break;

            case EShipType.Cannon:
                price = (long)(price * 0.5f);
                break;

            case EShipType.Rapid:
                price = (long)(price * 0.5f);
                break;

            case EShipType.Gas:
                price = (long)(price * 0.5f);
                break;

            case EShipType.Guide:
                price = (long)(price * 0.6f);
                break;

            case EShipType.Multi:
                price = (long)(price * 0.6f);
                break;
        }

        priceText[0].text = Numbering.Convert(price);
        priceIconImage[0].sprite = UI_Manager.Instance.GetMoneyIcon(EMonenyType.gold);

        // The button is enabled only when the upgrade is affordable and below the cap. Otherwise
        // the price is dimmed only when gold is short.
        if (IsCanSpawn() == true)
        {
            upgradeCustomBtn.enabled = true;
            priceCanvasGroup[0].alpha = 1f;
        }
        else
        {
            upgradeCustomBtn.enabled = false;

            if (PlayerInfo.Instance.myData.gold < price)
            {
                priceCanvasGroup[0].alpha = 0.4f;
            }
            else
            {
                priceCanvasGroup[0].alpha = 1f;
            }
        }
    }

    public void Upgrade()
    {
        // Checked again here, not only through the button state, so the gold check holds at the
        // moment of the click.
        if (IsCanSpawn())
        {
            int level = Mathf.Max(1, PlayerInfo.Instance.GetShipLevel(myType));
            if (myType == EShipType.MAIN)
            {
                level = PlayerInfo.Instance.myData.mainShipLevel;
            }

            // 실제 함선들 레벨 업해주기
            List<ShipSubController> list = GameManager.Instance.playerShipController.subShipList;
            long upgradeGold = 0;
            // Tier for the new level, used only if this upgrade crosses a multiple of 100.
            EShipSub shipLevel = (EShipSub)Mathf.Clamp(((level + 1) / 100) + 1, 1, 10);
            ShipSubData shipData = ShipDataManager.Instance.GetSubShipData(myType, shipLevel);

            foreach (ShipSubController item in list)
            {
                if (item.myShip.baseData.id == myType)
                {
                    // The HP ratio is kept across the level change: a ship at half of 200 max HP
                    // whose max becomes 240 is set to 120.
                    float hpRatio = item.myShip.myHealth.HpRatio;

                    item.myShip.SetLevel(level + 1);
                    int hpMax = item.myShip.myHealth.HP_MAX;
                    int hp = (int)(hpMax * hpRatio);
                    item.myShip.myHealth.SetHealthPoint(hp, hpMax);

                    // Every 100th level swaps in the next tier's model; going from 99 to 100 loads
                    // tier 2.
                    if (((level + 1) % 100) == 0)
                    {
                        item.myShip.SpawnShipModel(shipData.modelSrc, ELayerType.Player);

                        // This refresh runs before the new level is stored; the card is refreshed
                        // again after saving.
                        DataRefresh();
                    }
                }
            }

            // 플레이어 정보 저장
            PlayerInfo.Instance.SetShipLevel(myType, level + 1);

            // 업그레이드 비용 불러오기
            level = Mathf.Clamp(level - 1, 0, 999);

            // The cost comes from the row of the level before the upgrade. Upgrading from 5 to 6
            // charges row 4, the same price DataRefresh showed.
            upgradeGold = upgradePriceData.dataArray[level].Gold;
            switch (myBaseData.id)
            {
                case EShipType.Normal:
                    upgradeGold = (long)(upgradeGold * 0.4f);
                    break;

                case EShipType.Cannon:
                    upgradeGold = (long)(upgradeGold * 0.5f);
                    break;

                case EShipType.Rapid:
                    upgradeGold = (long)(upgradeGold * 0.5f);
                    break;

                case EShipType.Gas:
                    upgradeGold = (long)(upgradeGold * 0.5f);
                    break;

                case EShipType.Guide:
                    upgradeGold = (long)(upgradeGold * 0.6f);
                    break;

                case EShipType.Multi:
                    upgradeGold = (long)(upgradeGold * 0.6f);
                    break;
            }
            // Gold is charged as a negative AddMoney amount after the new level is set, and
            // SaveData follows with both changes made.
            PlayerInfo.Instance.AddMoney(EMonenyType.gold, -upgradeGold, false, 0f, 0.5f);

            PlayerInfo.Instance.SaveData();

            // 데이터 ui새로고침
            DataRefresh();

            // 마무리 연출
            iconImage.rectTransform.DOKill();
            // DOKill and the scale reset keep quick repeated clicks from stacking pulses; the icon
            // grows to 1.2 and back over 0.2 s.
            iconImage.rectTransform.localScale = Vector3.one;
            iconImage.rectTransform.DOScale(1.2f, 0.1f)
                .OnComplete(() =>
                {
                    iconImage.rectTransform.DOScale(1f, 0.1f);
                });

            // 효과음
            AudioManager.Instance.PlaySFX("ui_upgrade");
        }
        else
        {
            Debug.Log("돈부족");
        }
    }

    /// <summary>
    /// Besides returning whether an upgrade is allowed, this shows the max-level object once the
    /// level reaches the cap; below it, both objects are left untouched.
    /// </summary>
    bool IsCanSpawn()
    {
        bool canUpgrade = true;
        int level = Mathf.Max(1, PlayerInfo.Instance.GetShipLevel(myType));
        if (myType == EShipType.MAIN)
        {
            level = PlayerInfo.Instance.myData.mainShipLevel;
        }
        level = Mathf.Clamp(level - 1, 0, 999);

        // Reached when the stored level is 1000 or more, because the index was clamped to 999.
        if(level >= 999)
        {
            levelMaxObj.SetActive(true);
            levelNotMaxObj.SetActive(false);

            return false;
        }

        long price = 0;
        if (myType == EShipType.MAIN)
        {
            price = upgradeMainPriceData.dataArray[level].Gold;
        }
        else
        {
            price = upgradePriceData.dataArray[level].Gold;
        }
        switch (myBaseData.id)
        {
            case EShipType.Normal:
                price = (long)(price * 0.4f);
                break;

            case EShipType.Cannon:
                price = (long)(price * 0.5f);
                break;

            case EShipType.Rapid:
                price = (long)(price * 0.5f);
                break;

            case EShipType.Gas:
                price = (long)(price * 0.5f);
                break;

            case EShipType.Guide:
                price = (long)(price * 0.6f);
                break;

            case EShipType.Multi:
                price = (long)(price * 0.6f);
                break;
        }
        // Gold exactly equal to the price is enough.
        if(PlayerInfo.Instance.myData.gold < price)
        {
            canUpgrade = false;
        }

        return canUpgrade;
    }
}
