/*
 * Drives a collapsible formation picker. When collapsed, only the button of the saved formation
 * shows. Opening fans every button out with DOTween, along a row on an island or a column
 * elsewhere, and closing pulls them back. OnEnable snaps everything to the collapsed layout, and
 * the single menu button is rewired between MenuOpen and MenuClose so each press toggles.
 * SetFormation records the choice in PlayerInfo, saves it and moves every sub ship toward its slot
 * in the new formation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_FormationMenu : MonoBehaviour
{
    [SerializeField] private GameObject[] buttonSubShipLimitCountTextObj;
    [SerializeField] private RectTransform[] buttonTextRectTransform;
    [SerializeField] private RectTransform[] buttonRectTransform;
    [SerializeField] private CanvasGroup[] buttonCanvasGroups;
    [SerializeField] private RectTransform arrowRect;
    [SerializeField] private CanvasGroup settingCanvas;
    [SerializeField] private Button menuButton;

    /// <summary>
    /// True between MenuOpen and MenuClose, and guards both against running twice in a row;
    /// OnEnable resets it to false together with the collapsed layout.
    /// </summary>
    private bool isOpened;

    private void OnEnable()
    {
        menuButton.onClick.RemoveAllListeners();
        menuButton.onClick.AddListener(MenuOpen);

        for (int i = 0; i < buttonCanvasGroups.Length; i++)
        {
            if(i == PlayerInfo.Instance.myData.selectedFormationNum)
            {
                buttonCanvasGroups[i].gameObject.SetActive(true);
                buttonCanvasGroups[i].alpha = 1f;
            }
            else
            {
                buttonCanvasGroups[i].gameObject.SetActive(false);
                buttonCanvasGroups[i].alpha = 0f;
            }
            // Collapsed layout: the label sits 31 units up with the limit-count text shown and the
            // button at the origin; MenuClose tweens back to these same values.
            buttonTextRectTransform[i].anchoredPosition = new Vector3(0f, 31f, 0f);
            buttonSubShipLimitCountTextObj[i].SetActive(true);
            buttonRectTransform[i].anchoredPosition = Vector3.zero;
        }

        isOpened = false;
        // On an island the menu is laid out horizontally with the arrow to the left, rotated 90
        // degrees; elsewhere it runs vertically with the arrow above and unrotated.
        if (GameManager.Instance.IsInIsland)
        {
            arrowRect.anchoredPosition = new Vector3(-160f, 0f, 0f);
            arrowRect.rotation = Quaternion.Euler(0f, 0f, 90f);
        }
        else
        {
            arrowRect.anchoredPosition = new Vector3(0f, 160f, 0f);
            arrowRect.rotation = Quaternion.identity;
        }

        settingCanvas.alpha = 0f;
        settingCanvas.gameObject.SetActive(true);
    }

    public void MenuOpen()
    {
        if (isOpened)
            return;

        isOpened = true;

        for (int i = 0; i < buttonCanvasGroups.Length; i++)
        {
            // Hidden buttons are shown at alpha 0 and faded to 0.5, so they sit half-transparent
            // next to the selected one at alpha 1.
            if (!buttonCanvasGroups[i].gameObject.activeSelf)
            {
                buttonCanvasGroups[i].gameObject.SetActive(true);
                buttonCanvasGroups[i].alpha = 0f;
                buttonCanvasGroups[i].DOFade(0.5f, 0.4f).SetEase(Ease.Linear);
            }
            if (GameManager.Instance.IsInIsland)
            {
                // Buttons are spaced 216.66 apart starting 650 out: i = 0 lands at -650, i = 3 at
                // about 0, and i = 6 at about 650.
                buttonRectTransform[i].DOAnchorPos(new Vector3(-650f + i * 216.66f, 0f, 0f), 0.3f);
            }
            else
            {
                buttonRectTransform[i].DOAnchorPos(new Vector3(0f, 650f - i * 216.66f, 0f), 0.3f);
            }
            
            buttonTextRectTransform[i].DOAnchorPos(new Vector3(0f, 0f, 0f), 0.3f);
            buttonSubShipLimitCountTextObj[i].SetActive(false);
        }
        if (GameManager.Instance.IsInIsland)
        {
            arrowRect.DOAnchorPos(new Vector3(-805f, 0f, 0f), 0.3f);
            arrowRect.DORotate(new Vector3(0f, 0f, 270f), 0.3f);
        }
        else
        {
            arrowRect.DOAnchorPos(new Vector3(0f, 805f, 0f), 0.3f);
            arrowRect.DORotate(new Vector3(0f, 0f, 180f), 0.3f);
        }

        // After this, the next press of the menu button closes the menu; MenuClose rewires it back
        // to MenuOpen.
        menuButton.onClick.RemoveAllListeners();
        menuButton.onClick.AddListener(MenuClose);

        settingCanvas.gameObject.SetActive(true);
        settingCanvas.alpha = 0f;
        settingCanvas.DOFade(1f, 0.4f);

        UI_Manager.Instance.ui_mainGame.ui_mainUpgradeMenu.Close();
    }

    public void MenuClose()
    {
        if (!isOpened)
            return;

        isOpened = false;

        for (int i = 0; i < buttonCanvasGroups.Length; i++)
        {
            // The formation selected at close time stays visible, even if SetFormation changed it
            // while the menu was open; every other button fades out.
            bool buttonActive = false;
            if (PlayerInfo.Instance.myData.selectedFormationNum == i)
            {
                buttonActive = true;
            }
            if (!buttonActive)
            {
                // The object is copied to a local because the lambda would otherwise capture the
                // shared loop variable i, which equals the array length by the time the fade
                // completes.
                GameObject obj = buttonCanvasGroups[i].gameObject;
                buttonCanvasGroups[i].DOFade(0f, 0.3f).OnComplete(() => { obj.SetActive(false); });
            }

                
            buttonRectTransform[i].DOAnchorPos(Vector3.zero, 0.3f);
            buttonTextRectTransform[i].DOAnchorPos(new Vector3(0f, 31f, 0f), 0.3f);
            buttonSubShipLimitCountTextObj[i].SetActive(true);
        }

        if (GameManager.Instance.IsInIsland)
        {
            arrowRect.DOAnchorPos(new Vector3(-160f, 0f, 0f), 0.3f);
            arrowRect.DORotate(new Vector3(0f, 0f, 90f), 0.3f);
        }
        else
        {
            arrowRect.DOAnchorPos(new Vector3(0f, 160f, 0f), 0.3f);
            arrowRect.DORotate(Vector3.zero, 0.3f);
        }
        menuButton.onClick.RemoveAllListeners();
        menuButton.onClick.AddListener(MenuOpen);

        settingCanvas.DOFade(0f, 0.3f).OnComplete(() => { settingCanvas.gameObject.SetActive(true); });
    }

    public void SetFormation(int num)
    {
        // Tapping the formation that is already selected just opens the menu and saves nothing.
        if (PlayerInfo.Instance.myData.selectedFormationNum == num)
        {
            MenuOpen();
            return;
        }

        for (int i = 0; i < buttonCanvasGroups.Length; i++)
        {
            if(i == num)
            {
                // Only the alpha changes here; which buttons are active and where they sit is left
                // for MenuClose.
                buttonCanvasGroups[i].alpha = 1f;
            }
            else
            {
                buttonCanvasGroups[i].alpha = 0.5f;
            }
        }

        PlayerInfo.Instance.myData.selectedFormationNum = num;
        PlayerInfo.Instance.SaveData();

        var shipController = GameManager.Instance.playerShipController;
        var formationList = shipController.formationList;
        foreach (var subShip in shipController.subShipList)
        {
            // lineTempIndex maps the formation number to an index into formationList; the sub ship
            // keeps its current target transform and is given that slot's local position.
            subShip.SetTarget(subShip.targetTrans, formationList[subShip.myShip.InvenShipData.lineTempIndex[num]].transform.localPosition);
        }
    }
}
