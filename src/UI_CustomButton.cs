/*
 * Button that tints its graphic while held and follows a single pointer. Releasing without a drag
 * fires onClick. Holding past preDelay fires onPushingRepeat about every repeatInterval, and once
 * that has happened onClick is suppressed on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


public class UI_CustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	private Graphic targetGraphic;
	[SerializeField]
	private Color normalColor = Color.white;
	[SerializeField]
	private Color pressedColor = new Color(0.3f, 0.3f, 0.3f);

	[SerializeField]
	private UnityEvent onClick;
	[SerializeField]
	private UnityEvent onPushingRepeat;
    [SerializeField]
    private float preDelay = 0.4f;
    [SerializeField]
    private float repeatInterval = 0.15f;


	/// <summary>
	/// A value of -99 means no pointer is held; any other pointer is ignored while one is down.
	/// </summary>
	private int pointerID = -99;
	private float totalTime;
	private bool isRepeat = false;
    private bool isExit = false;

	/// <summary>
	/// Reset is also the name of Unity's editor message, so the editor calls it when the component
	/// is added or reset.
	/// </summary>
	private void Reset()
	{
		pointerID = -99;
		totalTime = 0;
		isRepeat = false;
		if(targetGraphic != null)
		{
			targetGraphic.color = normalColor;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(pointerID != -99)return;

		if(targetGraphic != null)
		{
			targetGraphic.color = pressedColor;
		}
		pointerID = eventData.pointerId;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(pointerID != eventData.pointerId)return;
		if( !eventData.dragging && !isRepeat)
		{
			onClick.Invoke();
		}
		Reset();
	}

	private void LateUpdate()
	{
		if ( pointerID == -99)return;

		totalTime += Time.deltaTime;
		
		if (totalTime < preDelay)return;

		// With the defaults, the first repeat comes once 0.55 s is passed; subtracting 0.15 each
		// time then repeats roughly every 0.15 s.
		if (totalTime > preDelay + repeatInterval)
		{
			if(isRepeat == false)isRepeat = true;
			totalTime -= repeatInterval;

			onPushingRepeat.Invoke();
		}
	}
}
