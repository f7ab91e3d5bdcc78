/*
 * Keeps one shared in-memory list of words to mosaic. It is seeded once from the current
 * language's unique display words, keeping those whose saved mosaic setting is on, and add and
 * remove calls then change it directly. IsContain seeds the list before checking, but
 * GetTempMosaicWordList returns the live list without seeding. ClearAll empties it and marks it
 * seeded, so the saved settings are not reloaded.
 */
using System.Collections.Generic;

public class TalkTempMosaicWordList
{
    private static List<string> _tempMosaicWordList = new List<string>();
    private static bool _isInitialized                      = false;

    public static void Initialize()
    {
        if (_isInitialized)
        {
            return;
        }

        // The flag is set before the loop, so a lookup that throws leaves the list marked as
        // seeded with only the words added so far.
        _isInitialized = true;
        foreach (string word in NgWordMasterManager.Instance.GetUniqueDispWordList(StringMasterManager.Instance.GetCurrentLangName()))
        {
            if (SaveDataAccessor.GetWordMosaic(word))
            {
                _tempMosaicWordList.Add(word);
            }
        }
    }

    public static void ClearAll()
    {
        _tempMosaicWordList.Clear();

        _isInitialized = true;
    }

    public static void AddMosaicWord(string mosaicWord)
    {
        if (!_tempMosaicWordList.Contains(mosaicWord))
        {
            _tempMosaicWordList.Add(mosaicWord);
        }
    }

    public static void RemoveMosaicWord(string mosaicWord)
    {
        if (_tempMosaicWordList.Contains(mosaicWord))
        {
            _tempMosaicWordList.Remove(mosaicWord);
        }
    }

    public static bool IsContain(string word)
    {
        Initialize();

        return _tempMosaicWordList.Contains(word);
    }

    public static List<string> GetTempMosaicWordList()
    {
        return _tempMosaicWordList;
    }
}
