/*
 * Spins the object each frame around its own axes or, with isWorldRotate, around the world axes.
 */
using UnityEngine;

public class RotateSelf : MonoBehaviour
{
    [HideInInspector]
    public new Transform transform;
    public bool isWorldRotate = false;
    [SerializeField]
    Vector3 rotate;

    float eulerX;
    float eulerY;
    float eulerZ;
    void Awake()
    {
        transform = GetComponent<Transform>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // rotate is scaled by frame time, so (0, 90, 0) gives a quarter turn each second.
        if (!isWorldRotate)
            transform.Rotate(rotate * Time.deltaTime, Space.Self);
        else
            transform.Rotate(rotate * Time.deltaTime, Space.World);
    }
}
