/*
 * Replaces the material in the second slot of a MeshRenderer, using the first child MeshRenderer
 * found when none is assigned.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    [SerializeField]
    Material flagMaterial; // 샘플로

    [SerializeField]
    MeshRenderer meshRenderer;

    public void SetFlag(Material material)
    {
        // The edited copy only takes effect once the whole array is assigned back.
        var mats = meshRenderer.sharedMaterials;
        mats[1] = material;
        meshRenderer.sharedMaterials = mats;
    }

    private void Awake()
    {
        if (meshRenderer == null)
            meshRenderer = GetComponentInChildren<MeshRenderer>();
    }
}
