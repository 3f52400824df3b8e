/*
 * Holds a serialized EPosition setting and caches this object's RectTransform in Awake.
 */
using UnityEngine;

public class UI_IphoneXLayout : MonoBehaviour
{
    [SerializeField]
    private EPosition position;
    private RectTransform rectTransform;
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }
}
