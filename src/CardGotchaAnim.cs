/*
 * Drives a reveal animation for a drawn card or currency reward. The caller fills one of two UI
 * slots through SetCardData or SetMoneyType. It then picks the visuals through SetGrade or one of
 * the colour setters. CardOn, Skip and the particle play methods take no arguments and act on
 * whatever those calls chose. isCrew decides which slot CardOn and Skip reveal, and OnDisable sets
 * it back to true so every new enable starts on the card slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardGotchaAnim : MonoBehaviour {

	/// <summary>
	/// The three arrays are indexed in parallel by the colour setters, with red 0, yellow 1, purple
	/// 2 and green 3, so each needs at least four entries in that order; SetGrade also reads
	/// auraParticles 0 to 3.
	/// </summary>
	[SerializeField] private ParticleSystem[] auraParticles;
	[SerializeField] private ParticleSystem[] bottomParticles;	
	[SerializeField] private ParticleSystem[] shiningParticles;
	[SerializeField] private GameObject skipBtn;

	/// <summary>
	/// These hold the currently selected effects: the setters assign them, the play methods play
	/// them and Skip stops them, so they must be assigned before those run.
	/// </summary>
	public ParticleSystem ptcl_card_aura;
	public ParticleSystem ptcl_Legendary_bottom;
	public ParticleSystem ptcl_Legendary_shining;

	/// <summary>
	/// Filled only when a play method runs, by looking up the component on the selected particle's
	/// GameObject.
	/// </summary>
	private ParticleUnscaledTime unscaled_aura;
	private ParticleUnscaledTime unscaled_bottom;
	private ParticleUnscaledTime unscaled_shining;

	[SerializeField] private UI_ItemSlot cardSlot;
    [SerializeField] private UI_ItemSlot moneyTypeSlot;
    private Animator anim;

	[SerializeField] Image bgImage;
	[SerializeField] Color sBgColor;
	[SerializeField] Color aBgColor;
	[SerializeField] Color bBgColor;
	[SerializeField] Color cBgColor;

	[SerializeField] Image cardImage;
	[SerializeField] Sprite cPack;
	[SerializeField] Sprite bPack;
	[SerializeField] Sprite aPack;
	[SerializeField] Sprite sPack;

	[SerializeField] Color lrBgColor;
	[SerializeField] Color lyBgColor;
	[SerializeField] Color lpBgColor;
	[SerializeField] Color lgBgColor;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Each enable hides both reward slots and shows the skip button, so the reward stays hidden
    /// until CardOn or Skip reveals it.
    /// </summary>
    private void OnEnable()
    {
		if(cardSlot)
			cardSlot.gameObject.SetActive(false);

		if(moneyTypeSlot)
			moneyTypeSlot.gameObject.SetActive(false);

		if(skipBtn)
			skipBtn.gameObject.SetActive(true);
		  
    }

	private void OnDisable()
	{
		isCrew = true;
	}

	/// <summary>
	/// Hides the currency slot and fills the card slot with index 0, leaving the card slot hidden
	/// until CardOn or Skip.
	/// </summary>
	public void SetCardData(MySailorInventory sailorData)
	{
        if (moneyTypeSlot != null)
            moneyTypeSlot.gameObject.SetActive(false);

        cardSlot.SetData(sailorData, 0);
	}

	public void SetMoneyType(EMonenyType moneyType, int amount)
	{
        if (cardSlot != null)
            cardSlot.gameObject.SetActive(false);

        moneyTypeSlot.SetData(moneyType, amount);
    }

	/// <summary>
	/// The slot shown depends only on isCrew, not on which setter ran last, so isCrew must match
	/// the slot that was filled.
	/// </summary>
	public void CardOn()
	{
		if(isCrew)
		{
			if(cardSlot != null)
			{
				cardSlot.gameObject.SetActive(true);
				cardSlot.FreeBoxOpen ();
			}
		}
		else
		{
			if(moneyTypeSlot != null)
			{
                moneyTypeSlot.gameObject.SetActive(true);
                moneyTypeSlot.FreeBoxOpen();
			}
		}
	}

	/// <summary>
	/// Reveals the slot as CardOn does, then jumps the "Open" state on layer 0 to normalized time
	/// 1.0, its end, stops the selected particles and hides the skip button.
	/// </summary>
	public void Skip()
    {
        if (isCrew)
        {
            if (cardSlot != null)
            {
                cardSlot.gameObject.SetActive(true);
                cardSlot.FreeBoxOpen();
            }
        }
        else
        {
            if (moneyTypeSlot != null)
            {
                moneyTypeSlot.gameObject.SetActive(true);
                moneyTypeSlot.FreeBoxOpen();
            }
        }

        anim.Play("Open", 0, 1.0f);

        if (ptcl_card_aura)
            ptcl_card_aura.Stop();

        if (ptcl_Legendary_bottom)
            ptcl_Legendary_bottom.Stop();

        if (ptcl_Legendary_shining)
            ptcl_Legendary_shining.Stop();

		skipBtn.SetActive (false);
    }

	public void SkipBtnOff()
	{
		if(skipBtn)
			skipBtn.SetActive(false);
	}

	/// <summary>
	/// Each colour setter picks the same index in all three particle arrays and sets its background
	/// colour, whereas SetGrade replaces only the aura.
	/// </summary>
	public void SetPurple()
	{
		ptcl_card_aura = auraParticles [2];
		ptcl_Legendary_bottom = bottomParticles [2];
		ptcl_Legendary_shining = shiningParticles [2];

		bgImage.color = lpBgColor;
	}

	public void SetYellow()
	{
		ptcl_card_aura = auraParticles [1];
		ptcl_Legendary_bottom = bottomParticles [1];
		ptcl_Legendary_shining = shiningParticles [1];

		bgImage.color = lyBgColor;
	}

	public void SetGreen()
	{
		ptcl_card_aura = auraParticles [3];
		ptcl_Legendary_bottom = bottomParticles [3];
		ptcl_Legendary_shining = shiningParticles [3];

		bgImage.color = lgBgColor;
	}

	public void SetRed()
	{
		ptcl_card_aura = auraParticles [0];
		ptcl_Legendary_bottom = bottomParticles [0];
		ptcl_Legendary_shining = shiningParticles [0];

		bgImage.color = lrBgColor;
	}

	/// <summary>
	/// Grade picks background colour, pack sprite and aura index (c 0, b 1, a 2, s 3); bottom and
	/// shining particles keep their earlier selection, and any other grade changes nothing.
	/// </summary>
	public void SetGrade(EGrade grade)
	{
		switch(grade)
		{
			case EGrade.cClass:
				bgImage.color = cBgColor;
				ptcl_card_aura = auraParticles [0];
				cardImage.sprite = cPack;
				break;
			case EGrade.bClass:
				bgImage.color = bBgColor;
				ptcl_card_aura = auraParticles [1];
				cardImage.sprite = bPack;
				break;
			case EGrade.aClass:
				bgImage.color = aBgColor;
				ptcl_card_aura = auraParticles [2];
				cardImage.sprite = aPack;
				break;
			case EGrade.sClass:
				bgImage.color = sBgColor;
				ptcl_card_aura = auraParticles [3];
				cardImage.sprite = sPack;
				break;
		}
	}

	/// <summary>
	/// Each play method fetches the ParticleUnscaledTime on the currently selected system and calls
	/// its Play, so a setter must have chosen that system first.
	/// </summary>
	public void LegendaryStartParticlePlay()
	{
        unscaled_bottom = ptcl_Legendary_bottom.gameObject.GetComponent<ParticleUnscaledTime>();
        unscaled_bottom.Play();
	}

	public void LegendaryShiningParticlePlay()
	{
        unscaled_shining = ptcl_Legendary_shining.gameObject.GetComponent<ParticleUnscaledTime>();
        unscaled_shining.Play();
	}

	public void CardParticlePlay()
	{
        unscaled_aura = ptcl_card_aura.gameObject.GetComponent<ParticleUnscaledTime>();
        unscaled_aura.Play();
	}

	public bool isCrew = true;
}
