// Stand-in for the Google Analytics V3 Unity plugin: LogEvent calls are recorded in a list, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public class LoggedEvent { public string category, action, label; public long value; }

    public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();
    static GoogleAnalyticsV3 sInstance;
    static GoogleAnalyticsV3() { EngineLoop.OnReset += () => { Events.Clear(); sInstance = null; }; }

    public static GoogleAnalyticsV3 instance
    {
        get
        {
            if (sInstance == null)
            {
                var go = new GameObject("GAv3");
                sInstance = go.AddComponent<GoogleAnalyticsV3>();
                DontDestroyOnLoad(go);
            }
            return sInstance;
        }
    }

    void Awake() { if (sInstance == null) sInstance = this; }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Events.Add(new LoggedEvent { category = eventCategory, action = eventAction, label = eventLabel, value = value });
    }
}
