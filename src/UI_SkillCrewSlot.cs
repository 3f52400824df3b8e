/*
 * Shows the details of one sailor: an embedded crew slot, translated skill text, and a damage
 * estimate with buff and duration values chosen by the sailor's ability type and level. Awake must
 * run before SetData or Refresh because it creates the crew slot and sets the fonts. SetData keeps
 * the sailor so that Refresh can redraw it later with the crew slot's current manager. The damage
 * shown starts from the player ship's damage, the main ship's cannon count and its fire cooldown,
 * and is then scaled by a multiplier for each level. Icons are picked per ability and assigned to
 * the attack and buff image arrays at the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SkillCrewSlot : MonoBehaviour
{
    [SerializeField]
    private GameObject crewSlotSrc;
    [SerializeField]
    private Transform crewSlotPivotTrans;
    [SerializeField]
    private Text myContentText;
    [SerializeField]
    private Image[] attackSkillIconImage;
    [SerializeField]
    private Image[] buffSkillIconImage;
    [SerializeField]
    private Text damageText;
    [SerializeField]
    private Text damageValueText;
    [SerializeField]
    private Text attackCoolTimeText;
    [SerializeField]
    private Text buffNameValueText;
    [SerializeField]
    private Text buffValueText;
    [SerializeField]
    private Text durationTimeText;
    [SerializeField]
    private Text durationValueText;
    [SerializeField]
    private GameObject[] passiveOffObjs;
    [SerializeField]
    private CanvasGroup avoidFirBuffCanvas;
    [SerializeField]
    private CanvasGroup avoidSecBuffCanvas;
    [SerializeField]
    private CanvasGroup avoidThridBuffCanvas;

    [Header("sprites")]
    [SerializeField]
    private Sprite meteorIcon;
    [SerializeField]
    private Sprite sparkIcon;
    [SerializeField]
    private Sprite windblastIcon;
    [SerializeField]
    private Sprite powerIcon;
    [SerializeField]
    private Sprite speedIcon;
    [SerializeField]
    private Sprite shieldIcon;
    [SerializeField]
    private Sprite avoidEnvironmentFog;
    [SerializeField]
    private Sprite unlimitSubship;
    [SerializeField]
    private Sprite cooldownGenerate;
    [SerializeField]
    private Sprite enemyhealthdown;
    [SerializeField]
    private Sprite timeisgold;

    /// <summary>
    /// Created in Awake from crewSlotSrc under crewSlotPivotTrans; SetData and Refresh both go
    /// through it.
    /// </summary>
    private UI_CrewSlot myCrewSlot;

    /// <summary>
    /// The last sailor passed to SetData; while it is null, Refresh does nothing.
    /// </summary>
    private MySailorInventory selectedData;

    private void Awake()
    {
        // Placed at the pivot's position with no rotation and parented to the pivot.
        GameObject crewSlotObj = Instantiate(crewSlotSrc, crewSlotPivotTrans.position, Quaternion.identity, crewSlotPivotTrans);
        myCrewSlot = crewSlotObj.GetComponent<UI_CrewSlot>();

        // Each text field here that receives translated strings gets the current language's font.
        damageText.font = LanguageManager.Instance.getLanguageFont();
        buffValueText.font = LanguageManager.Instance.getLanguageFont();
        durationTimeText.font = LanguageManager.Instance.getLanguageFont();
        damageValueText.font = LanguageManager.Instance.getLanguageFont();
        durationValueText.font = LanguageManager.Instance.getLanguageFont();
        myContentText.font = LanguageManager.Instance.getLanguageFont();
        buffNameValueText.font = LanguageManager.Instance.getLanguageFont();
    }

    public void Refresh()
    {
        // Passes the manager the crew slot already holds, so redrawing keeps the same manager
        // link.
        if(selectedData != null)
            SetData(selectedData, myCrewSlot.slotManager);
    }

    public void SetData(MySailorInventory mySailorData, UI_CrewSlotManager manager)
    {
        selectedData = mySailorData;
        
        myCrewSlot.SetData(selectedData, manager);

        myContentText.text = LanguageManager.Instance.translate(selectedData.baseData.contentId);

        buffNameValueText.text = LanguageManager.Instance.translate(selectedData.baseData.skillnameId);
        // Buff and duration rows are shown for damage skills and hidden for the others.
        switch(selectedData.baseData.abilityType)
        {
            case ESailorAbility.Skill_Meteor :
            case ESailorAbility.Skill_Spark :
            case ESailorAbility.Skill_Windblast :
                damageText.text = LanguageManager.Instance.translate("key_power");
                buffNameValueText.transform.parent.gameObject.SetActive(true);
                durationTimeText.transform.parent.gameObject.SetActive(true);
                break;
            case ESailorAbility.Skill_AvoidEnvironment :
                damageText.text = LanguageManager.Instance.translate("key_immune");
                buffNameValueText.transform.parent.gameObject.SetActive(false);
                durationTimeText.transform.parent.gameObject.SetActive(false);
                break;
            default:
                // For other abilities the damage label shows the skill's own name, the same key
                // used for buffNameValueText.
                damageText.text = LanguageManager.Instance.translate(selectedData.baseData.skillnameId);
                buffNameValueText.transform.parent.gameObject.SetActive(false);
                durationTimeText.transform.parent.gameObject.SetActive(false);
                break;
        }

        ShipBase playerShip = GameManager.Instance.playerShip;
        Sprite firstImg = null, secondImg = null;
        // The main ship level is grouped into tiers of 100 and clamped to 1..10: level 250 gives
        // 250/100 = 2, plus 1 = tier 3; level 0 gives tier 1; level 1500 gives 16, clamped to 10.
        EShipMain mainEnum = (EShipMain)Mathf.Clamp(((int)PlayerInfo.Instance.myData.mainShipLevel / 100) + 1, 1, 10);
        int mainShipLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;
        // The sheet row is looked up by the exact level, while the main data is looked up by the
        // tier above.
        SheetData shipData = ShipDataManager.Instance.GetShipSheetData(EShipType.Main, mainShipLevel);
        ShipMainData mainData = ShipDataManager.Instance.GetMainData(mainEnum);
        // Damage is scaled by the cannon count and divided by the fire cooldown, then truncated:
        // Damage 100, 3 cannons and a cooldown of 2 give 150.
        int damage = (int)(playerShip.Damage * mainData.cannonCount / shipData.fireCoolTime);
        // These defaults stay in effect when the level matches no case below, for example a level
        // above 5; multi 1 then shows the base damage unscaled.
        float multi = 1;
        string time = "20";
        string buffMulti = "120%";

        switch(selectedData.baseData.abilityType)
        {
            case ESailorAbility.Skill_Meteor :
                firstImg = meteorIcon;
                secondImg = powerIcon;
                // Levels 0 and 1 share the first row, and each level up to 5 raises the
                // multiplier, duration and buff; at level 3 with a base damage of 150 the display
                // is 750, "24s" and "135%".
                switch(selectedData.level)
                {
                    case 0:
                    case 1:
                    multi = 4;
                    time = "20s";
                    buffMulti = "120%";
                    break;
                    case 2:
                    multi = 4.5f;
                    time = "22s";
                    buffMulti = "125%";
                    break;
                    case 3:
                    multi = 5;
                    time = "24s";
                    buffMulti = "135%";
                    break;
                    case 4:
                    multi = 5.5f;
                    time = "26s";
                    buffMulti = "145%";
                    break;
                    case 5:
                    multi = 6;
                    time = "28s";
                    buffMulti = "150%";
                    break;
                }
                buffValueText.text = buffMulti;
                // The float product is truncated to an int before formatting: 150 × 4.5 = 675.
                damageValueText.text = Numbering.Convert((int)(damage * multi));
                durationValueText.text = time;
                break;
            case ESailorAbility.Skill_Spark :
                firstImg = sparkIcon;
                secondImg = speedIcon;
                // For Spark the duration stays at 15s at every level, while the multiplier rises
                // from 0.8 to 1.2 and the buff from 160% to 200%.
                switch(selectedData.level)
                {
                    case 0:
                    case 1:
                    multi = 0.8f;
                    time = "15s";
                    buffMulti = "160%";
                    break;
                    case 2:
                    multi = 0.9f;
                    time = "15s";
                    buffMulti = "170%";
                    break;
                    case 3:
                    multi = 1;
                    time = "15s";
                    buffMulti = "180%";
                    break;
                    case 4:
                    multi = 1.1f;
                    time = "15s";
                    buffMulti = "190%";
                    break;
                    case 5:
                    multi = 1.2f;
                    time = "15s";
                    buffMulti = "200%";
                    break;
                }
                buffValueText.text = buffMulti;
                damageValueText.text = Numbering.Convert((int)(damage * multi));
                durationValueText.text = time;
                break;
            case ESailorAbility.Skill_Windblast :
                firstImg = windblastIcon;
                secondImg = shieldIcon;
                // For Windblast the duration stays at 30s, the multiplier rises from 3 to 4 and
                // the buff from 10% to 30%.
                switch(selectedData.level)
                {
                    case 0:
                    case 1:
                    multi = 3;
                    time = "30s";
                    buffMulti = "10%";
                    break;
                    case 2:
                    multi = 3.25f;
                    time = "30s";
                    buffMulti = "15%";
                    break;
                    case 3:
                    multi = 3.5f;
                    time = "30s";
                    buffMulti = "20%";
                    break;
                    case 4:
                    multi = 3.75f;
                    time = "30s";
                    buffMulti = "25%";
                    break;
                    case 5:
                    multi = 4;
                    time = "30s";
                    buffMulti = "30%";
                    break;
                }
                buffValueText.text = buffMulti;
                damageValueText.text = Numbering.Convert((int)(damage * multi));
                durationValueText.text = time;
                break;
            case ESailorAbility.Skill_AvoidEnvironment :
                damageValueText.text = LanguageManager.Instance.translate("key_fog");
                // All three markers are first shown at half opacity, then the first N are made
                // fully opaque for level N from 1 to 3; level 0 or any level above 3 leaves all
                // three dimmed.
                avoidFirBuffCanvas.gameObject.SetActive(true);
                avoidSecBuffCanvas.gameObject.SetActive(true);
                avoidThridBuffCanvas.gameObject.SetActive(true);
                avoidFirBuffCanvas.alpha = 0.5f;
                avoidSecBuffCanvas.alpha = 0.5f;
                avoidThridBuffCanvas.alpha = 0.5f;
                // secondImg stays null here and in the cases below, so the buff icons receive a
                // null sprite.
                firstImg = avoidEnvironmentFog;
                switch(selectedData.level)
                {
                    case 1:
                        avoidFirBuffCanvas.alpha = 1;
                        break;
                    case 2:
                        avoidFirBuffCanvas.alpha = 1;
                        avoidSecBuffCanvas.alpha = 1;
                        break;
                    case 3:
                        avoidFirBuffCanvas.alpha = 1;
                        avoidSecBuffCanvas.alpha = 1;
                        avoidThridBuffCanvas.alpha = 1;
                        break;
                }
                break;
            case ESailorAbility.Skill_EnemyHealthDown :
                // These abilities show an empty damage value and set only the attack icon.
                damageValueText.text = "";
                firstImg = enemyhealthdown;
                break;
            case ESailorAbility.Skill_SubshipSpawnTime :
                damageValueText.text = "";
                firstImg = cooldownGenerate;
                break;
            case ESailorAbility.Skill_SubshipUnLimit :
                damageValueText.text = "";
                firstImg = unlimitSubship;
                break;
            case ESailorAbility.Skill_TimeIsGold :
                damageValueText.text = "";
                firstImg = timeisgold;
                break;
            default:
                damageValueText.text = "";
                break;
        }

        // Every attack icon gets the same sprite, and every buff icon gets the second one.
        foreach(var image in attackSkillIconImage)
        {
            image.sprite = firstImg;
        }
        foreach(var image in buffSkillIconImage)
        {
            image.sprite = secondImg;
        }
    }
}
