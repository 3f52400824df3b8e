/*
 * Keeps a skill-use counter capped at 5. Used spends one use, LateUpdate adds one back every 180
 * seconds, and a rewarded ad, or the removed-ads flag, refills the counter to the cap. Each change
 * is written to PlayerInfo, saved, and the listed skills are checked again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class UI_SkillStatus : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Text myText;
    [SerializeField]
    private Button adsButton;
    [SerializeField]
    private Sprite fullSprite, fullInactiveSprite;
    [SerializeField]
    private Skill[] mySkills;

    private const int SKILL_MAX_COUNT = 5;
    /// <summary>
    /// Awake overwrites this with the saved count.
    /// </summary>
    private int canUseCount = SKILL_MAX_COUNT;
    private float totalTime = 0;
    private float coolTime = 180;

    private void Awake()
    {
        canUseCount = PlayerInfo.Instance.myData.canUseSkillCount;
        TextRefresh();
    }

    private void OnEnable() 
    {
        // Crew upgrades trigger a skill check only while this object is enabled.
        MyInventoryDataManager.Instance.UpgradeCrewAction += CheckMySkills;
    }

    private void OnDisable() 
    {
        MyInventoryDataManager.Instance.UpgradeCrewAction -= CheckMySkills;
    }

    /// <summary>
    /// 스킬 사용이 가능한지 여부
    /// </summary>
    public bool IsCanUse()
    {
        return canUseCount > 0;
    }

    /// <summary>
    /// 스킬이 사용 되었을 경우
    /// </summary>
    public void Used()
    {
        // After spending a use the count is below the cap, so the ad button becomes usable.
        adsButton.GetComponent<Image>().sprite = fullSprite;
        adsButton.enabled = true;

        --canUseCount;
        PlayerInfo.Instance.myData.canUseSkillCount = canUseCount;
        PlayerInfo.Instance.SaveData();
        
        TextRefresh();
        CheckMySkills();
    }

    public void ShowAds()
    {
        // When ads are removed, the refill is granted at once and no video is shown.
        if(PlayerInfo.Instance.myData.isRemoveADS)
        {
            AdsSuccess();
            return;
        }

        MoPubAdManager.Instance.ShowRewardedVideo(AdsSuccess);
        GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수", "스킬 회복", 1);
    }

    private void AdsSuccess()
    {
        // The refill sets the count to max and saves it, as Used does.
        canUseCount = SKILL_MAX_COUNT;
        PlayerInfo.Instance.myData.canUseSkillCount = canUseCount;
        PlayerInfo.Instance.SaveData();
        adsButton.GetComponent<Image>().sprite = fullInactiveSprite;
        adsButton.enabled = false;
        fillImage.fillAmount = 1f;
        CheckMySkills();
        TextRefresh();
        // Resets the timer so the next regained use is counted from zero.
        totalTime = 0;
    }

    private void LateUpdate()
    {
        // At the cap the timer stops advancing and the ad button stays disabled.
        if(canUseCount >= SKILL_MAX_COUNT)
        {
            adsButton.GetComponent<Image>().sprite = fullInactiveSprite;
            adsButton.enabled = false;
            return;
        }

        totalTime += Time.deltaTime;

        if(totalTime >= coolTime)
        {
            // Subtracting instead of zeroing keeps the leftover time; at most one use is regained
            // per frame.
            totalTime -= coolTime;
            ++canUseCount;

            TextRefresh();
            
            PlayerInfo.Instance.myData.canUseSkillCount = canUseCount;
            PlayerInfo.Instance.SaveData();
            CheckMySkills();
        }

        // Each use fills 0.2 of the bar, plus the timer's share of the next use: 2 uses with 90 of
        // 180 seconds passed give 0.4 + 0.1 = 0.5.
        float per = canUseCount * 0.2f + Mathf.Lerp(0, 0.2f, totalTime / coolTime);
        fillImage.fillAmount = per;
    }

    private void TextRefresh()
    {
        myText.text = string.Format("{0}/{1}", canUseCount, SKILL_MAX_COUNT);        
    }

    private void CheckMySkills()
    {
        foreach(var data in mySkills)
        {
            data.Check();
        }
    }
}
