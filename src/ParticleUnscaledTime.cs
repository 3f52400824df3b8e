using UnityEngine;

/// <summary>
/// Plays the particle system on this object (children included) on unscaled time, so the effect
/// runs while Time.timeScale is zero.
/// </summary>
public class ParticleUnscaledTime : MonoBehaviour
{
    private ParticleSystem particle;
    private bool isPlaying = false;

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    public void Play()
    {
        if (particle == null)
        {
            particle = GetComponent<ParticleSystem>();
            if (particle == null)
            {
                return;
            }
        }

        // Restart from the beginning, then advance by hand every frame.
        particle.Simulate(0f, true, true);
        isPlaying = true;
    }

    private void Update()
    {
        if (isPlaying && particle != null)
        {
            particle.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }

    private void OnDisable()
    {
        isPlaying = false;
    }
}
