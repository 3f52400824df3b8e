/*
 * Gives an object under the Siren public hooks that switch the Siren's warning, harp Hit and EMP
 * objects on and off. Calling them in warning, hit, off order turns each telegraphed attack into
 * damage.
 */
using UnityEngine;

public class SirenEventListener : MonoBehaviour
{
    private Siren mySiren;

    private void Awake()
    {
        mySiren = GetComponentInParent<Siren>();
    }

    public void EmpWarnOn()
    {
        mySiren.empWarnObj.SetActive(true);
    }

    public void EmpOn()
    {
        mySiren.empWarnObj.SetActive(false);
        mySiren.sirenEmp.gameObject.SetActive(true);
    }

    public void ThrowHarpWarnOn()
    {
        mySiren.harpWarnObj.SetActive(true);
    }

    public void ThrowHarpSound()
    {
        AudioManager.Instance.PlaySFX("harp_throw");
    }
    
    /// <summary>
    /// Hides both harp warnings as the harp Hit becomes active.
    /// </summary>
    public void HarpHitOn()
    {
        mySiren.circleWarnObj.SetActive(false);
        mySiren.harpWarnObj.SetActive(false);
        mySiren.harpHit.gameObject.SetActive(true);
    }

    public void HarpHitOff()
    {
        mySiren.harpHit.gameObject.SetActive(false);
    }

    public void CircleWarnOn()
    {
        mySiren.circleWarnObj.SetActive(true);
    }
}
