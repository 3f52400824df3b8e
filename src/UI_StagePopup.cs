/*
 * Sets up the stage map for a world, with a ship marker that moves to stage positions. On Start it
 * spawns the panel prefab for world 0 under panelPivot and wires each stage button to StageSelect.
 * It then marks a random stage as cleared and stores it as the best stage. StageSelect moves the
 * marker only to stages whose id is below that best.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_StagePopup : MonoBehaviour
{
    [SerializeField] private GameObject[] stagePanelSrcs = null;
    [SerializeField] private Transform panelPivot = null;
    [SerializeField] private RectTransform shipImageRectTransform = null;

    private UI_StagePanel selectedStagePanel;
    private int selectedWorldNum;
    private int selectedStageNum;

    /// <summary>
    /// World 2 with stage 3 gives id 23.
    /// </summary>
    public int SelectStage => selectedWorldNum * 10 + selectedStageNum;
    
    private void Start()
    {
        SetStage(0);
    }

    private void SetStage(int slotNum)
    {
        selectedWorldNum = slotNum;
        // selectedWorldNum keeps the value from before clamping.
        slotNum = Mathf.Clamp(slotNum, 0, stagePanelSrcs.Length);
            
        GameObject obj = Instantiate(stagePanelSrcs[slotNum], panelPivot);
        selectedStagePanel = obj.GetComponent<UI_StagePanel>();
        
        // The marker is moved to the last sibling so it draws above the panel just spawned.
        shipImageRectTransform.SetAsLastSibling();
        
        ButtonInit();
        int clearStage = Random.Range(0, selectedStagePanel.shipsPosition.Length);
        selectedStagePanel.ClearStage(clearStage); // 클리어
        
        // Written before StageSelect, so that call checks against the stage just cleared.
        PlayerInfo.Instance.myData.myBestStage = clearStage;
        StageSelect(clearStage-1);
    }
    
    public void ButtonInit()
    {
        Button[] buttons = selectedStagePanel.stageButtons;
        for (int index = 0; index < buttons.Length; index++)
        {
            // A fresh copy for each pass, so each listener captures its own stage index, not the
            // final loop value.
            int i = index;
            buttons[index].onClick.RemoveAllListeners();
            buttons[index].onClick.AddListener(() =>
            {
                StageSelect(i);
            });
        }
    }

    public void StageSelect(int num)
    {
        // The id world * 10 + num must be below myBestStage: with best 5 in world 0, stages 0 to 4
        // can be picked.
        if (selectedWorldNum * 10 + num >= PlayerInfo.Instance.myData.myBestStage)
        {
            Debug.Log("아직 도달하지 않은 스테이지 입니다.");
            return;
        }
        
        num = Mathf.Clamp(num, 0, selectedStagePanel.shipsPosition.Length);
        UI_StageShipPos pos = selectedStagePanel.shipsPosition[num];
        
        shipImageRectTransform.position = pos.transform.position;
    }
}
