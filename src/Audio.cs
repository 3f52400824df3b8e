using UnityEngine;

/// <summary>
/// One sound effect of AudioManager: the clip, its volume and the source it plays on (priority 1
/// or 2).
/// </summary>
public class Audio
{
    public AudioClip clip;
    public float volume = 1f;
    public int priority = 1;
}
