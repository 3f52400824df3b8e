/*
 * A virtual joystick that turns one pointer's position inside this RectTransform into a direction
 * and a strength, clamped to a radius scaled to the canvas width. OnPointerDown claims a pointer
 * id, OnDrag and OnPointerUp ignore every other id, and Reset releases it. While a pointer is
 * held, Update and FixedUpdate pass the current control values to their delegates. SetInCircle
 * computes ControlVector, ControlNormalizeVector and ControlStrength and moves the inner circle
 * and the move handler. Two releases within 0.23 seconds fire doubleTouch, and the move_base and
 * doubletap tutorials are advanced or switched off from these touch events.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchPad : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Set in Awake; a TouchPad that wakes later replaces this reference.
    /// </summary>
    public static TouchPad Instance;

    private Canvas rootCanvas;
    [SerializeField]
    private Image outCircle;    // 인게임 UI 조이패드
    private float resultDist;   // 중심으로부터의 최대길이
    private float radius;       // 반지름
    private float realRadius;   // UI크기별 반지름 환산
    [SerializeField]
    private Transform controlUiTrans;
    [SerializeField]
    private Transform controlUiMoveHandler;
	
	/// <summary>
	/// -99 means no pointer is held; any other value is the pointerId that owns the pad.
	/// </summary>
	private int touchID = -99;

    public Vector3 ControlVector { get; private set; }
    public Vector3 ControlNormalizeVector { get; private set; }
    public float ControlStrength { get; private set; }

    public delegate void PointerAction(float strength, Vector3 normalVec, Vector3 ControlVec);
    public PointerAction successAction;// 드래그, 터치 성공 이벤트
    public PointerAction failAction;// 드래그, 터치 실패 이벤트
    public PointerAction dragAction;// 드래그 액션중에 호출되는 이벤트
    public PointerAction pointerUpAction;// 터치를 땅을때 호출되는 이벤트
    public PointerAction pointerDownAction;// 터치를 누를때 최초에 호출되는 이벤트
    public PointerAction touchingUpdateAction;// Update 주기로 갱신되는 이벤트
    public PointerAction touchingFixedUpdateAction;// FixedUpdate 주기로 갱신되는 이벤트


    public System.Action<Vector2> doubleTouch;
    private bool isDoubleTouch;
    private PointerEventData lastEventData;

    private void Awake()
    {
        Instance = this;

        rootCanvas = GetComponentInParent<Canvas>();

        ControlVector = Vector3.zero;
        ControlNormalizeVector = Vector3.zero;

        ControlStrength = 0;

        radius = 350f;
    }

    private void Start()
    {
        // Scales the 350-unit radius by the canvas width against a 1242-wide reference: a canvas
        // 621 wide gives 621 / 1242 * 350 = 175.
        realRadius = (rootCanvas.transform as RectTransform).sizeDelta.x / 1242f * radius;
    }

    public void OnPointerDown(PointerEventData eventData)   // 회색 동그라미 조이스틱
    {
        // Ignores extra fingers while one pointer owns the pad.
        if (touchID != -99) return;

        // Stored so ForceTouchUp can replay a release for this pointer.
        lastEventData = eventData;
        touchID = eventData.pointerId;

        SetInCircle(eventData.position);

        ControlVector = Vector3.zero;
        ControlNormalizeVector = Vector3.zero;
        ControlStrength = 0;

        controlUiTrans.gameObject.SetActive(true);

        // During an unfinished move_base tutorial this restarts a one-second timer, and a release
        // before it fires cancels it, so the pad has to be held for a second.
        if (!TutorialManager.Instance.IsHadTutorial("move_base") && TutorialManager.Instance.IsPlaying("move_base"))
        {
            if (IsInvoking("CheckTutorial"))
            {
                CancelInvoke("CheckTutorial");
            }
            Invoke("CheckTutorial", 1f);
        }

        if (pointerDownAction != null)
        {
            pointerDownAction.Invoke(ControlStrength, ControlNormalizeVector, ControlVector);
        }
    }
    private void DobleTouchTimeOver()
    {
        isDoubleTouch = false;
    }

    private void CheckTutorial()
    {
        if (TutorialManager.Instance.IsPlaying("move_base"))
        {
            if (!IsInvoking("MoveBaseTutorialComplete"))
            {
                // Schedules completion four seconds later unless it is already pending; releasing
                // the pad does not cancel this timer.
                Invoke("MoveBaseTutorialComplete", 4f);
            }
        }
    }

    private void MoveBaseTutorialComplete()
    {
        TutorialManager.Instance.Off();
        // GameManager generates the next tutorial box four seconds after the tutorial is switched
        // off.
        GameManager.Instance.Invoke("GenerateTutorialRootBox", 4f);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (touchID != eventData.pointerId) return;
        SetInCircle(eventData.position);

        // Points the control UI's right axis opposite the drag direction, which matches the move
        // handler placed on the negative x axis in SetInCircle and Reset.
        controlUiTrans.right = -ControlNormalizeVector;

        if (dragAction != null)
        {
            dragAction.Invoke(ControlStrength, ControlNormalizeVector, ControlVector);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (touchID != eventData.pointerId) return;

        if (pointerUpAction != null)
        {
            pointerUpAction.Invoke(ControlStrength, ControlNormalizeVector, ControlVector);
        }

        // The first release opens a 0.23-second window; a release from a later press inside that
        // window counts as a double touch and closes the window.
        if (!isDoubleTouch)
        {
            isDoubleTouch = true;

            if (IsInvoking("DobleTouchTimeOver"))
            {
                CancelInvoke("DobleTouchTimeOver");
            }
            Invoke("DobleTouchTimeOver", 0.23f);
        }
        else
        {
            if (doubleTouch != null) doubleTouch.Invoke(eventData.position);

            if (!TutorialManager.Instance.IsHadTutorial("doubletap") && TutorialManager.Instance.IsPlaying("doubletap"))
            {
                // 출동 튜토리얼 강제 해제.
                TutorialManager.Instance.Off();
            }

            CancelInvoke("DobleTouchTimeOver");
            isDoubleTouch = false;
        }

        if (!TutorialManager.Instance.IsHadTutorial("move_base") && TutorialManager.Instance.IsPlaying("move_base"))
        {
            if (IsInvoking("CheckTutorial"))
            {
                CancelInvoke("CheckTutorial");
            }
        }

        // Reset runs last, so pointerUpAction and doubleTouch above still see the values of the
        // finished touch.
        Reset();
    }

    /// <summary>
    /// Ends the current touch as if the pointer had lifted, including the double-touch and tutorial
    /// handling; does nothing when no touch is held.
    /// </summary>
    public void ForceTouchUp( )
    {
        if(lastEventData != null)
        {
            OnPointerUp(lastEventData);
        }
    }

    /// <summary>
    /// Releases the pointer, centers the inner circle, zeroes the control values and puts the move
    /// handler back at x -100, the same minimum distance SetInCircle uses.
    /// </summary>
    public void Reset()
    {
        touchID = -99;
        lastEventData = null;

        outCircle.transform.localPosition = Vector3.zero;

        ControlVector = Vector2.zero;
        ControlNormalizeVector = Vector2.zero;

        ControlStrength = 0;

        controlUiMoveHandler.localPosition = new Vector3(-100f, 0f, 0f);
    }

    private void FixedUpdate()
    {
        // Reports only while a pointer is held.
        if(touchID == -99) return;

        if (touchingFixedUpdateAction != null)
        {
            touchingFixedUpdateAction.Invoke(ControlStrength, ControlNormalizeVector, ControlVector);
        }
    }

    private void Update()
    {
        // Reports only while a pointer is held.
        if(touchID == -99) return;
        if (touchingUpdateAction != null)
        {
            touchingUpdateAction.Invoke(ControlStrength, ControlNormalizeVector, ControlVector);
        }
    }

    private void SetInCircle(Vector2 screenPos)
    {
        Vector2 pos = Vector2.zero;
        // Overlay canvases need a null camera for the conversion, and other render modes use the
        // canvas world camera. If the point cannot be converted, nothing changes.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, screenPos, rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : rootCanvas.worldCamera, out pos))// 영역 체크.
        {
            // 터치 포인트가 원 영역을 넘어갈 수 있으므로..
            resultDist = pos.magnitude;

            // Outside the radius the strength saturates at 1 and the circle is pinned to the rim:
            // with realRadius 175, a touch at (300, 0) gives ControlVector (1, 0) and the circle
            // at (175, 0).
            if (resultDist > realRadius)// 터치 포인트가 원 영역을 넘어간경우
            {
                pos.Normalize();

                ControlVector = pos;
                ControlNormalizeVector = pos;
                ControlStrength = 1;
                resultDist = realRadius;
                pos *= realRadius;
            }
            else if (resultDist == 0)// 원 중심을 터치한경우
            {
                // At the exact center there is no direction, so all values are zeroed instead of
                // normalizing a zero vector.
                ControlVector = Vector3.zero;
                ControlNormalizeVector = Vector3.zero;
                ControlStrength = 0;
            }
            else
            {
                // Inside the radius the vector scales linearly: with realRadius 175, a touch at
                // (0, 87.5) gives ControlVector (0, 0.5), normal (0, 1) and strength 0.5.
                ControlVector = pos / realRadius;
                ControlNormalizeVector = (Vector3)pos.normalized;
                ControlStrength = resultDist / realRadius;
            }

            outCircle.transform.localPosition = pos;


            // Places the handler along negative x at the clamped distance, never closer than 100
            // units.
            controlUiMoveHandler.transform.localPosition = (resultDist > 100 ? resultDist : 100) * new Vector3(-1, 0, 0);


        }
    }
}
