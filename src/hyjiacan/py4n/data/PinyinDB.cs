/*
 * Keeps one shared map from each Hanzi character to its pinyin readings, filled from the DATA text
 * table when the instance is built. It answers lookups in both directions, character to readings
 * and reading to characters. Update merges more entries into the same map afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace hyjiacan.py4n.data
{
    internal sealed partial class PinyinDB
    {
        public static PinyinDB Instance
        {
            get
            {
                // The first read builds the database and parses the whole table, and later reads
                // return that same object.
                return instance ?? (instance = new PinyinDB());
            }
        }

        private PinyinDB()
        {
            // The map must exist before LoadResource runs, because LoadResource adds into it.
            map = new Dictionary<char, string[]>();

            // 加载内置的资源
            LoadResource();
        }

        /// <summary>
        /// 新增拼音到字典中，或者更新已有的拼音
        /// </summary>
        /// <param name="data">要更新的拼音信息 每个KV： Key为汉字的Unicode字符 Value为拼音数组</param>
        /// <param name="replace">是否替换已有的拼音 若为true Value会替换已有的，否则保留已有的</param>
        public void Update(Dictionary<char, string[]> data, bool replace = false)
        {
            foreach (var item in data)
            {
                // New keys are always added, while an existing key is overwritten only when
                // replace is true; otherwise its old readings stay.
                if (!map.ContainsKey(item.Key))
                {
                    map.Add(item.Key, item.Value);
                    continue;
                }
                if (replace)
                {
                    map[item.Key] = item.Value;
                    continue;
                }
            }
        }

        /// <summary>
        /// 加载拼音数据资源
        /// </summary>
        public void LoadResource()
        {
            // Each non-empty line is a character followed by comma-separated readings, so a line
            // of one character then "a1,a2" maps that character to {"a1","a2"}. A repeated
            // character makes Dictionary.Add throw.
            string[] lines = DATA.Split('\n');
            foreach (string line in lines)
            {
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }
                char hanzi = line[0];
                string py = line.Trim().Substring(1);
                map.Add(hanzi, py.Split(','));
            }
        }

        /// <summary>
        /// 查询汉字的拼音
        /// </summary>
        /// <param name="hanzi">要查询的汉字</param>
        /// <returns>字符的拼音数组 没有拼音时返回一个空数组</returns>
        public string[] GetPinyin(char hanzi)
        {
            // An unknown character yields an empty array, never null.
            string[] pinyin = new string[0];
            if (map.ContainsKey(hanzi))
            {
                pinyin = map[hanzi];
            }
            return pinyin;
        }

        /// <summary>
        /// 查询拼音对应的汉字
        /// </summary>
        /// <param name="pinyin">拼音（不包含音调数字）</param>
        /// <param name="matchAll">是否完全匹配（不包含音调数字的情况下）</param>
        /// <returns>拼音对应的汉字信息</returns>
        public IEnumerable<char> GetHanzi(string pinyin, bool matchAll)
        {
            // Digits are stripped only in exact mode, so "zhong" matches "zhong1". Prefix mode
            // compares raw readings, so "zh" matches "zhong1".
            Regex reg = new Regex("[0-9]");
            // 精确匹配
            if (matchAll)
            {
                return map
                    .Where(item => item.Value.Any(py => reg.Replace(py, "").Equals(pinyin)))
                    .Select(item => item.Key);
            }
            // 前缀匹配
            return map
                .Where(item => item.Value.Any(py => py.StartsWith(pinyin)))
                .Select(item => item.Key);
        }
    }
}
