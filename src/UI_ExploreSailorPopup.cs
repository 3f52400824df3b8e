/*
 * Shows a popup that sends one sailor on an expedition. SetSailor must be called first to hold the
 * sailor and show its name. GoExplore then rolls a grade and a duration, records them on the
 * sailor, starts a cooldown, saves and closes. The open and close tweens run on unscaled time, so
 * they still play while the game's time scale is slowed or zero.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UI_ExploreSailorPopup : MonoBehaviour
{
    [SerializeField]
    private Transform panelTrans;
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField] private Image iconImage;
    [SerializeField]
    private Text sailorName;
    [SerializeField]
    private Text sailorContent;

    private MySailorInventory selectedSailor;

    /// <summary>
    /// Each opening starts again from transparent and 60% scale, undoing the end state that Close
    /// leaves behind.
    /// </summary>
    private void OnEnable()
    {
        canvasGroup.alpha = 0.0f;
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true);
        panelTrans.localScale = Vector3.one * 0.6f;
        panelTrans.DOScale(1, 0.4f).SetUpdate(true);
    }

    public void SetSailor(MySailorInventory sailor)
    {
        selectedSailor = sailor;
        sailorName.text = selectedSailor.baseData.defaultName;
    }

    public void GoExplore()
    {
        selectedSailor.status = ESailorStatus.Explore;

        // 5성 1%, 4성 5%, 3성 10%, 2성 30%, 1성 54%
        float rate = Random.Range(0.0f, 100.0f);

        // Start and end ticks come from separate DateTime.Now reads, so the cooldown length taken
        // from their difference can run a few ticks past the nominal duration before the int cast
        // truncates it, e.g. 21600 seconds for six hours.
        selectedSailor.exploreStartTick = DateTime.Now.Ticks;

        // The roll is tested against cumulative thresholds 1, 6, 16 and 46. A roll of 12.3 fails
        // the first two tests and gets grade 3 with a six-hour end time.
        if (rate <= 1.0f)
        {
            selectedSailor.exploreGrade = 5;
            selectedSailor.exploreEndTick = DateTime.Now.AddDays(1).Ticks;
        }
        else if (rate <= 6.0f)
        {
            selectedSailor.exploreGrade = 4;
            selectedSailor.exploreEndTick = DateTime.Now.AddHours(12).Ticks;
        }
        else if (rate <= 16.0f)
        {
            selectedSailor.exploreGrade = 3;
            selectedSailor.exploreEndTick = DateTime.Now.AddHours(6).Ticks;
        }
        else if (rate <= 46.0f)
        {
            selectedSailor.exploreGrade = 2;
            selectedSailor.exploreEndTick = DateTime.Now.AddHours(2).Ticks;
        }
        else
        {
            selectedSailor.exploreGrade = 1;
            selectedSailor.exploreEndTick = DateTime.Now.AddMinutes(30).Ticks;
        }

        // The cooldown is the explore manager's timer for this sailor; it and the sailor's state
        // are saved, so the expedition resumes after a restart.
        CoolTimeManager.AddCooltimeSecondFromNow(string.Format("SailorExplore_{0}", selectedSailor.sailorType), (int)TimeSpan.FromTicks(selectedSailor.exploreEndTick - selectedSailor.exploreStartTick).TotalSeconds);
        MyInventoryDataManager.Instance.SaveData();
        UI_ExploreManager.Instance.RefreshExplore();

        Close();
    }

    public void Close()
    {
        // Runs on every close, whether or not an expedition was started.
        UI_Manager.Instance.ui_mainGame.ui_popupCrewShip.Refresh();
        // The fade waits 0.2 s, then runs for 0.2 s, so it ends together with the 0.4 s
        // scale-down; the object is deactivated only when the fade completes.
        canvasGroup.DOFade(0, 0.2f).SetDelay(0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });


        panelTrans.DOScale(0.6f, 0.4f).SetUpdate(true);
    }
}
