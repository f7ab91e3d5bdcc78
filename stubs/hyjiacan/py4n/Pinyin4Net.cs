// Stand-in for the rest of the vendored hyjiacan.py4n library: a text's pinyin, one reading a
// character (its first), joined by spaces; other characters are kept as they are. Readings are
// stored lower case with a tone number (zhong1, lv4), the one format the game asks for
// (WITH_TONE_NUMBER).
using System.Collections.Generic;
using hyjiacan.py4n.data;

namespace hyjiacan.py4n
{
    public static class Pinyin4Net
    {
        public static string GetPinyin(string text, PinyinFormat format)
        {
            var parts = new List<string>();
            foreach (var ch in text)
            {
                var readings = PinyinUtil.IsHanzi(ch) ? PinyinDB.Instance.GetPinyin(ch) : new string[0];
                parts.Add(readings.Length > 0 ? readings[0] : ch.ToString());
            }
            return string.Join(" ", parts);
        }
    }
}
