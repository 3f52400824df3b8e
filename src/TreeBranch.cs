/*
 * Grows a branch along its local z axis in 0.6 s, flattens it again after 2 s, then destroys it.
 */
using UnityEngine;
using DG.Tweening;

public class TreeBranch : MonoBehaviour
{
	private Hit myHit;

	private void Awake()
	{
		myHit = GetComponent<Hit>();
	}
	
	void Start()
	{
		transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
		transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutExpo);
		transform.DOScale(new Vector3(1.0f, 1.0f, 0.0f), 0.2f).SetDelay(2.0f).OnComplete(() =>
		{
			Destroy(gameObject);
		});
	}

	public void SetDamage(int dmg)
	{
		myHit.damage = dmg;
	}
}
