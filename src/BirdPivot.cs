/*
 * Keeps this object 15 units in front of myParent along the camera's horizontal facing, set in
 * LateUpdate after other movement. If no main camera exists at Awake, a coroutine checks every
 * frame until one appears, and LateUpdate does nothing until then.
 */
using UnityEngine;

public class BirdPivot : MonoBehaviour
{
    [SerializeField]
    Transform myParent;

    [HideInInspector]
    public Transform transform;

    Transform cameraTrans;

    private void Awake()
    {
        if (Camera.main != null)
        {
            cameraTrans = Camera.main.transform;
        }
        else
        {
            StartCoroutine(WaitCamera());
        }

        transform = GetComponent<Transform>();
    }
    
    System.Collections.IEnumerator WaitCamera()
    {
        while (true)
        {
            if (Camera.main != null)
            {
                cameraTrans = Camera.main.transform;
                break;
            }
            yield return null;
        }
    }

    private void LateUpdate()
    {
        if(cameraTrans==null)
        {
            return;
        }

        Vector3 flatForward = cameraTrans.forward;
        // Zeroing y and renormalizing keeps the offset level, so a camera pitched downward still
        // places the object a full 15 units away horizontally.
        flatForward.y = 0.0f;
        flatForward.Normalize();


        transform.position = myParent.position + flatForward * 15;
    }



}
