using UnityEngine;

/// <summary>
/// Keeps this object the same size on screen by undoing the scale of targetScalePivot.
/// </summary>
public class UI_WorldMapSameScale : MonoBehaviour {
    /// <summary> 캐싱을 위해서 트랜스폼을 퍼블릭으로 담음 </summary>
    [HideInInspector]
    public Transform transform;

    /// <summary> 이 칸에 담긴 것을 회전시키지 않기 때문에 대상 띄어오기 위한 변수 </summary>
    public Transform targetScalePivot;
    private RectTransform rectTransform;


    /// <summary> 시작 크기 </summary>
    float startScale;
    /// <summary> 바로 전 프레임의 크기 </summary>
    float prevScale;


    void Awake()
    {
        transform = GetComponent<Transform>();
        rectTransform = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start () {
        startScale = transform.localScale.x;
    }
	
	void LateUpdate ()
    {
        if(targetScalePivot != null)
        {
            float nowScale = targetScalePivot.localScale.x;
            // Scale is set again only when the pivot scale changes; a pivot scale of zero would
            // make inv infinite.
            if(prevScale != nowScale)
            {
                float inv = 1 / nowScale;
                // Example: start 1 and pivot 2 give 0.5, so the product stays at start size.
                transform.localScale = Vector3.one * startScale * inv;
            }
            prevScale = nowScale;
        }
    }
    public void SetPosition(Vector3 pos)
    {
        if (rectTransform != null)
        {
            // Map position uses world x and z.
            rectTransform.anchoredPosition = new Vector2(pos.x, pos.z);
        }
        else
        {
            rectTransform = GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(pos.x, pos.z);
        }
    }
    /// <summary>
    /// Turns a world y angle into a negative z rotation for the top-down map.
    /// </summary>
    public void SetRotation(float angle)
    {
        if (rectTransform != null)
        {
            rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
        }
    }
}
