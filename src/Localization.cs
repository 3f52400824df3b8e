using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/Localization. Localisation texts, one key per row.
/// </summary>
public class Localization : ScriptableObject
{
    public LocalizationData[] dataArray;
}

[System.Serializable]
public class LocalizationData
{
    public string Key;
    public string En;
    public string Ko;
}
