using UnityEngine;

/// <summary>
/// Only caches its RectTransform; the serialized position is kept for the inspector and nothing
/// here reads it.
/// </summary>
public class UI_IphoneXLayout : MonoBehaviour
{
    [SerializeField]
    private EPosition position;
    private RectTransform rectTrasform;
    private void Awake()
    {
        rectTrasform = GetComponent<RectTransform>();
    }
}
