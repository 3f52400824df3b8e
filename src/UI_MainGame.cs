/*
 * Drives the main in-game HUD. It swaps portrait and landscape layouts on orientation events and
 * switches between the in-island and out-island canvases with fades. It also draws the top HP bar
 * with a shrinking segment for recent damage, and toggles the guide UI and HP bars for listeners
 * of uiToggleDelegate. When a reward box is earned, it flies the box into an empty chest panel
 * slot and saves it to player data. Popups pause the game by setting Time.timeScale to 0, which is
 * why the mode fades run on unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public enum EUIMode
{
    InIsland,
    OutIsland,
    Formation,
}
public class UI_MainGame : MonoBehaviour
{
    [SerializeField]
    private GameObject[] portraitObjs;
    [SerializeField]
    private GameObject[] landscapeObjs;
    [SerializeField]
    private RectTransform mainMenuRect;
    [SerializeField]
    private RectTransform minimapRect;

    // UI 캔버스
    [SerializeField]
    private CanvasGroup outIslandCanvas;         // 미니맵, 출항 버튼이 있는 캔버스
    [SerializeField]
    private CanvasGroup inIslandCanvas;          // 오빠모, 전투 배치 버튼이 있는 캔버스

    [SerializeField]
    private CanvasGroup hpCanvas;               // HP바를 보여주는 캔버스
    [SerializeField]
    private Image hpTopGauge;
    [SerializeField]
    private RectTransform hpTopRedRect;
    [SerializeField]
    private Image watchHpToggleImage;

    public UI_PopupCrewShip ui_popupCrewShip;
    [SerializeField]
    private GameObject popupCrewShip;

    public UI_IslandStatus ui_islandStatus;
    public UI_PatrolCombatStatus ui_patrolCombatStatus;
    public UI_GateEnemyStatus ui_gateEnemyStatus;
    public UI_IslandRewardPopup ui_islandRewardPopup;
    public UI_ShipSelectSailorPopup ui_shipSelectSailorPopup;
    public UI_MainUpgradeMenu ui_mainUpgradeMenu;
    public UI_ExploreCheckPopupManager ui_exploreCheckPopupManager;
    public UI_ShipInfoPopup ui_shipInfoPopup;
    public UI_CrewInfoPopup ui_crewInfoPopup;
    public UI_CrewPopup ui_crewPopup;
    public UI_ChestPanel ui_chestPanel;

    public UI_DeadAskPopup deadAskPopupObj;

    // 힐 대사
    public HealSpeech healSpeech;

    // 현재 UI의 모드
    public EUIMode uiMode { get; private set; }

    // UI의 하이드
    public delegate void showUIToggleDelegate(bool active);
    /// <summary>
    /// ShowUIToggle invokes this with the new visibility, so other objects can show or hide their
    /// guide UI.
    /// </summary>
    public showUIToggleDelegate uiToggleDelegate;

    private void Start()
    {
        OrientationCheck.Instance.AddPortraitEvent(SetPortrait);
        OrientationCheck.Instance.AddLandscapeEvent(SetLandscape);

        if (ui_islandStatus)
            ui_islandStatus.gameObject.SetActive(false);
        if (ui_islandRewardPopup)
            ui_islandRewardPopup.gameObject.SetActive(false);

        // Only the property is set here. UIMode is not called, so the canvases keep their scene
        // state until the first explicit mode change.
        uiMode = EUIMode.InIsland;
        // IsShowGuideUIToggle starts as true, so this first toggle turns the guide UI and HP bars
        // off.
        ShowUIToggle();
    }

    private void SetPortrait()
    {
        // Each orientation turns its own objects on and the other set off, then moves the menu and
        // minimap to fixed positions for that layout.
        foreach (var obj in portraitObjs)
        {
            obj.SetActive(true);
        }
        foreach (var obj in landscapeObjs)
        {
            obj.SetActive(false);
        }

        // 스프라이트 크기에 따라서 피벗을 수동으로 옮겨야만 한다.
        mainMenuRect.anchoredPosition = new Vector2(93, -150);
        minimapRect.anchoredPosition = new Vector2(-193, -350);
    }

    private void SetLandscape()
    {
        foreach (var obj in portraitObjs)
        {
            obj.SetActive(false);
        }
        foreach (var obj in landscapeObjs)
        {
            obj.SetActive(true);
        }
        mainMenuRect.anchoredPosition = new Vector2(93, -456f);
        minimapRect.anchoredPosition = new Vector2(-193, -193f);
    }

    // 로드 혹은 섬 기상으로 UI 모드를 변경한다.
    public void UIMode(EUIMode mode)
    {
        uiMode = mode;

        // 캔버스를 모두 끈다
        outIslandCanvas.DOKill();
        // Both canvases are hidden first, so each mode only has to turn on its own; Formation
        // leaves both hidden.
        if (outIslandCanvas)
            outIslandCanvas.gameObject.SetActive(false);
        if (inIslandCanvas)
            inIslandCanvas.gameObject.SetActive(false);

        // 각 모드에 따라 다른 UI를 낸다.
        switch (mode)
        {
            case EUIMode.InIsland:
                // 오빠모 UI를 연결해 킨다.
                if (inIslandCanvas)
                {
                    inIslandCanvas.gameObject.SetActive(true);
                    inIslandCanvas.alpha = 0;
                    // SetUpdate(true) runs the fade on unscaled time, so it still completes while
                    // a popup holds Time.timeScale at 0.
                    inIslandCanvas
                        .DOFade(1.0f, 0.6f)
                        .SetUpdate(true);
                }

                // 튜토리얼용 터치패드 끄기
                TouchPad.Instance.gameObject.SetActive(false);
                break;

            case EUIMode.OutIsland:
                // 미니맵 UI를 연결해 킨다.
                outIslandCanvas.gameObject.SetActive(true);
                outIslandCanvas.alpha = 0;
                outIslandCanvas
                    .DOFade(1.0f, 0.6f)
                    .SetUpdate(true);
                break;

            case EUIMode.Formation:
                break;
        }
    }

    public void OutIsLand()
    {
        // The UI fades out first. OutIsLandUI is passed as the fade's callback; it fades the UI
        // back in and switches to the out-island canvas.
        GameManager.Instance.OutIsland();

        UI_Manager.Instance.UIActiveFade(false, OutIsLandUI);

        AudioManager.Instance.PlaySFX("journey");
    }

    private void OutIsLandUI()
    {
        UI_Manager.Instance.UIActiveFade(true, null);
        UIMode(EUIMode.OutIsland);
    }

    // 팝업이 켜질때,꺼질때 
    public void PopupSetActive(bool active)
    {
        // A time scale of 0 also freezes scaled-time tweens, and coroutines that count with
        // Time.deltaTime, until the popup closes.
        if (active)     
            Time.timeScale = 0f;            // 정지시점
        else            
            Time.timeScale = 1f;            // 해제시점

        popupCrewShip.SetActive(active);   
    }

    // 비율에 따라 HP바를 조절하는 함수
    public void HpBar(float ratio)
    {

        // 현재 UI 체력보다 체력이 줄어드는 경우, 그 차이만큼은 빨간 게이지가 상승했다가 0초과 정도로 줄어드는 것이 목표이다.
        float differenceRatio = hpTopGauge.fillAmount - ratio;

        // 체력이 찼을 때에는 전체의 길이만큼이 루트의 최대치이며, 그 이하의 체력인 경우에는 그에 맞추어 짧게 늘어나는 구조이다.
        // 최대 체력의 반만큼 데미지가 들어가면 루트의 이미지는 사진의 반 길이만큼 늘어나면 된다. 
        // 즉 그만큼을 전체 사진의 너비.. 예를 들어 전체 너비는 100이고 반만큼 감소하면 50만큼 길이가 재조정된다.

        if (differenceRatio > 0)
        {
            // Example: a 200-unit-wide bar dropping from fill 0.8 to 0.5 gives a 60-unit red
            // segment placed at x 100, where the remaining fill ends. The segment then shrinks to
            // zero width over 0.8 seconds and hides. Healing gives a difference of 0 or less, so
            // this step is skipped.
            float viewWidth = hpTopGauge.rectTransform.rect.width; 
            Vector2 rectSize = hpTopRedRect.sizeDelta;
            rectSize.x = viewWidth * differenceRatio;

            hpTopRedRect.gameObject.SetActive(true);

            // Killing the previous shrink stops its OnComplete from hiding the new segment when
            // hits come in quick succession.
            hpTopRedRect.DOKill();

            hpTopRedRect.sizeDelta = rectSize;
            hpTopRedRect.anchoredPosition = new Vector2(viewWidth * ratio, 0);

            hpTopRedRect.DOSizeDelta(new Vector2(0, rectSize.y), 0.8f).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    hpTopRedRect.gameObject.SetActive(false);
                });
        }

        // 체력 반 = 사진의 반길이만큼 늘어나면 됨.

        hpTopGauge.fillAmount = ratio;

    }

    public bool IsShowGuideUIToggle = true;
    public void ShowUIToggle()
    {
        IsShowGuideUIToggle = !IsShowGuideUIToggle;


        if (IsShowGuideUIToggle)
        {
            watchHpToggleImage.color = new Color(1, 1, 1, 0.5f);
            HpBarManager.Instance.SetActive(true);

            // Turning the guide on starts the battleguide tutorial only when IsHadTutorial reports
            // the doubletap tutorial.
            if(TutorialManager.Instance.IsHadTutorial("doubletap"))
                TutorialManager.Instance.StartTutorial("battleguide");
        }
        else
        {
            watchHpToggleImage.color = Color.white;
            HpBarManager.Instance.SetActive(false);
        }

        if (uiToggleDelegate != null)
        {
            uiToggleDelegate(IsShowGuideUIToggle);
        }
    }


    //숨기기.
    [SerializeField]
    private CanvasGroup shipsPanelCanvas;
    [SerializeField]
    private CanvasGroup tipsPanelCanvas;


    //숨기기.
    public void ShipsPanel()
    {
        // Whichever panel is visible fades out over 0.2 seconds. The other is then activated at
        // alpha 0 and faded in over 0.3 seconds, so the two are never shown together.
        if (shipsPanelCanvas.gameObject.activeSelf)
        {
            shipsPanelCanvas.DOKill();
            shipsPanelCanvas
                .DOFade(0, 0.2f)
                .OnComplete(() =>
                {
                    tipsPanelCanvas.gameObject.SetActive(true);
                    tipsPanelCanvas.alpha = 0;
                    tipsPanelCanvas.DOFade(1, 0.3f);
                    shipsPanelCanvas.gameObject.SetActive(false);
                });
        }
        else
        {
            tipsPanelCanvas.DOKill();
            tipsPanelCanvas
                .DOFade(0, 0.2f)
                .OnComplete(() =>
                {
                    shipsPanelCanvas.gameObject.SetActive(true);
                    shipsPanelCanvas.alpha = 0;
                    shipsPanelCanvas.DOFade(1, 0.3f);
                    tipsPanelCanvas.gameObject.SetActive(false);
                });
        }
    }


    // 센터에서 선원 능력치창 띄움
    public void OpenShipInfomationPopup(MyShipInventory shipData)
    {
        // 대상 선원을 불러온 상태로 팝업을 켠다.
        ui_shipInfoPopup.gameObject.SetActive(true);
        // The popup is activated before SetData, so its Awake and OnEnable run before its data is
        // filled.
        ui_shipInfoPopup.SetData(shipData);
    }

    [SerializeField]
    private RectTransform rewardboxTrans;
    [SerializeField]
    private Image boxImage;
    [SerializeField]
    private Text boxLevel;
    [SerializeField]
    private Sprite boxBronze;
    [SerializeField]
    private Sprite boxSilver;
    [SerializeField]
    private Sprite boxGold;
    [SerializeField]
    private Sprite boxBlack;
    [SerializeField]
    private AnimationCurve animCurve;

    // 레드박스등타입별로스프라이트찾기.
    public Sprite BoxSprite(ERewardBox type)
    {
        // The sprite stays null for any type not listed, which leaves the box image blank.
        Sprite sprite = null;

        switch (type)
        {
            case ERewardBox.BRONZE:
                sprite = boxBronze;
                break;

            case ERewardBox.SILVER:
                sprite = boxSilver;
                break;

            case ERewardBox.GOLD:
                sprite = boxGold;
                break;

            case ERewardBox.BLACK:
                sprite = boxBlack;
                break;
        }

        return sprite;
    }

    // 레드박스 보상.
    public void AddRewardBox(RewardBoxStatus boxData)
    {
        boxImage.sprite = BoxSprite(boxData.boxType);
        boxLevel.text = "Lv." + boxData.level.ToString();
        rewardboxTrans.gameObject.SetActive(true);
        // The box is parented to this HUD and centered, then grows from 0.2 to 2.5 scale before
        // flying to its slot.
        rewardboxTrans.SetParent(transform);
        rewardboxTrans.anchoredPosition = Vector3.zero;
        rewardboxTrans.localScale = Vector3.one * 0.2f;
        rewardboxTrans
            .DOScale(2.5f, 0.6f)
            .OnComplete(() => StartCoroutine(NewBoxMove(boxData)));
    }

    IEnumerator NewBoxMove(RewardBoxStatus boxData)
    {
        // 타임.
        float totalTime = 0;
        float duration = 0.9f;
        // This is remembered so that, at the end, the chest panel is closed only if this routine
        // opened it.
        bool isPrevOpen = ui_chestPanel.IsOpen;

        float startScale = rewardboxTrans.localScale.x;
        if (!ui_chestPanel.IsOpen)
            ui_chestPanel.Open();
        // Waits in scaled time while the panel opens. IsHaveEmptySlot then hands back the free
        // slot through its ref argument.
        yield return new WaitForSeconds(0.6f);
        UI_ItemRewardBox emptyBox = null;
        ui_chestPanel.IsHaveEmptySlot(ref emptyBox);
        emptyBox.SetData(boxData);
        // After reparenting, anchoredPosition is read in the slot's space, so lerping it to zero
        // lands the box on the slot's center. startScale was taken before this, from the 2.5
        // tween.
        rewardboxTrans.SetParent(emptyBox.transform);

        Vector3 startPos = rewardboxTrans.anchoredPosition;
        while (true)
        {
            totalTime += Time.deltaTime;
            float ratio = totalTime / duration;
            // The curve shapes the progress, and the loop ends only once its value reaches 1, so
            // the curve has to end at 1 or more.
            ratio = animCurve.Evaluate(ratio);
            float scale = Mathf.Lerp(startScale, 1f, ratio);
            rewardboxTrans.anchoredPosition = Vector3.Lerp(startPos, Vector3.zero, ratio);
            rewardboxTrans.localScale = Vector3.one * scale;
            if (ratio >= 1f)
                break;
            yield return null;
        }
        // 마무리.
        rewardboxTrans.gameObject.SetActive(false);
        emptyBox.RefreshStatus();
        // Slot numbers are 1-based, so slot 1 fills index 0 of the saved reward box list before
        // the data is saved.
        PlayerInfo.Instance.myData.rewardBoxStatus[emptyBox.boxSlotNumber - 1] = boxData;
        PlayerInfo.Instance.SaveData();
        AudioManager.Instance.PlaySFX("ui_get_rewardbox");

        // A quick bounce to 1.1 and back, over 0.3 seconds in all, marks the filled slot.
        emptyBox.transform
            .DOScale(1.1f, 0.15f)
            .OnComplete(() => emptyBox.transform.DOScale(1, 0.15f));

        TutorialManager.Instance.StartTutorial("rewardbox");

        // Keeps the panel open for 1.3 seconds so the new box can be seen.
        yield return new WaitForSeconds(1.3f);


        if (!isPrevOpen)
            ui_chestPanel.Close();

    }

    [SerializeField]
    private Text islandNameText; 

    public void SetIslandName(string name)
    {
        islandNameText.text = name;
    }



}
