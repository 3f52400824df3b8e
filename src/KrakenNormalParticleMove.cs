/*
 * Switches a sea-wave particle on and off. Turning it off stops emission, and the object is
 * deactivated 4.5 seconds later unless it is turned on again first.
 */
using UnityEngine;

public class KrakenNormalParticleMove : MonoBehaviour
{
    [SerializeField]
    ParticleSystem particle;

    public void SeaWaveParticleOn()
    {
        CancelInvoke("SelfInactive");
        particle.gameObject.SetActive(true);
        particle.Play();
    }

    public void SeaWaveParticleOff()
    {
        particle.Stop();
        Invoke("SelfInactive", 4.5f);
    }

    void SelfInactive()
    {
        particle.gameObject.SetActive(false);
    }
}
