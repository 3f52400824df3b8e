/*
 * Runs the crew and ship popup. Opening it fades and scales the panel in, and OpenRect switches
 * between its tab pages, fading the visible page out and the chosen one in while it resizes and
 * recolors the tab buttons. prevSelectedNum remembers the shown tab, so repeated clicks on it do
 * nothing. Refresh redraws only the ship slots.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_PopupCrewShip : MonoBehaviour
{
    [SerializeField] Image blackImage;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] CanvasGroup[] rectCanvas;
    [SerializeField] UI_ShipSlotManager shipSlotManger;
    [SerializeField] UI_CrewSlotManager crewSlotManger;

    [SerializeField] RectTransform[] tabButtonRects;
    [SerializeField] Image[] tabButtonImages;

	[SerializeField] CanvasGroup myCanvasGroup;
	[SerializeField] Transform panelTrans;

    public UI_ExploreSailorPopup ui_exploreSailorPopup;

	private int prevSelectedNum = -1;
	void OnEnable()
	{
		myCanvasGroup.DOKill(false);
		myCanvasGroup.alpha = 0.0f;
		// SetUpdate(true) runs the tweens on unscaled time, so they play even while the game is
		// paused at a time scale of zero.
		myCanvasGroup.DOFade(1.0f, 0.3f).SetUpdate(true);

		panelTrans.localScale = Vector3.one * 0.6f;
		panelTrans.DOScale(1.0f, 0.2f).SetUpdate(true).SetEase(Ease.OutQuad);
	}

	public void OpenRect(int num)
	{
        // An out-of-range index snaps to the nearest tab: for example, 5 with three pages opens
        // page 2.
        num = Mathf.Clamp(num, 0, rectCanvas.Length - 1);

		if (num == prevSelectedNum)
		{
			return ;
		}

        foreach (var canvas in rectCanvas)
        {
            if (canvas.gameObject.activeSelf)
            {
                canvas.DOKill(false);
                canvas.DOFade(0.0f, 0.2f).SetUpdate(true).OnComplete(() => { canvas.gameObject.SetActive(false); });
            }
        }

        rectCanvas[num].gameObject.SetActive(true);

        // If the chosen page was still visible, this kill stops the fade-out started above and its
        // deactivating callback, so the page stays on.
        rectCanvas[num].DOKill(false);
        rectCanvas[num].alpha = 0.0f;
        rectCanvas[num].DOFade(1.0f, 0.2f).SetUpdate(true);

        for (int i = 0; i < tabButtonRects.Length; i++)
        {
            if (i == num)
            {
                var size = tabButtonRects[i].sizeDelta;
                size.y = 128.0f;
                tabButtonRects[i].sizeDelta = size;
                tabButtonImages[i].color = myColor.GetColor(197, 214, 226, 255);
            }
            else
            {
                var size = tabButtonRects[i].sizeDelta;
                size.y = 118.0f;
                tabButtonRects[i].sizeDelta = size;
                tabButtonImages[i].color = myColor.GetColor(166, 190, 204, 255);
            }
        }

		prevSelectedNum = num;
	}

    public void Refresh()
    {
        shipSlotManger.Refresh();
    }
}
