/*
 * Runs a popup for one sailor that steps through panels: check, box, reward and a roulette
 * reachable from reward and back. OnEnable resets every panel and spin control, and each button
 * handler turns one panel off and the next one on. SetCrewData must run before Get, which sets the
 * sailor to OnCall, saves, refreshes the crew list and closes. All tweens use SetUpdate(true), so
 * they run on unscaled time and still play when Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_ExploreCheckPopupManager : MonoBehaviour
{
    [Header("check it !")]
    [SerializeField] Image rewardBoxImage;
    [SerializeField] Image crewImage;

    [SerializeField] Text crewTypeText;
    [SerializeField] Text crewName;

    [Header("box")]
    [SerializeField] Image rewardBoxImage2;
    
    [Header("reward")]
    [SerializeField] Text rewardItemNameText;
    [SerializeField] Text rewardItemContentText;

    [Header("roulette")]
    [SerializeField] Transform rouletteTrans;

    [SerializeField] GameObject[] rouletteInactives;
    [SerializeField] CanvasGroup[] spinCanvas;
    [SerializeField] Button[] spinButton;
    [SerializeField] GameObject spinBtnObj;
    [SerializeField] GameObject getBtnObj;
    [SerializeField] GameObject againBtnObj;

    [Header("etc")]
    [SerializeField] Image blackBgImage;

    [Header("panels")]
    [SerializeField] GameObject panelCheck;
    [SerializeField] GameObject panelBox;
    [SerializeField] GameObject panelReward;
    [SerializeField] GameObject panelRoulette;

    [Header("my")]
    [SerializeField] CanvasGroup myCanvasGroup;
    [SerializeField] Transform panelsTrans;

    private MySailorInventory selectedSailorData;

    void OnEnable()
    {
        // Each opening starts at the check panel, wherever the previous session ended.
        panelCheck.SetActive(true);
        panelBox.SetActive(false);
        panelReward.SetActive(false);
        panelRoulette.SetActive(false);

        myCanvasGroup.alpha = 0f; 
        myCanvasGroup.DOFade(1, 0.2f).SetUpdate(true);

        // The panels grow from 0.6 to full size over 0.4 s while the group fades in over 0.2 s.
        panelsTrans.localScale = Vector3.one * 0.6f;
        panelsTrans.DOScale(1, 0.4f).SetUpdate(true);

        // Undoes what Spin disabled or dimmed, so a reopened popup can spin again.
        foreach (var canvas in spinCanvas)
        {
            canvas.alpha = 1;
        }

        foreach (var btn in spinButton)
        {
            btn.enabled = true;
        }

        foreach (var inActive in rouletteInactives)
        {
            inActive.SetActive(true);
        }
        
        spinBtnObj.SetActive(true);
        getBtnObj.SetActive(false);
        againBtnObj.SetActive(false);
    }

    public void SetCrewData(MySailorInventory data)
    {
        selectedSailorData = data;
        crewName.text = data.baseData.defaultName;
    }

    public void Close()
    {
        // The fade waits 0.2 s and lasts 0.2 s, so it ends together with the 0.4 s shrink before
        // the object is deactivated.
        panelsTrans.DOScale(0.6f, 0.4f).SetUpdate(true);

        myCanvasGroup.DOFade(0, 0.2f).SetUpdate(true).SetDelay(0.2f)
            .OnComplete(() => gameObject.SetActive(false));
    }

    public void CheckIt()
    {
        panelCheck.SetActive(false);
        panelBox.SetActive(true);
    }

    public void BoxOpen()
    {
        panelBox.SetActive(false);
        panelReward.SetActive(true);
    }

    public void Roulette()
    {
        panelReward.SetActive(false);
        panelRoulette.SetActive(true);
    }

    public void RouletteBack()
    {
        panelRoulette.SetActive(false);
        panelReward.SetActive(true);
    }

    public void Spin()
    {
        // Locks the roulette while it turns: its extra objects are hidden and the spin buttons are
        // disabled and dimmed to half alpha.
        foreach (var inActive in rouletteInactives)
        {
            inActive.SetActive(false);
        }

        foreach (var btn in spinButton)
        {
            btn.enabled = false;
        }

        foreach (var canvas in spinCanvas)
        {
            canvas.alpha = 0.5f;
        }

        // Targets 360*5+60 = 1860 degrees on z over 5 s; FastBeyond360 keeps the five full turns
        // instead of taking the shortest path to 60, and OutCirc slows the wheel toward the end.
        rouletteTrans.DORotate(new Vector3(0, 0, 360*5+60), 5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                foreach (var btn in spinButton)
                {
                    btn.enabled = true;
                }

                foreach (var canvas in spinCanvas)
                {
                    canvas.alpha = 1f;
                }

                // After the spin, only the get and again buttons are offered.
                spinBtnObj.SetActive(false);
                getBtnObj.SetActive(true);
                againBtnObj.SetActive(true);
            });
    }

    public void Get()
    {
        // Needs SetCrewData to have run first; the sailor goes to OnCall with both exploration
        // ticks cleared before the save.
        selectedSailorData.status = ESailorStatus.OnCall;
        selectedSailorData.exploreEndTick = 0;
        selectedSailorData.exploreStartTick = 0;
        // The finished timer is dropped so it stops firing and the sailor can explore again.
        UI_ExploreManager.Instance.coolTimeData.Remove(selectedSailorData.sailorType);
        MyInventoryDataManager.Instance.SaveData();

        // Refreshing after the save shows the crew list with the sailor's new status.
        UI_Manager.Instance.ui_mainGame.ui_popupCrewShip.Refresh();

        Close();
    }
}
