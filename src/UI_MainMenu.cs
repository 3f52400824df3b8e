/*
 * Runs the collapsible HUD menu and its four notification markers. The notification flags live in
 * PlayerInfo's saved data. AddNotification and CheckNotification each set or clear one flag,
 * redraw every marker and save. MenuOpen and MenuClose run MenuTween, a coroutine that animates
 * the grid's cell size and spacing, the menu's x position, and the alpha of the inner and dot
 * images. Only one such coroutine runs at a time, and the menu buttons become clickable only once
 * opening has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

// 읽기 편하도록 0~3은 추가만을 허용.

public enum MainMenuNotification{
    /// <summary>
    /// CheckNotification(int) casts button values to this enum, and NotificationCheck reads the
    /// markers at positions 0 to 3 in this same order, so the order has to stay fixed.
    /// </summary>
    Setting, Message, Inventory, Crew
}

public class UI_MainMenu : MonoBehaviour
{
    private RectTransform rectTransform;        // 위치를 옮길거임

    [SerializeField]
    private GridLayoutGroup grid;
    [SerializeField]
    private AnimationCurve animCurve;

    // 이동 버튼 및 기어가 나올 버튼
    [SerializeField]
    private GameObject closeButton, openButton;

    [SerializeField]
    private Button[] buttons;

    // 컬러 바꿀 이미지
    [SerializeField]
    private Image[] dotImages;
    [SerializeField]
    private Image[] inImages;

    [SerializeField]
    private GameObject[] notificationObjs;

    Coroutine tweenCoroutine;

    private void Awake()
    {
        rectTransform = transform as RectTransform;

        if (grid == null)
            grid = GetComponent<GridLayoutGroup>();

        // 이걸로 버튼 연결 끊김
        foreach (var button in buttons)
        {
            // Disabling the Button components keeps the menu unclickable while it is collapsed;
            // MenuOpen turns them back on only after its tween ends.
            button.enabled = false;
        }
    }

    void Start()
    {
        NotificationCheck();
    }

    // 이벤트/new 등의 뭔가가 뜰때 부름
    // 붙일거면 알림이
    public void AddNotification(MainMenuNotification type)
    {
        switch (type)
        {
            case MainMenuNotification.Crew:
                PlayerInfo.Instance.myData.isHaveCrewNotification = true;
                break;
            case MainMenuNotification.Inventory:
                PlayerInfo.Instance.myData.isHaveInventoryNotification = true;
                break;
            case MainMenuNotification.Message:
                PlayerInfo.Instance.myData.isHaveMessageNotification = true;
                break;
            case MainMenuNotification.Setting:
                PlayerInfo.Instance.myData.isHaveSettingNotification = true;
                break;
        }
        NotificationCheck();
        PlayerInfo.Instance.SaveData();
    }

    // UI 버튼에 붙일때용
    public void CheckNotification(int num)
    {
        // Lets a UI button pass the enum as an int; for example, 3 clears Crew.
        CheckNotification((MainMenuNotification)num);
    }

    // 팝업이 키거나 할 떄 해당 알림을 끔
    public void CheckNotification(MainMenuNotification type)
    {
        switch (type)
        {
            case MainMenuNotification.Crew:
                PlayerInfo.Instance.myData.isHaveCrewNotification = false;
                break;
            case MainMenuNotification.Inventory:
                PlayerInfo.Instance.myData.isHaveInventoryNotification = false;
                break;
            case MainMenuNotification.Message:
                PlayerInfo.Instance.myData.isHaveMessageNotification = false;
                break;
            case MainMenuNotification.Setting:
                PlayerInfo.Instance.myData.isHaveSettingNotification = false;
                break;
        }
        NotificationCheck();
        PlayerInfo.Instance.SaveData();
    }

    // UI의 켬/끔값에 해당하는 느낌표를 붙이게 됨
    private void NotificationCheck()
    {
        // 느낌표 토글
        if (PlayerInfo.Instance.myData.isHaveSettingNotification)
            notificationObjs[0].SetActive(true);
        else
            notificationObjs[0].SetActive(false);

        if (PlayerInfo.Instance.myData.isHaveMessageNotification)
            notificationObjs[1].SetActive(true);
        else
            notificationObjs[1].SetActive(false);

        if (PlayerInfo.Instance.myData.isHaveInventoryNotification)
            notificationObjs[2].SetActive(true);
        else
            notificationObjs[2].SetActive(false);

        if (PlayerInfo.Instance.myData.isHaveCrewNotification)
            notificationObjs[3].SetActive(true);
        else
            notificationObjs[3].SetActive(false);
    }

    // 몇가지 플로우를 거쳐 HUD 메뉴를 연다
    public void MenuOpen()
    {
        // 먼저 돌아가는 애니메이션이 있다면 그것을 끊어줘야한다
        if (tweenCoroutine != null)
            StopCoroutine(tweenCoroutine);

        // 이후 열리는 함수. 
        tweenCoroutine = StartCoroutine(MenuTween(true, () =>
        {
            // 이 아래에는 열린 다음에 실행할 무언가를 할 수 있음
            foreach (var button in buttons)
            {
                // The buttons are enabled in the end callback, so an open that MenuClose
                // interrupts never enables them.
                button.enabled = true;
            }
        }));
    }

    public void MenuClose()
    {
        if (tweenCoroutine != null)
            StopCoroutine(tweenCoroutine);

        // Closing starts from wherever an interrupted tween left the grid and position, because
        // MenuTween reads its start values when it launches. The buttons are disabled at once
        // rather than after the tween.
        tweenCoroutine = StartCoroutine(MenuTween(false));

        foreach (var button in buttons)
        {
            button.enabled = false;
        }
    }

    // 오브젝트의 트윈을 조절하는 함수.
    IEnumerator MenuTween(bool isOpen, UnityEngine.Events.UnityAction endCallback = null)
    {
        float totaltime = 0;
        float duration = 0.5f;

        // 시작 값
        float startSize = grid.cellSize.x;
        // Size, spacing and x are taken from the current state, so reversing mid-animation
        // continues smoothly. The alphas below always start from the fixed value for the chosen
        // direction.
        float startSpacing = grid.spacing.x;
        float startAnchoredPosX = rectTransform.anchoredPosition.x;

        // 펼쳐질 요소들을 켬
        if (isOpen)
        {
            foreach (var item in inImages)
            {
                item.gameObject.SetActive(true);
            }
        }

        // 최종 값
        float endSize, endSpacing;
        float startAlpha, endAlpha;
        float endAnchoredPosX;

        if (isOpen)
        {
            // When open, the menu targets 130-unit cells with 31 spacing at x 123. When closed, it
            // targets 33-unit cells with 23.3 spacing at x 93.
            endSpacing = 31f;
            endSize = 130f;

            startAlpha = 0;
            endAlpha = 1;

            endAnchoredPosX = 123;

            closeButton.SetActive(true);
            openButton.SetActive(false);
        }
        else
        {
            endSpacing = 23.3f;
            endSize = 33;

            startAlpha = 1;
            endAlpha = 0;

            endAnchoredPosX = 93;

            closeButton.SetActive(false);
            openButton.SetActive(true);
        }

        while (true)
        {
            totaltime += Time.deltaTime;
            // Clamping keeps the curve input within 0 to 1 even when a frame overshoots the
            // 0.5-second duration. The loop ends once the curve's value reaches 1.
            float ratio = Mathf.Clamp01(totaltime / duration);
            ratio = animCurve.Evaluate(ratio);

            float size = Mathf.Lerp(startSize, endSize, ratio);
            float spacing = Mathf.Lerp(startSpacing, endSpacing, ratio);

            float newAlpha = Mathf.Lerp(startAlpha, endAlpha, ratio);

            float newAnchoredPosX = Mathf.Lerp(startAnchoredPosX, endAnchoredPosX, ratio);

            Vector2 anchoredPos = rectTransform.anchoredPosition;
            anchoredPos.x = newAnchoredPosX;
            rectTransform.anchoredPosition = anchoredPos;

            grid.cellSize = new Vector2(size, size);
            grid.spacing = new Vector2(spacing, spacing);

            foreach (var item in inImages)
            {
                Color c = item.color;
                c.a = newAlpha;
                item.color = c;
            }

            foreach (var item in dotImages)
            {
                Color c = item.color;
                // The dots run opposite to the inner images, from alpha 0.75 when those are hidden
                // to 0 when they are fully shown; at an inner alpha of 0.4, the dots sit at 0.45.
                c.a = Mathf.Lerp(0f, 0.75f, 1 - newAlpha);
                item.color = c;
            }

            if (ratio >= 1f)
                break;

            yield return null;
        }

        // 안보이면 끔
        if (!isOpen)
        {
            // Inner images are deactivated only after a full close, since an open reactivates them
            // at its start.
            foreach (var item in inImages)
            {
                item.gameObject.SetActive(false);
            }
        }

        // 루틴의 끝에 넘길 값이 있다면 호출
        if (endCallback != null)
            endCallback();

    }
}
