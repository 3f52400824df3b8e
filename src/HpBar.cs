/*
 * Draws a health bar on a canvas over a world position, coloured by side and filled by a ratio. If
 * no main camera exists at Awake, a coroutine polls once per frame until Camera.main returns one.
 * Until then, or while the camera object is inactive, SetPosition does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HpBar : MonoBehaviour
{
    [SerializeField] Image topBarImage;

    [HideInInspector] public RectTransform rectTransform;

    Camera mainCamera;

    Vector2 sizeDelta;

    Color playerColor = myColor.GetColor(0, 188, 64, 255);
    Color enemyColor = myColor.GetColor(255, 0, 0, 255);

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        mainCamera = Camera.main;
        sizeDelta = GetComponentInParent<Canvas>().GetComponent<RectTransform>().sizeDelta;

        if (mainCamera == null)
        {
            StartCoroutine(CameraWait());
        }
    }

    IEnumerator CameraWait()
    {
        while(true)
        {
            mainCamera = Camera.main;

            if (mainCamera != null) break;

            yield return null;
        }
    }

    public void SetType(ELayerType type)
    {
        // Only Enemy and Player change the colour; any other type keeps the prefab's colour.
        switch(type)
        {
            case ELayerType.Enemy:
                topBarImage.color = enemyColor;
                break;

            case ELayerType.Player:
                topBarImage.color = playerColor;
                break;
        }
    }

    public void SetGauge(float ratio)
    {
        topBarImage.fillAmount = ratio;
    }

    public void SetPosition(Vector3 pos)
    {
        if (mainCamera == null || !mainCamera.gameObject.activeSelf) return;

        Vector3 viewportPos = mainCamera.WorldToViewportPoint(pos);
        // Viewport coordinates run 0 to 1 and scale by canvas size, e.g. (0.25, 1) on an 800x600
        // canvas gives (200, 600).
        Vector2 finalPos = new Vector2(viewportPos.x * sizeDelta.x, viewportPos.y * sizeDelta.y);

        rectTransform.anchoredPosition = finalPos;
    }
}
