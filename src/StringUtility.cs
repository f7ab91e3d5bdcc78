using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared string helpers
/// </summary>
public static class StringUtility
{
    /// <summary>
    /// Removes every line break character (\r, \n)
    /// </summary>
    public static string RemoveNewLines(string str)
    {
        return ReplaceNewLines(str, "");
    }

    /// <summary>
    /// Replaces each line break (\r\n, \n, \r) with the given string
    /// </summary>
    public static string ReplaceNewLines(string str, string replacement)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }

        return str.Replace("\r\n", replacement).Replace("\n", replacement).Replace("\r", replacement);
    }

    /// <summary>
    /// The start index and the end index (just past the row, the line break left out) of the row holding the character
    /// </summary>
    public static Tuple<int, int> GetRowStartEndIndexFromCharacterIndex(string text, int characterIndex)
    {
        int start = characterIndex;
        while (start > 0 && text[start - 1] != '\n')
        {
            start--;
        }

        int end = characterIndex;
        while (end < text.Length && text[end] != '\n')
        {
            end++;
        }

        return Tuple.Create(start, end);
    }

    /// <summary>
    /// Turns katakana into hiragana; the length stays the same
    /// </summary>
    public static string ToHiragana(string str)
    {
        var sb = new StringBuilder(str.Length);
        foreach (var c in str)
        {
            // ァ (U+30A1) to ヶ (U+30F6) sit 0x60 after their hiragana
            if (c >= '\u30A1' && c <= '\u30F6')
            {
                sb.Append((char)(c - 0x60));
            }
            else
            {
                sb.Append(c);
            }
        }

        return sb.ToString();
    }
}
