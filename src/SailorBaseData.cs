/*
 * Serializable definition of one sailor: its id, grade, ability, text keys and portraits.
 */
using UnityEngine;

[System.Serializable]
public class SailorBaseData
{
    public ESailor id;
    public EGrade grade;
    public string defaultName;
    public string contentId;
    public string skillnameId;
    public ESailorAbility abilityType;
    public Sprite characterImage;
    public Sprite characterBlackImage;
    /// <summary>
    /// SailorDataManager.IsCanGiveSailor compares the owned level against this bound.
    /// </summary>
    public int maxCount = 5;
}
