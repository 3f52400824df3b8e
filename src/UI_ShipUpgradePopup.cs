/*
 * Switches tab panels by index, showing the chosen panel, hiding the rest and tinting the tab
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_ShipUpgradePopup : MonoBehaviour
{
    [SerializeField]
    private Button[] tabBtns;
    [SerializeField]
    private CanvasGroup[] canvasGroups;
    private int selectNum = 0;

    public void OpenPanel(int num)
    {
        // selectNum starts at 0, so OpenPanel(0) does nothing until another tab has been opened.
        if(selectNum == num)
            return;

        foreach(var panel in canvasGroups)
        {
            if(panel.gameObject.activeSelf)
                panel.gameObject.SetActive(false);
        }

        canvasGroups[num].gameObject.SetActive(true);

        tabBtns[selectNum].targetGraphic.color = Color.gray;
        tabBtns[num].targetGraphic.color = Color.white;

        selectNum = num;
    }
}
