/*
 * A choice button that shows TMP text, draws a cover fill while selected, and raises hover and
 * click events from MouseEventDetection. It also serves as a target for hidden words.
 * ReadyHiddenWordDataList records each occurrence of a word in the tag-stripped text. OnClick maps
 * a point to a character, marks the unhit records covering it as hit, and turns them red.
 * ExecBreakAnimation scatters every character and stops further mouse events. Indexes found in the
 * tag-stripped string are used directly as TMP character indexes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorySelectPanelButton : MonoBehaviour
{
    public TMP_Text text = null;
    public Image coverImage = null;
    public Image bgImage = null;
    public RectTransform selfRectTransform = null;
    public MouseEventDetection mouseEventDetection = null;

    private List<TalkHiddenWordResultData> _hiddenWordResultDataList = new List<TalkHiddenWordResultData>();
    private Tween _activeTween = null;
    private DOTweenTMPAnimator _tmproAnimator = null;
    /// <summary>
    /// Once true, hover and click no longer raise events; only ExecBreakAnimation sets it.
    /// </summary>
    private bool _isBroken = false;

    public event Action<StorySelectPanelButton> OnSelectedByMouse;
    public event Action<StorySelectPanelButton> OnClickedByMouse;

    private void Start()
    {
        // The animator is created in Start, so colour changes and the break animation depend on
        // Start having run.
        if (_tmproAnimator == null)
        {
            _tmproAnimator = new DOTweenTMPAnimator(text);
        }

        // 開始時にイベント登録
        if (mouseEventDetection != null)
        {
            // These handlers are subscribed once and check _isBroken on each event, so breaking
            // takes effect without unsubscribing.
            mouseEventDetection.OnHoverEnter += () =>
            {
                if (_isBroken)
                {
                    return;
                }
                OnSelectedByMouse?.Invoke(this);
            };
            mouseEventDetection.OnClicked += () =>
            {
                if (_isBroken)
                {
                    return;
                }
                OnClickedByMouse?.Invoke(this);
            };
        }
    }

    public void SetText(string buttonText)
    {
        text.text = buttonText;
    }

    private void OnDestroy()
    {
        // A fill still running stops with the button, so it no longer writes to its image.
        _activeTween?.Kill();
    }

    public void SetSelectedState(bool isSelected)
    {
        if (isSelected)
        {
            // Each call makes a new tween for the cover fill from 0.5 to 1 over 0.25 s, killing a
            // fill still running, and deselecting kills it only while it is still playing.
            _activeTween?.Kill();
            _activeTween = DOVirtual.Float(0.5f, 1f, 0.25f, (value) =>
            {
                coverImage.fillAmount = value;
            }).SetEase(Ease.OutQuad);
        }
        else
        {
            if (_activeTween != null && _activeTween.IsPlaying())
            {
                _activeTween.Kill();
                _activeTween = null;
            }
            coverImage.fillAmount = 0f;
        }

        // Selected text uses the white defined in Define; unselected text uses a fixed colour
        // code.
        text.color = isSelected ? ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_WHITE) : ColorGetter.GetColorFromHTMLColorCode("#5D5152");

    }

    /// <summary>
    /// The lazy pattern strips each rich-text tag separately. The ordinal search resumes after each
    /// match, so matches never overlap: "abab" with "ab" gives 0 and 2, while "aaa" with "aa" gives
    /// only 0. Each call appends new records.
    /// </summary>
    public void ReadyHiddenWordDataList(string dispWord, string hiddenWord)
    {
        int searchStartIndex = 0;
        string textNoTags = System.Text.RegularExpressions.Regex.Replace(text.text, "<.*?>", string.Empty);
        while (true)
        {
            int index = textNoTags.IndexOf(dispWord, searchStartIndex, StringComparison.Ordinal);
            if (index == -1)
            {
                break;
            }

            TalkHiddenWordResultData talkHiddenWordResultData = new TalkHiddenWordResultData();
            talkHiddenWordResultData.dispWord = dispWord;
            talkHiddenWordResultData.hiddenWord = hiddenWord;
            talkHiddenWordResultData.dispWordStartIndex = index;
            talkHiddenWordResultData.result = HIDDEN_WORD_RESULT.NO_HIT;

            _hiddenWordResultDataList.Add(talkHiddenWordResultData);

            searchStartIndex = index + dispWord.Length;
        }
    }

    /// <summary>
    /// The probe allows 20 units of slack. Hit records switch to NORMAL_HIT, so clicking the same
    /// word again returns null. Null is also returned when no character lies under the point.
    /// </summary>
    public List<TalkHiddenWordResultData> OnClick(Vector3 pos, Camera uiCamera)
    {
        // 一度陥没したものはヒットしない
        int charIndex = GetClickTextIndexWithOffset(pos, uiCamera, 20f);
        if (charIndex == -1)
        {
            return null;
        }

        List<int> hitWordList = new List<int>();
        for (int i = 0; i < _hiddenWordResultDataList.Count; i++)
        {
            if (_hiddenWordResultDataList[i].result != HIDDEN_WORD_RESULT.NO_HIT)
            {
                continue;
            }
            int startIndex = _hiddenWordResultDataList[i].dispWordStartIndex;
            int dispLength = _hiddenWordResultDataList[i].dispWord.Length;
            if (charIndex >= startIndex && charIndex < startIndex + dispLength)
            {
                hitWordList.Add(i);
                _hiddenWordResultDataList[i].result = HIDDEN_WORD_RESULT.NORMAL_HIT;

                // ヒットした単語の先頭文字の上辺中央、中心位置を設定
                TMP_CharacterInfo charInfo = text.textInfo.characterInfo[_hiddenWordResultDataList[i].dispWordStartIndex];
                // The top position is the midpoint of the top corners, and the centre is the
                // average of all four corners. Both are offset by the button's localPosition.
                _hiddenWordResultDataList[i].firstCharacterTopPos = selfRectTransform.localPosition + (charInfo.topLeft + charInfo.topRight) / 2;
                _hiddenWordResultDataList[i].firstCharacterCenterPos = selfRectTransform.localPosition + (charInfo.topLeft + charInfo.topRight + charInfo.bottomLeft + charInfo.bottomRight) / 4;
            }
        }

        // 対象単語が無い場合
        if (hitWordList.Count == 0)
        {
            return null;
        }

        // ヒットした単語の情報を返す
        List<TalkHiddenWordResultData> hitWordResultList = new List<TalkHiddenWordResultData>();
        foreach (int i in hitWordList)
        {
            hitWordResultList.Add(_hiddenWordResultDataList[i]);
        }

        // 赤色へ
        foreach (TalkHiddenWordResultData data in hitWordResultList)
        {
            ExecTextColorChange(data.dispWordStartIndex, data.dispWord.Length);
        }

        return hitWordResultList;
    }

    /// <summary>
    /// Probe 0 is the exact point, so a direct hit wins before any of the four shifted probes.
    /// Returns -1 only if all five miss.
    /// </summary>
    private int GetClickTextIndexWithOffset(Vector3 pos, Camera camera, float offset)
    {
        // 右左上下の順番でオフセット分ずらして、ヒットするならそちらも判定
        for (int i = 0; i < 5; i++)
        {
            Vector3 checkPos = pos;
            switch (i)
            {
                case (1):
                    checkPos = pos + new Vector3(offset, 0, 0);
                    break;
                case (2):
                    checkPos = pos + new Vector3(-offset, 0, 0);
                    break;
                case (3):
                    checkPos = pos + new Vector3(0, offset, 0);
                    break;
                case (4):
                    checkPos = pos + new Vector3(0, -offset, 0);
                    break;
            }
            int index = GetClickTextIndex(checkPos, camera);
            if (index >= 0)
            {
                return index;
            }
        }
        return -1;
    }

    private int GetClickTextIndex(Vector3 pos, Camera camera)
    {
        // ※イベント時から座標が変化している場合、それを考慮して指定が必要
        return TMP_TextUtilities.FindIntersectingCharacter(text, pos, camera, true);
    }

    /// <summary>
    /// Only characters in the range [index, index + length) change, and a duration of 0 makes the
    /// change instant.
    /// </summary>
    private void ExecTextColorChange(int index, int length)
    {
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            if (i >= index && i < index + length)
            {
                _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_NORMAL_HIT_RED), 0f);
            }
        }
    }

    public void ExecBreakAnimation(TalkHiddenWordResultData hitHiddenWordData)
    {
        // The flag is set before the sequence runs, so mouse events stop immediately. The callback
        // then runs when the sequence first updates.
        _isBroken = true;
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                AudioManager.Instance.PlaySe("break");
                for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
                {
                    RegistBreakAnimation(i);
                }
                bgImage.DOFade(0f, 1.0f);   // 土台
            });
    }

    private void RegistBreakAnimation(int i)
    {
        float duration = 1f;
        // The integer Range returns 0, 1 or 2, so each axis turns 0, 360 or 720 degrees.
        // FastBeyond360 makes whole turns actually spin.
        Vector3 randomRotate = new Vector3(360f * UnityEngine.Random.Range(0, 3), 360f * UnityEngine.Random.Range(0, 3), 360f * UnityEngine.Random.Range(0, 3));
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(_tmproAnimator.DORotateChar(i, randomRotate, duration, RotateMode.FastBeyond360).SetEase(Ease.OutQuad));

        // Over 1 s each character drifts up to 400 units in x and y and fades out. Every tween
        // goes to TalkTweenRegistManager.
        Vector3 moveVector = new Vector3(UnityEngine.Random.Range(-400f, 400f), UnityEngine.Random.Range(-400f, 400f), UnityEngine.Random.Range(-10f, 10f));
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(_tmproAnimator.DOOffsetChar(i, moveVector, duration).SetEase(Ease.OutQuad));
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(_tmproAnimator.DOFadeChar(i, 0f, duration).SetEase(Ease.OutQuad));
    }

    public bool IsBroken()
    {
        return _isBroken;
    }
}
