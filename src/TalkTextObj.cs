/*
 * Shows one line of talk text and handles clicks on its hidden words. SetTalkData builds one
 * hidden-word entry per occurrence of each shown word in the tag-free body, registers the line
 * with the inner-world or normal manager, and starts the display at once or after a delay counted
 * down in Update. StartTextAnimation fades the characters in one by one, colors already-hit words
 * or hint rows, and moves the line. In normal mode it then fades the line and reports its results.
 * OnClick maps a click to a character, marks the unhit words covering it and recolors them, while
 * ExecBreakAnimation scatters the characters and reports to the inner-world manager.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// テキスト１行毎
/// </summary>
public class TalkTextObj : MonoBehaviour
{
    public TMP_Text text;
    public RectTransform selfRectTransform;
    public RectTransform childRectTransform;
    /// <summary>
    /// Graphics that follow the text's visibility: made transparent in SetTalkData, faded to the
    /// row's alpha on display, and faded to zero on exit or break.
    /// </summary>
    public List<MaskableGraphic> alphaChangeTargetList = new List<MaskableGraphic>();
    /// <summary>
    /// Only the entry whose index equals sp_prefab_pattern_index is left active; null entries are
    /// skipped.
    /// </summary>
    public List<GameObject> spPrefabPatternList        = new List<GameObject>();

    /// <summary>
    /// Each pair is a vertical gradient: ExecTextGradientColorChange puts the top color on vertices
    /// 1 and 2 and the bottom color on vertices 0 and 3 of each character quad.
    /// </summary>
    [Header("--------------")]
    public Color32 normalHitTextTopColor;
    public Color32 normalHitTextBottomColor;

    [Header("--------------")]
    public Color32 headShotTextTopColor;
    public Color32 headShotTextBottomColor;

    [Header("--------------")]
    public Color32 doubleShotTextTopColor;
    public Color32 doubleShotTextBottomColor;

    [Header("--------------")]
    public Color32 hintRowTextTopColor;
    public Color32 hintRowTextBottomColor;

    [Header("--------------")]
    public Color32 alreadyHitTextTopColor;
    public Color32 alreadyHitTextBottomColor;

    /// <summary>
    /// One entry per occurrence, with results changed in place by OnClick; the same objects are
    /// passed to a manager when the line ends or breaks.
    /// </summary>
    private List<TalkHiddenWordResultData> _hiddenWordResultDataList =
        new List<TalkHiddenWordResultData>();

    /// <summary>
    /// Seconds left before the display starts; it is positive only while a nonzero delay is
    /// pending.
    /// </summary>
    private float _actionStartTimer;
    private TalkMaster _talkMaster;
    private DOTweenTMPAnimator _tmproAnimator;
    /// <summary>
    /// Fade-in tweens of characters and graphics, kept so ExecBreakAnimation can kill them; exit
    /// fades are not added here.
    /// </summary>
    private List<Tween> _textDispAnimationList = new List<Tween>();
    /// <summary>
    /// Set by ExecBreakAnimation; the inner-world drop checks it on arrival to decide whether to
    /// start its endless bob.
    /// </summary>
    private bool _startDisappearing;
    private bool _isTutorialStayMode;
    private bool _isTutorialLoopMode;
    /// <summary>
    /// Becomes true fadeAnimTime seconds after the display starts; OnClick returns null until then.
    /// </summary>
    private bool _isNowClickable;
    /// <summary>
    /// Ids of words hit earlier. When SetTalkData receives a list, that list object itself is kept,
    /// so later changes to it by the caller are seen here.
    /// </summary>
    private List<int> _alreadyHitWordIdList = new List<int>();

    private void Update()
    {
        // Counts down with the manager's skip-aware delta. Once the timer crosses zero it stops
        // being positive, so the display starts exactly once.
        if (_actionStartTimer > 0)
        {
            _actionStartTimer -= TalkModeCommonManager.Instance.GetTimeDeltaTimeWithSkipMode();
            if (_actionStartTimer <= 0)
            {
                StartTextAnimation(_talkMaster);
            }
        }
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="talkMaster"></param>
    public void SetTalkData(TalkMaster talkMaster, int rowIndex = 0, List<int> alreadyHitWordIdList = null)
    {
        _talkMaster = talkMaster;

        // A null argument keeps the existing list, initially empty.
        if (alreadyHitWordIdList != null)
        {
            _alreadyHitWordIdList = alreadyHitWordIdList;
        }

        // Entries are built from talkMaster alone, before the text is assigned, because their
        // offsets come from the body string rather than from the rendered text.
        ReadyHiddenWordDataList(talkMaster, rowIndex);

        // テキスト
        text.text = "";

        // Sets decor graphics to alpha 0 and keeps their RGB, so the fade-in in StartTextAnimation
        // has something to fade from.
        foreach (Graphic graphic in alphaChangeTargetList)
        {
            graphic.color = ColorGetter.GetAlphaChangedColor(graphic.color, 0);
        }

        // スペシャルプレハブを差し替え
        if (spPrefabPatternList.Count > 0)
        {
            // When a row has no matching index, for example sp_prefab_pattern_index -1, every
            // pattern is switched off.
            for (int index = 0; index < spPrefabPatternList.Count; index++)
            {
                if (spPrefabPatternList[index] != null)
                {
                    spPrefabPatternList[index].SetActive(index == _talkMaster.sp_prefab_pattern_index);
                }
            }
        }

        // The body is checked against the shared mosaic list, where single-character words never
        // count. On a match, the material is picked by using the saved WORD_MOSAIC config value as
        // an index into mosaicFontMaterials.
        if (_talkMaster.is_check_body_mosaic && IsContainMosaicWordFromBodyText(_talkMaster.body))
        {
            text.fontSharedMaterial = CommonResourceGetter.Instance.mosaicFontMaterials[SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC)];
        }

        // The line registers with the manager of the current mode. In normal mode, results and
        // removal later go to TalkManager, and a break reports to InnerWorldTalkManager.
        if (TalkModeCommonManager.Instance.IsInnerWorldNow())
        {
            InnerWorldTalkManager.Instance.RegistActiveTalkTextObjList(this);
        }
        else
        {
            TalkManager.Instance.RegistActiveTalkTextObjList(this);
        }

        // A zero delay starts the display immediately; any other value is handed to Update's
        // countdown.
        if (talkMaster.delay == 0)
        {
            StartTextAnimation(talkMaster);
        }
        else
        {
            _actionStartTimer = talkMaster.delay;
        }
    }


    /// <summary>
    /// 「,」区切りの単語データを「@」区切りの正と誤の[単語+ルビ文字]へ
    /// </summary>
    /// <param name="talkMaster"></param>
    /// <param name="rowIndex"></param>
    private void ReadyHiddenWordDataList(TalkMaster talkMaster, int rowIndex)
    {
        // An empty target list leaves no entries, so OnClick can never hit on this line.
        if (talkMaster.target_word_list == "")
        {
            return;
        }

        // Newlines are dropped before splitting, so a list written over several lines still splits
        // cleanly, for example "sun@moon,rain@snow" gives two word entries.
        var hiddenWordStrList = StringUtility.RemoveNewLines(talkMaster.target_word_list).Split(',');

        int index = 0;
        foreach (string wordData in hiddenWordStrList)
        {
            string[] wordDataSplitted = wordData.Split('@');
            // Each entry must be exactly "shown@hidden" with some shown text; a bad entry is logged
            // and skipped, the rest still load.
            if (wordDataSplitted.Length != 2 || wordDataSplitted[0] == "")
            {
                Debug.LogError("TalkMasterのtarget_word_list[" + talkMaster.target_word_list + "]の構造がおかしい");
                continue;
            }
            string dispWord   = wordDataSplitted[0];
            string hiddenWord = wordDataSplitted[1];

            // 対象の文字列のすべてのIndexを返す
            int endIndex = 0;

            // HTMLタグを除去した文字列
            string plainBodyText = System.Text.RegularExpressions.Regex.Replace(talkMaster.body, "<.*?>", string.Empty);

            // Finds non-overlapping occurrences in order with ordinal comparison, resuming after
            // each match, so "aa" in "aaaa" starts at 0 and 2. Offsets are counted in the
            // tag-stripped body, so they index visible characters, not markup.
            while (true)
            {
                int startIndex = plainBodyText.IndexOf(dispWord, endIndex, System.StringComparison.Ordinal);

                if (startIndex == -1)
                {
                    // 対象単語はもうない
                    break;
                }

                var talkHiddenWordResultData = new TalkHiddenWordResultData();
                // Ids count occurrences only, across all words of the row: row 2 with three
                // occurrences gives 20, 21, 22. Bad entries and words not found do not advance
                // index.
                talkHiddenWordResultData.wordId               = rowIndex * 10 + index++;
                talkHiddenWordResultData.dispWord             = dispWord;
                talkHiddenWordResultData.hiddenWord           = hiddenWord;
                talkHiddenWordResultData.dispWordStartIndex   = startIndex;
                talkHiddenWordResultData.result               = HIDDEN_WORD_RESULT.NO_HIT;
                _hiddenWordResultDataList.Add(talkHiddenWordResultData);

                endIndex = startIndex + dispWord.Length;
            }
        }
    }

    /// <summary>
    /// フェードイン開始
    /// </summary>
    /// <param name="talkMaster"></param>
    private void StartTextAnimation(TalkMaster talkMaster)
    {
        // A text_size of 0 keeps the font size already on the component.
        if (talkMaster.text_size != 0)
        {
            text.fontSize = talkMaster.text_size;
        }
        // The full body, tags included, is assigned here; TMP renders the tags as styling, and the
        // character info that the loops below read comes from this text.
        text.text = talkMaster.body;

        // テキストをセットした直後に透明にしておき、文字情報を生成させてから一文字ずつフェードインさせる
        text.alpha = 0;

        // The animator is created once and reused when loop mode restarts the display.
        if (_tmproAnimator == null)
        {
            _tmproAnimator = new DOTweenTMPAnimator(text);
        }

        // Each character is made invisible and half size at once, so the staggered tweens below
        // grow and fade it in from that state.
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            _tmproAnimator.DOFadeChar(i, 0, 0);
            _tmproAnimator.DOScaleChar(i, 0.5f, 0);
        }

        // ヒット済みのテキスト表示 異世界では「ヒント行」以外の表示には影響がないのでここでは判定しない
        if (!TalkModeCommonManager.Instance.IsInnerWorldNow())
        {
            foreach (var hiddenWordResultData in _hiddenWordResultDataList)
            {
                if (_alreadyHitWordIdList.Contains(hiddenWordResultData.wordId))
                {
                    // ヒットしている場合は、ヒットカラーで全体を染める
                    ExecTextGradientColorChange(hiddenWordResultData.dispWordStartIndex, hiddenWordResultData.dispWord.Length, alreadyHitTextTopColor, alreadyHitTextBottomColor);
                }
                else
                {
                    // ヒントモードの場合は、当該単語の行全体を染める
                    if (SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY) == 0)
                    {
                        // Uses the rendered text to find the row holding the word's first
                        // character, then colors Item2 minus Item1 characters starting at Item1.
                        var rowRangeIndex = StringUtility.GetRowStartEndIndexFromCharacterIndex(text.text, hiddenWordResultData.dispWordStartIndex);
                        ExecTextGradientColorChange(rowRangeIndex.Item1, rowRangeIndex.Item2 - rowRangeIndex.Item1, hintRowTextTopColor, hintRowTextBottomColor);
                    }
                }
            }
        }

        // Spreads the starts over 0.4 s: with 20 characters each starts 0.02 s after the previous,
        // so the last starts at 0.38 s and finishes at 0.78 s. With zero characters the float
        // division gives infinity and the loop below does not run.
        float interval       = 0.4f / _tmproAnimator.textInfo.characterCount;

        // A text_alpha of 0 is read as fully opaque, so this field cannot make a row invisible.
        var wordAlpha = talkMaster.text_alpha == 0 ? 1 : talkMaster.text_alpha;

        // 一文字ずつフェードイン アニメーション
        float fadeAnimTime   = 0.4f;
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            // Alpha rises linearly to wordAlpha while scale goes from 0.5 to 1 with an OutBack
            // overshoot, both over 0.4 s, after the per-character delay.
            var seq =
                DOTween.Sequence()
                       .Append(
                           _tmproAnimator.DOFadeChar(i, wordAlpha, fadeAnimTime)
                                         .SetEase(Ease.Linear))
                       .Join(
                           _tmproAnimator.DOScaleChar(i, 1, fadeAnimTime)
                                         .SetEase(Ease.OutBack)
                       )
                       .SetDelay(i * interval);

            // Each tween goes to the central registry and to _textDispAnimationList, so a break
            // can kill it before it finishes.
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(seq);

            _textDispAnimationList.Add(seq);
        }

        // Clicks open 0.4 s after the start, when the first character is done but later ones may
        // still be fading in.
        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(fadeAnimTime, () =>
        {
            _isNowClickable = true;
        }));

        // Decor graphics fade to the same alpha as the text over the same 0.4 s.
        foreach (Graphic graphic in alphaChangeTargetList)
        {
            var alphaChanger = 
                graphic.DOFade(wordAlpha, 0.4f);

            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(alphaChanger);

            _textDispAnimationList.Add(alphaChanger);
        }

        if (TalkModeCommonManager.Instance.IsInnerWorldNow())
        {
            // Inner world: the line appears at pos_from_x at y 450 and drops to the target. The
            // drop lasts (450 - pos_to_y) / 200 s, so pos_to_y 50 takes 2 s and -150 takes 3 s.
            selfRectTransform.localPosition = new Vector3(talkMaster.pos_from_x, 450);
            AudioManager.Instance.PlaySe("word_drop", 1);

            // 異世界の場合は、到着地点Yが上にいくほど移動時間が短い。
            var tween =
                selfRectTransform.DOLocalMove(
                                     new Vector3(
                                                 talkMaster.pos_to_x
                                               , talkMaster.pos_to_y
                                     ), (450 - talkMaster.pos_to_y) / 200.0f, false
                                 )
                                 .SetEase(Ease.OutQuart)
                                 .OnComplete(() =>
                                 {
                                     // startDisappearingがfalseなら(つまり異世界のまま何もせずにいる場合、もしくは速攻で落ちた単語を叩いた場合)
                                     // 移動完了後ポヨポヨするアニメーションを追加する
                                     if (!_startDisappearing)
                                     {
                                         // Unless a break has started, the line then bobs forever
                                         // between the target and (pos_from_x, pos_from_y), each
                                         // leg taking duration seconds. The starting height of 450
                                         // is not part of the bob.
                                         TalkTweenRegistManager.Instance.RegistActiveTweenNormal(
                                             selfRectTransform.DOLocalMove(
                                                                  new Vector3(
                                                                              talkMaster
                                                                                .pos_from_x
                                                                            , talkMaster
                                                                                .pos_from_y
                                                                  ), talkMaster.duration, false
                                                              )
                                                              .SetEase(Ease.InOutQuad)
                                                              .SetLoops(-1, LoopType.Yoyo));
                                     }
                                 });
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tween);
        }
        else
        {
            // OPチェーンモードは、タイピングゲーム的な作りなので、位置はPositionに従います。
            selfRectTransform.localPosition = new Vector3(talkMaster.pos_from_x, talkMaster.pos_from_y);
            // Normal mode moves the line linearly from the from position to the to position over
            // duration seconds, and the completion callback picks what happens next.
            var tween =
                selfRectTransform.DOLocalMove(
                                     new Vector3(
                                                 talkMaster.pos_to_x
                                               , talkMaster.pos_to_y
                                     ), talkMaster.duration, false
                                 )
                                 .SetEase(Ease.Linear)
                                 .OnComplete(() =>
                                 {
                                     // Stay mode leaves the line where it stopped. Loop mode runs
                                     // the whole display again from the from position. Otherwise
                                     // the line reports its results and removes itself.
                                     if (_isTutorialStayMode)
                                     {
                                         // 何もしない
                                     }
                                     else if (_isTutorialLoopMode)
                                     {
                                         StartTextAnimation(talkMaster);
                                     }
                                     else
                                     {
                                         // Results are handed over before unregistering and
                                         // destroying, so the manager gets the final hit states of
                                         // every entry, including NO_HIT ones.
                                         TalkManager.Instance.RegistTalkHiddenWordResultData(_talkMaster, _hiddenWordResultDataList);
                                         TalkManager.Instance.RemoveActiveTalkTextObjList(this);
                                         GameObject.Destroy(gameObject);
                                     }
                                 });
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tween);
        }

        // The base tilt is set on the child, so the spin and shake below act apart from the
        // parent's move tween.
        childRectTransform.rotation = Quaternion.Euler(0, 0, talkMaster.angle);

        // rotate_speed is used as the length in seconds of one loop of the spin, so larger values
        // turn more slowly.
        if (talkMaster.rotate_speed != 0)
        {
            var tween =
                childRectTransform.DOLocalRotate(
                    new Vector3(0, 0, 360), talkMaster.rotate_speed, RotateMode.FastBeyond360
                    ).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tween);
        }

        if (talkMaster.shake_strengs != 0)
        {
            // Shakes the child for the whole move duration, with strength shake_strengs and
            // vibrato 20.
            var tween = childRectTransform.DOShakePosition(talkMaster.duration, talkMaster.shake_strengs, 20, 1, false, false);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tween);
        }

        // Exit fades start 0.2 s before the move ends: with duration 3 the characters and graphics
        // fade from 2.8 s to 3.0 s, finishing as the completion callback runs. Stay mode skips
        // them, so its line stays visible.
        if (!TalkModeCommonManager.Instance.IsInnerWorldNow())
        {
            if (!_isTutorialStayMode)
            {
                float disappearAnimTime = 0.2f;
                // 一文字ずつフェードアウト アニメーション
                for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
                {
                    var seq =
                        DOTween.Sequence()
                               .Append(
                                   _tmproAnimator.DOFadeChar(i, 0, disappearAnimTime)
                                                 .SetEase(Ease.Linear))
                               .SetDelay(talkMaster.duration - 0.2f);

                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(seq);
                }

                foreach (Graphic graphic in alphaChangeTargetList)
                {
                    // Starts with the characters' fade-out, near the end of the move.
                    var     alphaSwitch =
                        graphic.DOFade(0, disappearAnimTime).SetDelay(talkMaster.duration - 0.2f);

                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(alphaSwitch);
                }
            }
        }
    }

    /// <summary>
    /// 単語クリック判定
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="uiCamera"></param>
    /// <returns></returns>
    public List<TalkHiddenWordResultData> OnClick(Vector3 pos, Camera uiCamera, int headShotLv)
    {
        // Returns null until the fade-in window set by StartTextAnimation has passed.
        if (!_isNowClickable) return null;

        // クリック位置からすぐ近くの文字のインデックスを取得してみる
        int characterIndex = GetClickTextIndexWithOffset(pos, uiCamera, 0.1f);
        // -1 means neither the click point nor any of its four offset probes touched a visible
        // character.
        if (characterIndex == -1)
        {
            return null;
        }

        // この文字がHiddenWordのリスト中どれに含まれるかを調べてみる
        // 複数が重なっている場合もある(四行目:四半分とか)
        var hitHiddenWordDataIndexList = new List<int>();
        // Only NO_HIT entries whose range from start to start plus length, end excluded, holds the
        // character can hit. Overlapping entries can hit together: entries at 0 with length 3 and
        // at 2 with length 2 both hit on character 2.
        for (int i = 0; i < _hiddenWordResultDataList.Count; i++)
        {
            // NO_HIT以外は当たり判定しない
            if (_hiddenWordResultDataList[i].result != HIDDEN_WORD_RESULT.NO_HIT)
            {
                continue;
            }

            int startIndex = _hiddenWordResultDataList[i].dispWordStartIndex;
            int endIndex   = startIndex + _hiddenWordResultDataList[i].dispWord.Length;

            bool isMatch =
                (characterIndex >= startIndex &&
                 characterIndex < endIndex);

            if (!isMatch)
            {
                continue;
            }

            hitHiddenWordDataIndexList.Add(i);

            // With headShotLv above 0, clicking the first character of a word gives HEAD_SHOT; any
            // other character, or level 0, gives NORMAL_HIT.
            if (headShotLv > 0 && characterIndex == startIndex)
            {
                _hiddenWordResultDataList[i].result = HIDDEN_WORD_RESULT.HEAD_SHOT;
            }
            else
            {
                _hiddenWordResultDataList[i].result = HIDDEN_WORD_RESULT.NORMAL_HIT;
            }

            // エフェクト出し場所計算用
            var characterInfo = text.textInfo.characterInfo[_hiddenWordResultDataList[i].dispWordStartIndex];
            // Effect anchors in the line's parent space: the midpoint of the first character's top
            // edge, and the average of its four corners, each offset by the line's local position.
            _hiddenWordResultDataList[i].firstCharacterTopPos    = selfRectTransform.localPosition + (characterInfo.topLeft + characterInfo.topRight) / 2;
            _hiddenWordResultDataList[i].firstCharacterCenterPos = selfRectTransform.localPosition + (characterInfo.topLeft + characterInfo.topRight + characterInfo.bottomLeft + characterInfo.bottomRight) / 4;
        }

        // The caller gets null both when clicks are still closed and when nothing was hit.
        if (hitHiddenWordDataIndexList.Count == 0)
        {
            return null;
        }

        // When two or more words hit, the first in entry order becomes MULTI_SHOT and the others
        // MULTI_SHOT_DUPLICATE, replacing any head shot.
        if (hitHiddenWordDataIndexList.Count > 1)
        {
            for (int i = 0; i < hitHiddenWordDataIndexList.Count; i++)
            {
                if (i == 0) 
                {
                    _hiddenWordResultDataList[hitHiddenWordDataIndexList[i]].result = HIDDEN_WORD_RESULT.MULTI_SHOT;
                }
                else
                {
                    _hiddenWordResultDataList[hitHiddenWordDataIndexList[i]].result = HIDDEN_WORD_RESULT.MULTI_SHOT_DUPLICATE;
                }
            }
        }

        // In the inner world, every entry that is not NO_HIT becomes NORMAL_HIT, including entries
        // hit by earlier clicks.
        if (TalkModeCommonManager.Instance.IsInnerWorldNow())
        {
            // 異世界ならすべて単発ヒットにしてあげる
            _hiddenWordResultDataList.ForEach(x =>
            {
                if (x.result == HIDDEN_WORD_RESULT.NO_HIT)
                {
                    return;
                }

                x.result = HIDDEN_WORD_RESULT.NORMAL_HIT;
            });
        }

        // Returns only this click's entries. These are the same objects as in
        // _hiddenWordResultDataList, so anything the caller changes on them also shows in the
        // results reported later.
        var hitHiddenWordResultDataList = new List<TalkHiddenWordResultData>();
        foreach (int index in hitHiddenWordDataIndexList)
        {
            hitHiddenWordResultDataList.Add(_hiddenWordResultDataList[index]);
        }

        // 各結果に対応する色に文字を変える
        foreach (var hitHiddenWordResultData in hitHiddenWordResultDataList)
        {
            ExecTextColorChangeOnHit(hitHiddenWordResultData.dispWordStartIndex, hitHiddenWordResultData.dispWord.Length, hitHiddenWordResultData.result);
        }

        return hitHiddenWordResultDataList;
    }

    private int GetClickTextIndexWithOffset(Vector3 pos, Camera camera, float offset)
    {
        // Probes the exact point first, then right, left, up and down by offset in the units of
        // pos, and returns the first character found.
        for (int i = 0; i < 5; i++)
        {
            var checkPos = pos;
            switch (i)
            {
                case 1:
                    checkPos += new Vector3(offset, 0);
                    break;
                case 2:
                    checkPos += new Vector3(-offset, 0);
                    break;
                case 3:
                    checkPos += new Vector3(0, offset);
                    break;
                case 4:
                    checkPos += new Vector3(0, -offset);
                    break;
            }

            var index = GetClickTextIndex(checkPos, camera);
            if (index >= 0)
            {
                return index;
            }
        }

        return -1;
    }

    private int GetClickTextIndex(Vector3 pos, Camera camera)
    {
        // Only visible characters count, and a miss gives -1.
        return TMP_TextUtilities.FindIntersectingCharacter(text, pos, camera, true);
    }

    /// <summary>
    /// 当てた単語のトップ文字とそれ以外の文字を色変え
    /// </summary>
    private void ExecTextColorChangeOnHit(int index, int length, HIDDEN_WORD_RESULT hitType)
    {
        // For a head shot at index 4 with length 3, character 4 gets the head-shot colors and
        // characters 5 and 6 the normal-hit colors.
        if (hitType == HIDDEN_WORD_RESULT.HEAD_SHOT)
        {
            // ヘッドショット単語の場合は、その[当たった文字]の色だけ変える
            ExecTextGradientColorChange(index, 1, headShotTextTopColor, headShotTextBottomColor);
            // それ以外の文字はつられて色変わり
            if (length > 1)
            {
                ExecTextGradientColorChange(index + 1, length - 1, normalHitTextTopColor, normalHitTextBottomColor);
            }
        }
        // 多段ヒット
        else if (hitType == HIDDEN_WORD_RESULT.MULTI_SHOT || hitType == HIDDEN_WORD_RESULT.MULTI_SHOT_DUPLICATE)
        {
            ExecTextGradientColorChange(index, length, doubleShotTextTopColor, doubleShotTextBottomColor);
        }
        // 単発ヒット
        else
        {
            ExecTextGradientColorChange(index, length, normalHitTextTopColor, normalHitTextBottomColor);
        }

        // A head-shot character spins five full turns about Y in 1 s. Its scale jumps to 1.2 over
        // 0.1 s and bounces back to 1.0 starting at 0.8 s.
        if (hitType == HIDDEN_WORD_RESULT.HEAD_SHOT)
        {
            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
                _tmproAnimator.DORotateChar(index, new Vector3(0, 1800, 0), 1.0f, RotateMode.FastBeyond360)
                              .SetEase(Ease.OutQuad)
            );

            TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(DOTween.Sequence()
                                                      .Append(
                                                          _tmproAnimator.DOScaleChar(index, 1.2f, 0.1f)
                                                      )
                                                      .Join(
                                                          _tmproAnimator.DOScaleChar(index, 1.0f, 0.1f)
                                                                        .SetEase(Ease.OutBounce)
                                                                        .SetDelay(0.8f))
            );
        }
    }

    /// <summary>
    /// 文字色変え
    /// </summary>
    /// <param name="index"></param>
    /// <param name="length"></param>
    /// <param name="topColor"></param>
    /// <param name="bottomColor"></param>
    private void ExecTextGradientColorChange(int index, int length, Color32 topColor, Color32 bottomColor)
    {
        // 指定された範囲を色変え
        // 頂点カラー1・2→上部、0・3→下部
        for (int i = 0; i < text.textInfo.characterCount; i++)
        {
            // Characters outside the range are left as they are. Invisible characters, such as
            // spaces, are skipped, since they have no quad to color.
            if (i >= index &&
                i < index + length)
            {
                var materialIndex = text.textInfo.characterInfo[i].materialReferenceIndex;
                // The mesh's colors32 array is edited in place, and the change reaches the screen
                // only through UpdateVertexData below.
                var newVertexColors = text.textInfo.meshInfo[materialIndex].colors32;
                var vertexIndex = text.textInfo.characterInfo[i].vertexIndex;

                if (text.textInfo.characterInfo[i].isVisible)
                {
                    newVertexColors[vertexIndex + 0] = bottomColor;
                    newVertexColors[vertexIndex + 1] = topColor;
                    newVertexColors[vertexIndex + 2] = topColor;
                    newVertexColors[vertexIndex + 3] = bottomColor;
                }
            }
        }

        // Only vertex colors are pushed, so position, scale and rotation changes made by the
        // animator are not reset.
        text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    /// <summary>
    /// 文字色変え
    /// </summary>
    /// <param name="index"></param>
    /// <param name="length"></param>
    private void ExecTextColorChangeForAlreadyHit(int index, int length)
    {
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            if (i >= index &&
                i < index + length)
            {
                // Each character in range is set at once to the hint color with alpha 0 through
                // the animator, so it disappears until another tween raises its alpha.
                _tmproAnimator.DOColorChar(i, ColorGetter.GetAlphaChangedColor(ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_HINT), 0), 0.0f);
            }
        }
    }

    /// <summary>
    /// ヒットしたら文字を弾け飛ばさせる
    /// </summary>
    /// <param name="hitHiddenWordData"></param>
    public void ExecBreakAnimation(TalkHiddenWordResultData hitHiddenWordData)
    {
        // The inner-world drop checks this flag on arrival, so a line broken before landing never
        // starts bobbing.
        _startDisappearing = true;

        // Kills the running fade-in tweens so they stop pushing characters and graphics toward
        // wordAlpha while the break fades them out; move, spin and shake tweens keep running.
        foreach (var tween in _textDispAnimationList)
        {
            if (tween != null && tween.active)
            {
                tween.Kill();
            }
        }

        _textDispAnimationList.Clear();

        // The break runs in a sequence callback: sound, scatter of every character, and a 1 s fade
        // of the graphics.
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
            DOTween.Sequence()
                   .AppendCallback(() =>
                   {
                       AudioManager.Instance.PlaySe("break", 1);
                       for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
                       {
                           RegistBreakAnimation(i);
                       }

                       foreach (Graphic graphic in alphaChangeTargetList)
                       {
                           var breakModeAlphaSwitch = graphic.DOFade(0, 1.0f);

                           TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(breakModeAlphaSwitch);
                       }

                       // After 1.5 s the results go to InnerWorldTalkManager whatever the current
                       // mode, and the line unregisters there and destroys itself.
                       TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
                           DOTween.Sequence()
                                  .AppendInterval(1.5f)
                                  .AppendCallback(() =>
                                  {
                                      InnerWorldTalkManager.Instance.RegistTalkHiddenWordResultData(_talkMaster,
                                          _hiddenWordResultDataList);
                                      InnerWorldTalkManager.Instance.RemoveActiveTalkTextObjList(this);
                                      GameObject.Destroy(gameObject);
                                  }));
                   }));
    }

    /// <summary>
    /// 弾け飛ばせるアニメーション登定
    /// </summary>
    /// <param name="i"></param>
    private void RegistBreakAnimation(int i)
    {
        // Over 1 s each character spins 0, 360 or 720 degrees on each axis, since
        // UnityEngine.Random.Range with ints excludes its maximum. It also drifts up to 400 units
        // in x and y and 10 in z, and fades out.
        float duration = 1;
        var randomEulerAngles =
            new Vector3(360 * Random.Range(0, 3), 360 * Random.Range(0, 3), 360 * Random.Range(0, 3));
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
            _tmproAnimator.DORotateChar(i, randomEulerAngles, duration, RotateMode.FastBeyond360)
                          .SetEase(Ease.OutQuad)
        );
        var randomMovement = new Vector3(Random.Range(-400f, 400f), Random.Range(-400f, 400f), Random.Range(-10f, 10f));
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
            _tmproAnimator.DOOffsetChar(i, randomMovement, duration)
                          .SetEase(Ease.OutQuad)
        );
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
            _tmproAnimator.DOFadeChar(i, 0, duration)
                          .SetEase(Ease.OutQuad));
    }

    /// <summary>
    /// Must be set before StartTextAnimation runs, or the exit fades are already scheduled; once
    /// set, the completion callback neither restarts the line nor destroys it.
    /// </summary>
    public void SetTutorialStayMode()
    {
        _isTutorialStayMode = true;
    }

    /// <summary>
    /// On each completion the display restarts from the start, unless stay mode is also set, since
    /// stay mode is checked first.
    /// </summary>
    public void SetTutorialLoopMode()
    {
        _isTutorialLoopMode = true;
    }

    /// <summary>
    /// Unregisters from TalkManager in either mode before destroying.
    /// </summary>
    public void ForceDestroy()
    {
        TalkManager.Instance.RemoveActiveTalkTextObjList(this);
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Reads the shared list as it is, without seeding it. Single-character words are skipped, and
    /// Contains compares ordinally, so "cat" matches inside "concatenate".
    /// </summary>
    private bool IsContainMosaicWordFromBodyText(string bodyText)
    {
        foreach (string mosaicWord in TalkTempMosaicWordList.GetTempMosaicWordList())
        {
            if (mosaicWord.Length == 1) continue;

            if (bodyText.Contains(mosaicWord))
            {
                return true;
            }
        }

        return false;
    }
}
