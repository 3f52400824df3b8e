/*
 * Drives the slide-out menu. Open and Close toggle isOpened, swap the open and close buttons,
 * tween the panel between zero and OpenPosition, switch disableObjects and fire the inspector
 * events. Orientation callbacks registered in Start re-anchor the panel, the buttons and the HP
 * bar, and place the panel at its open or closed spot according to isOpened. JustOpenMove and
 * JustCloseMove only move the panel and leave isOpened and the buttons alone. Every one of these
 * paths hides the newObj marker that NewOpen shows.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Slide-out lower menu. It docks to the bottom edge in portrait and the right edge in landscape,
/// and opening slides it in by its height in portrait and by its width in landscape.
/// </summary>
public class UI_MainUpgradeMenu : MonoBehaviour
{
    [SerializeField] private RectTransform downMenuRectTrans;
    [SerializeField] private Image[] tabImages;
    [SerializeField] private Button[] tabButtons;
    private Color tabActiveColor = myColor.GetColor(197, 214, 226, 255);
    private Color tabInActiveColor = myColor.GetColor(166, 190, 204, 255);
    private int selectedNum = -1;
    [SerializeField] private RectTransform openButton;
    [SerializeField] private RectTransform closeButton;

    [SerializeField] private UnityEvent openEvnets;
    [SerializeField] private UnityEvent closeEvnets;

    [SerializeField] private GameObject[] disableObjects;
    [SerializeField] private CanvasGroup[] panelCanvas;
    [SerializeField] private RectTransform hpBarRectTransform;

    [SerializeField] private GameObject newObj;
    /// <summary>
    /// Guards Open and Close against repeat calls and tells the orientation handlers where to place
    /// the panel.
    /// </summary>
    private bool isOpened = false;
    // Open slides the menu up by its height in portrait and left by its width in landscape.
    private Vector2 OpenPosition => OrientationCheck.Instance.IsPortrait
        ? new Vector2(0, downMenuRectTrans.sizeDelta.y) : new Vector2(-downMenuRectTrans.sizeDelta.x, 0);

    private void Start()
    {
        OrientationCheck.Instance.AddLandscapeEvent(SetLandscape);
        OrientationCheck.Instance.AddPortraitEvent(SetPortrait);

        // The panels start hidden, and SetPanelActive shows them only when the menu opens.
        foreach (var obj in disableObjects)
        {
            if (obj.activeSelf)
                obj.SetActive(false);
        }
    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// Anchored at bottom centre with a top pivot. At y=0 the panel hangs just below the bottom
    /// edge, and y=986, its height, brings it fully into view.
    /// </summary>
    private void SetPortrait()
    {
        downMenuRectTrans.anchorMin = new Vector2(0.5f, 0);
        downMenuRectTrans.anchorMax = new Vector2(0.5f, 0);
        downMenuRectTrans.pivot = new Vector2(0.5f, 1f);

        if (isOpened)
            downMenuRectTrans.anchoredPosition = new Vector2(0, 986f);
        else
            downMenuRectTrans.anchoredPosition = new Vector2(0, 0);

        // OpenPosition reads this height, so the 986 used here and the open tween target agree.
        downMenuRectTrans.sizeDelta = new Vector2(1242, 986);

        openButton.anchorMin = new Vector2(0.5f, 1f);
        openButton.anchorMax = new Vector2(0.5f, 1f);
        openButton.localRotation = Quaternion.identity;
        openButton.anchoredPosition = Vector2.zero;

        closeButton.anchorMin = new Vector2(0.5f, 1f);
        closeButton.anchorMax = new Vector2(0.5f, 1f);
        closeButton.localRotation = Quaternion.identity;
        closeButton.anchoredPosition = Vector2.zero;

        hpBarRectTransform.anchorMin = new Vector2(0.5f, 1f);
        hpBarRectTransform.anchorMax = new Vector2(0.5f, 1f);
        hpBarRectTransform.pivot = new Vector2(0.5f, 0);
        hpBarRectTransform.localRotation = Quaternion.identity;
        hpBarRectTransform.anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Anchored at the right middle with a left pivot. At x=0 the panel sits just off the right
    /// edge, and x=−1242, its width, slides it fully in.
    /// </summary>
    private void SetLandscape()
    {
        downMenuRectTrans.anchorMin = new Vector2(1f, 0.5f);
        downMenuRectTrans.anchorMax = new Vector2(1f, 0.5f);
        downMenuRectTrans.pivot = new Vector2(0f, 0.5f);
        downMenuRectTrans.sizeDelta = new Vector2(1242, 1242);

        if (isOpened)
            downMenuRectTrans.anchoredPosition = new Vector2(-1242f, 0);
        else
            downMenuRectTrans.anchoredPosition = new Vector2(0, 0);

        openButton.anchorMin = new Vector2(0f, 0.5f);
        openButton.anchorMax = new Vector2(0f, 0.5f);
        // The buttons and the HP bar are rotated 90° so they run along the panel's left edge.
        openButton.localRotation = Quaternion.Euler(0, 0, 90);
        openButton.anchoredPosition = Vector2.zero;

        closeButton.anchorMin = new Vector2(0f, 0.5f);
        closeButton.anchorMax = new Vector2(0f, 0.5f);
        closeButton.localRotation = Quaternion.Euler(0, 0, 90);
        closeButton.anchoredPosition = Vector2.zero;

        hpBarRectTransform.anchorMin = new Vector2(0, 0.5f);
        hpBarRectTransform.anchorMax = new Vector2(0, 0.5f);
        hpBarRectTransform.pivot = new Vector2(0.5f, 0.5f);
        hpBarRectTransform.localRotation = Quaternion.Euler(0, 0, 90);
        hpBarRectTransform.anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Toggles only the objects whose state differs; with active set to true, only the inactive
    /// ones are switched on.
    /// </summary>
    public void SetPanelActive(bool active)
    {
        foreach (var obj in disableObjects)
        {
            if (obj.activeSelf == !active)
                obj.SetActive(active);
        }
    }

    /// <summary>
    /// Moves the panel only, so isOpened and the buttons keep their state and a later Open or Close
    /// still sees the old state.
    /// </summary>
    public void JustCloseMove()
    {
        downMenuRectTrans.DOAnchorPos(Vector2.zero, 0.3f, false).OnComplete(() =>
         {
             SetPanelActive(false);
             if (newObj.activeSelf)
                 newObj.SetActive(false);
         });
    }

    public void JustOpenMove()
    {
        // The open offset is the panel's current height up in portrait and its width left in
        // landscape, so it follows whichever size the orientation set.
        downMenuRectTrans.DOAnchorPos(OpenPosition, 0.3f, false);
        if (newObj.activeSelf)
            newObj.SetActive(false);
    }

    public void Open()
    {
        if (isOpened)
            return;

        AudioManager.PlayButtonClick();
        isOpened = true;
        closeButton.gameObject.SetActive(true);
        openButton.gameObject.SetActive(false);
        SetPanelActive(true);
        // Stops any slide still running so the new tween starts from the current position.
        downMenuRectTrans.DOKill();
        // SetUpdate(true) makes the tween run on unscaled time, so it still moves while
        // Time.timeScale is 0.
        downMenuRectTrans.DOAnchorPos(OpenPosition, 0.3f, false).SetUpdate(true);
        openEvnets.Invoke();
        if (newObj.activeSelf)
            newObj.SetActive(false);
    }

    public void Close()
    {
        if (!isOpened)
            return;

        isOpened = false;
        AudioManager.PlayButtonClick();
        closeButton.gameObject.SetActive(false);
        openButton.gameObject.SetActive(true);
        downMenuRectTrans.DOKill();
        // The panels are switched off only after the slide completes, so they stay visible while
        // moving out.
        downMenuRectTrans.DOAnchorPos(Vector2.zero, 0.3f, false).SetUpdate(true).OnComplete(() =>
        {
            SetPanelActive(false);
        });
        closeEvnets.Invoke();
        if (newObj.activeSelf)
            newObj.SetActive(false);
    }

    /// <summary>
    /// Shows the marker, which any open or close path hides again.
    /// </summary>
    public void NewOpen()
    {
        newObj.SetActive(true);
    }
}
