/*
 * Displays one flag in the shop grid: its texture, its ability bonus, and either its price or,
 * once owned, full colour. Clicks go to the owning UI_FlagPopup, which sets popupManager when it
 * creates the slot. Refresh reads ownership, ad counts and island progress from PlayerInfo, so it
 * must run again after any of these change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FlagSlot : MonoBehaviour
{
    [SerializeField] private RawImage myFlagImage;
    [SerializeField] private GameObject selectObj;
    [SerializeField] private GameObject unSelectObj;
    [SerializeField] private GameObject priceObj;
    [SerializeField] private Image priceIcon;
    [SerializeField] private Text priceText;
    [SerializeField] private Image abilityIcon;
    [SerializeField] private Text abilityText;

    [Header("sprites")]
    [SerializeField] private Sprite diaSprite;
    [SerializeField] private Sprite adsSprite;
    [SerializeField] private Sprite islandSprite;

    [SerializeField] private Sprite accelerationSprite;
    [SerializeField] private Sprite attackSprite;
    [SerializeField] private Sprite cooltimeSprite;
    [SerializeField] private Sprite rotationSprite;


    [HideInInspector] public UI_FlagPopup popupManager;
    public FlagInfo myData { get; private set; }

    public void SetFlagData(FlagInfo info)
    {
        myData = info;
        myFlagImage.texture = info.flagTexture;
        Refresh();
        // Ability types other than these four keep the prefab's sprite.
        switch (info.abilityType)
        {
            case ESailorAbility.ACCELERATION:
                abilityIcon.sprite = accelerationSprite;
                break;
            case ESailorAbility.ATTACK:
                abilityIcon.sprite = attackSprite;
                break;
            case ESailorAbility.COOLTIME:
                abilityIcon.sprite = cooltimeSprite;
                break;
            case ESailorAbility.ROTATION:
                abilityIcon.sprite = rotationSprite;
                break;
        }
        // For example, an abilityValue of 2.5 shows as "+2.5%".
        abilityText.text = $"+{info.abilityValue.ToString("F1")}%";
        // Flag id 0 has its ability icon and text hidden.
        if (myData.id == 0)
        {
            abilityIcon.gameObject.SetActive(false);
            abilityText.gameObject.SetActive(false);
        }
    }

    public void SelectThis()
    {
        // Only slots built by UI_FlagPopup have popupManager set.
        if (popupManager == null)
        {
            Debug.Log("FlagPopupManager is NULL");
            return;
        }
        popupManager.SelectedThis(this);
    }

    public void SetSelect(bool active)
    {
        if (selectObj)
            selectObj.SetActive(active);
        if (unSelectObj)
            unSelectObj.SetActive(!active);
    }

    public void Refresh()
    {
        if (PlayerInfo.Instance.IsHaveFlag(myData.id))
        {
            // Owned flags show at full colour with no price.
            myFlagImage.color = new Color(1, 1, 1);
            priceObj.SetActive(false);
        }
        else
        {
            priceObj.SetActive(true);
            switch (myData.priceType)
            {
                case EFlagPriceType.ADS:
                    priceIcon.sprite = adsSprite;
                    priceText.text = $"{PlayerInfo.Instance.GetFlagAdsCount(myData.id)}/{myData.price}";
                    priceIcon.SetNativeSize();
                    break;
                case EFlagPriceType.DIAMOND:
                    priceIcon.sprite = diaSprite;
                    priceText.text = $"{myData.price}";
                    priceIcon.SetNativeSize();
                    break;
                case EFlagPriceType.ISLAND:
                    priceIcon.sprite = islandSprite;
                    priceText.text = $"{PlayerInfo.Instance.ClearIslandCount}/{myData.price}";
                    // The island icon gets a fixed 57 by 57 size instead of its native size.
                    priceIcon.rectTransform.sizeDelta = Vector2.one * 57f;
                    break;
            }
            // Unowned flags are drawn at 30% alpha.
            myFlagImage.color = new Color(1, 1, 1, 0.3f);
        }
        // Only the equipped flag shows the selected state.
        if (myData.id == PlayerInfo.Instance.myData.selectedFlagId)
        {
            SetSelect(true);
        }
        else
        {
            SetSelect(false);
        }
    }

}
