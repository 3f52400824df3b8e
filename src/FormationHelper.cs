/*
 * Tracks formation slots inside this trigger and lights only the nearest one each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormationHelper : MonoBehaviour
{
	public FormationPos nearFormation { get; private set; }

	private HashSet<FormationPos> formationSet = new HashSet<FormationPos>();

	public UI_Formation uiFormation;

	private void OnTriggerEnter(Collider other)
	{
		FormationPos fpos = other.GetComponent<FormationPos>();

		if (fpos != null && !formationSet.Contains(fpos))
		{
			formationSet.Add(fpos);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		FormationPos fpos = other.GetComponent<FormationPos>();

		if (fpos != null && formationSet.Contains(fpos))
		{
			fpos.InActive();
			formationSet.Remove(fpos);
		}
	}

	private void LateUpdate()
	{
		if (formationSet.Count <= 0)
		{
			nearFormation = null;
			return;
		}

		// Squared distances are enough to find the nearest slot. On a tie, the slot seen first in
		// the set wins.
		float minDist = Mathf.Infinity;
		FormationPos prevFormation = nearFormation;

		// Only the nearest slot is activated; the slot that was nearest before is reset when another
		// takes its place or when it exits the trigger.
		foreach (var fpos in formationSet)
		{
			float dist = (transform.position - fpos.transform.position).sqrMagnitude;
			if (minDist > dist)
			{
				minDist = dist;
				nearFormation = fpos;
			}
		}
		if (prevFormation != null && prevFormation != nearFormation)
			prevFormation.InActive();
		nearFormation.Active();
	}

	public void Clear()
	{
		// Empties the set without calling InActive on its slots, so a slot that is lit stays lit.
		formationSet.Clear();
		nearFormation = null;
	}
}
