// Stand-in for the rest of the vendored hyjiacan.py4n library (compiled into Program beside its
// src/hyjiacan part): which characters are Hanzi.
namespace hyjiacan.py4n
{
    public static class PinyinUtil
    {
        /// <summary>A Hanzi is a character of the CJK Unified Ideographs block (U+4E00 to U+9FA5).</summary>
        public static bool IsHanzi(char ch) => ch >= 0x4e00 && ch <= 0x9fa5;
    }
}
