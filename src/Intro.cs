/*
 * Runs the intro cutscene. Start waits until the Animator's first layer finishes its current
 * state, then records that the intro was shown, saves the player data and loads the MainGame
 * scene. The public methods each start or stop one effect: rain, music, kraken and turtle attacks,
 * cannon fire with sound, layered ship fires, lightning and gold particles. Some effects are timed
 * by coroutines on this object, and Thunder also relies on a delayed Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ricimi;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Intro : MonoBehaviour {

	public ParticleSystem ptcl_rain;
	public ParticleSystem ptcl_raindrop;

	public KrakenLeg krakenLegOne;
	public KrakenLeg krakenLegTwo;

	public TurtleLeaf[] turtleLeaf;

	public ParticleSystem[] ptcl_pirate_fire_R;
	public ParticleSystem[] ptcl_pirate_fire_L;
	public ParticleSystem[] ptcl_navy_fire_R;
	public ParticleSystem[] ptcl_navy_fire_L;

	public ParticleSystem[] ptcl_player0_burn;
	public ParticleSystem[] ptcl_player1_burn;
	public ParticleSystem[] ptcl_player2_burn;
	public ParticleSystem[] ptcl_player3_burn;
	public ParticleSystem[] ptcl_navy0_burn;
	public ParticleSystem[] ptcl_navy1_burn;
	public ParticleSystem[] ptcl_navy2_burn;
	public ParticleSystem[] ptcl_navy3_burn;

	public ParticleSystem[] ptcl_burn;

	[SerializeField] AudioSource BGMAudioSource;
	[SerializeField] AudioClip BGM;

	[Header("thunders")]
	[SerializeField] Image thunderImage;
	[SerializeField] Light directionalLight;

	[SerializeField] AudioSource effectAudioSource;
	[SerializeField] AudioClip thunderClip;


	public ParticleSystem ptclShining;
	public ParticleSystem ptclGoldFadeout;

	/// <summary>
	/// normalizedTime counts passes through the state, so 1.0 means the current state on layer 0
	/// has played through once.
	/// </summary>
	IEnumerator Start ()
	{
		var anim = GetComponent<Animator> ();

		// 안드로이드 에서 무한 루프 도는 이유.... normalizedTime이 Update 문에서 바뀌기때문에....? 
		// 한프레임 넘어가고 나서 시작 noamlizedTime 체크
		yield return null;

		while(true)
		{
			if(anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f)
			{
				break;
			}

			yield return null;
		}

		// SaveData runs before LoadScene, which replaces this scene.
		PlayerInfo.Instance.myData.isShowIntro = true;
		PlayerInfo.Instance.SaveData ();

		SceneManager.LoadScene ("MainGame");
	}

	public void BGMStart()
	{
		BGMAudioSource.PlayOneShot (BGM);
	}
	public void RainStart()
	{
		ptcl_rain.gameObject.SetActive (true);
		ptcl_raindrop.gameObject.SetActive (true);
	}

	/// <summary>
	/// Deactivates both rain GameObjects, undoing RainStart.
	/// </summary>
	public void RatinStop()
	{
		ptcl_rain.gameObject.SetActive (false);
		ptcl_raindrop.gameObject.SetActive (false);
	}

	public void KrakenAttackOne(){
		krakenLegOne.AttackTrigger (1);
	}
	public void KrakenAttackTwo(){
		krakenLegTwo.AttackTrigger (2);
	}

	public void TurtleAttack()
	{
		StartCoroutine (TurtleAttackCor ());
	}
	/// <summary>
	/// Attacks each leaf in array order, 0.1 s apart, and ends after the wait that follows the last
	/// one; with five leaves the attacks land at 0, 0.1, 0.2, 0.3 and 0.4 s and the coroutine ends
	/// at 0.5 s.
	/// </summary>
	IEnumerator TurtleAttackCor()
	{
		while(true)
		{
			for(int i=0; i<turtleLeaf.Length; i++)
			{
				turtleLeaf [i].Attack ();
				yield return new WaitForSeconds (0.1f);

				if(i == turtleLeaf.Length - 1)
				{
					yield break;
				}
			}

			yield return null;
		}

	}

	/// <summary>
	/// Each fire method plays one muzzle system by index, which must lie inside the matching array,
	/// and every shot also plays the shared cannon sound.
	/// </summary>
	public void PirateFireRight(int index)
	{
		ptcl_pirate_fire_R [index].Play ();
		CannonSound ();
	}

	public void PirateFireLeft(int index)
	{
		ptcl_pirate_fire_L [index].Play ();
		CannonSound ();
	}

	public void NavFireRight(int index)
	{
		ptcl_navy_fire_R [index].Play ();
		CannonSound ();
	}
		
	public void NavFireLeft(int index)
	{
		ptcl_navy_fire_L [index].Play ();
		CannonSound ();
	}

	/// <summary>
	/// Burn levels are cumulative and inclusive: level 2 turns on entries 0, 1 and 2, so level must
	/// be below the array length, and entries already on stay on. The matching _off method
	/// deactivates the whole array.
	/// </summary>
	public void Player0_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_player0_burn [i].gameObject.SetActive (true);
		}
	}

	public void Player0_burn_off()
	{
		for (int i = 0; i < ptcl_player0_burn.Length; i++) {
			ptcl_player0_burn [i].gameObject.SetActive (false);
		}
	}

	public void Player1_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_player1_burn [i].gameObject.SetActive (true);
		}
	}

	public void Player1_burn_off()
	{
		for (int i = 0; i < ptcl_player1_burn.Length; i++) {
			ptcl_player1_burn [i].gameObject.SetActive (false);
		}
	}

	public void Player2_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_player2_burn [i].gameObject.SetActive (true);
		}
	}

	public void Player2_burn_off()
	{
		for (int i = 0; i < ptcl_player2_burn.Length; i++) {
			ptcl_player2_burn [i].gameObject.SetActive (false);
		}
	}

	public void Player3_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_player3_burn [i].gameObject.SetActive (true);
		}
	}

	public void Player3_burn_off()
	{
		for (int i = 0; i < ptcl_player3_burn.Length; i++) {
			ptcl_player3_burn [i].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Plays the sound by name through the AudioManager singleton; every fire method calls it.
	/// </summary>
	public void CannonSound()
	{
		AudioManager.Instance.PlaySFX ("EXPLOSION_Recorded_03_stereo");
	}

	public void Navy0_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_navy0_burn [i].gameObject.SetActive (true);
		}
	}

	public void Navy0_burn_off()
	{
		for (int i = 0; i < ptcl_navy0_burn.Length; i++) {
			ptcl_navy0_burn [i].gameObject.SetActive (false);
		}
	}

	public void Navy1_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_navy1_burn [i].gameObject.SetActive (true);
		}
	}

	public void Navy1_burn_off()
	{
		for (int i = 0; i < ptcl_navy1_burn.Length; i++) {
			ptcl_navy1_burn [i].gameObject.SetActive (false);
		}
	}

	public void Navy2_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_navy2_burn [i].gameObject.SetActive (true);
		}
	}

	public void Navy2_burn_off()
	{
		for (int i = 0; i < ptcl_navy2_burn.Length; i++) {
			ptcl_navy2_burn [i].gameObject.SetActive (false);
		}
	}

	public void Navy3_burn(int level)
	{
		for (int i = 0; i <= level; i++) {
			ptcl_navy3_burn [i].gameObject.SetActive (true);
		}
	}

	public void Navy3_burn_off()
	{
		for (int i = 0; i < ptcl_navy3_burn.Length; i++) {
			ptcl_navy3_burn [i].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The flash starts at once and the sound 0.1 s later; Invoke finds ThunderSound by its name
	/// string, so renaming that method breaks the call.
	/// </summary>
	public void Thunder()
	{
		StartCoroutine(ThunderCoroutine());
		Invoke("ThunderSound", 0.1f);
	}

	void ThunderSound()
	{
		effectAudioSource.PlayOneShot(thunderClip);
	}

	IEnumerator ThunderCoroutine()
	{
		// The overlay appears at alpha 0.745 while the light jumps to intensity 60 and white.
		thunderImage.gameObject.SetActive(true);
		thunderImage.color = new Color(1,1,1, 0.745f);

		// The light's colour is kept so the flicker and the final fade can restore it.
		var prevColor = directionalLight.color;

		directionalLight.intensity = 60f;
		directionalLight.color = Color.white;
		
		// About half the strikes flicker: for 0.07 s the light drops to intensity 1 with its old
		// colour and the overlay hides, then a second full flash follows.
		if(UnityEngine.Random.value <= 0.5f)
		{
			yield return new WaitForSeconds(0.07f);
			directionalLight.intensity = 1f;
			directionalLight.color = prevColor;
			thunderImage.gameObject.SetActive(false);

			yield return new WaitForSeconds(0.07f);
			thunderImage.gameObject.SetActive(true);
			directionalLight.intensity = 60f;
			directionalLight.color = Color.white;
		}
        
		// Both tweens wait 0.1 s and then fade over 2 s, and the overlay is hidden once its alpha
		// reaches 0.
		thunderImage.DOColor(new Color(1,1,1, 0), duration: 2f)
        .SetDelay(0.1f)
        .OnComplete( ()=> thunderImage.gameObject.SetActive(false));

		directionalLight.DOColor(prevColor, 2f).SetDelay(0.1f);

		// The manual loop starts after the same 0.1 s, so intensity falls in step with the colour
		// tween.
		yield return new WaitForSeconds(0.1f);

		// calculate the total time
		float totalTime = 0f;
		float duration = 2f;

		while (true)
		{
			// update the timer
			totalTime += Time.deltaTime;
			float pct = totalTime / duration;
			// Mathf.Lerp clamps pct to 1, so the last frame sets 1.2 before the loop exits; at 1
			// s, pct is 0.5 and intensity is 60 + (1.2 − 60) × 0.5 = 30.6.
			directionalLight.intensity = Mathf.Lerp(60, 1.2f, pct);

			if(pct > 1)
			{	
				break;
			}
			
			yield return null;
		}
	}

    public void PtclBrunETC(int index)
    {
        StartCoroutine(PtclBurnETCCor(index));
    }
  
    /// <summary>
    /// Shows ptcl_burn[index] for 4 s of scaled time, counted in Time.deltaTime, then hides it.
    /// Calling it again for the same index while one is running starts a second timer, and
    /// whichever finishes first hides the effect.
    /// </summary>
    IEnumerator PtclBurnETCCor(int index)
    {
        float total = 0.0f;
        float duration = 4.0f;

		ptcl_burn[index].gameObject.SetActive(true);

        while (true)
        {
            total += Time.deltaTime;

            if (total >= duration)
            {
				ptcl_burn[index].gameObject.SetActive(false);
                break;
            }

            yield return null;
        }
    }

	/// <summary>
	/// Activates the GameObject if it is inactive by itself, then plays it; ParticleGoldFadeOut
	/// does the same for the gold system.
	/// </summary>
	public void ParticleShiningPlay()
	{
		if(!ptclShining.gameObject.activeSelf)
			ptclShining.gameObject.SetActive(true);

		ptclShining.Play();
	}

	public void ParticleGoldFadeOut()
	{
		if(!ptclGoldFadeout.gameObject.activeSelf)
			ptclGoldFadeout.gameObject.SetActive(true);

		ptclGoldFadeout.Play();
	}


}
