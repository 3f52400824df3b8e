/*
 * Draws one sailor card: level label, owned/needed count, progress gauge, upgrade marker, grade
 * letter, background and portrait. SetData stores the inventory entry and the owning manager, then
 * calls Refresh. Refresh reads only myData, so calling it again repaints after the data changes.
 * Unowned sailors get a grey silhouette look unless absoluteColor is set. SelectThis sends a tap
 * either to an enclosing UI_CrewSelectSlotManager or to the manager's detail popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CrewSlot : MonoBehaviour
{
    [SerializeField] private Image myBgImage;
    [SerializeField] private Image myCharImage;
    [SerializeField] private GameObject haveObjs;
    [SerializeField] private Text levelText;
    [SerializeField] private Text cardHaveCountText;

    [SerializeField] private Image gradeBgImage;
    [SerializeField] private Text gradeText;
    [SerializeField] private Color gradeBgColorS = Color.white;
    [SerializeField] private Color gradeBgColorA = Color.white;
    [SerializeField] private Color gradeBgColorB = Color.white;
    [SerializeField] private Color gradeBgColorC = Color.white;
    [SerializeField] private Color gradeBgColorLRed = Color.white;
    [SerializeField] private Color gradeBgColorLPurple = Color.white;
    [SerializeField] private Color gradeBgColorLGreen = Color.white;
    [SerializeField] private Color gradeBgColorHavent = Color.white;

    [SerializeField] private Image gaugeImage;

    [SerializeField] private Sprite sRankSprite;
    [SerializeField] private Sprite aRankSprite;
    [SerializeField] private Sprite bRankSprite;
    [SerializeField] private Sprite cRankSprite;
    [SerializeField] private Sprite lRankRedSprite;
    [SerializeField] private Sprite lRankGreenSprite;
    [SerializeField] private Sprite lRankPurpleSprite;
    [SerializeField] private Sprite haventSprite;

    [SerializeField] private GameObject canUpgardeObj;
    
 

    /// <summary>
    /// When true, a card gets the owned grade colours and portrait even if the sailor is not owned.
    /// </summary>
    [SerializeField] private bool absoluteColor;

    private Button myButton;
    void Awake()
    {
        myButton = GetComponent<Button>();
    }


    public UI_CrewSlotManager slotManager { get; private set; }
    public MySailorInventory myData { get; private set; }
    public void SetData(MySailorInventory data, UI_CrewSlotManager manager)
    {
        this.myData = data;
        this.slotManager = manager;

        Refresh();
    }

    public void Refresh()
    {
        //레벨 처리
        if(myData.level >= myData.baseData.maxCount)
        {
            levelText.text = "Lv.MAX";
        }
        else
        {
            // Later steps can overwrite this label. An owned boatswain_s_inappp always shows
            // Lv.MAX.
            levelText.text = string.Format("Lv.{0}", myData.level);
        }
        
        //업그레이드 가능 처리
        if(myData.baseData.id == ESailor.boatswain_s_inappp)
        {
            // The boatswain_s_inappp entry ignores counts. When owned its count reads MAX,
            // otherwise "0/1".
            if (myData.isHave)
            {
                levelText.text = "Lv.MAX";

                cardHaveCountText.text = "MAX";
            }
            else
            {
                cardHaveCountText.text = "0/1";
            }
        }
        else
        {
            cardHaveCountText.text = string.Format("{0}/{1}", myData.haveCount, myData.NextNeedCount);
        }
       

        // Runs after the per-sailor text above, so any sailor at the level cap shows MAX in place
        // of have/need.
        if(myData.level >= myData.baseData.maxCount)
        {
            cardHaveCountText.text = "MAX";
        }

        // For example, 3 owned of 5 needed fills the gauge to 0.6, and 7 of 5 clamps to 1. At the
        // cap the gauge is forced to 0, so a maxed sailor never takes the full-gauge branch.
        float percentage = Mathf.Clamp01((float)myData.haveCount / myData.NextNeedCount);
        if (myData.level >= myData.baseData.maxCount)
        {
            percentage = 0;
        }
           

        gaugeImage.fillAmount = percentage;
        // A full gauge turns red with white count text and shows the upgrade marker. The marker is
        // optional, so it is checked before use.
        if (percentage >= 1f)
        {
            //업그레이드 가능 처리
            if(myData.level < myData.baseData.maxCount)
            {
                if(canUpgardeObj)
                    canUpgardeObj.SetActive(true);
            }
            else
            {
                if(canUpgardeObj)
                    canUpgardeObj.SetActive(false);
            }
            

            cardHaveCountText.color = Color.white;
            gaugeImage.color = myColor.GetColor(255, 0, 66, 255);
        }
        else
        {
            //업그레이드 가능 처리
            if(canUpgardeObj)
                canUpgardeObj.SetActive(false);

            cardHaveCountText.color = Color.black;
            gaugeImage.color = myColor.GetColor(0, 188, 64, 255);

        }



        //잠김 처리
        switch (myData.baseData.grade)
        {
            // The letter is set here first so that the S-grade skill cases below can replace it
            // with "L".
            case EGrade.sClass:
                gradeText.text = "S";
                break;
            case EGrade.aClass:
                gradeText.text = "A";
                break;
            case EGrade.bClass:
                gradeText.text = "B";
                break;
            case EGrade.cClass:
                gradeText.text = "C";
                break;
        }


        // Owned sailors, or any card with absoluteColor, get grade colours. For S grade, the skill
        // abilities become "L" with gold text and a red, purple or green background. Spark and
        // TimeIsGold instead reuse the A-rank sprite and colour. Other S abilities keep the plain
        // S look.
        if (myData.isHave || absoluteColor)
        {
            switch (myData.baseData.grade)
            {
                case EGrade.sClass:
                    switch(myData.baseData.abilityType)
                    {
                        case ESailorAbility.Skill_Meteor:
                        case ESailorAbility.Skill_AvoidEnvironment:
                        case ESailorAbility.Skill_SubshipUnLimit:
                        case ESailorAbility.Skill_EnemyHealthDown:
                            gradeText.color = myColor.GetColor(255, 197, 0, 255);
                            myBgImage.sprite = lRankRedSprite;
                            gradeBgImage.color = gradeBgColorLRed;
                            gradeText.text = "L";
                            break;

                        case ESailorAbility.Skill_Spark:
                        case ESailorAbility.Skill_TimeIsGold:
                            gradeText.color = myColor.GetColor(255, 197, 0, 255);
                            myBgImage.sprite = aRankSprite;
                            gradeBgImage.color = gradeBgColorA;
                            gradeText.text = "L";
                            break;

                        case ESailorAbility.Skill_Windblast:
                            gradeText.color = myColor.GetColor(255, 197, 0, 255);
                            myBgImage.sprite = lRankPurpleSprite;
                            gradeBgImage.color = gradeBgColorLPurple;
                            gradeText.text = "L";
                            break;

                        case ESailorAbility.Skill_SubshipSpawnTime:
                            gradeText.color = myColor.GetColor(255, 197, 0, 255);
                            myBgImage.sprite = lRankGreenSprite;
                            gradeBgImage.color = gradeBgColorLGreen;
                            gradeText.text = "L";
                            break;

                        default:
                            gradeText.color = myColor.GetColor(137, 134, 232, 255);
                            myBgImage.sprite = sRankSprite;
                            gradeBgImage.color = gradeBgColorS;
                            break;
                    }

                    break;
                case EGrade.aClass:
                    gradeText.color = Color.white;
                    myBgImage.sprite = aRankSprite;
                    gradeBgImage.color = gradeBgColorA;
                    break;
                case EGrade.bClass:
                    gradeText.color = Color.white;
                    myBgImage.sprite = bRankSprite;
                    gradeBgImage.color = gradeBgColorB;
                    break;
                case EGrade.cClass:
                    gradeText.color = myColor.GetColor(179, 141, 111, 255);
                    myBgImage.sprite = cRankSprite;
                    gradeBgImage.color = gradeBgColorC;
                    break;
            }

            myCharImage.sprite = myData.baseData.characterImage;
        }
        else
        {
            //잠김처리
            gradeText.color = myColor.GetColor(106, 106, 106, 255);
            // Locked cards share one grey look and use the black character image. S-grade skill
            // sailors still read "L", now in grey.
            myBgImage.sprite = haventSprite;
            myCharImage.sprite = myData.baseData.characterBlackImage;
            gradeBgImage.color = gradeBgColorHavent;
            switch (myData.baseData.grade)
            {
                case EGrade.sClass:
                    switch (myData.baseData.abilityType)
                    {
                        case ESailorAbility.Skill_Meteor:
                        case ESailorAbility.Skill_AvoidEnvironment:
                        case ESailorAbility.Skill_SubshipUnLimit:
                        case ESailorAbility.Skill_EnemyHealthDown:
                        case ESailorAbility.Skill_Spark:
                        case ESailorAbility.Skill_TimeIsGold:
                        case ESailorAbility.Skill_Windblast:
                        case ESailorAbility.Skill_SubshipSpawnTime:

                            gradeText.text = "L";
                            break;

                    }

                    break;
            }
        }
    }

    public void SelectThis()
    {
        // A card of the ship's sailor popup seats or unseats its sailor there.
        UI_CrewSelectSlotManager selectList = GetComponentInParent<UI_CrewSelectSlotManager>();
        // The select-list check comes first, so inside a UI_CrewSelectSlotManager a tap never
        // opens the detail popup.
        if (selectList != null)
        {
            selectList.Select(this);
            return;
        }
        // The detail popup's card has no slotManager, so tapping it does nothing.
        if (this.slotManager != null)
            this.slotManager.OpenSailorDetailPopup(this);
    }
}
