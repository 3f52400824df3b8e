/*
 * Lets one pointer drag a bottom menu panel vertically and, on release, decides whether the menu
 * opens or closes. Pointer down captures the pointer and greys the handle. Dragging moves the
 * panel by the pointer's vertical delta. Pointer up compares the release point with a fraction of
 * the panel height, hands the result to UI_MainUpgradeMenu and resets the drag state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_DownMenuDrag : MonoBehaviour, 
    IPointerDownHandler, IDragHandler, IPointerUpHandler {
    [SerializeField] Image myImage;

    [SerializeField] RectTransform pivotTrans;
    [SerializeField] RectTransform downMenuTrans;
    [SerializeField] UI_MainUpgradeMenu menu;

    Vector2 lastPos;

    /// <summary>
    /// -99 marks that no pointer is tracked; other pointers are ignored until this one is released.
    /// </summary>
    int pointerId = -99;
    Camera myUiCamera;

    public bool isOpen;

    // 한번도 드래그 안한 클릭이면, true가 조건 그 외 상황엔 false
    bool isNotIntoDrag = true;

    private void Awake()
    {
        myUiCamera = GetComponentInParent<Camera>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (pointerId != -99) return;
        pointerId = eventData.pointerId;
        if(isOpen)
        {
            menu.SetPanelActive(true);
        }
        myImage.color = Color.gray;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (pointerId != eventData.pointerId) return;

        Vector2 nowPos = GetLocalPos(eventData.position);

        Vector3 aPos = downMenuTrans.anchoredPosition3D;
        // The panel moves by the frame's vertical delta, kept between 0 and the panel's own
        // height.
        aPos.y = Mathf.Clamp(downMenuTrans.anchoredPosition.y + eventData.delta.y, 0, downMenuTrans.sizeDelta.y);
        isNotIntoDrag = false;
        
        lastPos = nowPos;
        downMenuTrans.anchoredPosition3D = aPos;
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerId != eventData.pointerId) return;

        Vector2 localPos = GetLocalPos(eventData.position);

        if(isOpen)
        {
            // Release height is local to pivotTrans: with a panel 1000 high, an open menu stays
            // open above 450 and a closed one opens only above 600.
            if(localPos.y > downMenuTrans.sizeDelta.y * 0.45f)
            {
                menu.Open();
            }
            else
            {
                menu.JustCloseMove();
            }
        }
        else
        {
            if (localPos.y > downMenuTrans.sizeDelta.y * 0.6f)
            {
                menu.JustOpenMove();
            }
            else
            {
                menu.Close();
            }
        }

        // A plain tap with no drag overrides the choice above, reapplying Open or Close as isOpen
        // says.
        if(isNotIntoDrag)
        {
            if (isOpen)
            {
                menu.Open();
            }
            else
            {
                menu.Close();
            }
        }
        myImage.color = Color.white;

        pointerId = -99;
        lastPos = Vector2.zero;
        isNotIntoDrag = true;
    }

    Vector2 GetLocalPos(Vector2 screenPos)
    {
        Vector2 resultPos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(pivotTrans, screenPos, myUiCamera, out resultPos))
        {
            return resultPos;
        }

        return Vector2.zero;
    }
}
