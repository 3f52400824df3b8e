// The game's Google cloud save manager: a key-value snapshot kept as one Google Play Games saved game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// Keeps the game's cloud data as a string-to-string dictionary that other code fills and reads
/// through the Set and Get methods, and stores it as one Google Play Games saved game. A save
/// clears the dictionary, calls saveAction so subscribers write their keys, then turns it into
/// UTF-8 JSON and commits it. A load reads and parses that JSON back into the dictionary, then
/// calls loadAction under the black screen and reloads MainGame. Both go through OpenSave, which
/// signs in if needed and opens the save. Every failure on the way is logged and shows the fail
/// popup; only a save shows the success popup.
/// </summary>
public class GoogleCloudManager : MonoBehaviour
{
    private static GoogleCloudManager sInstance;
    public static GoogleCloudManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                // AddComponent runs Awake at once, so Play Games is activated before the new
                // instance is returned.
                sInstance = new GameObject("@GoogleCloudManager").AddComponent<GoogleCloudManager>();
                DontDestroyOnLoad(sInstance.gameObject);
            }
            return sInstance;
        }
    }

    /// <summary>
    /// JsonUtility cannot serialize a Dictionary, so the snapshot is written as a list of key/value
    /// pairs.
    /// </summary>
    [Serializable]
    public class CloudEntry
    {
        public string key;
        public string value;
    }

    [Serializable]
    public class CloudSnapshot
    {
        public List<CloudEntry> entries = new List<CloudEntry>();
    }

    private const string SAVE_NAME = "CloudSave";

    public System.Action loadAction;
    public System.Action saveAction;

    /// <summary>
    /// Only holds data while subscribers write it during a save, or after a load has filled it; all
    /// values are kept as strings.
    /// </summary>
    private Dictionary<string, string> snapshot = new Dictionary<string, string>();

    private void Awake()
    {
        // A second manager destroys itself, so the first one stays and Activate is not run again.
        if (sInstance != null && sInstance != this)
        {
            Destroy(gameObject);
            return;
        }
        sInstance = this;
        PlayGamesPlatform.Activate();
    }

    public void SetBool(string key, bool value) { snapshot[key] = value ? "1" : "0"; }
    /// <summary>
    /// Invariant culture keeps the stored digits the same whatever the device locale, so GetInt
    /// parses them anywhere.
    /// </summary>
    public void SetInt(string key, int value) { snapshot[key] = value.ToString(CultureInfo.InvariantCulture); }
    public void SetString(string key, string value) { snapshot[key] = value; }

    public bool GetBool(string key, bool defaultValue)
    {
        string value;
        // Any stored text other than "1" or "0" gives the default; for example "true" returns
        // defaultValue.
        if (!snapshot.TryGetValue(key, out value) || (value != "1" && value != "0"))
            return defaultValue;
        return value == "1";
    }

    public int GetInt(string key, int defaultValue)
    {
        string value;
        int result;
        // A value that does not parse, such as "12a", falls back to defaultValue.
        if (snapshot.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return result;
        return defaultValue;
    }

    public string GetString(string key, string defaultValue)
    {
        string value;
        if (snapshot.TryGetValue(key, out value) && value != null)
            return value;
        return defaultValue;
    }

    // Collects every subscriber's keys into a fresh snapshot and commits it as the saved game.
    public void GoogleCloudSave()
    {
        OpenSave(delegate (ISavedGameClient client, ISavedGameMetadata meta)
        {
            byte[] data;
            try
            {
                // Cleared first, so a key that no subscriber writes this time is dropped from the
                // cloud save.
                snapshot.Clear();
                if (saveAction != null)
                    saveAction();
                data = Encoding.UTF8.GetBytes(ToJson());
            }
            catch (Exception e)
            {
                Fail("collecting the save failed: " + e);
                return;
            }

            // The committed bytes replace the whole saved game's data.
            client.CommitUpdate(meta, data, delegate (SavedGameRequestStatus commitStatus, ISavedGameMetadata written)
            {
                if (commitStatus != SavedGameRequestStatus.Success)
                    Fail("commit " + commitStatus);
                else
                    Success();
            });
        });
    }

    // Reads the saved game back into the snapshot, lets every subscriber load its keys and reloads MainGame.
    public void GoogleCloudLoad()
    {
        OpenSave(delegate (ISavedGameClient client, ISavedGameMetadata meta)
        {
            client.ReadBinaryData(meta, delegate (SavedGameRequestStatus readStatus, byte[] data)
            {
                // An empty save counts as no save, so loadAction never runs on nothing.
                if (readStatus != SavedGameRequestStatus.Success || data == null || data.Length == 0)
                {
                    Fail("no cloud save (" + readStatus + ")");
                    return;
                }
                try
                {
                    // FromJson throws before it clears anything, so a broken save leaves the
                    // current snapshot untouched.
                    FromJson(Encoding.UTF8.GetString(data));
                }
                catch (Exception e)
                {
                    Fail("reading the save failed: " + e);
                    return;
                }
                // As the iCloud restore does: the keys are loaded under the black screen and
                // MainGame starts again from them.
                UI_Manager.Instance.BlackScreenOn(0.4f, delegate
                {
                    if (loadAction != null)
                        loadAction();
                    SceneManager.LoadScene("MainGame");
                }, true);
            });
        });
    }

    // Signs in and opens the saved game; a failure on the way shows the fail popup.
    private void OpenSave(Action<ISavedGameClient, ISavedGameMetadata> opened)
    {
        Action<bool> signedIn = delegate (bool ok)
        {
            if (!ok)
            {
                Fail("sign-in failed");
                return;
            }
            ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
            // Save and load both open the same name, and the library settles conflicting copies
            // itself.
            client.OpenWithAutomaticConflictResolution(SAVE_NAME, delegate (SavedGameRequestStatus openStatus, ISavedGameMetadata meta)
            {
                if (openStatus != SavedGameRequestStatus.Success)
                    Fail("open " + openStatus);
                else
                    opened(client, meta);
            });
        };
        // Sign-in is skipped when the user is already authenticated.
        if (PlayGamesPlatform.Instance.localUser.authenticated)
            signedIn(true);
        else
            PlayGamesPlatform.Instance.Authenticate(signedIn);
    }

    private string ToJson()
    {
        CloudSnapshot save = new CloudSnapshot();
        foreach (var pair in snapshot)
            save.entries.Add(new CloudEntry { key = pair.Key, value = pair.Value });
        return JsonUtility.ToJson(save);
    }

    private void FromJson(string json)
    {
        CloudSnapshot save = JsonUtility.FromJson<CloudSnapshot>(json);
        if (save == null || save.entries == null)
            throw new FormatException("cloud save is not a snapshot");
        snapshot.Clear();
        foreach (var entry in save.entries)
            snapshot[entry.key] = entry.value;
    }

    private void Success()
    {
        Debug.Log("Google cloud: success");
        if (UI_Manager.Instance != null)
            UI_Manager.Instance.CloudSuccessPopup();
    }

    private void Fail(string reason)
    {
        Debug.LogError("Google cloud: " + reason);
        if (UI_Manager.Instance != null)
            UI_Manager.Instance.CloudFailPopup();
    }
}
