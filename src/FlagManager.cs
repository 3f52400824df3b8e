/*
 * Holds the flag catalogue and turns the flags the player owns into four summed ability bonuses.
 * Awake indexes flagList by id and computes the bonuses. RefreshFlagAbility has to run again
 * whenever ownership changes; CheckIslandFlag does this after granting flags earned by cleared
 * islands.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagManager : MonoBehaviour
{
    public static FlagManager Instance;

    public float AbilityAttack { get; private set; }
    public float AbilityCoolTime { get; private set; }
    public float AbilityAcceleration { get; private set; }
    public float AbilityRotation { get; private set; }

    Dictionary<int, FlagInfo> flagDic = new Dictionary<int, FlagInfo>();

    public List<FlagInfo> flagList;
    
    void Awake()
    {
        Instance = this;

        foreach (FlagInfo flag in flagList)
        {
            // Dictionary.Add throws on a repeated key, so every id in flagList must be unique.
            flagDic.Add(flag.id, flag);
        }
        // The saved flags count from the start, not only once the flag popup has been opened.
        RefreshFlagAbility();
    }

    public bool GetFlagInfo(int flagId, out FlagInfo info)
    {
        if (flagDic.ContainsKey(flagId))
        {
            info = flagDic[flagId];
            return true;
        }

        info = null;
        return false;
    }

    /// <summary>
    /// Resets all four bonuses and sums abilityValue per ability type over the owned flags. Flag id
    /// 0 never counts, and other ability types are ignored.
    /// </summary>
    public void RefreshFlagAbility()
    {
        AbilityAttack = 0;
        AbilityCoolTime = 0;
        AbilityAcceleration = 0;
        AbilityRotation = 0;

        foreach(FlagInfo flag in flagList)
        {
            if (PlayerInfo.Instance.IsHaveFlag(flag.id) && flag.id != 0)
            {
                switch (flag.abilityType)
                {
                    case ESailorAbility.ATTACK:
                        AbilityAttack += flag.abilityValue;
                        break;
                    case ESailorAbility.COOLTIME:
                        AbilityCoolTime += flag.abilityValue;
                        break;
                    case ESailorAbility.ACCELERATION:
                        AbilityAcceleration += flag.abilityValue;
                        break;
                    case ESailorAbility.ROTATION:
                        AbilityRotation += flag.abilityValue;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Grants each ISLAND-priced flag the player does not own yet once ClearIslandCount reaches its
    /// price; with the default price of 10, that means 10 cleared islands.
    /// </summary>
    public void CheckIslandFlag()
    {
        foreach (FlagInfo flag in flagList)
        {
            if (flag.priceType == EFlagPriceType.ISLAND)
            {
                if (PlayerInfo.Instance.IsHaveFlag(flag.id) == false)
                {
                    if (PlayerInfo.Instance.ClearIslandCount >= flag.price)
                    {
                        PlayerInfo.Instance.BuyFlag(flag.id, true);
                    }
                }
            }
        }
        RefreshFlagAbility();
    }
}

[System.Serializable]
public class FlagInfo
{
    public int id;
    public Texture flagTexture;
    public Material flagMaterial;

    public ESailorAbility    abilityType;
    public float             abilityValue;

    public EFlagPriceType    priceType;
    /// <summary>
    /// For ISLAND-priced flags, the number of cleared islands required.
    /// </summary>
    public int               price = 10;
}
