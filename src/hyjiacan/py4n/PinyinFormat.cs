using System;

namespace hyjiacan.py4n {
    /// <summary>
    /// Flags combine with |, e.g. LOWERCASE | WITH_TONE_NUMBER is 4 + 512 = 516. Bit 0 is unused,
    /// and WITH_YU takes bit 10.
    /// </summary>
    [Flags]
    public enum PinyinFormat {
        None = 0,
        // 首字母大写
        CAPITALIZE_FIRST_LETTER = 1 << 1,
        // 小写
        LOWERCASE = 1 << 2,
        // 大写
        UPPERCASE = 1 << 3,
        // 使用 U 和 :(冒号) 代替 ü
        WITH_U_AND_COLON = 1 << 4,
        // 使用 V 代替 ü
        WITH_V = 1 << 5,
        // 使用 ü 的 Unicode 字符编码
        WITH_U_UNICODE = 1 << 6,
        // 使用 Yu 代替 Ü (仅在 CAPITALIZE_FIRST_LETTER 为真时有效)
        WITH_YU = 1 << 10,
        // 带声调[拼音]
        WITH_TONE_MARK = 1 << 7,
        // 不带声调[拼音]
        WITHOUT_TONE = 1 << 8,
        // 声调值为[拼音]数字，此处的数字是指 1、2、3、4、5
        WITH_TONE_NUMBER = 1 << 9,
    }
}
