/*
 * Keeps cooldowns as absolute expiry times in ObscuredPrefs under COOLTIME_ plus the caller's key.
 * AddCooltimeSecondFromNow writes them, and GetLeftCoolTime reads them back as a remaining
 * TimeSpan.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

/// <summary>
/// 초단위
/// </summary>
public static class CoolTimeManager
{
    private const string COOLTIMEKEY = "COOLTIME_{0}";

    public static TimeSpan GetLeftCoolTime(string key)
    {
        long keyTime = -1;
        string timeKey = ObscuredPrefs.GetString(string.Format(COOLTIMEKEY, key), "");
        DateTime resultTime = DateTime.Now;

        // With no stored value, resultTime stays at now, so the result is zero or just below it;
        // past an expiry it is negative.
        if (timeKey != "")
        {
            keyTime = Convert.ToInt64(timeKey);
        }

        if (keyTime != -1)
        {
            resultTime = DateTime.FromBinary(keyTime);
        }
        // Example: a 60 second cooldown checked 20 seconds later returns about 40 seconds.
        return resultTime.Subtract(DateTime.Now);
    }

    public static string GetTimeToString(TimeSpan timeSpan)
    {
        if (timeSpan.TotalSeconds > 0)
        {
            // Example: 3725 seconds formats as 01:02:05; zero or negative time gives an empty
            // string.
            return string.Format("{0}:{1}:{2}", timeSpan.Hours.ToString("D2"), timeSpan.Minutes.ToString("D2"), timeSpan.Seconds.ToString("D2"));
        }

        return "";
    }

    public static void AddCooltimeSecondFromNow(string key ,int coolTime)
    {
        DateTime dateTime = DateTime.Now.AddSeconds(coolTime);

        ObscuredPrefs.SetString(string.Format(COOLTIMEKEY, key), dateTime.ToBinary().ToString());
    }

    public static void DeleteCoolTime(string key)
    {
        string prefsKey = string.Format(COOLTIMEKEY, key);

        if (ObscuredPrefs.HasKey(prefsKey))
        {
            ObscuredPrefs.DeleteKey(prefsKey);
        }
    }

    public static bool HaveKey(string key)
    {
        return ObscuredPrefs.HasKey(string.Format(COOLTIMEKEY, key));
    }
}
