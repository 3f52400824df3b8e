/*
 * A popup that lists an island's rewards, scales in on enable and scales out on Close. When the
 * close tween finishes, it restores Time.timeScale to 1 and hides itself. Its tweens use
 * SetUpdate(true), so they run on unscaled time even while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class UI_IslandRewardPopup : MonoBehaviour
{
    [SerializeField] private Transform popupTrans;
    [SerializeField] private IslandRewardGrid rewardGrid;
    public IslandRewardGrid RewardGrid { get { return rewardGrid; } }

    [SerializeField] Text islandNameText;

    bool closeClick;
    private void OnEnable()
    {
        popupTrans.localScale = Vector3.one * 0.4f;
        popupTrans.DOScale(1f, 0.4f).SetUpdate(true).SetEase(Ease.OutCubic);
        // Reset on every enable so a reopened popup can be closed again.
        closeClick = false;
    }

    public void SetIslandData(IslandStatus status)
    {
        rewardGrid.SetRewardData(status, true);

        // An empty island name falls back to "Island " plus the island id.
        if (status.nameText.Equals(""))
        {
            islandNameText.text = "Island " + status.islandId;
        }
        else
        {
            islandNameText.text = status.nameText;
        }
    }

    public void SetTitle(string title)
    {
        islandNameText.text = title;
    }

    public void Close()
    {
        // Ignores further presses while the closing tween is running.
        if (closeClick)
            return;

        closeClick = true;

        if(rewardGrid.number > 2)
        {
            UI_Manager.Instance.ui_storeGetRewardBox.Refresh();
        }
        popupTrans.DOScale(0.4f, 0.3f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => 
        {
            Time.timeScale = 1;
            gameObject.SetActive(false);
        });
    }
}
