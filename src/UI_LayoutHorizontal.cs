/*
 * Stacks every direct child from top to bottom, centered horizontally, and resizes this object to
 * fit them; it also runs in edit mode. Refresh collects the children and, if the object is active,
 * waits until the end of the frame before placing them, so the positions use the child sizes as
 * they are by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UI_LayoutHorizontal : MonoBehaviour
{
    [SerializeField]
    private RectTransform[] myContents;
    private RectTransform rectTransform;

    public float topPadding;
    public float spacing;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

	private void OnEnable()
	{
		Refresh();
	}

    [ContextMenu("새로고침")]
    public void Refresh()
    {
        int count = transform.childCount;
        myContents = new RectTransform[count];

        for(int i = 0; i < count; i++)
        {
            myContents[i] = transform.GetChild(i) as RectTransform;
        }

		// StartCoroutine needs an active object; when this object is inactive, OnEnable calls
		// Refresh again later.
		if(gameObject.activeSelf)
        	StartCoroutine(WaitEndFrame());
    }

    IEnumerator WaitEndFrame()
    {
        yield return new WaitForEndOfFrame();

        float nowHeight = 0f;

        nowHeight = -topPadding;

        for(int i = 0; i < myContents.Length; i++)
        {
            Vector2 pivot = myContents[i].pivot;
            pivot.y = 1;
            myContents[i].pivot = pivot;

            myContents[i].anchorMax = new Vector2(0.5f, 1f);
            myContents[i].anchorMin = new Vector2(0.5f, 1f);
            // Each child's top edge sits at nowHeight. With topPadding 10, spacing 5 and heights
            // 40 and 30, the children go to -10 and -55, nowHeight ends at -90, and the height
            // becomes 90.
            myContents[i].anchoredPosition = new Vector2(0, nowHeight);
            nowHeight -= myContents[i].sizeDelta.y + spacing;
        }

        // Fetches the RectTransform here if Awake has not set it yet.
        if (rectTransform == null) rectTransform = transform as RectTransform;
        Vector2 size = rectTransform.sizeDelta;
        size.y = -nowHeight;
        rectTransform.sizeDelta = size;
    }
}
