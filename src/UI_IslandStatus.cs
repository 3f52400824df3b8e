/*
 * Shows the status of one island: a display name, the remaining and total enemy counts, and a
 * reward preview made of a formatted gold amount plus either a diamond or a crew icon. SetIsland
 * fills all of this from the island's status and from the IslandSheetData row at the island's id.
 * It also stores the island and the summed enemy total, so RefreshLeftEnemyCount can later redraw
 * only the count. Each time the object is enabled, the reward popup reappears and then fades out,
 * and the chest panel is closed if it is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class UI_IslandStatus : MonoBehaviour
{
    [SerializeField]
    private Image icon;             // 아이콘. 종류 별로 다르게.
    [SerializeField]
    private Text islandNameText;
    [SerializeField]
    private Text leftCountText;

    private Island selectedIsland;

    /// <summary>
    /// Total enemies the island spawns. SetIsland sums it, and RefreshLeftEnemyCount reuses it.
    /// </summary>
    private int enemyMaxCount;

    // 보상 보여주기

    [SerializeField]
    private CanvasGroup rewardPopCanvas;
    [SerializeField]
    private Text rewardPriceText;
    [SerializeField]
    private Image otherRewardImage;
    [SerializeField]
    private Sprite diaSprite;
    [SerializeField]
    private Sprite crewSprite;

    private IslandSheetData sheetData;
    private void Awake()
    {
        // The asset is loaded lazily from Resources. SetIsland repeats the same check, so the data
        // is there whichever runs first.
        if (sheetData == null)
            sheetData = Resources.Load<IslandSheetData>("Data/IslandSheetData");
    }


    private void OnEnable()
    {

        rewardPopCanvas.gameObject.SetActive(true);
        // Killing the previous fade first stops an older OnComplete from hiding the popup while it
        // is being shown again. The popup then stays fully visible for 5 seconds, fades over 3
        // seconds and is deactivated.
        rewardPopCanvas.DOKill();
        rewardPopCanvas.alpha = 1;
        rewardPopCanvas
            .DOFade(0, 3)
            .SetDelay(5)
            .OnComplete(
                () => { rewardPopCanvas.gameObject.SetActive(false); }
            );

        if (UI_Manager.Instance.ui_mainGame.ui_chestPanel.IsOpen)
            UI_Manager.Instance.ui_mainGame.ui_chestPanel.Close();
    }
    // 대상 섬을 받아다 화면에 표시한다.
    public void SetIsland(Island island)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        if (sheetData == null)
            sheetData = Resources.Load<IslandSheetData>("Data/IslandSheetData");

        selectedIsland = island;

        // An empty name falls back to "Island " plus the id; for example, id 7 shows "Island 7".
        if (selectedIsland.status.nameText.Equals(""))
            islandNameText.text = "Island " + selectedIsland.status.islandId;
        else
            islandNameText.text = selectedIsland.status.nameText;

        enemyMaxCount = 0;
        List<IslandSpawnData> spawnList = selectedIsland.status.spawnList;
        // Each spawn entry adds its count, so entries of 3 and 5 give a total of 8 and a label
        // such as "5 / 8".
        for (int i = 0; i < spawnList.Count; i++)
        {
            enemyMaxCount += spawnList[i].count;
        }

        leftCountText.text = string.Format("{0} / {1}", selectedIsland.GetCurrentEnemyCount, enemyMaxCount);

        // The sheet's data array is indexed directly by island id, so its row order has to match
        // the ids.
        IslandSheetDataData islandData = sheetData.dataArray[selectedIsland.status.islandId];

        rewardPriceText.text = Numbering.Convert(islandData.Gold);
        // A zero diamond reward means the other reward is a crew. It is tinted by whether a skill
        // crew id is set, and otherwise by crew grade; a grade outside 0 to 3 keeps whatever color
        // the image already had.
        if(islandData.Diamond == 0)
        {
            otherRewardImage.sprite = crewSprite;
            otherRewardImage.SetNativeSize();

            if(islandData.Skillcrewid != 0)
            {
                otherRewardImage.color = myColor.GetColor(196, 0, 29, 255);
            }
            else
            {
                switch (islandData.Crewgrade)
                {
                    case 0:
                        otherRewardImage.color = myColor.GetColor(255, 197, 0, 255);
                        break;
                    case 1:
                        otherRewardImage.color = Color.white;
                        break;
                    case 2:
                        otherRewardImage.color = myColor.GetColor(255, 197, 0, 255);
                        break;
                    case 3:
                        otherRewardImage.color = Color.white;
                        break;
                }
            }

        }
        else
        {
            otherRewardImage.sprite = diaSprite;
            otherRewardImage.color = Color.white;
            otherRewardImage.SetNativeSize();
        }
    }

    // 섬의 까깡 연출이 끝나면 호출해준다.
    public void RefreshLeftEnemyCount()
    {
        // Before any SetIsland call there is no island, so nothing is redrawn.
        if(selectedIsland != null)
            leftCountText.text = string.Format("{0} / {1}", selectedIsland.GetCurrentEnemyCount, enemyMaxCount);
    }
}
