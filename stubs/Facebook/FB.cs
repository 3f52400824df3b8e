// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): local init, app-activation counter, no network.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        static HideUnityDelegate onHide;
        public static bool IsInitialized { get; private set; }
        public static int InitCount { get; private set; }
        public static int ActivateAppCount { get; private set; }

        static FB() { EngineLoop.OnReset += Reset; }
        static void Reset() { IsInitialized = false; onHide = null; InitCount = ActivateAppCount = 0; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            InitCount++;
            onHide = onHideUnity;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { ActivateAppCount++; }

        // Test helper: fires the hide callback registered by Init, as the SDK does when it covers or uncovers the game.
        public static void SimulateHide(bool isGameShown) { onHide?.Invoke(isGameShown); }
    }
}
