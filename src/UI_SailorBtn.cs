/*
 * Lights a crew button's alert. It turns the button's graphics red and shows a sign when some
 * sailor can level up or the crew popup tutorial has not been seen. It rechecks whenever a crew
 * member is added or upgraded while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SailorBtn : MonoBehaviour
{
    [SerializeField] Graphic[] redGraphics;
    [SerializeField] GameObject signObj;

    void OnEnable()
    {
        MyInventoryDataManager.Instance.AddCrewAction += CheckIsHaveCanUpgradeCrew;
        MyInventoryDataManager.Instance.UpgradeCrewAction += CheckIsHaveCanUpgradeCrew;

        CheckIsHaveCanUpgradeCrew();
    }

    void OnDisable()
    {
        MyInventoryDataManager.Instance.AddCrewAction -= CheckIsHaveCanUpgradeCrew;
        MyInventoryDataManager.Instance.UpgradeCrewAction -= CheckIsHaveCanUpgradeCrew;
    }

    public void CheckIsHaveCanUpgradeCrew()
    {
        bool isHaveCanUpgrade = false;

        foreach (var sailorInventory in MyInventoryDataManager.Instance.mySailorDataDic.Values)
        {
            // A sailor counts when it holds enough copies for its next level and is still below
            // its base data's maxCount.
            if (sailorInventory.haveCount >= sailorInventory.NextNeedCount && sailorInventory.level < sailorInventory.baseData.maxCount)
            {
                isHaveCanUpgrade = true;
                break;
            }
        }

        if (isHaveCanUpgrade == false && TutorialManager.Instance.IsHadTutorial("crewpopup"))
        {
            foreach (var graphic in redGraphics)
            {
                graphic.color = Color.white;
            }

            if (signObj.activeSelf)
            {
                signObj.SetActive(false);
            }
        }
        else
        {
            foreach (var graphic in redGraphics)
            {
                graphic.color = myColor.GetColor(255, 000, 66, 255);
            }

            // The sound plays only when the sign goes from hidden to shown, so later rechecks stay
            // silent.
            if (signObj.activeSelf == false)
            {
                signObj.SetActive(true);
                AudioManager.Instance.PlaySFX("ui_complete_rewardbox");
            }
        }
    }
}
