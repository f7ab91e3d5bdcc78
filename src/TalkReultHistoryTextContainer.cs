/*
 * Fills one line of the talk result history. The talk body has its line breaks turned into spaces
 * and is partly masked when the talk is flagged for mosaic. The line is aligned by speaker side,
 * and its hidden words are colored by how they were hit. Coloring goes through a
 * DOTweenTMPAnimator built over the final text, and that animator is released on destroy.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TalkReultHistoryTextContainer : MonoBehaviour
{
    public TMP_Text text;

    private DOTweenTMPAnimator _tmproAnimator;

    private void OnDestroy()
    {
        _tmproAnimator?.Dispose();
    }

    public void SetData(TalkWordResultData talkWordResultData, List<int> alreadyHitWordIdList)
    {
        var body = talkWordResultData.talkMaster.body;
        body = StringUtility.ReplaceNewLines(body, " ");
        if (talkWordResultData.talkMaster.is_check_body_mosaic)
        {
            body = GetMosaicReplacedBody(body);
        }

        text.text = body;
        // The animator is built after the text is set, so the character indexes match the final,
        // mosaic-replaced body. One from an earlier SetData is released first.
        _tmproAnimator?.Dispose();
        _tmproAnimator = new DOTweenTMPAnimator(text);


        switch (talkWordResultData.talkMaster.speaker_side)
        {
            // Speaker sides other than "left" and "right", including "center", align to bottom
            // center.
            case "left":
                text.alignment = TextAlignmentOptions.BottomLeft;
                break;
            case "right":
                text.alignment = TextAlignmentOptions.BottomRight;
                break;
            case "center":
            default:
                text.alignment = TextAlignmentOptions.BottomCenter;
                break;
        }


        // Words hit this time take their hit color. Words missed now but whose ID is in
        // alreadyHitWordIdList take the hint color. All other words keep the default color.
        foreach (var hiddenWordResultData in talkWordResultData.talkHiddenWordResultDataList)
        {
            if (hiddenWordResultData.result != HIDDEN_WORD_RESULT.NO_HIT)
            {
                ExecTextColorChange(hiddenWordResultData.dispWordStartIndex, hiddenWordResultData.dispWord.Length,
                    hiddenWordResultData.result);
            }
            else if (alreadyHitWordIdList.Contains(hiddenWordResultData.wordId))
            {
                ExecTextColorChangeForAlreadyHit(hiddenWordResultData.dispWordStartIndex,
                    hiddenWordResultData.dispWord.Length);
            }
        }
    }

    private void ExecTextColorChange(int index, int length, HIDDEN_WORD_RESULT hitType)
    {
        // Only characters in [index, index + length) are colored: index 4 with length 3 covers
        // characters 4, 5 and 6.
        for (var i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            if (i < index || i >= index + length)
            {
                continue;
            }

            // A head shot colors only its first character in the head-shot color, and its later
            // characters fall through to the red branch. For index 4 and length 3, character 4
            // gets the head-shot color and characters 5 and 6 turn red.
            if (hitType == HIDDEN_WORD_RESULT.HEAD_SHOT && i == index)
            {
                _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_HEAD_SHOT), 0f);
            }
            //マルチショットの場合は2文字目以降に適用しなければならない
            else if (hitType == HIDDEN_WORD_RESULT.MULTI_SHOT || hitType == HIDDEN_WORD_RESULT.MULTI_SHOT_DUPLICATE)
            {
                _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_DOUBLE_SHOT), 0f);
            }
            else
            {
                //HIT_WORD
                _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_NORMAL_HIT_RED), 0f);
            }
        }
    }

    private void ExecTextColorChangeForAlreadyHit(int index, int length)
    {
        for (var i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            if (i < index || i >= index + length)
            {
                continue;
            }

            // All colors are applied with zero duration, so the line appears already colored.
            _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_HINT), 0f);
        }
    }
    
    private string GetMosaicReplacedBody(string bodyText)
    {
        var mosaicWordList = TalkTempMosaicWordList.GetTempMosaicWordList();
        foreach (var mosaicWord in mosaicWordList)
        {
            //1文字のヤツは最低限のモザイク（文字全体）だったりするので置き換えしない
            if (mosaicWord.Length == 1) continue;

            // Words absent from the body are skipped; a match replaces every occurrence.
            if (!bodyText.Contains(mosaicWord)) continue;

            // The character at Length / 2 is swapped for the mosaic letter: "abcd" keeps "ab" and
            // "d", and "abc" keeps "a" and "c".
            var mosaicStartIndex = mosaicWord.Length / 2;
            var replacedMosaicWordForBodyText = mosaicWord.Substring(0, mosaicStartIndex)
                                                + Define.MOSAIC_REPLACE_LETTER
                                                + mosaicWord.Substring(mosaicStartIndex + 1);
            bodyText = bodyText.Replace(mosaicWord, replacedMosaicWordForBodyText);
        }

        return bodyText;
    }
}
