/*
 * Runs the timed prompt shown when the player dies. On enable it re-enables the buttons, shows the
 * ticket or no-ticket layout, and starts a countdown that drains the top bar. Each choice stops
 * that countdown first. Giving up or timing out ends the run and shows an interstitial ad, while a
 * rewarded ad or payment revives the player and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_DeadAskPopup : MonoBehaviour {
    [Header("etc..")]
    [SerializeField] Image topBar;
    [SerializeField] float askTime = 5;

    [SerializeField] Button[] btns;

    [SerializeField] GameObject haveObj;
    [SerializeField] GameObject notHaveObj;

    private void OnEnable()
    {
        foreach(Button b in btns)
        {
            b.enabled = true;
        }
        // Started by name so the StopCoroutine(string) calls in each handler can cancel it.
        StartCoroutine("LimitTimeRoutine");

        bool isHaveResurrection = PlayerInfo.Instance.myData.resurrectionTicket > 0;

        haveObj.SetActive(isHaveResurrection);
        notHaveObj.SetActive(!isHaveResurrection);
    }

    /// <summary> 광고보려 안해 씨발롬아 </summary>
    public void JustClose()
    {
        foreach (Button b in btns)
        {
            // Disabled so a second tap cannot end the run twice; OnEnable turns them back on.
            b.enabled = false;
        }

        GameManager.Instance.DieSure();
        StopCoroutine("LimitTimeRoutine");
        MoPubAdManager.Instance.ShowInterstitialAd();
    }

    public void ShowAds()
    {
        StopCoroutine("LimitTimeRoutine");

        // Players who removed ads are revived at once without a video.
        if (PlayerInfo.Instance.myData.isRemoveADS)
        {
            AdsSuccess();
        }
        else
        {
            MoPubAdManager.Instance.ShowRewardedVideo(AdsSuccess);
            GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수", "부활", 1);
        }
    }

    void AdsSuccess()
    {
        GameManager.Instance.DieShowAds(() => { GetComponent<PopupAction>().Close(); });
    }

    public void UseResurrection()
    {
        StopCoroutine("LimitTimeRoutine");
        if (PlayerInfo.Instance.myData.resurrectionTicket > 0)
        {
            PlayerInfo.Instance.myData.resurrectionTicket--;
            GameManager.Instance.DieUseResurrection();

            GetComponent<PopupAction>().Close();
        }
        else if(PlayerInfo.Instance.myData.diamond >= 10)
        {
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -10);
            GameManager.Instance.DieUseResurrection();

            GetComponent<PopupAction>().Close();
        }
        else
        {
            Debug.Log("스토어 오픈");
        }
    }

    IEnumerator LimitTimeRoutine()
    {
        float totalTime = 0;
        while (true)
        {
            totalTime += Time.deltaTime;
            // With askTime 5, after 2.5 seconds ratio is 0.5 and the bar shows half full.
            float ratio = Mathf.Clamp01(totalTime / askTime);
            topBar.fillAmount = 1 - ratio;

            if (ratio >= 1) break;

            yield return null;
        }

        GetComponent<PopupAction>().Close();
        JustClose();
    }
}
