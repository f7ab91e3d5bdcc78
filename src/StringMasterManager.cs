/*
 * Holds the current language code and returns localized text from StringMasterTable rows. Awake
 * loads the table and sets the code. Get looks up a row by key, picks the field for the current
 * code, fills numbered placeholders and turns literal \n sequences into line breaks. Both
 * ChangeCurrentLangName overloads set the code and hand it to SaveDataAccessor: one cycles through
 * LANG_NAME_LIST and the other takes a given code.
 */
using System;
using System.Text;
using UnityEngine;

public class StringMasterManager : MasterManager
{
    private static StringMasterManager _instance;

    /// <summary>
    /// Awake runs inside AddComponent, so the table and the language code are ready before the
    /// first Instance call returns.
    /// </summary>
    public static StringMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("StringMasterManager");
                _instance = go.AddComponent<StringMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The order used by the parameterless ChangeCurrentLangName: en, ja, ko, tc, sc, then back to
    /// en.
    /// </summary>
    private string[] LANG_NAME_LIST = new string[] { "en", "ja", "ko", "tc", "sc" };
    private StringMasterTable table;
    /// <summary>
    /// Empty means unset. GetCurrentLangName initialises the code again in that case, while
    /// GetStrByLang treats an empty code as English.
    /// </summary>
    private string currentLangName = "";

    private void Awake()
    {
        table = new StringMasterTable();

        table.Load();

        InitCurrentLangName();
    }

    string GetSaveLangName()
    {
        return "ja";
    }

    void SetSaveLangName(string langName)
    {
        SaveDataAccessor.SetLangName(langName);
    }

    /// <summary>
    /// 端末の言語設定から言語名を取得
    /// </summary>
    /// <returns></returns>
    string GetLangNameFromDeviceSettings()
    {
        var langName = "";

        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
                langName = "sc";
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseTraditional:
                langName = "tc";
                break;
            case SystemLanguage.Korean:
                langName = "ko";
                break;
            case SystemLanguage.Japanese:
                langName = "ja";
                break;
            default:
            case SystemLanguage.English:
                langName = "en";
                break;
        }

        return langName;
    }

    void InitCurrentLangName()
    {
        currentLangName = GetSaveLangName();
    }

    /// <summary>
    /// Example: from "ko" (index 2) the next code is "tc", and from "sc", the last entry, it wraps
    /// to "en". A code not in the list leaves langId at 0, so the result is "ja".
    /// </summary>
    public void ChangeCurrentLangName()
    {
        var langId = 0;

        for (int i = 0; i < LANG_NAME_LIST.Length; i++)
        {
            if (currentLangName == LANG_NAME_LIST[i])
            {
                langId = i;
                break;
            }
        }

        if (langId >= LANG_NAME_LIST.Length - 1)
        {
            langId = 0;
        }
        else
        {
            langId++;
        }

        currentLangName = LANG_NAME_LIST[langId];

        SetSaveLangName(currentLangName);
    }

    /// <summary>
    /// Accepts any string without checking it against LANG_NAME_LIST. An unknown code makes
    /// GetStrByLang return English text, and an empty one is replaced on the next
    /// GetCurrentLangName call.
    /// </summary>
    public void ChangeCurrentLangName(string langName)
    {
        currentLangName = langName;
        SetSaveLangName(currentLangName);
    }

    public string GetCurrentLangName()
    {
        if (currentLangName == "")
        {
            InitCurrentLangName();
        }

        return currentLangName;
    }

    /// <summary>
    /// The first row with an equal key wins. A missing key returns a new StringMaster whose text
    /// properties are null, which Get turns into an empty string.
    /// </summary>
    StringMaster GetMasterData(string key)
    {
        for (var i = 0; i < table.All.Count; i++)
        {
            var stringMaster = table.All[i];

            if (stringMaster.key == key)
            {
                return stringMaster;
            }
        }
        return new StringMaster();
    }

    // key指定して翻訳データを取得し、プレースホルダーを{0}で置き換えたそれぞれの引数に置き換える
    public string Get(string key, params string[] replaceArgs)
    {
        StringMaster stringMaster = GetMasterData(key);

        string str = GetStrByLang(stringMaster);
        if (str == null)
        {
            return "";
        }

        // Placeholders are replaced before the literal \n conversion, so a backslash-n inside an
        // argument also becomes a line break.
        var strBdr = new StringBuilder(str);

        // Example: the text "Stage {0}/{1}" with the args "3" and "10" becomes "Stage 3/10". A
        // placeholder with no matching argument stays as written.
        if (replaceArgs != null && replaceArgs.Length > 0)
        {
            // 配列の要素数分、置換処理
            for (var i = 0; i < replaceArgs.Length; i++)
            {
                var placeHolder = "{" + i + "}";
                strBdr.Replace(placeHolder, replaceArgs[i]);
            }
        }

        // 改行文字を置き換える
        strBdr.Replace(@"\n", "\n");

        return strBdr.ToString();
    }

    // key指定して翻訳データを取得し、プレースホルダーを{0}でreplaceArgに置き換える
    public string Get(string key, string replaceArg)
    {
        // A null argument leaves args null, so no placeholder is replaced.
        string[] args = null;

        if (replaceArg != null)
        {
            args = new string[1] { replaceArg };
        }

        return Get(key, args);
    }

    public string Get(string key, int replaceArgInt)
    {
        return Get(key, replaceArgInt.ToString());
    }

    public string Get(string key, float replaceArgFloat)
    {
        // float.ToString uses the current culture, so the decimal separator can differ with the
        // device locale.
        return Get(key, replaceArgFloat.ToString());
    }

    string GetStrByLang(StringMaster stringMaster)
    {
        // Reads the field directly rather than through GetCurrentLangName. Any unknown or empty
        // code falls to the default branch and yields the English text.
        switch (currentLangName)
        {
            case "ko":
                return stringMaster.ko;
            case "tc":
                return stringMaster.tc;
            case "sc":
                return stringMaster.sc;
            case "ja":
                return stringMaster.ja;
            default:
            case "en":
                return stringMaster.en;
        }
    }

    /// <summary>
    /// Compares the stored code directly, so it returns false while the code is empty.
    /// </summary>
    public bool IsCurrentLangJa()
    {
        return currentLangName == "ja";
    }
}
