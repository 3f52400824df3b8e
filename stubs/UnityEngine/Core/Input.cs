// Stand-in for UnityEngine's Input and Touch (engine not available here); the engine loop fills the state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static Touch[] touchList = Array.Empty<Touch>();
        internal static Vector3 mousePos;
        internal static bool mouseHeld, mouseDownThisFrame, mouseUpThisFrame;
        internal static float scroll;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];
        public static Vector3 mousePosition => mousePos;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key) || keysDown.Contains(key);
        /// <summary>
        /// Only button 0 is tracked, so other buttons always read false, while Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDownThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUpThisFrame;
        /// <summary>
        /// Any other axis name gives 0 here, while Unity reads the axis from its input settings and
        /// throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;

        // Called by the engine loop after each frame: drops what lasts only one frame.
        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDownThisFrame = mouseUpThisFrame = false;
            scroll = 0f;
        }

        internal static void ResetAll()
        {
            EndFrame();
            keysHeld.Clear();
            touchList = Array.Empty<Touch>();
            mousePos = Vector3.zero;
            mouseHeld = false;
        }
    }
}
