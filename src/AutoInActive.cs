/*
 * Deactivates its GameObject duration seconds of scaled time after each enable; disabling first
 * cancels the pending call.
 */
using UnityEngine;

public class AutoInActive : MonoBehaviour
{
    public float duration = 0.6f;

    private void OnEnable()
    {
        Invoke("Inactive", duration);
    }

    private void OnDisable()
    {
        if(IsInvoking("Inactive"))
            CancelInvoke("Inactive");
    }

    void Inactive()
    {
        gameObject.SetActive(false);
    }
}
