/*
 * On each enable, stops any running fade and fades the light from 40 to 0 over 1.5 s.
 */
using UnityEngine;
using DG.Tweening;

public class HitFireLight : MonoBehaviour
{
	private Light myLight;
	void Awake()
	{
		myLight = GetComponent<Light>();
	}
	void OnEnable()
	{
        myLight.DOKill();
		myLight.intensity = 40f;
		myLight.DOIntensity(0, 1.5f);
	}
}
