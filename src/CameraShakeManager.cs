/*
 * Shakes a camera transform's local position or rotation with DOTween, killing any running tween
 * first. Each method snaps the transform back to zero or identity both before the shake and when
 * it finishes, so repeated calls do not leave the camera offset.
 */
using UnityEngine;
using DG.Tweening;

public class CameraShakeManager : MonoBehaviour
{
    public static CameraShakeManager Instance;

    [HideInInspector]
    public Transform transform;
    [SerializeField]
    private Transform cameraLocalTrans;

    void Awake()
    {
        Instance = this;
        transform = GetComponent<Transform>();
    }

    public void CameraShake(float duration = 0.2f, float strength = 0.3f, bool fadeOut = true)
    {
        cameraLocalTrans.DOKill();
        cameraLocalTrans.localPosition = Vector3.zero;
        // Vibrato 20 and randomness 360 let each shake step point in any direction; snapping is
        // off.
        cameraLocalTrans.DOShakePosition(duration, strength, 20, 360f, false, fadeOut).OnComplete(delegate ()
        {
            cameraLocalTrans.localPosition = Vector3.zero;
        });
    }

    public void CameraShakeRotate(float duration = 0.2f, float strength = 0.3f, bool fadeOut = true)
    {
        cameraLocalTrans.DOKill();
        cameraLocalTrans.localRotation = Quaternion.identity;
        cameraLocalTrans.DOShakeRotation(duration, strength, 20, 360f, fadeOut).OnComplete(delegate ()
        {
            cameraLocalTrans.localRotation = Quaternion.identity;
        });
    }
}
