/*
 * Plays short sound effects through two child AudioSources on one persistent object, loading clips
 * from Resources on demand and caching them by name. The Instance getter builds that object when
 * none exists. Adding the component runs Awake at once, which registers the singleton, binds the
 * two sources and preloads a fixed clip list. Each cached entry carries a volume and a routing
 * number that PlaySFX uses to pick a source. SFXStop and SFXStart mute or restore through a mixer
 * parameter and a flag that PlaySFX checks first.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	private static AudioManager sInstance;
	public static AudioManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				// AddComponent below runs Awake immediately, and Awake assigns sInstance before
				// the getter returns it.
				GameObject managerObject = new GameObject("_AudioMananger");
				GameObject sfxObject = new GameObject("_SFXSource");
				GameObject sfxObject2 = new GameObject("_SFXSource2");

				sfxObject.transform.SetParent(managerObject.transform);
				sfxObject2.transform.SetParent(managerObject.transform);

				AudioSource sfxAudio = sfxObject.AddComponent<AudioSource>();
				AudioSource sfxAudio2 = sfxObject2.AddComponent<AudioSource>();

				sfxAudio.playOnAwake = false;
				sfxAudio2.playOnAwake = false;

				managerObject.AddComponent<AudioManager>();
			}
			return sInstance;
		}
	}

	public bool sfxOff = false;
	public AudioSource sfxSource;
	public AudioSource sfxSource2;
	// 오디오 믹서
	[SerializeField]
	private AudioMixer audioMixer;

	Dictionary<string, Audio> sfxMap;
	void Awake()
	{
		// A later copy destroys its own object so only the first stays registered.
		if (sInstance == null)
		{
			sInstance = this;
			DontDestroyOnLoad(gameObject);

			Transform tsfxSource = transform.Find("_SFXSource");
			Transform tsfxSource2 = transform.Find("_SFXSource2");

			if (tsfxSource == null)
			{
				GameObject gameObjectsource = new GameObject("_SFXSource");
				gameObjectsource.transform.SetParent(transform);
				sfxSource = gameObjectsource.AddComponent<AudioSource>();
				sfxSource.playOnAwake = false;
			}
			else
			{
				sfxSource = tsfxSource.GetComponent<AudioSource>();
				sfxSource.playOnAwake = false;
			}

			if (tsfxSource2 == null)
			{
				GameObject gameObjectsource2 = new GameObject("_SFXSource2");
				gameObjectsource2.transform.SetParent(transform);
				sfxSource2 = gameObjectsource2.AddComponent<AudioSource>();
				sfxSource2.playOnAwake = false;
			}
			else
			{
				sfxSource2 = tsfxSource2.GetComponent<AudioSource>();
				sfxSource2.playOnAwake = false;
			}


			// Unity treats lower numbers as more important, so sfxSource at 10 keeps playing ahead
			// of sfxSource2 at 128 when voices run short.
			sfxSource2.priority = 128;
			sfxSource.priority = 10;

			sfxMap = new Dictionary<string, Audio>();
			LoadSound();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Returns true only when a new clip was loaded and cached. A name already in the map, or a
	/// missing Sound/SFX asset, gives false, and a repeated name keeps its first volume and
	/// priority.
	/// </summary>
	public bool ReadySFX(string name, float volume = 1, int priority = 2)
	{
		if (!sfxMap.ContainsKey(name))
		{
			AudioClip audioClip = Resources.Load<AudioClip>("Sound/SFX/" + name);
			if (audioClip != null)
			{
				Audio audio = new Audio();
				audio.clip = audioClip;
				audio.volume = volume;
				audio.priority = priority;
				sfxMap.Add(name, audio);
				return true;
			}
		}
		return false;
	}


	public void PlaySFX(string name)
	{
		if (sfxOff)    // sfx 사운스 off가 켜져 있으면 재생하지마라 ㅇㅇ
		{
			return;
		}

		if (sfxMap.ContainsKey(name))
		{
			// Priority 1 routes to sfxSource and 2 to sfxSource2; any other stored value plays
			// nothing.
			switch (sfxMap[name].priority)
			{
				case 1:
					sfxSource.PlayOneShot(sfxMap[name].clip, sfxMap[name].volume);
					break;
				case 2:
					sfxSource2.PlayOneShot(sfxMap[name].clip, sfxMap[name].volume);
					break;
				default:
					break;
			}
		}
		else
		{
			// Names not preloaded are loaded here with volume 1 and priority 2, so they play on
			// sfxSource2.
			if (ReadySFX(name))
			{
				switch (sfxMap[name].priority)
				{
					case 1:
						sfxSource.PlayOneShot(sfxMap[name].clip, sfxMap[name].volume);
						break;
					case 2:
						sfxSource2.PlayOneShot(sfxMap[name].clip, sfxMap[name].volume);
						break;
					default:
						break;
				}
			}
		}
	}

	public void SFXStop()
	{
		// At -80 dB the exposed sfxVolume parameter silences the mixer group until SFXStart sets
		// it back to 0 dB.
		audioMixer.SetFloat("sfxVolume", -80f);

		float mixerVolume;
		if (audioMixer.GetFloat("sfxVolume", out mixerVolume))
		{
			Debug.Log("sfx volume" + mixerVolume);
		}
		sfxSource.Stop();   // sfxSource는 효과음
		sfxOff = true;
	}
	public void SFXStart()
	{
		audioMixer.SetFloat("sfxVolume", 0f);
		sfxOff = false;
	}

	void LoadSound()
	{
		ReadySFX("EXPLOSION_Short_Smooth_Deep_stereo");
		ReadySFX("error");
		ReadySFX("island_win");
		ReadySFX("item_root");
		ReadySFX("player_die");
		ReadySFX("ui_complete_rewardbox");
		ReadySFX("ui_freebox_explo");
		ReadySFX("ui_freebox_shake");
		ReadySFX("ui_get_rewardbox");
		ReadySFX("ui_success");
		ReadySFX("ui_upgrade");
		ReadySFX("use_diamond");
		ReadySFX("chestboxOpen_0");
		ReadySFX("chestboxOpen_1");
		ReadySFX("ship_spawn");
		ReadySFX("ship_spawn_request");
		// journey is the only preloaded clip routed to sfxSource, at 0.9 volume.
		ReadySFX("journey", 0.9f, 1);
		ReadySFX("spark_hit");
	}

	//사용법 AudioManager.PlayButtonClick() 로사용!!
	public static void PlayButtonClick()
	{
		// ui_click is not in LoadSound, so the first call loads it through PlaySFX's fallback.
		AudioManager.Instance.PlaySFX("ui_click");
	}
}
