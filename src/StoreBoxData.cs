/*
 * Serializable group of three UI Text references: goldText, diaText and crewText.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StoreBoxData 
{
	public Text goldText;
	public Text diaText;
	public Text crewText;
}
