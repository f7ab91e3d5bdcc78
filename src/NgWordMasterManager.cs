/*
 * Serves NG word rows loaded once from NgWordMasterTable, filtered by language code. The list
 * getters scan every row and copy the matches in table order. GetRandom and
 * GetRandomWordWithoutMosaic use the language from StringMasterManager.Instance, so that manager
 * is created and loaded on first use. GetFromWord matches rows by pinyin sequence through
 * ChineseHelper and IndexOfStringSubsequence, keeps the longest match, and writes the matched
 * slice of the input into that row's word through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;


public class NgWordMasterManager : MasterManager
{
    private static NgWordMasterManager _instance;

    /// <summary>
    /// Creates a GameObject that holds this component and survives scene loads. Unity calls Awake
    /// during AddComponent, so the table is already loaded when the first instance is returned.
    /// </summary>
    public static NgWordMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("NgWordMasterManager");
                _instance = go.AddComponent<NgWordMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private NgWordMasterTable table;

    private void Awake()
    {
        table = new NgWordMasterTable();

        table.Load();
    }

    /// <summary>
    /// Returns a new list of the rows whose lang equals the given code exactly, in table order. An
    /// unknown code gives an empty list.
    /// </summary>
    public List<NgWordMaster> GetList(string lang)
    {
        List<NgWordMaster> ret = new List<NgWordMaster>();

        var dataList = table.All;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].lang == lang)
            {
                ret.Add(dataList[i]);
            }
        }

        return ret;
    }

    // 指定した言語の単語リストを返却する
    public List<string> GetWordList(string lang)
    {
        // Duplicate words are kept, and an unknown code yields an empty list.
        List<string> ret = new List<string>();
        var dataList = table.All;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].lang == lang)
            {
                ret.Add(dataList[i].word);
            }
        }

        return ret;
    }

    // 指定した言語の表示用単語リストを返却する
    public List<string> GetDispWordList(string lang)
    {
        // Several rows may share a disp_word, so this list can repeat entries;
        // GetUniqueDispWordList drops them.
        List<string> ret = new List<string>();
        var dataList = table.All;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].lang == lang)
            {
                ret.Add(dataList[i].disp_word);
            }
        }

        return ret;
    }

    /// <summary>
    /// Picks uniformly among the rows of the current language and expects at least one such row.
    /// With none, Random.Range(0, 0) returns 0 and indexing the empty list throws.
    /// </summary>
    public NgWordMaster GetRandom()
    {
        string currentLangName = StringMasterManager.Instance.GetCurrentLangName();
        List<NgWordMaster> langMasterList = new List<NgWordMaster>();

        var masterList = table.All;
        foreach (var master in masterList)
        {
            if (master.lang == currentLangName)
            {
                langMasterList.Add(master);
            }
        }

        // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1.
        return langMasterList[UnityEngine.Random.Range(0, langMasterList.Count)];
    }

    /// <summary>
    /// Returns a random disp_word of the current language that is not in mosaicWordList, compared
    /// as exact strings.
    /// </summary>
    public string GetRandomWordWithoutMosaic(List<string> mosaicWordList)
    {
        string currentLangName = StringMasterManager.Instance.GetCurrentLangName();
        List<string> notMosaicList = new List<string>();

        foreach (var x in table.All)
        {
            if (x.lang == currentLangName && !mosaicWordList.Contains(x.disp_word))
            {
                notMosaicList.Add(x.disp_word);
            }
        }
        // もしモザイク付きの単語のみだったらランダムな単語を選んでモザイクをかける
        if (notMosaicList.Count > 0)
        {
            return notMosaicList[UnityEngine.Random.Range(0, notMosaicList.Count)];
        }
        else
        {
            // This fallback may pick a row that is already in mosaicWordList.
            string word = GetRandom().disp_word;
            // Example: "abcde" gives index 2 and becomes "ab", the mosaic letter, then "de".
            // "abcd" becomes "ab", the letter, then "d". A one-letter word becomes just the
            // letter.
            int index = word.Length / 2;
            return word.Substring(0, index) + Define.MOSAIC_REPLACE_LETTER + word.Substring(index + 1);
        }
    }

    // 渡された単語を含むNGワードを抽出する
    public NgWordMaster GetFromWord(string word)
    {
        NgWordMaster ngWord = null;  // ワードマスター
        int index = 0;  // wordが始まるindex
        // Scans every row regardless of lang, and compares only the rows for which
        // OnlyContainsChineseCharacters is true.
        foreach (var x in table.All)
        {
            if (ChineseHelper.OnlyContainsChineseCharacters(x.word))
            {
                string[] chineseWordList = ChineseHelper.GetChinesePinyinArray(x.word);
                string[] subChineseWordList = ChineseHelper.GetChinesePinyinArray(word);
                // Looks for the row's pinyin inside the passed word's pinyin. The result is its
                // start in the passed word, or -1.
                int startIndex = IndexOfStringSubsequence(subChineseWordList, chineseWordList);

                if (startIndex >= 0)
                {
                    // When several rows match, the one with the longer word wins. On equal length
                    // the first row found stays, because the comparison is strict.
                    if (ngWord != null)
                    {
                        if (ngWord.word.Length < x.word.Length)
                        {
                            ngWord = x;
                            index = startIndex;
                        }
                    }
                    else
                    {
                        ngWord = x;
                        index = startIndex;
                    }
                }
            }
        }

        // With no pinyin match this logs and returns null, so callers must handle null.
        if (ngWord == null)
        {
            Debug.LogError("Not found word: " + word);
            return null;
        }

        // wordをngWordの単語に置き換える
        // NGワードマスターはlangが同じかつword(differenceに変換する前の単語)が被りがないことが保証されているのでリフレクションを使う
        Type type = ngWord.GetType();
        PropertyInfo wordProperty = type.GetProperty("word");

        if (wordProperty != null)
        {
            // Takes as many characters as the chosen row's word has, starting at the match
            // position, and stores them as that row's word. The row object from table.All is
            // changed in place.
            string convertWord = word.Substring(index, ngWord.word.Length);
            wordProperty.SetValue(ngWord, convertWord, null);
        }

        return ngWord;
    }

    // Outer（外の）文字列配列にInner（内の）文字列配列が連続で含まれる場合の開始してindexを返す、含まれない場合は-1
    private int IndexOfStringSubsequence(IList<string> outer, IList<string> inner)
    {
        // An empty inner sequence counts as not found (-1) rather than a match at 0. This also
        // keeps the do-while below from reading inner[0] on an empty list.
        if (inner.Count == 0)
        {
            return -1;
        }

        if (outer.Count < inner.Count)
        {
            return -1;
        }

        // Tries each start at which inner still fits. Example: outer [a,b,c,d] and inner [c,d]:
        // starts 0 and 1 fail on their first element, start 2 matches both, and 2 is returned.
        for (var outerIndex = 0; outerIndex <= (outer.Count - inner.Count); outerIndex++)
        {

            var innerIndex = 0;
            var allMatch = true;
            do
            {
                // Uses string Equals, so the comparison is exact and case-sensitive.
                if (!outer[outerIndex + innerIndex].Equals(inner[innerIndex]))
                {
                    allMatch = false;
                    break;
                }
            } while (++innerIndex < inner.Count);

            if (allMatch)
            {
                return outerIndex;
            }
        }

        return -1;
    }

    /// <summary>
    /// Keeps only the first occurrence of each disp_word among the rows of that language, in table
    /// order.
    /// </summary>
    public List<string> GetUniqueDispWordList(string lang)
    {
        List<string> ret = new List<string>();
        var dataList = table.All;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].lang == lang)
            {
                if (!ret.Contains(dataList[i].disp_word))
                {
                    ret.Add(dataList[i].disp_word);
                }
            }
        }

        return ret;
    }
}
