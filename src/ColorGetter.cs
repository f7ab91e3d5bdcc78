/*
 * Color helpers: copy a color's RGB with a new alpha, or parse an HTML color code after prefixing
 * a missing '#'.
 */
using UnityEngine;
public class ColorGetter
{
    public static Color GetAlphaChangedColor(Color baseColor, float alpha)
    {
        return new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
    }

    public static Color GetColorFromHTMLColorCode(string htmlColorCode)
    {
        // So "ff0000" and "#ff0000" both parse.
        if(!htmlColorCode.StartsWith("#")) htmlColorCode = "#" + htmlColorCode;

        Color retColor;

        if(ColorUtility.TryParseHtmlString(htmlColorCode, out retColor))
            return retColor;

        Debug.LogError(htmlColorCode + "はColorに変換出来ません");

        return retColor;
    }
}
