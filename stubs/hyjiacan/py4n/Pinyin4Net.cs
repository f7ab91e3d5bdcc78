// Stand-in for the rest of the vendored hyjiacan.py4n library: a text's pinyin, one reading a
// character (its first), joined by spaces; other characters are kept as they are.
using System.Collections.Generic;
using System.Linq;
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
                parts.Add(readings.Length > 0 ? Format(readings[0], format) : ch.ToString());
            }
            return string.Join(" ", parts);
        }

        /// <summary>Readings are stored lower case with a tone number (zhong1, lv4).</summary>
        static string Format(string py, PinyinFormat format)
        {
            if ((format & PinyinFormat.WITHOUT_TONE) != 0) py = new string(py.Where(c => !char.IsDigit(c)).ToArray());
            if ((format & PinyinFormat.UPPERCASE) != 0) py = py.ToUpperInvariant();
            if ((format & PinyinFormat.CAPITALIZE_FIRST_LETTER) != 0 && py.Length > 0) py = char.ToUpperInvariant(py[0]) + py.Substring(1);
            return py;
        }
    }
}
