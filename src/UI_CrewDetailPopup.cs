/*
 * Shows one sailor's details beside a copy of its card and lets the player level that sailor up.
 * SetData loads the tapped slot's inventory entry into the popup's own card. RefreshData then
 * repaints the popup from that entry: grade colour, the max-level layout, the boatswain_s_inappp
 * and skill-ability layouts, the current and next-level ability percentages, and whether the
 * upgrade button is usable. Upgrade goes through the inventory manager and then repaints both this
 * popup and the parent slot manager. Awake must find a UI_CrewSlotManager above this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CrewDetailPopup : MonoBehaviour
{
    /// <summary>
    /// The popup's own display card. Its myData is the sailor that every other method reads, so
    /// SetData must run before RefreshData, Upgrade or OpenExplorePopup.
    /// </summary>
    [SerializeField] private UI_CrewSlot card;
    public UI_CrewSlot Card { get { return card; } }

    [SerializeField] private Text priceText;

    [SerializeField] private Text crewNameText;
    [SerializeField] private Text crewTypeText;
    [SerializeField] private Color textColorS;
    [SerializeField] private Color textColorA;
    [SerializeField] private Color textColorB;
    [SerializeField] private Color textColorC;

    [SerializeField] private Button upgradeBtn;
    [SerializeField] private Image upgradeBtnImage;
    [SerializeField] private Text[] btnTexts;
    [SerializeField] private Image priceIconImage;

    //ability;
    [SerializeField] private Text abilityTextBefore;
    [SerializeField] private Text abilityTextAfter;
    [SerializeField] private Image[] abilityIconImages;

    [SerializeField] private GameObject[] maxLevelOnOffObjs;
    [SerializeField] private RectTransform abilityTextRect;

    //ability Images
    [SerializeField] private Sprite attackSprite;
    [SerializeField] private Sprite cooltimeSprite;
    [SerializeField] private Sprite accelerationSprite;
    [SerializeField] private Sprite rotationSprite;

    //inapp
    [SerializeField] private GameObject[] inappOffObjs;
    [SerializeField] private GameObject inappAbilityObj;





    /**
     * 
     * 기본 정보 변경용
     * 
     * */
    private UI_CrewSlotManager mySlotManager;
    /// <summary>
    /// Caches the parent slot manager for Upgrade. The type label takes the current language's font
    /// because its text is always set through LanguageManager.translate.
    /// </summary>
    void Awake()
    {
        mySlotManager = GetComponentInParent<UI_CrewSlotManager>();

        crewTypeText.font = LanguageManager.Instance.getLanguageFont();
    }

    public void SetData(UI_CrewSlot slot)
    {
        // Passing a null manager makes this copy of the card display-only, unlike the slot it was
        // taken from.
        card.SetData(slot.myData, null);

        RefreshData();
    }

    /// <summary>
    /// Opens the explore popup for the sailor shown here.
    /// </summary>
    public void OpenExplorePopup()
    {
        UI_ExploreSailorPopup explorePopup = UI_Manager.Instance.ui_mainGame.ui_popupCrewShip.ui_exploreSailorPopup;
        explorePopup.gameObject.SetActive(true);
        explorePopup.SetSailor(card.myData);
    }

    public void Upgrade()
    {
        // Upgrade does no count check of its own here. In this popup the only gate is
        // upgradeBtn.enabled, which RefreshData sets.
        MyInventoryDataManager.Instance.UpgradeSailor(card.myData.sailorType);

        // The popup repaints first, then the slot list reloads its cards and texts, so both show
        // the new level.
        RefreshData();

        mySlotManager.AllRefresh();
        mySlotManager.TextRefresh();
    }

    private void RefreshData()
    {
        card.Refresh();

        //타입별 색상 변경
        switch (card.myData.baseData.grade)
        {
            // Any grade other than these four leaves the type label in the colour of the sailor
            // shown before.
            case EGrade.cClass:
                crewTypeText.color = textColorC;
                break;
            case EGrade.bClass:
                crewTypeText.color = textColorB;
                break;
            case EGrade.aClass:
                crewTypeText.color = textColorA;
                break;
            case EGrade.sClass:
                crewTypeText.color = textColorS;
                break;
        }


        //최고 레벨 처리.

        if (card.myData.level >= card.myData.baseData.maxCount)
        {
            // At or above maxCount, the max-level objects are hidden and the ability text moves to
            // x=91. Below the cap they show and the text sits at x=-50.
            foreach (GameObject go in maxLevelOnOffObjs)
            {
                go.SetActive(false);
            }
            abilityTextRect.anchoredPosition = new Vector2(91, -261);
        }
        else
        {
            foreach (GameObject go in maxLevelOnOffObjs)
            {
                go.SetActive(true);
            }
            abilityTextRect.anchoredPosition = new Vector2(-50, -261);

            //infApp말고는 다 끄기
            if (card.myData.baseData.id == ESailor.boatswain_s_inappp)
            {
                // This branch runs only below the cap. The boatswain_s_inappp entry hides
                // inappOffObjs and shows its own ability object, and every other sailor restores
                // them.
                foreach (GameObject go in inappOffObjs)
                {
                    go.SetActive(false);
                }

                inappAbilityObj.SetActive(true);
            }
            else
            {
                foreach (GameObject go in inappOffObjs)
                {
                    go.SetActive(true);
                }

                inappAbilityObj.SetActive(false);
            }
        }
            






        //디테일 창 - 인게임에서만 있는 능력치일때.
        switch (card.myData.baseData.abilityType)
        {
            // This switch runs after the layout above. For these skill abilities it hides
            // inappOffObjs again even when the previous branch turned them on, and it drops the
            // type label to y=-200. Every other ability uses y=-132, and x is kept in both cases.
            case ESailorAbility.Skill_Meteor:
            case ESailorAbility.Skill_Windblast:
            case ESailorAbility.Skill_AvoidEnvironment:
            case ESailorAbility.Skill_SubshipSpawnTime:
            case ESailorAbility.Skill_SubshipUnLimit:
            case ESailorAbility.Skill_EnemyHealthDown:
            case ESailorAbility.Skill_Spark:
            case ESailorAbility.Skill_TimeIsGold:
                {
                    foreach (GameObject go in inappOffObjs)
                    {
                        go.SetActive(false);
                    }

                    crewTypeText.rectTransform.anchoredPosition = new Vector2(crewTypeText.rectTransform.anchoredPosition.x, -200f);
                }
                break;
            default:
                crewTypeText.rectTransform.anchoredPosition = new Vector2(crewTypeText.rectTransform.anchoredPosition.x, -132f);
                break;
        }








        //기술 이펙트 텍스트
        Text abiText;
        Text abiAfterText;
        abiText = abilityTextBefore;
        // The before text uses the current level and the after text uses level + 1. Both use one
        // decimal, so a value of 12.46 shows as "12.5%".
        float value = MyInventoryDataManager.Instance.GetAbilityValue(card.myData.baseData.abilityType,
                                                        card.myData.baseData.grade,
                                                        card.myData.level);
        abiText.text = value.ToString("F1") + "%";

        abiAfterText = abilityTextAfter;
        value = MyInventoryDataManager.Instance.GetAbilityValue(card.myData.baseData.abilityType,
                                                          card.myData.baseData.grade,
                                                          card.myData.level + 1);
        abiAfterText.text = value.ToString("F1") + "%";

        switch (card.myData.baseData.abilityType)
        {
            // Each of these four stat abilities sets a translated role label and puts one shared
            // sprite on every ability icon. The default case uses defaultName as the translation
            // key and leaves the icons as they were.
            case ESailorAbility.ATTACK:
                crewTypeText.text = LanguageManager.Instance.translate("key_boatswain");
                foreach (Image img in abilityIconImages)
                {
                    img.sprite = attackSprite;
                }
                break;
            case ESailorAbility.COOLTIME:
                crewTypeText.text = LanguageManager.Instance.translate("key_gunner");
                foreach (Image img in abilityIconImages)
                {
                    img.sprite = cooltimeSprite;
                }
                break;
            case ESailorAbility.ACCELERATION:
                crewTypeText.text = LanguageManager.Instance.translate("key_sailingmaster");
                foreach (Image img in abilityIconImages)
                {
                    img.sprite = accelerationSprite;
                }
                break;
            case ESailorAbility.ROTATION:
                crewTypeText.text = LanguageManager.Instance.translate("key_steersman");
                foreach (Image img in abilityIconImages)
                {
                    img.sprite = rotationSprite;
                }
                break;
            default:
                crewTypeText.text = LanguageManager.Instance.translate(card.myData.baseData.defaultName);
                break;
        }


        //가격 체크
        if (card.myData.haveCount >= card.myData.NextNeedCount)
        {
            //주문 가능
            upgradeBtn.enabled = true;
            // The button is usable once haveCount reaches NextNeedCount, for example 5 of 5, and
            // is then drawn green with white text and icon. Below that, for example 4 of 5, the
            // Button component is disabled and the button, its texts and the price icon are
            // greyed.
            upgradeBtnImage.color = myColor.GetColor(0, 188, 64, 255);

            foreach (Text text in btnTexts)
            {
                text.color = Color.white;
            }
            priceIconImage.color = Color.white;

        }
        else
        {
            //주문 불가능
            upgradeBtn.enabled = false;
            upgradeBtnImage.color = myColor.GetColor(90, 90, 90, 255);

            foreach (Text text in btnTexts)
            {
                text.color = myColor.GetColor(184, 184, 184, 255);
            }
            priceIconImage.color = myColor.GetColor(72, 72, 72, 255);
        }
    }
}
