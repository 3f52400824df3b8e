/*
 * Builds one generator slot per spawnable ship type on Awake and refreshes them all each time the
 * list is enabled. Alarm flashes the assigned graphics red and shakes the ship-count panel between
 * x -365 and -350 in four 0.07-second steps, then fades the graphics back to white.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_SpawnShipListManager : MonoBehaviour
{
	// objects
	private List<UI_GeneratorSlot> spawnSlotList = new List<UI_GeneratorSlot>();

	// inspector setting
	[SerializeField]
	private GameObject shipSrc;

	// Alarm
	[SerializeField]
	private Graphic[] graphic;
	[SerializeField]
	private RectTransform shipCountRectTransform;

	private List<EShipType> canSpawnShipType = new List<EShipType>();

	public void Alarm()
	{
		foreach ( var e in graphic)
		{
			// Killing the running tweens first makes a repeated Alarm restart instead of stacking
			// tweens.
			e.DOKill();
			e.DOColor(Color.red, 0.1f);	
		}
		shipCountRectTransform.DOKill();
		shipCountRectTransform.DOAnchorPosX(-365f, 0.07f).SetEase(Ease.Linear).OnComplete(()=>
		{
			shipCountRectTransform.DOAnchorPosX(-350f, 0.07f).SetEase(Ease.Linear).OnComplete(()=>
			{
				shipCountRectTransform.DOAnchorPosX(-365f, 0.07f).SetEase(Ease.Linear).OnComplete(()=>
				{
					shipCountRectTransform.DOAnchorPosX(-350f, 0.07f).SetEase(Ease.Linear);

					foreach (var e in graphic)
					{
						e.DOColor(Color.white, 0.1f);	
					}
				});				
			});	
		});	    
	}

	private void Awake()
	{
        // Six types; their order in this list sets the order of the slots.
        canSpawnShipType.Add(EShipType.Normal);
        canSpawnShipType.Add(EShipType.Rapid);
        canSpawnShipType.Add(EShipType.Cannon);
        canSpawnShipType.Add(EShipType.Gas);
        canSpawnShipType.Add(EShipType.Guide);
        canSpawnShipType.Add(EShipType.Multi);
        for (int i = 0; i < canSpawnShipType.Count; i++)
		{
			UI_GeneratorSlot slot = Instantiate(shipSrc, transform).GetComponent<UI_GeneratorSlot>();
			slot.SetData(canSpawnShipType[i]);
			spawnSlotList.Add(slot);
		}
	}

	/// <summary>
	/// Awake has already created the slots before OnEnable first runs, so this refresh always has
	/// slots to work on.
	/// </summary>
	private void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
 		foreach (var slot in spawnSlotList)
		{
			slot.Refresh();
		}
	}
}
