/*
 * A touch area that places the TouchPad joystick under the first finger, passes that finger's
 * events to it, and zooms the main camera. A press moves the pad to the touch point, activates it
 * and calls its OnPointerDown; drags and releases from the same pointer id are passed on. Reset
 * starts a coroutine that plays the Inactive animation and hides the pad once that animation ends.
 * Update handles two-finger pinch zoom, which cancels the joystick, and mouse-wheel zoom. Both
 * clamp orthographicSize to 25–80 and both are skipped while GameManager is missing or reports
 * IsInIsland.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchPanel : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	private int touchID = -99;
    
    private Canvas rootCanvas; // 터치 패널 캔버스

    public TouchPad touchPad;
    [SerializeField]
    private Animator controlUiAnimationController;

    private bool isZooming = false;
    private void Awake()
    {
        rootCanvas = GetComponentInParent<Canvas>();
    }

    private void OnEnable()
    {
        // The pad stays hidden until a press places it.
        touchPad.gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (touchID != -99) return;

        touchID = eventData.pointerId;

        touchPad.gameObject.SetActive(true);

        /// 스크린 좌표를 로컬좌표로 변경
        Vector2 pos = Vector2.zero;
        // Converts the screen point to this panel's local space; overlay canvases use a null
        // camera.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, 
            eventData.position, 
            rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : rootCanvas.worldCamera, out pos))// 영역 체크.
        {
            touchPad.transform.localPosition = pos;
        }
        touchPad.OnPointerDown(eventData);

        // Stops the hide coroutine left by the previous release. It loops until stopped, so
        // without this it would deactivate the pad again once the Inactive state had ended.
        StopCoroutine("WaitAnimationControlUI");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (touchID != eventData.pointerId) return;

        touchPad.OnPointerUp(eventData);

        Reset();
    }

    private float lastDistance = 0;

    public void OnDrag(PointerEventData eventData)
    {
        // Drags are dropped while a pinch is in progress.
        if (isZooming) return;
        if (touchID != eventData.pointerId) return;


        touchPad.OnDrag(eventData);
    }

    public void Reset()
    {
        // Does nothing when no pointer is held, so repeated pinch frames do not restart the hide
        // coroutine or reset the pad again.
        if (touchID == -99) return;

        touchID = -99;

        StartCoroutine("WaitAnimationControlUI");
        touchPad.Reset();
    }

    IEnumerator WaitAnimationControlUI()
    {
        controlUiAnimationController.Play("Inactive");

        // Waits one frame so the animator state info reflects the Inactive state that was just
        // played.
        yield return null;

        // Keeps running until OnPointerDown stops it, hiding the pad on every frame after the
        // animation has reached its end.
        while (true)
        {
            if (controlUiAnimationController.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                touchPad.gameObject.SetActive(false);
            }

            yield return null;
        }

    }

    private void Update()
    {

        if (GameManager.Instance == null || GameManager.Instance.IsInIsland) return;

        /// 모바일 줌인, 줌아웃
        if (Input.touchCount >= 2)
        {
            // On a second finger's first frame, only the starting distance between the two touches
            // is recorded.
            if (Input.touches[1].phase == TouchPhase.Began)
            {
                lastDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
            }
            else
            if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
            {
                // Pinching releases the joystick through Reset.
                isZooming = true;
                Reset();

                var currentDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;

                /// 핀치의 스피드
                float pinchSpeed = (lastDistance - currentDistance) ;

                float current = Camera.main.orthographicSize;

                // Fingers moving apart make currentDistance larger than lastDistance, so the size
                // shrinks and the view zooms in: a 40-pixel spread lowers orthographicSize by 4.
                current += pinchSpeed * 0.1f;

                /// 카메라의 줌 최소 최대 제한
                current = Mathf.Clamp(current, 25f, 80f);

                Camera.main.orthographicSize = current;

                lastDistance = currentDistance;
            }
        }
        else
        {
            isZooming = false;
        }


        /// 에디터 줌인, 줌아웃
        if (Camera.main == null) return;

        // Scrolling back lowers the size by 1 and scrolling forward raises it by 1 per frame,
        // within the same 25–80 clamp.
        if (Input.GetAxis("Mouse ScrollWheel") < 0) // back
        {
            float current = Camera.main.orthographicSize;

            current -= 1f;

            current = Mathf.Clamp(current, 25f, 80f);

            Camera.main.orthographicSize = current;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
        {
            float current = Camera.main.orthographicSize;

            current += 1f;

            current = Mathf.Clamp(current, 25f, 80f);

            Camera.main.orthographicSize = current;
        }
    }
}
