/*
 * Picks the font whose language list contains the system language; the first match wins.
 */
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "Font Map", menuName = "Zenvetor/Font Map", order = 10)]
public class FontMap : ScriptableObject
{
    public FontConfig[] Fonts;

    /// <summary>
    /// With no match it falls back to the first entry, so Fonts must not be empty.
    /// </summary>
    public Font GetCurrentFont()
    {
        foreach (FontConfig c in Fonts)
        {
            if (c.Languages.Contains(Application.systemLanguage))
                return c.Font;
        }
        return Fonts[0].Font;
    }
}
