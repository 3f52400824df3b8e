/*
 * Toggles an info panel in and out with a scale, slide and fade tween. On enable, it shows the
 * cleared-island count and dims one of four canvas groups, depending on which ConstValue threshold
 * range that count falls in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_LimitShipBtn : MonoBehaviour
{
    [SerializeField]
    private RectTransform infoPanel;

    [SerializeField]
    private CanvasGroup infoPanelGroup;
    [SerializeField]
    private CanvasGroup[] canvasGroups;
    [SerializeField]
    private Text myText;

    private bool isActive;

    public void Toggle()
    {
        isActive = !isActive;

        if (isActive)
        {
            // Running tweens are killed first, so a close still in progress never reaches its
            // OnComplete and cannot deactivate the panel that is now opening.
            infoPanelGroup.DOKill();
            infoPanel.DOKill();

            infoPanel.gameObject.SetActive(true);
            infoPanel.DOScale(1f, 0.3f);
            infoPanel.DOAnchorPosY(280, 0.3f);
            infoPanelGroup.DOFade(1f, 0.3f);
        }
        else
        {
            infoPanelGroup.DOKill();
            infoPanel.DOKill();

            infoPanel.DOAnchorPosY(0, 0.3f);
            infoPanel.DOScale(0, 0.3f);
            // The panel is deactivated only after the fade ends, so it stays visible while it
            // shrinks and slides back.
            infoPanelGroup.DOFade(0, 0.3f)
                .OnComplete(() =>
            {
                infoPanel.gameObject.SetActive(false);
            });
        }
    }

    private void AutoDisable()
    {
    }

    private void OnEnable()
    {
        myText.text = PlayerInfo.Instance.ClearIslandCount.ToString();
        foreach (var item in canvasGroups)
        {
            item.alpha = 1;
        }
        // 클리어한 섬 개수입니다.
        int clearCount = PlayerInfo.Instance.ClearIslandCount;

        // Every group was reset to full alpha above, so at most one is dimmed. Below
        // island_clear_4 none is dimmed, and any count at or above island_clear_7 dims the fourth
        // group.
        if (clearCount >= ConstValue.island_clear_4 && clearCount < ConstValue.island_clear_5)
            canvasGroups[0].alpha = 0.4f;
        else if (clearCount >= ConstValue.island_clear_5 && clearCount < ConstValue.island_clear_6)
            canvasGroups[1].alpha = 0.4f;
        else if (clearCount >= ConstValue.island_clear_6 && clearCount < ConstValue.island_clear_7)
            canvasGroups[2].alpha = 0.4f;
        else if (clearCount >= ConstValue.island_clear_7)
            canvasGroups[3].alpha = 0.4f;
    }
}
