using UnityEngine;

/// <summary>
/// Colours given on the 0-255 scale used by the design tools.
/// </summary>
public static class myColor
{
    public static Color GetColor(int r, int g, int b, int a = 255)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
}
