/*
 * Gives a model a random tilt and heading once, then spins the object about Y for as long as it is
 * enabled.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class FloatingObject : MonoBehaviour
{
    [SerializeField]
    private Transform modelTrans;

    private void Awake()
    {
        modelTrans.localRotation = Quaternion.Euler(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(-5f, 5f));
    }

    private void OnEnable()
    {
        transform.DORotate(new Vector3(0, 360, 0), 30f, RotateMode.FastBeyond360).SetLoops(-1);
    }

    private void OnDisable()
    {
        // Kills the spin tween so re-enabling starts one loop, not a second stacked one.
        transform.DOKill();
    }
}
