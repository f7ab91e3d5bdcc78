using System;
using System.Text;
using UnityEngine;

/// <summary>
/// 文字列操作の共通処理
/// </summary>
public static class StringUtility
{
    /// <summary>
    /// 改行文字(\r, \n)をすべて取り除く
    /// </summary>
    public static string RemoveNewLines(string str)
    {
        return ReplaceNewLines(str, "");
    }

    /// <summary>
    /// 改行(\r\n, \n, \r)をそれぞれ指定した文字列に置き換える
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
    /// 指定した文字が含まれる行の開始インデックスと終了インデックス(行末の次、改行は含まない)を返す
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
    /// カタカナをひらがなに変換する。文字数は変わらない
    /// </summary>
    public static string ToHiragana(string str)
    {
        var sb = new StringBuilder(str.Length);
        foreach (var c in str)
        {
            // ァ(U+30A1)〜ヶ(U+30F6)はひらがなの0x60前にある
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
