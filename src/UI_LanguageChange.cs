/*
 * Builds a language list from the LanguageManager fonts and shows or hides it with a fade. Awake
 * creates one listSrc copy per font entry under verticalUI, lays the copies out, labels the
 * current-language slot and hides the list. Toggle flips isActive and fades the canvas group in or
 * out over 0.25 seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UI_LanguageChange : MonoBehaviour
{
    private bool isActive;

    [SerializeField]
    private CanvasGroup scrollCanvas;
    [SerializeField]
    private UI_LayoutHorizontal verticalUI;

    [SerializeField]
    private Transform contentPivot;

    [SerializeField]
    private GameObject listSrc;

    [SerializeField]
    private UI_LanguageSlot nowSelectedLanguage;
    private void Awake()
    {
        foreach (LanguageManager.Fonts f in LanguageManager.Instance.fonts)
        {
            GameObject obj = Object.Instantiate(listSrc, verticalUI.transform);
            obj.GetComponent<UI_LanguageSlot>().SetSystemLanguage(f.lang);
        }
        scrollCanvas.alpha = 0;
        verticalUI.Refresh();

        nowSelectedLanguage.SetSystemLanguage(LanguageManager.Instance.language);

        scrollCanvas.gameObject.SetActive(false);
    }

    public void Toggle()
    {
        isActive = !isActive;

        if(isActive)
        {
            // Kills any running fade first, so a quick second toggle cannot let an earlier
            // fade-out finish and deactivate the list after it was shown again.
            scrollCanvas.DOKill(false);

            scrollCanvas.gameObject.SetActive(true);
            // SetUpdate(true) runs the fade on unscaled time, so it still plays when timeScale is
            // 0.
            scrollCanvas.DOFade(1f, 0.25f).SetUpdate(true);
        }
        else
        {
            scrollCanvas.DOKill(false);
            scrollCanvas.DOFade(0f, 0.25f).SetUpdate(true).OnComplete(() => {

                scrollCanvas.gameObject.SetActive(false);
            });
        }
    }
}
