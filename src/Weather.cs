using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One weather entry of WeatherManager's inspector list: the colours to blend to and the events
/// wired to its start and end.
/// </summary>
[Serializable]
public class Weather
{
    public EWeatherType weatherType;
    public Color cameraColor = Color.white;
    public Color lightColor = Color.white;
    public UnityEvent startCallBack = new UnityEvent();
    public UnityEvent endCallBack = new UnityEvent();
}
