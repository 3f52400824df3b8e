using System;
using UnityEngine;

/// <summary>
/// The text of one key in one language.
/// </summary>
[Serializable]
public struct Translated
{
    public SystemLanguage lang;
    public string str;
}
