using UnityEngine;

/// <summary>
/// Background music. Plays one or two looping clips from Resources/Sound/BGM, e.g. a wave ambience
/// under a music track. Created on first use and kept across scenes. Whether music is switched on
/// (myData.isMusicOn) is checked by the callers, not here.
/// </summary>
public class BGMManager : MonoBehaviour
{
    private static BGMManager sInstance;
    public static BGMManager Instance
    {
        get
        {
            // Adding the component runs Awake, which assigns sInstance.
            if (sInstance == null)
            {
                GameObject gameObject = new GameObject("_BGMManager");
                gameObject.AddComponent<BGMManager>();
            }
            return sInstance;
        }
    }

    public float masterVolume = 1f;

    private AudioSource[] sources;
    private string[] playingNames = new string[2];

    private void Awake()
    {
        if (sInstance == null)
        {
            sInstance = this;
            DontDestroyOnLoad(gameObject);

            sources = new AudioSource[2];
            for (int i = 0; i < sources.Length; i++)
            {
                GameObject sourceObj = new GameObject("_BGMSource" + i);
                sourceObj.transform.SetParent(transform);
                sources[i] = sourceObj.AddComponent<AudioSource>();
                sources[i].playOnAwake = false;
                sources[i].loop = true;
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // masterVolume is a plain field, so a change is picked up here.
        if (sources == null)
        {
            return;
        }
        foreach (AudioSource source in sources)
        {
            source.volume = masterVolume;
        }
    }

    public void PlayBGM(string name)
    {
        Play(0, name);
        Stop(1);
    }

    public void PlayBGM(string name, string name2)
    {
        Play(0, name);
        Play(1, name2);
    }

    public void StopBGM()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            Stop(i);
        }
    }

    private void Play(int index, string name)
    {
        AudioSource source = sources[index];
        source.volume = masterVolume;

        // The same clip already playing keeps going instead of restarting.
        if (playingNames[index] == name)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>("Sound/BGM/" + name);
        if (clip == null)
        {
            Stop(index);
            return;
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
        playingNames[index] = name;
    }

    private void Stop(int index)
    {
        sources[index].Stop();
        sources[index].clip = null;
        playingNames[index] = null;
    }
}
