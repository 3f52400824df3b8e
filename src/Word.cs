using System;

/// <summary>
/// One localisation key with its texts. A struct, so a new Word[] can be filled in place.
/// </summary>
[Serializable]
public struct Word
{
    public string id;
    public Translated[] str;
}
