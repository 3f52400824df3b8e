/*
 * Shows a damage number whose visibility follows the main game's UI toggle. Start subscribes
 * SetActive to uiToggleDelegate and applies the current toggle state, and OnDestroy unsubscribes.
 * Each toggle fades the CanvasGroup over 0.6 seconds, and the object is deactivated only after a
 * fade-out completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_DamageCanvas : MonoBehaviour {

	private Text myText;
	[SerializeField]
	private CanvasGroup canvasGroup;

	private void Awake()
	{
		myText = GetComponentInChildren<Text>();
		// Replaces the serialized canvasGroup with the one on this object, adding one when none
		// exists.
		canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
	}

	private void Start()
	{
		if (UI_Manager.Instance != null)
		{			
			UI_Manager.Instance.ui_mainGame.uiToggleDelegate += SetActive;
			canvasGroup.gameObject.SetActive(UI_Manager.Instance.ui_mainGame.IsShowGuideUIToggle);
		}
	}

    private void OnDestroy()
    {
		if (UI_Manager.Instance != null)
		{			
			UI_Manager.Instance.ui_mainGame.uiToggleDelegate -= SetActive;
		}
    }

	public void SetDamage(int damage)
	{
		myText.text = damage.ToString();
	}

	public void SetActive(bool active)
	{
		if(active)
		{
			canvasGroup.gameObject.SetActive(true);
			// Killing the tweens stops a pending fade-out whose OnComplete would otherwise
			// deactivate the object after it has been shown again.
			canvasGroup.DOKill();
			canvasGroup.DOFade(1f, 0.6f);
		}
		else
		{
			canvasGroup.DOKill();
			canvasGroup.DOFade(0f, 0.6f).OnComplete(()=>{
				canvasGroup.gameObject.SetActive(false);
			});
		}
	}

	
}
