using hyjiacan.py4n;
using System;

public static class ChineseHelper__1
{
    /// <summary>
    /// Returns false for null or empty text and for any char that IsHanzi rejects.
    /// </summary>
    public static bool OnlyContainsChineseCharacters(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        foreach (char c in text)
        {
            if (!PinyinUtil.IsHanzi(c))
            {
                return false;
            }
        }
        return true;
    }

    public static string[] GetChinesePinyinArray(string text)
        => Pinyin4Net.GetPinyin(text, PinyinFormat.WITH_TONE_NUMBER).Split(' ');
}
