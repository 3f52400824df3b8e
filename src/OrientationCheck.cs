/*
 * Checks the screen orientation after each frame's updates and, on a switch between landscape and
 * portrait, sets the main camera's orthographic size (30 landscape, 45 portrait) and fires the
 * matching event. The three landscape values count as one state, so turning from left to right
 * landscape fires nothing. Start records the initial orientation, so no event fires for it.
 * Listeners subscribe through the Add methods or the public events on the static Instance.
 */
using UnityEngine;

public class OrientationCheck : MonoBehaviour {
    public static OrientationCheck Instance;

    public UnityEngine.Events.UnityEvent landscapeEvent = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent portraitEvent = new UnityEngine.Events.UnityEvent();

    ScreenOrientation curr;

    private void Awake()
    {
        Instance = this;
    }


    // Use this for initialization
    void Start () {
        curr = Screen.orientation;
	}
	
	// Update is called once per frame
	void LateUpdate () {

        if (Screen.orientation == ScreenOrientation.LandscapeLeft ||
            Screen.orientation == ScreenOrientation.LandscapeRight ||
            Screen.orientation == ScreenOrientation.Landscape)
        {
            if(curr != ScreenOrientation.LandscapeLeft &&
            curr != ScreenOrientation.LandscapeRight &&
            curr != ScreenOrientation.Landscape)
            {
                Camera.main.orthographicSize = 30;

                // Stored as the generic landscape value, which the check above treats like the
                // other two.
                curr = ScreenOrientation.Landscape;

                landscapeEvent.Invoke();
            }
        }

        else if(Screen.orientation == ScreenOrientation.Portrait && curr != ScreenOrientation.Portrait)
        {
            curr = Screen.orientation;

            Camera.main.orthographicSize = 45;

            portraitEvent.Invoke();
        }
	}

    public bool IsPortrait { get { return Screen.orientation == ScreenOrientation.Portrait; } }

    public void AddLandscapeEvent(UnityEngine.Events.UnityAction ac)
    {
        landscapeEvent.AddListener(ac);
    }
    public void AddPortraitEvent(UnityEngine.Events.UnityAction ac)
    {
        portraitEvent.AddListener(ac);
    }
}
