/*
 * Runs a timed weather cycle: a looping coroutine waits a random stretch of unpaused time,
 * switches to rain, waits again and switches back to normal, forever. Each switch runs the leaving
 * weather's end callback and the arriving weather's start callback. It then blends the camera
 * background and directional light toward that weather's colors. Weather entries come from the
 * inspector list and are looked up by type in a dictionary filled in Awake, so every type used
 * must be in that list. RainStart and RainOver start and stop the rain sound, the rain particles
 * and a randomly timed thunder coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    [SerializeField] Camera mainCamera;
    [SerializeField] Light directionalLight;
    [SerializeField] Color originalCameraColor;
    [SerializeField] Color originalLightColor;

    /// <summary>
    /// Filled once in Awake from weatherList; two entries with the same weatherType make
    /// Dictionary.Add throw.
    /// </summary>
    Dictionary<EWeatherType, Weather> weatherDic = new Dictionary<EWeatherType, Weather>();
    public List<Weather> weatherList = new List<Weather>();

    [SerializeField] EWeatherType nowWeather;

    [Header("오디오소스")]
    [SerializeField] AudioSource audioSource = null;
    [SerializeField] AudioSource effectAudioSource = null;

    [Header("클립")]
    [SerializeField] AudioClip raindropClip = null;
    [SerializeField] AudioClip thunderClip = null;

    [Header("파티클")]
    [SerializeField] ParticleSystem rainFallParticle = null;

    public bool isPause = false;

    private void Awake()
    {
        nowWeather = EWeatherType.NORMAL;

        foreach (var weather in weatherList)
        {
            weatherDic.Add(weather.weatherType, weather);
        }
    }

    void Start()
    {
        StartCoroutine(WeatherRoutine());
    }

    public void OriginalColorChange(Color camColor, Color lightColor)
    {
        // Throws KeyNotFoundException when weatherList has no NORMAL entry. The entry is written
        // back so the change holds even if Weather is a value type, where the local would be a
        // copy.
        Weather weather = weatherDic[EWeatherType.NORMAL];
        weather.lightColor = lightColor;
        weather.cameraColor = camColor;

        weatherDic[EWeatherType.NORMAL] = weather;
    }

    public void ChangeWeather(EWeatherType weather, float crossTime)
    {
        // NORMAL's end callback is never run, so leaving normal weather only triggers the new
        // weather's start callback.
        if (nowWeather != EWeatherType.NORMAL)
        {
            weatherDic[nowWeather].endCallBack.Invoke();
        }
        nowWeather = weather;
        StartCoroutine(WeatherChange(crossTime));
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield at once, so it reads the nowWeather just set
    /// by ChangeWeather. Color.Lerp clamps t to 0..1, so the frame where t passes 1 writes the
    /// exact target colors before the loop ends; with duration 1 and 0.02 s frames that is about
    /// the 51st frame.
    /// </summary>
    IEnumerator WeatherChange(float duration)
    {
        float totalTime = 0;
        Color startCamColor = mainCamera.backgroundColor;
        Color startLightColor = directionalLight.color;
        Weather weather = weatherDic[nowWeather];

        weather.startCallBack.Invoke();
        while (true)
        {
            totalTime += Time.deltaTime;
            var t = totalTime / duration;

            mainCamera.backgroundColor = Color.Lerp(startCamColor, weather.cameraColor, t);
            directionalLight.color = Color.Lerp(startLightColor, weather.lightColor, t);

            if (t > 1)
                break;
            yield return null;
        }
    }

    public void RainStart()
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        audioSource.clip = raindropClip;
        audioSource.volume = 0;
        // Volume starts at 0 and fades to 0.3 over 0.8 seconds, so the rain comes in without a
        // jump; a fade-out still pending from RainOver is killed so it cannot stop this loop.
        audioSource.DOKill();
        audioSource.DOFade(0.3f, 0.8f);
        audioSource.loop = true;
        audioSource.Play();

        rainFallParticle.gameObject.SetActive(true);
        rainFallParticle.Play();
        // StopCoroutine with a string only stops coroutines started with that same string, which
        // is why Thunder is started by name; restarting it also resets the first 10 s wait.
        StopCoroutine("Thunder");
        StartCoroutine("Thunder");
    }
    IEnumerator Thunder()
    {
        // The first strike comes after 10 s of rain, later gaps are drawn from 10 to 20 s.
        // Subtracting coolTime keeps the overshoot, so a totalTime of 10.03 carries 0.03 s into
        // the next wait.
        float coolTime = 10;
        float totalTime = 0;
        while (true)
        {
            totalTime += Time.deltaTime;
            if (totalTime / coolTime > 1)
            {
                totalTime -= coolTime;

                coolTime = UnityEngine.Random.Range(10f, 20f);

                UI_Manager.Instance.Thunder();

                // The flash comes first and the sound 0 to 1.5 s later; time spent waiting here is
                // not added to totalTime.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1.5f));

                effectAudioSource.PlayOneShot(thunderClip);
            }
            yield return null;
        }

    }

    public void RainOver()
    {
        // The clip only stops when the fade completes; RainStart's DOKill cancels this tween and
        // its callback if rain restarts within the 0.4 s.
        audioSource.DOFade(0, 0.4f).OnComplete(() =>
        {
            audioSource.Stop();
        });

        // Stop leaves the particle object active.
        rainFallParticle.Stop();
        StopCoroutine("Thunder");
    }

    void RainParticleOff()
    {
        rainFallParticle.gameObject.SetActive(false);
    }

    void Update()
    {
        //TestCode
        if (Input.GetKeyDown(KeyCode.T))
        {
            ChangeWeather(EWeatherType.RAIN, 1f);
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            ChangeWeather(EWeatherType.NORMAL, 1f);
        }
    }


    /// <summary>
    /// The countdowns only advance while isPause is false, so a pause freezes them instead of
    /// skipping time: clear weather lasts 180 to 200 s and rain 30 to 60 s of unpaused time, each
    /// entered with a 1 s color blend.
    /// </summary>
    IEnumerator WeatherRoutine()
    {
        while (true)
        {
            float coolTime = UnityEngine.Random.Range(180f, 200f);
            float totalTime = 0;
            while (true)
            {
                if (isPause)
                    yield return null;
                else
                {
                    totalTime += Time.deltaTime;
                    if (totalTime >= coolTime)
                        break;
                    yield return null;
                }
            }
            ChangeWeather(EWeatherType.RAIN, 1f);

            coolTime = UnityEngine.Random.Range(30f, 60f);
            totalTime = 0;
            while (true)
            {
                if (isPause)
                    yield return null;
                else
                {
                    totalTime += Time.deltaTime;
                    if (totalTime >= coolTime)
                        break;
                    yield return null;
                }
            }
            ChangeWeather(EWeatherType.NORMAL, 1f);
        }
    }
}
