/*
 * Runs a heal offer panel. SetLeftTime updates the countdown text and the diamond price. Heal pays
 * that price in diamonds, and ShowAdsHeal heals either directly when ads are removed or by passing
 * ShowAdsSuccess as the rewarded-video callback. ShowAdsSuccess restores the player ship to full
 * health and hides the panel.
 */
using System.Text;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HealSpeech : MonoBehaviour
{
    [SerializeField]
    Text leftTimeText;
    [SerializeField]
    Text diaCountText;

    int diamondPrice = 5;

    int maxPrice = 20, minPrice = 1;

    CanvasGroup myCanvasGroup;

    StringBuilder sb = new StringBuilder();

    private void Awake()
    {
        myCanvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        myCanvasGroup.alpha = 0;
        // The heal tutorial starts only after the 0.4 s fade-in finishes.
        myCanvasGroup.DOFade(1, 0.4f).OnComplete(() => TutorialManager.Instance.StartTutorial("heal"));
    }

    public void Inactive()
    {
        myCanvasGroup.DOFade(0, 0.3f).OnComplete(() => gameObject.SetActive(false));
    }

    public void Heal()
    {
        // Uses the price last set by SetLeftTime, or 5 if it never ran; with too few diamonds
        // nothing is spent and only a log line is written.
        if (PlayerInfo.Instance.myData.diamond >= diamondPrice)
        {
            AudioManager.Instance.PlaySFX("use_diamond");
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -diamondPrice);
            ShowAdsSuccess();

            GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "체력 회복", "체력 회복", 1);
        }
        else
            Debug.Log("다이아 부족 스토어 오픈");

    }

    public void ShowAdsHeal()
    {
        if(PlayerInfo.Instance.myData.isRemoveADS)
        {
            ShowAdsSuccess();
        }
        else
        {
            MoPubAdManager.Instance.ShowRewardedVideo(ShowAdsSuccess);
            GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수", "체력 회복", 1);
        }
    }

    void ShowAdsSuccess()
    {
        //회복
        GameManager.Instance.playerShipController.FullHealth();
        gameObject.SetActive(false);
    }

    public void SetLeftTime(int totalSec)
    {
        sb.Length = 0;
        //텍스트 세팅
        if (totalSec >= 60)
        {
            //분
            sb.Append(totalSec / 60);
            sb.Append("min Left...");
        }

        else
        {
            //초
            sb.Append(totalSec);
            sb.Append("sec Left...");
        }

        //가격조정
        var ratio = Mathf.InverseLerp(270f, 0f, totalSec);

        // Price falls as time runs out: 270 s or more gives 20, 135 s gives Lerp(1, 20, 0.5) =
        // 10.5, cast to 10, and 0 s gives 1.
        diamondPrice = (int)Mathf.Lerp(minPrice, maxPrice, 1-ratio);

        diaCountText.text = diamondPrice.ToString();

        leftTimeText.text = sb.ToString();
    }
}
