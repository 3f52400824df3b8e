/*
 * Offers a bird bonus button after a cooldown spent outside islands. Accepting it, through a
 * rewarded video unless ads are removed, calls GenerateEagle and GeneratePirrot on the player's
 * ship and starts its BirdChanceCheck coroutine. The countdown runs in LateUpdate on scaled time
 * and is held at zero while the button is up. OpenPopup pauses the game, and ClosePopup restores
 * the saved time scale and restarts the countdown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_BirdChance : MonoBehaviour {
    [SerializeField]
    private GameObject btnObj;

    [SerializeField]
    private CanvasGroup btnCanvas;

    [SerializeField]
    private GameObject birdchancePopupObj;

    /// <summary>
    /// 615 seconds: ten minutes plus fifteen seconds.
    /// </summary>
    private const float coolTime = 60f * 10f + 15f;
    private bool isBtnActive;
    private float totalTime;

    private float prevTimescale;

    private void Start() {
        // Disables itself, so that LateUpdate never runs, once the player already has both birds.
        if (PlayerInfo.Instance.myData.isHaveEagle && PlayerInfo.Instance.myData.isHavePirrot) {
            gameObject.SetActive(false);
        }
    }

    private void LateUpdate() {
        // Time keeps accumulating while the player is on an island, so if the cooldown has passed,
        // the button appears as soon as the player leaves. Paused time, when timeScale is 0, adds
        // nothing.
        totalTime += Time.deltaTime;

        if (isBtnActive) {
            totalTime = 0;
            return;
        }
        
        if (GameManager.Instance.IsInIsland || isBtnActive) {
            return;
        }

        if (totalTime >= coolTime) {
            BtnActive();
        }
    }

    private void BtnActive() {
        isBtnActive = true;
        btnObj.SetActive(true);
        btnObj.transform.localScale = Vector3.zero;
        btnObj.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
        btnCanvas.alpha = 0;
        btnCanvas.DOFade(1f, 0.2f);
    }

    public void OpenPopup() {
        // The time scale is captured before it is set to zero, so that ClosePopup can restore it.
        prevTimescale = Time.timeScale;
        birdchancePopupObj.SetActive(true);
        Time.timeScale = 0f;
        btnObj.SetActive(false);
    }

    public void ClosePopup() {
        birdchancePopupObj.GetComponent<PopupAction>().Close();
        Time.timeScale = prevTimescale;

        isBtnActive = false;
    }

    public void ShowAds() {
        if (PlayerInfo.Instance.myData.isRemoveADS) {
            Success();
            return;
        }

        MoPubAdManager.Instance.ShowRewardedVideo(() => Success());
				GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수", "새 체험", 1);
    }

    private void Success() {
        GameManager.Instance.playerShipController.GenerateEagle();
        GameManager.Instance.playerShipController.GeneratePirrot();
        // Starts the coroutine by its string name on the ship controller, not on this component.
        GameManager.Instance.playerShipController.StartCoroutine("BirdChanceCheck");
        ClosePopup();
    }
}
