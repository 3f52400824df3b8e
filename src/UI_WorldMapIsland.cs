using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marker for one island on the world map; SetData must run before the marker is used, since
/// OnEnable and OpenPopup read island.
/// </summary>
public class UI_WorldMapIsland : MonoBehaviour
{
    /// <summary> 섬 데이터 </summary>
    [HideInInspector]
    public Island island;

    // 참조용
    [SerializeField] Button myButton;
    RectTransform myButtonRect;

    /// <summary> 세로 크기를 유지하기 위해, 뒤집어야하는 회전축 </summary>
    [HideInInspector]
    public Transform targetScalePivot;

    [SerializeField] Image speechImage;  // 十자가 들어있는 말풍선
    [SerializeField] RawImage flagImage; // 국기
    [SerializeField] Text islandName;    // 섬이름

    /// <summary> 하이에나 도크 </summary>
    [SerializeField] Sprite redDockSprite;

    /// <summary> 새로 교체중인 도크 </summary>
    [SerializeField] Sprite greenDockSprite;

    public Button myBtn;


    /// <summary> 시작 크기 </summary>
    float startScale;
    /// <summary> 바로 전 프레임의 크기 </summary>
    float prevScale;


    void Awake()
    {
        myButtonRect = myButton.GetComponent<RectTransform>();
    }
    /// <summary>
    /// Fills the marker from island data and registers it in the world map dictionary; a second
    /// call for the same islandId keeps the first registered marker.
    /// </summary>
    public void SetData(Island data)
    {
        island = data;

        myButton.gameObject.SetActive(true);
        if (myButtonRect == null)
        {
            myButtonRect = myButton.GetComponent<RectTransform>();
        }

        islandName.gameObject.SetActive(true);
        // An empty name falls back to "Island " plus the id, e.g. id 7 shows "Island 7".
        if (data.status.nameText.Equals(""))
        {
            islandName.text = "Island " + data.status.islandId;
        }
        else
        {
            islandName.text = data.status.nameText;
        }
        // The label is moved to the parent to be placed in the map's plane with no rotation, then
        // moved back under this marker.
        islandName.transform.parent = transform.parent;
        islandName.transform.localRotation = Quaternion.identity;
        Vector2 p = new Vector2(data.status.islandPosition.x, data.status.islandPosition.z);
        // Map position uses world x and z; the label sits 170 units below the island, e.g. island
        // (100, 0, 50) gives (100, -120).
        islandName.rectTransform.anchoredPosition = p + new Vector2(0, -170);
        islandName.rectTransform.parent = transform;
        islandName.transform.localScale = Vector3.one;

        // The last Image found under this object is taken as the dock icon, so the child order
        // decides which image changes. Inactive ones are included: this runs while the world map
        // is hidden (world generation, island clears), where the plain call finds no image at all.
        Image[] all = GetComponentsInChildren<Image>(true);

        myBtn.enabled = true;

        if (PlayerInfo.Instance.GetIsClearIsland(island.status.islandId))
        {
            speechImage.gameObject.SetActive(true);

            // 국기 텍스쳐 변경
            flagImage.color = Color.white;
            FlagInfo info;
            if (FlagManager.Instance.GetFlagInfo((int)PlayerInfo.Instance.myData.selectedFlagId, out info))
            {
                flagImage.texture = info.flagTexture;
            }

            // A dock number of -1 means no dock was chosen, and the dock sprite is left as is.
            if (island.status.selectedDockNumber != -1)
            {
                all[all.Length - 1].sprite = greenDockSprite;
            }
        }
        else// 클리어를 못했을 떄
        {
            if (island.status.selectedDockNumber != -1)
            {
                all[all.Length - 1].sprite = redDockSprite;
            }

            speechImage.gameObject.SetActive(false);
        }

        if (!UI_Manager.Instance.ui_worldMap.islandWorldmapDic.ContainsKey(island.status.islandId))
            UI_Manager.Instance.ui_worldMap.islandWorldmapDic.Add(island.status.islandId, this);
    }
    private void OnEnable()
    {
        if (island != null)
        {
            // 클리어를 showIslandClearcount 만큼 했으면 미니맵에 주인이 생김.
            if (PlayerInfo.Instance.GetIsClearIsland(island.status.islandId))
            {
                speechImage.color = Color.white;
                flagImage.color = Color.white;
                FlagInfo info;
                if (FlagManager.Instance.GetFlagInfo((int)PlayerInfo.Instance.myData.selectedFlagId, out info))
                {
                    flagImage.texture = info.flagTexture;
                }
            }

            myBtn.enabled = true;

            islandName.gameObject.SetActive(true);
        }
        else // 생성된지 얼마 안됨.
        {
            myBtn.enabled = false;

            islandName.gameObject.SetActive(false);
        }

        // The button is moved only after the frame ends, once the layout has settled.
        StartCoroutine(WaitEndFrame());
    }
    public void OpenPopup()
    {
        Image[] all = GetComponentsInChildren<Image>();
        UI_Manager.Instance.ui_worldMap.IslandDataPopupOn(island.status, all[all.Length - 1].rectTransform.anchoredPosition);
    }
    IEnumerator WaitEndFrame()
    {
        yield return new WaitForEndOfFrame();
        // The button is taken out to the parent and put last so it draws above the markers, placed
        // 130 units above the dock on the map.
        if (myButton.gameObject.activeSelf)
        {
            myButton.transform.SetParent(this.transform.parent);
            myButton.transform.SetAsLastSibling();
            myButton.transform.localRotation = Quaternion.identity;
            Vector3 pos = island.myDock.transform.position;
            myButtonRect.anchoredPosition = new Vector2(pos.x, pos.z + 130);
        }
    }
    /// <summary>
    /// The button has been moved out of this object's hierarchy, so it has to be destroyed on its
    /// own.
    /// </summary>
    void OnDestroy()
    {

        if (myButton != null)
        {
            Destroy(myButton.gameObject);
        }
    }
    // Use this for initialization

    void Start()
    {
        if (island != null)
        {
            startScale = myButtonRect.localScale.x;
        }
    }
}
