using System;
using UnityEngine;

/// <summary>
/// The font used for the listed system languages.
/// </summary>
[Serializable]
public class FontConfig
{
    public SystemLanguage[] Languages;
    public Font Font;
}
