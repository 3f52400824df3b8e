/*
 * Uploads and downloads backups for a device id and reports the outcome through callbacks. Both
 * request methods set the shared form and callback fields, then start a Send coroutine. Any
 * transport failure, or any reply whose result_code is not 2000, fires networkingError. On success
 * the nested result.data object is handed to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class PercentCloud : MonoBehaviour
{
    /// <summary>
    /// Set in Awake without a check, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static PercentCloud Instance;
    private WWWForm formData;
    public Action networkingError;
    public delegate void JsonGetSuccess(Boomlagoon.JSON.JSONObject resultJson);
    JsonGetSuccess getDataSuccess;
    const string URL_BACKUP = "https://backup.example/backup/{0}/";
    private void Awake()
    {
        Instance = this;
    }

    IEnumerator Send(string url)
    {
        WWW www;
        // formData is the method switch: null sends a GET, set sends a POST. This request keeps
        // its own form and callback, so a later request cannot swap them before the answer comes.
        WWWForm form = formData;
        JsonGetSuccess callBack = getDataSuccess;
        if (form == null)
        {
            www = new WWW(url);
            
        }
        else
        {
            www = new WWW(url, form);
        }

        yield return www;

        if (www.error != null)
        {
            Debug.LogError("Networking is ERROR");
            if (networkingError != null)
                networkingError();
        }
        else
        {
            Boomlagoon.JSON.JSONObject json = Boomlagoon.JSON.JSONObject.Parse(www.text);

            if (json != null && json.GetNumber("result_code") == 2000)
            {
                if (form == null)
                    Debug.Log("GET Success :D");
                else
                    Debug.Log("POST Success :D");

                if (callBack != null)
                    callBack(json["result"].Obj["data"].Obj);
            }
            else
            {
                if (networkingError != null)
                    networkingError();
                Debug.LogError("RESULT CODE ERROR");
            }
        }
    }

    public void RequestBackup(string deviceId, string data, JsonGetSuccess callBack)
    {
        formData = new WWWForm();
        formData.AddField("content", data);
        // saved_at carries only the local calendar date in year-month-day form, with no time of
        // day.
        formData.AddField("saved_at", DateTime.Now.ToString("yyyy-MM-dd"));

        string url = string.Format(URL_BACKUP, deviceId);
        getDataSuccess = callBack;
        StartCoroutine(Send(url));
    }

    public void GetBackUpData(string deviceId, JsonGetSuccess callBack)
    {
        // Clearing the form makes Send issue a GET instead of a POST.
        formData = null;
        string url = string.Format(URL_BACKUP, deviceId);

        getDataSuccess = callBack;
        StartCoroutine(Send(url));
    }
}
