/*
 * Caches its own transform as a RectTransform on Awake for other code.
 */
using UnityEngine;
using DG.Tweening;


public class UI_StageShipPos : MonoBehaviour
{
    [HideInInspector]
    public RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = transform as RectTransform;   
    }
}
