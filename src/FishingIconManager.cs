/*
 * Holds a static instance and spawns fishing icons from a prefab under a pivot; Awake overwrites
 * Instance, so the last manager awakened is the one callers reach.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FishingIconManager : MonoBehaviour
{
    public static FishingIconManager Instance;

    [SerializeField] Transform pivot;
    [SerializeField] GameObject fishIconSrc;

    CanvasGroup myCanvasGroup;

    void Awake()
    {
        Instance = this;
        myCanvasGroup = GetComponent<CanvasGroup>();
    }

    public FishingIcon Generate()
    {
        GameObject obj = Instantiate(fishIconSrc, pivot);
        return obj.GetComponent<FishingIcon>();
    }
}
