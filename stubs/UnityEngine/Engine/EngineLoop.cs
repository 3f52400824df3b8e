// The one non-Unity API: registers scene setups and prefabs, steps frames, feeds input and resets between runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static bool makingAsset;
        static bool inFrame;

        public static event Action OnReset;
        public static event Action OnTweenTick;
        internal static void RaiseTweenTick() => OnTweenTick?.Invoke();

        public static void RegisterScene(string name, Action setup) => World.scenes[name] = setup;
        public static void RegisterPrefab(string resourcesPath, GameObject prefab) => Resources.prefabs[resourcesPath] = prefab;

        public static GameObject NewPrefab(string name)
        {
            bool was = makingAsset;
            makingAsset = true;
            try { return new GameObject(name); } finally { makingAsset = was; }
        }

        public static void LoadFirstScene(string name) => World.LoadScene(name);

        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("EngineLoop.Frame called from inside a frame");
            inFrame = true;
            try { World.Frame(); } finally { inFrame = false; World.phase = 0; }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 60f - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            int n = (int)Math.Ceiling(maxSeconds * 60f - 1e-4);
            for (int i = 0; i < n; i++)
            {
                if (cond()) return true;
                Frame();
            }
            return cond();
        }

        public static void Reset()
        {
            World.ResetAll();
            Time.ResetClock();
            Random.InitState(0);   // a run after a reset draws the same random sequence
            Input.ResetAll();
            Application.openedUrls.Clear();
            Application.quitRequested = false;
            Application.platform = RuntimePlatform.Android;
            Application.dataPath = Application.BuildFolder;
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }

        public static void SetDataFolder(string path)
        {
            Application.persistentDataPath = path;
            PlayerPrefs.Reload();
        }

        /// <summary>The project's Assets folder (Application.dataPath), where editor actions write and Resources is read first; Reset puts the build folder back.</summary>
        public static void SetDataPath(string path) => Application.dataPath = path;

        public static string ActiveSceneName => World.sceneName;

        public static IEnumerable<GameObject> SceneRoots
        {
            get
            {
                var l = new List<GameObject>();
                foreach (var g in World.all) if (!g.dead && !g.isAsset && g.tr.parentT == null) l.Add(g);
                return l;
            }
        }

        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);
        public static void SetTouches(params Touch[] touches) => Input.touchList = touches ?? new Touch[0];
        public static void SetMouse(Vector3 pos, bool held)
        {
            Input.mousePos = pos;
            if (held && !Input.mouseHeld) Input.mouseDownThisFrame = true;
            if (!held && Input.mouseHeld) Input.mouseUpThisFrame = true;
            Input.mouseHeld = held;
        }
        public static void SetScroll(float delta) => Input.scroll = delta;
        /// <summary>The device the game runs on (Android unless a test sets it; Reset puts Android back).</summary>
        public static void SetPlatform(RuntimePlatform platform) => Application.platform = platform;

        public static IReadOnlyList<string> OpenedUrls => Application.openedUrls;
        public static bool QuitRequested => Application.quitRequested;
    }
}
