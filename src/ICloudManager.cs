/*
 * Runs registered cloud load and save callbacks behind a 0.4-second black-screen fade: a load
 * calls loadAction and then reloads the MainGame scene, while a save calls saveAction and fades
 * back in.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ICloudManager : MonoBehaviour
{
    public static ICloudManager Instance;

    public System.Action loadAction;
    public System.Action saveAction;

    private void Awake()
    {
        // Each Awake overwrites Instance, so the most recently awakened object wins.
        Instance = this;
    }
    public void ICloudLoad()
    {
        UI_Manager.Instance.BlackScreenOn(0.4f,
            delegate
            {
                if (loadAction != null)
                    loadAction();
                SceneManager.LoadScene("MainGame");
            }, true);
    }
    public void ICloudSave()
    {
        UI_Manager.Instance.BlackScreenOn(0.4f,
            delegate
            {
                if (saveAction != null)
                    saveAction();

                UI_Manager.Instance.BlackScreenOff(0.4f, null, true);
            }, true);
    }
}
