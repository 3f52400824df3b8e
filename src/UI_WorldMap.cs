/*
 * Shows a pannable, pinch-zoomable world map on a UI canvas, with world X/Z positions drawn as UI
 * x/y on two layers: objectsTrans for map objects and playerTrans for icons. Other code builds the
 * map through SetSize, the Generate methods and OpenSetPosition, then feeds player movement
 * through SetPlayerPos. Update reads raw touches each frame. One finger pans pivotTrans only after
 * OnPointerDown has accepted a press on this map. Two fingers move the pivot under the pinch
 * centre and tween the scale of pivotTrans. Every pan or scale step is followed by
 * WorldMapPositionClamp so the map edges stay outside the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_WorldMap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Hides Component.transform with a value cached in Awake.
    /// </summary>
    [HideInInspector] new public Transform transform;
    private RectTransform rectTransform;

    [SerializeField] private GameObject mapObjectSrc;
    [SerializeField] private GameObject dockObjectSrc;
    [SerializeField] private GameObject playerPositionObjectSrc;
    [SerializeField] private GameObject patrolPositionObjectSrc;
    [SerializeField] private GameObject bossPositionObjectSrc;
    [SerializeField] private GameObject bossClearSrc;
    [SerializeField] private GameObject patrolPositionCoolTimeObjectSrc;
    [SerializeField] private GameObject destinationIconSrc;
    [SerializeField] private GameObject playerDeadPositionSrc;

    [SerializeField] private UI_WorldMapPopup worldMapPopup;

    [SerializeField] private RectTransform pivotTrans;
    [SerializeField] private RectTransform objectsTrans;
    [SerializeField] private RectTransform playerTrans;
    private RectTransform playerRectTransform;

    public Transform PivotTransform => pivotTrans;

    /// <summary>
    /// Gates all touch handling in Update; SetTouchActive is the setter.
    /// </summary>
    public bool isCanMove = true;
    /// <summary>
    /// Filled by other code; GenerateTutorialIslandTarget reads only key 1.
    /// </summary>
    public Dictionary<int, UI_WorldMapIsland> islandWorldmapDic = new Dictionary<int, UI_WorldMapIsland>();
    /// <summary>
    /// Icons destroyed by ClearWorldMap. The player marker, same-scale markers, cool-time markers
    /// and the dead sign are not added here.
    /// </summary>
    private List<GameObject> worldmapIconList = new List<GameObject>();

    /// <summary>
    /// Canvas units per screen pixel, computed once in Start.
    /// </summary>
    private float offsetScale; // 포인트 이동에 따라 트랜스폼 이동량을 맞추기 위한 값
    private Vector2 canvasSizeDelta; // 캔버스 사이즈

    /// <summary>
    /// Zoom limits for the uniform localScale of pivotTrans.
    /// </summary>
    private const float minScale = 0.35f;
    private const float maxScale = 5f;

    private Camera uiCamera;
    /// <summary>
    /// Written on touch Began for at most two touches; extra touches are skipped.
    /// </summary>
    private Vector3[] touchStartPos = new Vector3[2];

    [SerializeField] private RectTransform[] upDoor;
    [SerializeField] private RectTransform[] upWall;
    [SerializeField] private RectTransform[] rightDoor;
    [SerializeField] private RectTransform[] rightWall;
    [SerializeField] private RectTransform[] downDoor;
    [SerializeField] private RectTransform[] downWall;
    [SerializeField] private RectTransform[] leftDoor;
    [SerializeField] private RectTransform[] leftWall;
    [SerializeField] private Text upWorldText;
    [SerializeField] private Text rightWorldText;
    [SerializeField] private Text downWorldText;
    [SerializeField] private Text leftWorldText;
    [SerializeField] private AnimationCurve animCurve;
    private GameObject playerDeadObj;


    private void Awake()
    {
        transform = GetComponent<Transform>();
        rectTransform = transform as RectTransform;
        // The camera found here is passed to ScreenPointToLocalPointInRectangle when the pinch
        // pivot is converted.
        uiCamera = GetComponentInParent<Camera>();
    }

    private void OnEnable()
    {
        GameManager.Instance.worldManager.DestinationIconLastSilblingCheck();
    }

    private void Start()
    {
        var canvasTrans = (GetComponentInParent<Canvas>().transform as RectTransform);
        canvasSizeDelta = canvasTrans.sizeDelta;
        // Example: a canvas 1080 wide on a 2160 pixel screen gives 0.5, so a 100 pixel drag pans
        // 50 canvas units.
        offsetScale = canvasSizeDelta.x / Screen.width;
    }


    /// <summary>
    /// Null checks cover icons already destroyed elsewhere; the list is emptied either way.
    /// </summary>
    public void ClearWorldMap()
    {
        foreach (var obj in worldmapIconList)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
        worldmapIconList.Clear();
    }

    public void SetSize(float width, float height)
    {
        float halfWidth = width / 2;
        float halfHeight = height / 2;

        upWall[0].sizeDelta = new Vector2(30f, halfWidth - 110f + 15);
        upWall[0].anchoredPosition = new Vector2(halfHeight, 110f);
        upWall[1].sizeDelta = new Vector2(30f, halfWidth - 110f + 15);
        upWall[1].anchoredPosition = new Vector2(halfHeight, -110f);
        upDoor[0].anchoredPosition = new Vector2(halfHeight, 80f);
        upDoor[1].anchoredPosition = new Vector2(halfHeight, -80f);

        downWall[0].sizeDelta = new Vector2(30f, halfWidth - 110f + 15);
        downWall[0].anchoredPosition = new Vector2(halfHeight, 110f);
        downWall[1].sizeDelta = new Vector2(30f, halfWidth - 110f + 15);
        downWall[1].anchoredPosition = new Vector2(halfHeight, -110f);
        downDoor[0].anchoredPosition = new Vector2(halfHeight, 80f);
        downDoor[1].anchoredPosition = new Vector2(halfHeight, -80f);

        rightWall[0].sizeDelta = new Vector2(30f, halfHeight - 110f + 15);
        rightWall[0].anchoredPosition = new Vector2(halfWidth, 110f);
        rightWall[1].sizeDelta = new Vector2(30f, halfHeight - 110f + 15);
        rightWall[1].anchoredPosition = new Vector2(halfWidth, -110f);
        rightDoor[0].anchoredPosition = new Vector2(halfWidth, 80f);
        rightDoor[1].anchoredPosition = new Vector2(halfWidth, -80f);

        leftWall[0].sizeDelta = new Vector2(30f, halfHeight - 110f + 15);
        leftWall[0].anchoredPosition = new Vector2(halfWidth, 110f);
        leftWall[1].sizeDelta = new Vector2(30f, halfHeight - 110f + 15);
        leftWall[1].anchoredPosition = new Vector2(halfWidth, -110f);
        leftDoor[0].anchoredPosition = new Vector2(halfWidth, 80f);
        leftDoor[1].anchoredPosition = new Vector2(halfWidth, -80f);

        upWorldText.rectTransform.anchoredPosition = new Vector2(0, halfHeight + 80);
        rightWorldText.rectTransform.anchoredPosition = new Vector2(halfWidth, 0);
        downWorldText.rectTransform.anchoredPosition = new Vector2(0, -halfHeight - 80);
        leftWorldText.rectTransform.anchoredPosition = new Vector2(-halfWidth, 0);

        // The layer size has a floor of 5000 per axis plus a 1000 margin. A 3000-wide world gives
        // a 6000-wide layer, and 7000 gives 8000. The gate texts and walls above still use the
        // unclamped halves.
        width = Mathf.Max(5000f, width);
        height = Mathf.Max(5000f, height);

        // objectsTrans and pivotTrans get the same size, which lets WorldMapPivotChange pair a
        // point from one with the size of the other.
        objectsTrans.sizeDelta = new Vector2(width + 1000, height + 1000);
        pivotTrans.sizeDelta = new Vector2(width + 1000, height + 1000);
    }

    /// <summary>
    /// Requires at least four gates, read as up, down, left, right in that order.
    /// </summary>
    public void SetGateWorldText(Gate[] gates)
    {
        upWorldText.text = string.Format("World {0}", gates[0].gateStatus.worldNum);
        downWorldText.text = string.Format("World {0}", gates[1].gateStatus.worldNum);
        leftWorldText.text = string.Format("World {0}", gates[2].gateStatus.worldNum);
        rightWorldText.text = string.Format("World {0}", gates[3].gateStatus.worldNum);
    }

    /// <summary>
    /// The dock is placed in objectsTrans coordinates first, then moved under trans. Because
    /// SetParent keeps world position by default, it stays where it was placed.
    /// </summary>
    public void GenerateDock(Vector3 pos, Transform trans)
    {
        var obj = Instantiate(dockObjectSrc, objectsTrans);
        worldmapIconList.Add(obj);
        var actorRectTrans = obj.GetComponent<RectTransform>();
        actorRectTrans.anchoredPosition = new Vector2(pos.x, pos.z);
        // Same factor GenerateObject uses for map objects.
        actorRectTrans.localScale = Vector3.one * 0.2726298f;
        actorRectTrans.SetParent(trans);
    }

    /// <summary>
    /// Not tracked in worldmapIconList, so ClearWorldMap leaves it alone.
    /// </summary>
    public UI_WorldMapSameScale GenerateSameScale()
    {
        var r = Instantiate(playerPositionObjectSrc, playerTrans).GetComponent<UI_WorldMapSameScale>();
        // Each same-scale marker is given pivotTrans as its scale reference.
        r.targetScalePivot = pivotTrans;
        return r;
    }

    public UI_WorldMapSameScale GeneratePatrol()
    {
        var obj = Instantiate(patrolPositionObjectSrc, playerTrans);
        worldmapIconList.Add(obj);
        var r = obj.GetComponent<UI_WorldMapSameScale>();
        r.targetScalePivot = pivotTrans;
        return r;
    }

    public GameObject GenerateBoss()
    {
        var obj = Instantiate(bossPositionObjectSrc, playerTrans);
        worldmapIconList.Add(obj);
        // Inactive ones are included: bosses spawn while the map is hidden.
        var r = obj.GetComponentInChildren<UI_WorldMapSameScale>(true);
        r.targetScalePivot = pivotTrans;
        return obj;
    }

    public GameObject GenerateBossClear()
    {
        var obj = Instantiate(bossClearSrc, playerTrans);
        worldmapIconList.Add(obj);
        var r = obj.GetComponent<UI_WorldMapSameScale>();
        r.targetScalePivot = pivotTrans;
        return obj;
    }

    public UI_WorldMapSameScale GeneratePatrolCoolTime()
    {
        var r = Instantiate(patrolPositionCoolTimeObjectSrc, playerTrans).GetComponent<UI_WorldMapSameScale>();
        r.targetScalePivot = pivotTrans;
        return r;
    }

    /// <summary>
    /// Keeps at most one dead sign: any earlier one is destroyed before the new one is made. It is
    /// not in worldmapIconList.
    /// </summary>
    public UI_WorldMapSameScale GeneratePlayerDeadSign()
    {
        if(playerDeadObj != null)
        {
            Destroy(playerDeadObj);
        }
        playerDeadObj =  Instantiate(playerDeadPositionSrc, playerTrans);
        var r = playerDeadObj.GetComponent<UI_WorldMapSameScale>();
        r.targetScalePivot = pivotTrans;
        return r;
    }

    /// <summary>
    /// World X/Z become UI x/y. Only the yaw is kept, negated because positive Unity yaw turns
    /// clockwise seen from above while positive UI z-rotation turns counter-clockwise. Returns the
    /// new RectTransform.
    /// </summary>
    public Transform GenerateObject(Vector3 pos, Quaternion rot, Sprite sprite, float scale = 1f)
    {
        var obj = Instantiate(mapObjectSrc, objectsTrans);
        worldmapIconList.Add(obj);
        var objImage = obj.GetComponent<Image>();
        objImage.sprite = sprite;
        // SetNativeSize runs before scaling, so the final size is the sprite's pixel size times
        // 0.2726298 times scale.
        objImage.SetNativeSize();
        objImage.rectTransform.anchoredPosition = new Vector2(pos.x, pos.z);
        objImage.transform.rotation = Quaternion.Euler(0f, 0f, rot.eulerAngles.y * -1);
        objImage.transform.localScale = Vector3.one * 0.2726298f * scale;
        return objImage.rectTransform;
    }

    public GameObject GenerateDestinationIcon(Vector3 pos, Transform trans)
    {
        var obj = Instantiate(destinationIconSrc, objectsTrans);
        worldmapIconList.Add(obj);
        var objRect = obj.GetComponent<RectTransform>();
        objRect.anchoredPosition = new Vector2(pos.x, pos.z);
        objRect.localScale = Vector3.one * 0.2726298f;
        // Last sibling draws on top of the other objects in objectsTrans.
        objRect.SetAsLastSibling();
        return obj;
    }

    /// <summary>
    /// The marker is stored in playerRectTransform so SetPlayerPos can move it. Calling this again
    /// replaces the stored reference without destroying the earlier marker.
    /// </summary>
    public void GeneratePlayer(Vector3 pos, Sprite sprite)
    {
        var obj = Instantiate(mapObjectSrc, playerTrans).GetComponent<Image>();
        obj.sprite = sprite;
        obj.SetNativeSize();

        playerRectTransform = obj.rectTransform;

        playerRectTransform.anchoredPosition = new Vector2(pos.x, pos.z);
    }

    /// <summary>
    /// Centres the view on the player by putting the pivot at the player's normalised place and the
    /// anchored position at zero. Example: a 6000-wide layer and player x 1500 give
    /// InverseLerp(-3000, 3000, 1500) = 0.75. InverseLerp clamps, so positions outside the layer
    /// pin the pivot to an edge.
    /// </summary>
    public void OpenSetPosition(Vector3 playerPos)
    {
        Vector2 actorPos = new Vector2(playerPos.x, playerPos.z);
        float worldXHalf = pivotTrans.sizeDelta.x * 0.5f;
        float worldYHalf = pivotTrans.sizeDelta.y * 0.5f;
        float px = Mathf.InverseLerp(-worldXHalf, worldXHalf, actorPos.x);
        float py = Mathf.InverseLerp(-worldYHalf, worldYHalf, actorPos.y);
        pivotTrans.localScale = Vector3.one;
        pivotTrans.pivot = new Vector2(px, py);
        pivotTrans.anchoredPosition = Vector3.zero;
    }

    /// <summary>
    /// Does nothing while the map is inactive or before GeneratePlayer; the angle argument is not
    /// read.
    /// </summary>
    public void SetPlayerPos(Vector3 pos, Quaternion rot, float angle)
    {
        if (gameObject.activeSelf == false)
        {
            return;
        }

        if (playerRectTransform != null)
        {
            playerRectTransform.anchoredPosition = new Vector2(pos.x, pos.z);
            playerRectTransform.rotation = Quaternion.Euler(0, 0, rot.eulerAngles.y * -1);
        }
    }

    /// <summary>
    /// While the popup is active, Update ignores all touches.
    /// </summary>
    public void IslandDataPopupOn(IslandStatus status, Vector3 dockPos)
    {
        worldMapPopup.gameObject.SetActive(true);
        worldMapPopup.SetData(status, dockPos);
    }

    public void IslandDataPopupOff()
    {
        worldMapPopup.gameObject.SetActive(false);
    }

    public void SetTouchActive(bool isActive)
    {
        isCanMove = isActive;
    }


    private void Update()
    {
        if (isCanMove == false)
        {
            return;
        }

        // An open island popup blocks panning and zooming.
        if (worldMapPopup.gameObject.activeSelf == true)
        {
            return;
        }

        float scale = pivotTrans.transform.localScale.x;   // 현재 스케일

        // 터치 시작한 시점의 터치 위치
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (i >= touchStartPos.Length)
            {
                continue;
            }
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                touchStartPos[i] = Input.GetTouch(i).position;
            }
        }

        // 터치가 2개일 경우 = 줌 인 / 줌 아웃
        if (Input.touchCount == 2)
        {
            // Clearing the pan anchor makes a later one-finger Move start fresh instead of
            // jumping.
            prevTouchPosition = Vector2.zero;

            Vector2 point1 = Input.touches[0].position;
            Vector2 point2 = Input.touches[1].position;

            // 줌 시작했을 때 한 번 값 캐싱
            if (prevDist == 0f)
            {
                touchCenter = point1 + (point2 - point1) * 0.5f;
                WorldMapPivotChange(touchCenter);

                // distance 체크
                float dist = (point1 - point2).magnitude;
                prevDist = dist;
            }

            // 움직였을 때
            if ((Input.GetTouch(0).phase == TouchPhase.Moved) || (Input.GetTouch(1).phase == TouchPhase.Moved))
            {
                float dist = (point1 - point2).magnitude;
                float distDelta = dist - prevDist;

                if (distDelta > Mathf.Epsilon || distDelta < -Mathf.Epsilon)
                {
                    // Each pixel of change in finger distance changes scale by 0.002: spreading
                    // the fingers 100 pixels apart adds 0.2, clamped to 0.35 to 5.
                    scale = Mathf.Clamp(scale + distDelta * 0.002f, minScale, maxScale);
                    if (distDelta < 0)
                    {
                        // Both checks use minScale and maxScale, so pushing past a limit does
                        // not restart the scale tween.
                        if (scale < maxScale)
                        {
                            SetScale(scale);
                        }
                    }
                    else
                    {
                        if (scale > minScale)
                        {
                            SetScale(scale);
                        }
                    }
                }

                // The baseline is updated on every move, so the next delta is measured from this
                // frame, not from the pinch start.
                prevDist = dist;
            }

            // 줌 다했을 때
            if ((Input.GetTouch(0).phase == TouchPhase.Ended) || (Input.GetTouch(1).phase == TouchPhase.Ended))
            {
                // Ending the pinch moves the pivot back to the centre without a visual jump, and
                // resets prevDist so the next pinch caches a new centre.
                PivotReset();
                prevTouchPosition = Vector2.zero;
                prevDist = 0;
            }
        }
        else if (Input.touchCount == 1)
        {
            // 패드 최초 누른 이후가 아닌 다른 포인터로 터치 정보를 업데이트 할 경우 return
            if (eventData == null)
            {
                return;
            }

            Touch touch = Input.GetTouch(0);
            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Began:
                    Began(touch.position);
                    break;
                case TouchPhase.Moved:
                    Move(touch.position);
                    break;
                case TouchPhase.Ended:
                    End(touch.position);
                    break;
            }
        }
    }




    private Coroutine scaleCoroutine;
    private float prevDist;
    /// <summary>
    /// Moves the pivot of pivotTrans to the given screen point and shifts anchoredPosition by the
    /// same amount, so the content does not move on screen. Example: with a 6000-wide layer at
    /// scale 2, moving the pivot x from 0.5 to 0.75 adds 0.25 × 6000 × 2 = 3000 to anchoredPosition
    /// x. When the point cannot be projected, nothing changes.
    /// </summary>
    private void WorldMapPivotChange(Vector2 screenPos)
    {
        Vector2 uiLocalPoint = new Vector2();
        bool result = RectTransformUtility.ScreenPointToLocalPointInRectangle(objectsTrans, screenPos, uiCamera, out uiLocalPoint);
        if (result == true)
        {
            // The local point is measured from the layer centre, so adding half the size and
            // dividing by the size gives a 0 to 1 pivot; Clamp01 keeps pinches outside the layer
            // at the edge.
            float pivotX = Mathf.Clamp01((uiLocalPoint.x + (pivotTrans.sizeDelta.x * 0.5f)) / pivotTrans.sizeDelta.x);
            float pivotY = Mathf.Clamp01((uiLocalPoint.y + (pivotTrans.sizeDelta.y * 0.5f)) / pivotTrans.sizeDelta.y);

            Vector2 prevPivot = pivotTrans.pivot;
            Vector2 nextPivot = new Vector2(pivotX, pivotY);
            Vector2 pivotChangeParam = nextPivot - prevPivot;

            float addX = pivotTrans.sizeDelta.x * pivotChangeParam.x;
            float addY = pivotTrans.sizeDelta.y * pivotChangeParam.y;
            Vector2 addPos = new Vector2(addX, addY) * pivotTrans.localScale.x;

            pivotTrans.pivot = nextPivot;
            pivotTrans.anchoredPosition += addPos;
        }
    }

    /// <summary>
    /// Only one scale tween runs at a time; a new pinch step stops the previous one and starts from
    /// the current scale.
    /// </summary>
    private void SetScale(float scale)
    {
        if (scaleCoroutine != null)
        {
            StopCoroutine(scaleCoroutine);
            scaleCoroutine = null;
        }
        scaleCoroutine = StartCoroutine(ScaleCoroutine(scale));
    }

    /// <summary>
    /// Eases from the current scale to the target over 0.15 seconds through animCurve, re-clamping
    /// the position each frame. The loop never exits by itself: after t reaches 1 it keeps applying
    /// the end value until SetScale stops it or the object is disabled.
    /// </summary>
    private IEnumerator ScaleCoroutine(float scale)
    {
        float startScale = pivotTrans.localScale.x;
        float endScale = scale;
        float totalTime = 0;
        float duration = 0.15f;
        while (true)
        {
            totalTime += Time.deltaTime;
            float t = Mathf.Clamp01(totalTime / duration);

            t = animCurve.Evaluate(t);

            pivotTrans.localScale = Vector3.one * (Mathf.Lerp(startScale, endScale, t));
            WorldMapPositionClamp();
            yield return null;
        }
    }

    /// <summary>
    /// Same compensation as WorldMapPivotChange, with the target pivot fixed at the centre.
    /// </summary>
    private void PivotReset()
    {
        float pivotX = 0.5f;
        float pivotY = 0.5f;

        Vector2 prevPivot = pivotTrans.pivot;
        Vector2 nextPivot = new Vector2(pivotX, pivotY);
        Vector2 pivotChangeParam = nextPivot - prevPivot;

        float addX = pivotTrans.sizeDelta.x * pivotChangeParam.x;
        float addY = pivotTrans.sizeDelta.y * pivotChangeParam.y;
        Vector2 addPos = new Vector2(addX, addY) * pivotTrans.localScale.x;

        pivotTrans.pivot = nextPivot;
        pivotTrans.anchoredPosition += addPos;
    }


    private void Began(Vector2 screenPos)
    {
        prevTouchPosition = screenPos;
    }
    /// <summary>
    /// A zero prevTouchPosition means no previous point. The first Move only records the point, so
    /// a drag never jumps from the origin.
    /// </summary>
    private void Move(Vector2 screenPos)
    {
        // 이전 이벤트 기록이 없다면 그대로 반환
        if (prevTouchPosition == Vector2.zero)
        {
            prevTouchPosition = screenPos;
            return;
        }

        // Screen pixels are converted to canvas units before panning.
        var touchDelta = (screenPos - prevTouchPosition) * offsetScale;
        var currentPos = pivotTrans.anchoredPosition;
        currentPos += touchDelta;
        pivotTrans.anchoredPosition = currentPos;
        WorldMapPositionClamp();
        prevTouchPosition = screenPos;
    }

    /// <summary>
    /// Limits anchoredPosition so the scaled objects layer always covers the canvas. The limits are
    /// shifted by how far the pivot is from the centre. Example: layer 6000 wide, scale 1, canvas
    /// 1920, pivot 0.5 gives xMax = 3000 - 960 = 2040 and xMin = -2040.
    /// </summary>
    private void WorldMapPositionClamp()
    {
        float xMax, xMin, yMax, yMin;
        float scale = pivotTrans.localScale.x;
        // A pivot away from the centre moves the layer's visual centre by this amount, so the
        // limits are corrected by it.
        float pivotOffsetX = ((0.5f - pivotTrans.pivot.x) * pivotTrans.sizeDelta.x) * scale;
        float pivotOffsetY = ((0.5f - pivotTrans.pivot.y) * pivotTrans.sizeDelta.y) * scale;

        xMax = ((objectsTrans.sizeDelta.x * 0.5f) * scale) - (canvasSizeDelta.x / 2f) - pivotOffsetX;
        xMin = -((objectsTrans.sizeDelta.x * 0.5f) * scale) + (canvasSizeDelta.x / 2f) - pivotOffsetX;
        yMax = ((objectsTrans.sizeDelta.y * 0.5f) * scale) - (canvasSizeDelta.y / 2f) - pivotOffsetY;
        yMin = -((objectsTrans.sizeDelta.y * 0.5f) * scale) + (canvasSizeDelta.y / 2f) - pivotOffsetY;


        // When the scaled layer is shorter than the canvas, y is pinned to the value that puts the
        // layer's centre on the anchor. Only y has this fallback.
        if (yMax < yMin)
        {
            yMax = -pivotOffsetY;
            yMin = -pivotOffsetY;
        }

        var currentPos = pivotTrans.anchoredPosition;
        currentPos = new Vector2(Mathf.Clamp(currentPos.x, xMin, xMax), Mathf.Clamp(currentPos.y, yMin, yMax));
        pivotTrans.anchoredPosition = currentPos;
    }

    /// <summary>
    /// Resets the pan anchor to the zero marker that Move checks for.
    /// </summary>
    private void End(Vector2 screenPos)
    {
        prevTouchPosition = Vector3.zero;
    }

    private void ZoomIn(Vector2 screen)
    {
        Vector3 point = Camera.main.ScreenToViewportPoint(screen);

        Vector2 uiPoint = new Vector2(Mathf.Lerp(-0.5f, 0.5f, point.x) * canvasSizeDelta.x, Mathf.Lerp(-0.5f, 0.5f, point.y) * canvasSizeDelta.y);
        Vector2 offset = uiPoint;
        offset *= 0.5f;

        pivotTrans.DOAnchorPos(-offset, 0.1f).SetRelative().OnComplete(() =>
        {
            WorldMapPositionClamp();
        });
    }

    private void ZoomOut(Vector2 screen)
    {
        Vector3 point = Camera.main.ScreenToViewportPoint(screen);

        Vector2 uiPoint = new Vector2(Mathf.Lerp(-0.5f, 0.5f, point.x) * canvasSizeDelta.x, Mathf.Lerp(-0.5f, 0.5f, point.y) * canvasSizeDelta.y);
        Vector2 offset = uiPoint;
        offset *= 0.5f;

        pivotTrans.DOAnchorPos(offset, 0.1f).SetRelative().OnComplete(() =>
        {
            WorldMapPositionClamp();
        });
    }

    /// <summary>
    /// -99 marks that no pointer owns the map; only the first press is tracked until the same
    /// pointer is released.
    /// </summary>
    private int pointerId = -99;
    private Vector2 prevTouchPosition;

    private Vector2 touchCenter;

    private PointerEventData eventData = null;
    /// <summary>
    /// Storing eventData is what lets Update run one-finger panning.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // 누르는 주체
        if (pointerId != -99)
        {
            // 터치하는 주소가 다를 경우
            return;
        }

        this.eventData = eventData;
        pointerId = eventData.pointerId;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release from any other pointer leaves the current owner in place.
        if (eventData.pointerId != pointerId)
        {
            // 터치하는 주소가 다를 경우
            return;
        }

        // 떼는 주체
        this.eventData = null;
        pointerId = -99;
    }

    [SerializeField] private Transform tutorialObjectPivot;
    private GameObject cloneObj;
    
    /// <summary>
    /// Clones the island stored under key 1 and puts the copy under tutorialObjectPivot, so the
    /// highlight can sit apart from the map layer. The copy pulses 6% in size forever;
    /// SetUpdate(true) keeps the pulse running even when timeScale is zero. Its button advances the
    /// tutorial. Nothing happens when key 1 is absent.
    /// </summary>
    public void GenerateTutorialIslandTarget()
    {
        if (islandWorldmapDic.ContainsKey(1))
        {
            UI_WorldMapIsland island = islandWorldmapDic[1];
            cloneObj = Instantiate(island.gameObject, island.transform.parent);
            UI_WorldMapIsland cloneIsland = cloneObj.GetComponent<UI_WorldMapIsland>();
            cloneIsland.transform.parent = tutorialObjectPivot;
            cloneIsland.transform.DOScale(cloneIsland.transform.localScale.x * 1.06f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.Linear);
            cloneIsland.myBtn.enabled = true;
            cloneIsland.myBtn.onClick.AddListener(() => TutorialManager.Instance.Next());
            
            RectTransform rect = cloneIsland.GetComponent<RectTransform>();
            // Zeroing z keeps the clone flat in the canvas after the reparent.
            Vector3 pos = rect.anchoredPosition3D;
            pos.z = 0;
            rect.anchoredPosition3D = pos;
            cloneIsland.island = island.island;
        }
    }

    /// <summary>
    /// Removes only the latest clone; cloneObj is overwritten if GenerateTutorialIslandTarget runs
    /// twice.
    /// </summary>
    public void TutorialNext()
    {
        if (cloneObj)
        {
            Destroy(cloneObj);
        }
    }
}
