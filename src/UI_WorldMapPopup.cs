/*
 * Fills and drives the world-map popup for one island. SetData shows its rewards, rotated icon,
 * name, enemy level range and destination state, and for cleared islands the diamond price of
 * instant travel. TeleportPrice grows with the ship's distance to the island's dock, scaled per
 * world. The buttons then teleport there for diamonds or set or cancel it as the ship's
 * destination. Each button closes the popup, and the destination buttons also save player data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_WorldMapPopup : MonoBehaviour
{
    [SerializeField] Image islandImage;
    [SerializeField] Image dockImage;

    /// <summary> 적 도크 </summary>
    [SerializeField] Sprite dockEnemy;
    /// <summary> 플레이어 도크 </summary>
    [SerializeField] Sprite dockPlayer;

    /// <summary> 갯수 유지를 위해 트랜스폼 회전에 영향을 받지 않게하고, 트랜스폼을 담음 </summary>
    [SerializeField] RectTransform islandDockRecttransform;

    [SerializeField] Text islandNameText;
    [SerializeField] Text islandLevelText;
    /// <summary> 섬까지 거리 </summary>
    [SerializeField] Text distanceText;

    [SerializeField] IslandRewardGrid rewardGrid;

    [SerializeField] GameObject setDestinationObj;
    [SerializeField] GameObject cancelDestinationObj;

    [SerializeField] GameObject teleportBtnObj;
    [SerializeField] GameObject teleportCantObj;

    /// <summary> 즉발버튼에 필요한 다이아 표시 </summary>
    [SerializeField] Text[] teleportPriceText;

    /// <summary>
    /// Set by SetData; TeleportPrice and every button handler read it, so SetData must run before
    /// them.
    /// </summary>
    IslandStatus selectedIsland;

    List<GameObject> rewardSlotList = new List<GameObject>();

    int TeleportPrice
    {
        get
        {
            Island nowIsland = GameManager.Instance.worldManager.GetIslandData(selectedIsland.islandId);
            int defaultPrice = 3;
            int extraPrice = 2;
            float defaultDistance = 300;

            // Straight-line distance from the player ship to the island's dock, read at each call,
            // so the price follows the ship's current position.
            Vector3 dis = GameManager.Instance.playerShip.transform.position - nowIsland.myDock.transform.position;
            float nowDistance = dis.magnitude;

            // World numbers outside 1 to 6 keep the 300 set above.
            switch (GameManager.Instance.worldManager.selectedWorldData.worldNum)
            {
                case 1:
                    defaultDistance = 300;
                    break;
                case 2:
                    defaultDistance = 400;
                    break;
                case 3:
                    defaultDistance = 500;
                    break;
                case 4:
                    defaultDistance = 550;
                    break;
                case 5:
                    defaultDistance = 600;
                    break;
                case 6:
                    defaultDistance = 600;
                    break;
            }

            // Two diamonds per default distance, rounded down, plus three: in world 2 (400) at
            // 1000 units it is (int)(2 * 2.5) + 3 = 8, and at 100 units (int)0.5 + 3 = 3.
            int total = (int)(extraPrice * (nowDistance / defaultDistance)) + defaultPrice;

            return total;
        }
    }

    /// <summary> 즉발 버튼 </summary>
    public void TelePort()
    {
        Island island = GameManager.Instance.worldManager.GetIslandData(selectedIsland.islandId);

        int price = TeleportPrice;
        // With too few diamonds it returns with no feedback and no charge.
        if (price > PlayerInfo.Instance.myData.diamond) return;


        AudioManager.Instance.PlaySFX("use_diamond");

        // InIsland runs in the fade callback; the diamond charge, popup close and map hide below
        // happen right away.
        UI_Manager.Instance.BlackScreenOn(0.8f, () =>
        {
            GameManager.Instance.InIsland(island.myDock);
        }
        , true);

        PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -price);

        GetComponent<PopupAction>().Close();
        UI_Manager.Instance.WorldMapSetActive(false);

        GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "섬 즉시이동", "섬 즉시이동", 1);
    }


    public void SetData(IslandStatus status, Vector3 dockPos)
    {
        for (int i = 0; i < rewardSlotList.Count; i++)
        {
            Destroy(rewardSlotList[i]);
        }
        rewardSlotList.Clear();

        selectedIsland = status;

        // 보상
        rewardGrid.SetRewardData(selectedIsland);

        // 섬그림 아이콘
        IslandData data = IslandDataManager.Instance.GetIslandData(selectedIsland.islandType);
        islandImage.sprite = data.minimapIcon;
        // The island's y rotation in world space becomes a negated z rotation on the flat map
        // image.
        islandImage.transform.rotation = Quaternion.Euler(0, 0, (-selectedIsland.islandRotation.eulerAngles.y));
        islandImage.SetNativeSize();

        // 도크 체크
        Island island = GameManager.Instance.worldManager.GetIslandData(selectedIsland.islandId);

        islandDockRecttransform.anchoredPosition = dockPos;

        // 즉시 도착
        if (PlayerInfo.Instance.GetIsClearIsland(selectedIsland.islandId))
        {
            // Teleport is offered for a cleared island unless it is the selected island and the
            // player is already in an island.
            if ((int)PlayerInfo.Instance.myData.selectedIslandId != selectedIsland.islandId || !GameManager.Instance.IsInIsland)
            {
                teleportBtnObj.SetActive(true);
                teleportCantObj.SetActive(false);

                int price = TeleportPrice;
                foreach (Text t in teleportPriceText)
                {
                    t.text = price.ToString();
                }
            }
            else
            {
                teleportBtnObj.SetActive(false);
                teleportCantObj.SetActive(true);
            }
        }
        else
        {
            teleportBtnObj.SetActive(false);
            teleportCantObj.SetActive(true);
        }

        // 섬이름
        if (selectedIsland.nameText.Equals(""))
        {
            islandNameText.text = "Island " + selectedIsland.islandId;
        }
        else
        {
            islandNameText.text = selectedIsland.nameText;
        }

        // 섬레벨
        int min = EnemySpawnManager.Instance.islandSheet.dataArray[selectedIsland.islandId].Enemylevelmin;
        int max = EnemySpawnManager.Instance.islandSheet.dataArray[selectedIsland.islandId].Enemylevelmax;
        // min and max come from the island sheet row whose index equals the island id.
        islandLevelText.text = string.Format("Lv.{0}-{1}", min, max);

        // 선택 체크
        if (PlayerInfo.Instance.myData.destinationIslandId == island.status.islandId)
        {
            // Shows the cancel button when this island is already the saved destination.
            cancelDestinationObj.SetActive(true);
            setDestinationObj.SetActive(false);
        }
        else
        {
            cancelDestinationObj.SetActive(false);
            setDestinationObj.SetActive(true);
        }
    }

    public void SetDestination()
    {
        Island island = GameManager.Instance.worldManager.GetIslandData(selectedIsland.islandId);
        GameManager.Instance.playerShipController.SetDestination(island);
        // The id is stored before saving, so SetData shows the cancel button on the next open.
        PlayerInfo.Instance.myData.destinationIslandId = island.status.islandId;
        GameManager.Instance.worldManager.RefreshDestination(island);

        GetComponent<PopupAction>().Close();

        cancelDestinationObj.SetActive(true);
        setDestinationObj.SetActive(false);

        PlayerInfo.Instance.SaveData();
    }

    public void CancelDestination()
    {
        // -1 marks no destination; the buttons are not swapped here, and SetData sets them from
        // this id on the next open.
        PlayerInfo.Instance.myData.destinationIslandId = -1;
        GameManager.Instance.playerShipController.SetDestination(null);
        GameManager.Instance.worldManager.RefreshDestination(null);

        GetComponent<PopupAction>().Close();

        PlayerInfo.Instance.SaveData();
    }
}
