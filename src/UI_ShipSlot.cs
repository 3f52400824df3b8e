using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slot for one owned ship: shows its name, level and stats and toggles the crew buttons by whether
/// a sailor is equipped.
/// </summary>
public class UI_ShipSlot : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text hpText;
    [SerializeField]
    private Text attackText;
    [SerializeField]
    private Text cannonText;
    [SerializeField]
    private Text speedText;
    [SerializeField]
    private Image sailorIcon;
    [SerializeField]
    private Image sailorRankImage;
    [SerializeField]
    private GameObject sailorBtnObj;
    [SerializeField]
    private GameObject sailorTakeBtnObj;

    /// <summary>
    /// 현재 슬롯이 정보를 가지고 있는 데이터
    /// </summary>
    public MyShipInventory myData { get; private set; }

    /// <summary>
    /// 슬롯 설정
    /// </summary>
    public void SetData(MyShipInventory data)
    {
        myData = data;
        Refresh();
    }

    /// <summary>
    /// 리플레시
    /// </summary>
    public void Refresh()
    {
        // The level comes from player data by ship type, so every slot of the same type shows the
        // same level.
        int shipLevel = PlayerInfo.Instance.GetShipLevel(myData.shipType);
        ShipBaseData baseData = ShipDataManager.Instance.GetShipBaseData(myData.shipType);
        ShipBase spawnedShip = MyInventoryDataManager.Instance.GetShipBaseData(myData);

        nameText.text = baseData.shipName;

        levelText.text = string.Format("Lv. {0}", shipLevel);

        // A ship that is not placed in the formation is not spawned, so spawnedShip is null and its
        // attack and HP are left unset.
        if(spawnedShip != null)
        {
            attackText.text = spawnedShip.Damage.ToString();
            hpText.text = spawnedShip.myHealth.HP_MAX.ToString();
        }

        // Only the first entry of equipSailerId is checked; -1 means no sailor assigned, which
        // shows the "take" button instead.
        if(myData.equipSailerId[0] != -1)
        {
            sailorTakeBtnObj.SetActive(false);
            sailorBtnObj.SetActive(true);
        }
        else
        {
            sailorTakeBtnObj.SetActive(true);
            sailorBtnObj.SetActive(false);
        }
    }

    /// <summary>
    /// 출격에 임할 디폴트 선원을 찾는 버튼
    /// </summary>
    public void FindSailor()
    {
        UI_Manager.Instance.ui_mainGame.ui_shipSelectSailorPopup.gameObject.SetActive(true);
        // The popup is activated before SelectShip so that its own OnEnable runs before it
        // receives the ship.
        UI_Manager.Instance.ui_mainGame.ui_shipSelectSailorPopup.SelectShip(myData, false);
    }
}
