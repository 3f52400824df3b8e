/*
 * Stretches the wall model along x from an integer size using integer division, so size 50 gives
 * 25 - 20 + 1.7 = 6.7, and so does 51.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    [SerializeField]
    private Transform modelTransform;
    public void SetSize(int size)
    {
        modelTransform.localScale = new Vector3(size / 2 - 20 + 1.7f, 1f, 1f);
    }
}
