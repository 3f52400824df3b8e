/*
 * Relays attack events from a child object to the parent KrakenLeg, playing the swipe sound when
 * the hit collider turns on.
 */
using UnityEngine;

public class KrakenLegTrigger : MonoBehaviour
{
    KrakenLeg myLeg;

    private void Awake()
    {
        myLeg = GetComponentInParent<KrakenLeg>();
    }

    public void ColliderOn()
    {
        myLeg.ColliderOn();
        AudioManager.Instance.PlaySFX("boss_swipe");
    }
    public void ColliderOff()
    {
        myLeg.AttackOff();
    }
}
