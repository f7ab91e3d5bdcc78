/*
 * Holds word-judging results: TalkWordResultData pairs the chosen TalkMaster with entries for each
 * hidden word's id, displayed and hidden text, outcome and character positions.
 */
using System.Collections.Generic;

public class TalkHiddenWordResultData
{
    public int wordId;
    public int dispWordStartIndex;
    public string dispWord = "";
    public string hiddenWord = "";
    public HIDDEN_WORD_RESULT result;
    public UnityEngine.Vector3 firstCharacterCenterPos;
    public UnityEngine.Vector3 firstCharacterTopPos;
}

/// <summary>
/// 単語判定結果データ
/// </summary>
public class TalkWordResultData
{
    // 選択した言葉
    public TalkMaster talkMaster;

    // 隠されている文字のリスト
    public List<TalkHiddenWordResultData> talkHiddenWordResultDataList;
}
