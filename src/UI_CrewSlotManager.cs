/*
 * Builds the crew screen each time it is enabled: one slot per owned sailor. Attack, cooltime,
 * acceleration and rotation sailors go into grade grids, and all other sailors go into a
 * skill-crew list. Stat slots are also filed into one list per ability type and start hidden;
 * OpenPanel shows one type's list, or switches to the skill panel (tab 4), which OnEnable opens by
 * default. OnDisable destroys every slot and empties the lists, so each enable rebuilds from the
 * current inventory. While enabled, the class follows the inventory's crew-upgrade event to update
 * the per-type upgrade signs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_CrewSlotManager : MonoBehaviour
{
    [SerializeField] private GameObject slotSrc;
    /// <summary>
    /// Every stat slot of all four types; OpenPanel hides all of them before showing the chosen
    /// type's list.
    /// </summary>
    private List<UI_CrewSlot> slotList = new List<UI_CrewSlot>();
    [SerializeField] private GameObject skillSlotSrc;

    [SerializeField] private Transform sGridTrans;
    [SerializeField] private Transform aGridTrans;
    [SerializeField] private Transform bGridTrans;
    [SerializeField] private Transform cGridTrans;
    [SerializeField] private GameObject statCrewsPanelObj;
    [SerializeField] private GameObject skillCrewsPanelObj;
    private List<UI_SkillCrewSlot> skillSlotList = new List<UI_SkillCrewSlot>();
    /// <summary>
    /// Tab buttons indexed by tab number, 0–3 for the stat types and 4 for skill crews, so at least
    /// five entries are needed.
    /// </summary>
    [SerializeField] private Image[] buttonList;
    [SerializeField] private UI_CrewDetailPopup crewDetailPopup;
    [SerializeField] private Text typeText;
    [SerializeField] private Image typeBgIcon;
    [SerializeField] private Sprite attackSprite;
    [SerializeField] private Sprite cooltimeSprite;
    [SerializeField] private Sprite accelerationSprite;
    [SerializeField] private Sprite rotationSprite;
    /// <summary>
    /// Upgrade signs by index: 0 attack, 1 cooltime, 2 acceleration, 3 rotation, matching
    /// CheckCanUpgradeIsHave.
    /// </summary>
    [SerializeField] private GameObject[] signObjs;
    [SerializeField] private Text[] attackTexts;
    [SerializeField] private Text[] cooltimeTexts;
    [SerializeField] private Text[] accelerationTexts;
    [SerializeField] private Text[] rotationTexts;
    /// <summary>
    /// Per-type subsets of slotList, chosen by OpenPanel for tabs 0–3.
    /// </summary>
    private List<UI_CrewSlot> attackTypeList = new List<UI_CrewSlot>();
    private List<UI_CrewSlot> cooltimeTypeList = new List<UI_CrewSlot>();
    private List<UI_CrewSlot> accelerationTypeList = new List<UI_CrewSlot>();
    private List<UI_CrewSlot> rotationTypeList = new List<UI_CrewSlot>();
    [SerializeField] private Color activeColor;
    [SerializeField] private Color inactiveColor;
    [SerializeField] private UI_LayoutHorizontal layoutHorizontal;

    [Header("skill crews")]
    [SerializeField] private UI_LayoutHorizontal skillCrewLayoutHorizontal;
    [SerializeField] private Transform skillCrewContentTrans;
    [SerializeField] private Transform activeTrans;
    [SerializeField] private Transform passiveTrans;

    /// <summary>
    /// Currently open tab. It starts at 0 and is kept across disable and enable, because OnDisable
    /// does not reset it.
    /// </summary>
    private int selectNum;

    private void Awake()
    {
        var grid = GetComponentInChildren<UI_LayoutHorizontal>();
    }


    private void OnEnable()
    {
        // Panel states are set here directly because OpenPanel(4) returns early when selectNum is
        // already 4 from the previous opening.
        statCrewsPanelObj.SetActive(false);
        skillCrewsPanelObj.SetActive(true);
        // Runs once now, since the event below only fires on later upgrades.
        CheckCanUpgradeIsHave();
        // Paired with the removal in OnDisable, so repeated enables do not stack handlers.
        MyInventoryDataManager.Instance.UpgradeCrewAction += CheckCanUpgradeIsHave;
        TutorialManager.Instance.StartTutorial("crewpopup");

        foreach (var item in MyInventoryDataManager.Instance.mySailorDataDic)
        {
            var data = item.Value;

            if (data.baseData.abilityType == ESailorAbility.ATTACK ||
                data.baseData.abilityType == ESailorAbility.ACCELERATION ||
                data.baseData.abilityType == ESailorAbility.COOLTIME ||
                data.baseData.abilityType == ESailorAbility.ROTATION)
            {
                Transform parentTrans = null;

                // The grade picks the grid. A grade outside these four leaves parentTrans null,
                // and Instantiate then places the slot at the scene root.
                switch (data.baseData.grade)
                {
                    case EGrade.cClass: parentTrans = cGridTrans; break;
                    case EGrade.bClass: parentTrans = bGridTrans; break;
                    case EGrade.aClass: parentTrans = aGridTrans; break;
                    case EGrade.sClass: parentTrans = sGridTrans; break;
                }

                var obj = Instantiate(slotSrc, parentTrans);
                var slot = obj.GetComponent<UI_CrewSlot>();
                slot.SetData(data, this);
                // Local position and scale are reset so the layout component starts from a known
                // transform.
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;

                switch (data.baseData.abilityType)
                {
                    case ESailorAbility.ATTACK:
                        attackTypeList.Add(slot);
                        break;
                    case ESailorAbility.COOLTIME:
                        cooltimeTypeList.Add(slot);
                        break;
                    case ESailorAbility.ACCELERATION:
                        accelerationTypeList.Add(slot);
                        break;
                    case ESailorAbility.ROTATION:
                        rotationTypeList.Add(slot);
                        break;
                }
                // Hidden until OpenPanel shows this slot's ability type.
                obj.SetActive(false);
                slotList.Add(slot);
            }
            else
            {
                var obj = Instantiate(skillSlotSrc, skillCrewContentTrans);
                var trans = obj.transform;
                var skillSlot = obj.GetComponent<UI_SkillCrewSlot>();

                switch (data.baseData.abilityType)
                {
                    case ESailorAbility.PASSIVE:
                    case ESailorAbility.ACTIVE_SPECIAL:
                    case ESailorAbility.ACTIVE_TIME:
                        // Taking the marker's sibling index pushes the marker down one place, so
                        // the slot lands just before it. For example, with the marker at 3, the
                        // slot becomes 3 and the marker becomes 4. PASSIVE and both ACTIVE types
                        // go before activeTrans; every other type goes before passiveTrans.
                        trans.SetSiblingIndex(activeTrans.GetSiblingIndex());
                        break;
                    default:
                        trans.SetSiblingIndex(passiveTrans.GetSiblingIndex());
                        break;
                }

                skillSlot.SetData(data, this);

                skillSlotList.Add(skillSlot);
            }
        }
        OpenPanel(4);
        TextRefresh();
        // The layout refresh is deferred one frame so it runs after the slots created above exist
        // in the hierarchy.
        StartCoroutine(EnableNext());
    }

    IEnumerator EnableNext()
    {
        // Only the panel that is active at the end of the frame gets its layout refreshed.
        yield return new WaitForEndOfFrame();
        if (statCrewsPanelObj.activeSelf)
        {
            layoutHorizontal.Refresh();
        }
        if (skillCrewsPanelObj.activeSelf)
        {
            skillCrewLayoutHorizontal.Refresh();
        }
    }

    /// <summary>
    /// Sets each type's sign when at least one sailor of that type has haveCount at or above
    /// NextNeedCount and level below maxCount. Once a flag is true, later qualifying sailors of
    /// that type leave it true.
    /// </summary>
    public void CheckCanUpgradeIsHave()
    {
        var dataCollection = MyInventoryDataManager.Instance.mySailorDataDic.Values;
        bool isAttackCanUpgrade = false;
        bool isCoolCanUpgrade = false;
        bool isAccelerationCanUpgrade = false;
        bool isRotationCanUpgrade = false;
        foreach (var data in dataCollection)
        {
            if (data.haveCount >= data.NextNeedCount && data.level < data.baseData.maxCount)
            {
                switch (data.baseData.abilityType)
                {
                    case ESailorAbility.ATTACK:
                        if (isAttackCanUpgrade == false)
                        {
                            isAttackCanUpgrade = true;
                            continue;
                        }
                        break;
                    case ESailorAbility.ACCELERATION:
                        if (isAccelerationCanUpgrade == false)
                        {
                            isAccelerationCanUpgrade = true;
                            continue;
                        }
                        break;
                    case ESailorAbility.COOLTIME:
                        if (isCoolCanUpgrade == false)
                        {
                            isCoolCanUpgrade = true;
                            continue;
                        }
                        break;
                    case ESailorAbility.ROTATION:
                        if (isRotationCanUpgrade == false)
                        {
                            isRotationCanUpgrade = true;
                        }
                        else continue;
                        break;
                    // Skill-type sailors are ignored here; they have no sign.
                    default: continue;
                }//switch

            }//if
        }//foreach

        // Each sign is written on every call, so a sign also turns off after its last upgradable
        // sailor is upgraded.
        if (isAttackCanUpgrade)
        {
            signObjs[0].SetActive(true);
        }
        else
        {
            signObjs[0].SetActive(false);
        }
        if (isCoolCanUpgrade)
        {
            signObjs[1].SetActive(true);
        }
        else
        {
            signObjs[1].SetActive(false);
        }
        if (isAccelerationCanUpgrade)
        {
            signObjs[2].SetActive(true);
        }
        else
        {
            signObjs[2].SetActive(false);
        }
        if (isRotationCanUpgrade)
        {
            signObjs[3].SetActive(true);
        }
        else
        {
            signObjs[3].SetActive(false);
        }
    }

    private void OnDisable()
    {
        MyInventoryDataManager.Instance.UpgradeCrewAction -= CheckCanUpgradeIsHave;

        foreach (var slot in slotList)
        {
            // Destroyed Unity objects compare equal to null, so slots already destroyed elsewhere
            // are skipped.
            if (slot != null)
                Destroy(slot.gameObject);
        }
        attackTypeList.Clear();
        cooltimeTypeList.Clear();
        accelerationTypeList.Clear();
        rotationTypeList.Clear();
        slotList.Clear();

        foreach (var slot in skillSlotList)
        {
            if (slot != null)
                Destroy(slot.gameObject);
        }
        skillSlotList.Clear();

    }

    public void OpenSailorDetailPopup(UI_CrewSlot slot)
    {
        // The popup is activated before SetData, so any OnEnable on it runs before the slot data
        // arrives.
        crewDetailPopup.gameObject.SetActive(true);
        crewDetailPopup.SetData(slot);
    }

    /// <summary>
    /// num is expected to be 0–3 for a stat type or 4 for skill crews. Re-selecting the open tab
    /// does nothing, not even the click sound.
    /// </summary>
    public void OpenPanel(int num)
    {
        if (selectNum == num) return;

        if (num == 4)
        {
            statCrewsPanelObj.SetActive(false);
            skillCrewsPanelObj.SetActive(true);

            skillCrewLayoutHorizontal.Refresh();

        }
        else
        {
            statCrewsPanelObj.SetActive(true);
            skillCrewsPanelObj.SetActive(false);



            // Stays null for a num outside 0–4, which the foreach below cannot iterate.
            List<UI_CrewSlot> typeList = null;
            typeText.font = LanguageManager.Instance.getLanguageFont();
            switch (num)
            {
                case 0:
                    typeList = attackTypeList;
                    typeBgIcon.sprite = attackSprite;
                    typeText.text = LanguageManager.Instance.translate("key_boatswain");
                    break;
                case 1:
                    typeList = cooltimeTypeList;
                    typeBgIcon.sprite = cooltimeSprite;
                    typeText.text = LanguageManager.Instance.translate("key_gunner");
                    break;
                case 2:
                    typeList = accelerationTypeList;
                    typeBgIcon.sprite = accelerationSprite;
                    typeText.text = LanguageManager.Instance.translate("key_sailingmaster");
                    break;
                case 3:
                    typeList = rotationTypeList;
                    typeBgIcon.sprite = rotationSprite;
                    typeText.text = LanguageManager.Instance.translate("key_steersman");
                    break;
            }
            // All stat slots are hidden first, so only the chosen type's slots remain visible.
            foreach (UI_CrewSlot slot in slotList)
            {
                if (slot.gameObject.activeSelf)
                    slot.gameObject.SetActive(false);
            }
            foreach (var slot in typeList)
            {
                slot.gameObject.SetActive(true);
            }

            layoutHorizontal.Refresh();
        }
        // The old tab's button is dimmed before the new one is lit. When num equals the old tab
        // the early return has already exited, so both lines always touch different buttons.
        buttonList[selectNum].color = inactiveColor;
        buttonList[num].color = activeColor;
        selectNum = num;
        AudioManager.PlayButtonClick();
    }

    public void AllRefresh()
    {
        foreach (UI_CrewSlot slot in slotList)
        {
            slot.Refresh();
        }
        foreach (var skillSlot in skillSlotList)
        {
            if (skillSlot != null)
                skillSlot.Refresh();
        }
    }

    public void TextRefresh()
    {
        for (int i = 0; i < attackTexts.Length; i++)
        {
            // Index 1 gets a "+ " prefix. For example, AbilityAttack 12.34 shows as "12.3%" at
            // index 0 and "+ 12.3%" at index 1.
            attackTexts[i].text = (i == 1 ? "+ " : "") + MyInventoryDataManager.Instance.AbilityAttack.ToString("F1") + "%";
        }
        for (int i = 0; i < cooltimeTexts.Length; i++)
        {
            cooltimeTexts[i].text = (i == 1 ? "+ " : "") + MyInventoryDataManager.Instance.AbilityCoolTime.ToString("F1") + "%";
        }
        for (int i = 0; i < accelerationTexts.Length; i++)
        {
            accelerationTexts[i].text = (i == 1 ? "+ " : "") + MyInventoryDataManager.Instance.AbilityAcceleration.ToString("F1") + "%";
        }
        for (int i = 0; i < rotationTexts.Length; i++)
        {
            rotationTexts[i].text = (i == 1 ? "+ " : "") + MyInventoryDataManager.Instance.AbilityRotation.ToString("F1") + "%";
        }
    }
}
