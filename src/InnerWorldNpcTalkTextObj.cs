/*
 * Shows a talk line as TextMeshPro text whose characters fade and scale in one after another. The
 * text drops from y=450 and then loops between two positions. ReadyHiddenWordDataList turns
 * target_word_list into one record for each place the word appears in the tag-stripped body.
 * OnClick marks the records that cover the first record's start index as hit, colours their
 * characters, pauses the loop and returns them. ExecBreakAnimation scatters every character and
 * destroys the object after 1.5 seconds. GetTargetWordCenterOffsetPos gives the cursor its aim
 * point. SetTalkData must run first, because it builds the animator and the record list.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InnerWorldNpcTalkTextObj : MonoBehaviour
{
    public TMP_Text text;

    // 透過度をテキストと連動させる対象
    public List<MaskableGraphic> alphaChangeTargetList = new List<MaskableGraphic>();

    // 移動させるようのRect
    public RectTransform selfRectTransform;

    // 自前Rect
    public RectTransform childRectTransform;

    /// <summary>
    /// Holds one record for each place a target word appears. Each record stays NO_HIT until
    /// OnClick marks it.
    /// </summary>
    private List<TalkHiddenWordResultData> _hiddenWordResultDataList = new List<TalkHiddenWordResultData>();

    // ディレイ時間
    private float _actionStartTimer = 0;

    // 初めに実行する処理用のマスターデータ
    private TalkMaster _talkMaster;

    private DOTweenTMPAnimator _tmproAnimator;

    private Tweener _loopMoveTweener;


    // テキストのセット
    public void SetTalkData(TalkMaster talkMaster)
    {
        // 一旦テキストを空にする
        text.text = "";

        foreach (var alphaChangeTarget in alphaChangeTargetList)
        {
            // Extra graphics start fully transparent and fade in with the text later.
            alphaChangeTarget.color = ColorGetter.GetAlphaChangedColor(alphaChangeTarget.color, 0);
        }

        StartTextAnimation(talkMaster);
    }

    private void ReadyHiddenWordDataList(TalkMaster talkMaster)
    {
        // 範囲指定がない場合は何もしない
        if (talkMaster.target_word_list == "")
        {
            return;
        }

        // The format is comma-separated "shown@hidden" pairs, with newlines removed first, for
        // example "bc@X,de@Y".
        var wordBlockList = StringUtility.RemoveNewLines( talkMaster.target_word_list).Split(",");

        foreach (var wordBlock in wordBlockList)
        {
            var split = wordBlock.Split("@");

            // A block without exactly one "@" is logged and skipped, and the other blocks are
            // still used.
            if (split.Length != 2)
            {
                Debug.LogError("TalkMasterのtarget_word_list[" + talkMaster.target_word_list + "]の構造がおかしい");
                continue;
            }

            var dispWord = split[0];
            var hiddenWord = split[1];

            // TMPフォントのリッチテキストタグが含まれている場合は、そこを避けないといけない
            var index = 0;

            // タグの除去
            var removeTagString = Regex.Replace(talkMaster.body, "<.*?>", string.Empty);

            while (true)
            {
                var resultIndex = removeTagString.IndexOf(dispWord, index, System.StringComparison.Ordinal);

                if (resultIndex == -1)
                {
                    break;
                }

                var talkHiddenWordResultData = new TalkHiddenWordResultData();

                talkHiddenWordResultData.dispWord = dispWord;
                talkHiddenWordResultData.hiddenWord = hiddenWord;
                talkHiddenWordResultData.dispWordStartIndex = resultIndex;
                talkHiddenWordResultData.result = HIDDEN_WORD_RESULT.NO_HIT;

                _hiddenWordResultDataList.Add(talkHiddenWordResultData);

                // The next search starts after the end of this match, so matches never overlap.
                // For example, "aa" in "aaaa" is found at 0 and 2.
                index = resultIndex + dispWord.Length;
            }
        }
    }

    // テキストアニメーションの初期化
    private void StartTextAnimation(TalkMaster talkMaster)
    {
        // 撃ち落とす単語を指定するデータリストを生成しておく
        ReadyHiddenWordDataList(talkMaster);

        if (talkMaster.text_size != 0)
        {
            text.fontSize = talkMaster.text_size;
        }

        // テキストをセットする
        text.text = talkMaster.body;

        // 文字は非表示のままに
        text.alpha = 0;

        // アニメーター生成
        if (_tmproAnimator == null)
        {
            // The animator is created once and reused if SetTalkData runs again.
            _tmproAnimator = new DOTweenTMPAnimator(text);
        }

        // Every character is hidden and set to half scale at once, before the staggered fade-in
        // starts.
        for (var i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            _tmproAnimator.DOFadeChar(i, 0, 0);

            _tmproAnimator.DOScaleChar(i, 0.5f, 0.0f);
        }

        // 開始秒から徐々に足す形に指定
        float delayInterval = 0.4f / _tmproAnimator.textInfo.characterCount;

        // 透過指定があれば透過する
        float targetAlpha = talkMaster.text_alpha != 0 ? talkMaster.text_alpha : 1.0f;

        // フェードインアニメーション
        for (var i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            // Each character fades in linearly while its scale springs to 1, delayed according to
            // its position in the text.
            DOTween.Sequence().
                Append(_tmproAnimator.DOFadeChar(i, targetAlpha, 0.4f).SetEase(Ease.Linear)).
                Join(_tmproAnimator.DOScaleChar(i, 1, 0.4f).SetEase(Ease.OutBack)).
                SetDelay(delayInterval * i);
        }

        foreach (var alphaChangeTarget in alphaChangeTargetList)
        {
            alphaChangeTarget.DOFade(targetAlpha, 0.4f);
        }

        // rectを開始位置に配置する
        selfRectTransform.localPosition = new Vector3(talkMaster.pos_from_x, 450);

        // オーディオの再生
        AudioManager.Instance.PlaySe("word_drop");

        // Uses the same drop rule as the code text: start at y=450 and take (450 - pos_to_y) / 200
        // seconds.
        selfRectTransform
            .DOLocalMove(new Vector3(talkMaster.pos_to_x, talkMaster.pos_to_y), (450 - talkMaster.pos_to_y) / 200)
            .SetEase(Ease.OutQuart)
            .OnComplete(() =>
            {
                // The loop tween is kept so OnClick can pause it and the break animation can kill
                // it.
                _loopMoveTweener = selfRectTransform.DOLocalMove(new Vector3(talkMaster.pos_from_x, talkMaster.pos_from_y), talkMaster.duration).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            });
    }

    // クリック処理 -> 当たったテキストごとに座標を持った RESULT データが返ってくる
    public List<TalkHiddenWordResultData> OnClick()
    {
        // 先頭の対象単語の開始位置を当たった位置とする
        int clickTextIndex = _hiddenWordResultDataList[0].dispWordStartIndex;

        // -1 の場合は当たらなかったので何もしない
        if (clickTextIndex == -1)
        {
            return null;
        }

        // 当たりのインデックスだけを取得して、あとの処理を運ぶ
        List<int> resultList = new List<int>();

        for (int i = 0; i < _hiddenWordResultDataList.Count; i++)
        {
            // A record that is already hit is skipped, so hitting the same spot again returns
            // null.
            if (_hiddenWordResultDataList[i].result != HIDDEN_WORD_RESULT.NO_HIT)
            {
                continue;
            }

            var startIndex = _hiddenWordResultDataList[i].dispWordStartIndex;

            var length = _hiddenWordResultDataList[i].dispWord.Length;

            // A record covers its start index up to, but not including, start + length. For
            // example, start 3 and length 2 cover indices 3 and 4.
            if (clickTextIndex >= startIndex && clickTextIndex < startIndex + length)
            {
                resultList.Add(i);

                // 当たったことを記録する
                _hiddenWordResultDataList[i].result = HIDDEN_WORD_RESULT.NORMAL_HIT;

                // 最初の文字の上端及び中央の座標(ローカル)を格納しておく
                var textCharacterInfo = text.textInfo.characterInfo[_hiddenWordResultDataList[i].dispWordStartIndex];

                // The top centre of the first character is the average of its top corners, shifted
                // by the moving rect's position.
                _hiddenWordResultDataList[i].firstCharacterTopPos = selfRectTransform.localPosition + (textCharacterInfo.topLeft + textCharacterInfo.topRight) / 2;

                // The character's centre is the average of its four corners.
                _hiddenWordResultDataList[i].firstCharacterCenterPos = selfRectTransform.localPosition + (textCharacterInfo.topLeft + textCharacterInfo.topRight + textCharacterInfo.bottomLeft + textCharacterInfo.bottomRight) / 4;
            }
        }

        // 1つも当たらなかった場合は何もしないで返す
        if (resultList.Count == 0)
        {
            return null;
        }

        // 当たったものだけを切り出して返す
        List<TalkHiddenWordResultData> results = new List<TalkHiddenWordResultData>();

        foreach (var resultIndex in resultList)
        {
            results.Add(_hiddenWordResultDataList[resultIndex]);
        }

        // 色変え
        foreach (var resultData in results)
        {
            ExecTextColorChange(resultData.dispWordStartIndex, resultData.dispWord.Length, resultData.result == HIDDEN_WORD_RESULT.HEAD_SHOT);
        }

        // 色の変更が完了したら、ループ移動を停止する
        if (_loopMoveTweener != null && _loopMoveTweener.IsActive())
        {
            _loopMoveTweener.Pause();
        }

        return results;
    }

    // 文字の色を変更する
    private void ExecTextColorChange(int index, int length, bool isHeadShot = false)
    {
        for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
        {
            // Only the characters in the hit range change; the rest are left as they are.
            if (i >= index && i < index + length)
            {
                // For a headshot, only the first character turns the headshot colour, spins 1800°
                // (five turns) around Y in 1 second and pops in scale. These tweens are registered
                // with TalkTweenRegistManager.
                if (isHeadShot && i == index)
                {
                    _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_HEAD_SHOT), 0);

                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
                        _tmproAnimator.DORotateChar(i, new Vector3(0, 1800, 0), 1f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad)
                    );
            
                    TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
                        DOTween.Sequence().Append(_tmproAnimator.DOScaleChar(i, 1.2f, 0.1f)).Join(
                            _tmproAnimator.DOScaleChar(i, 1.0f, 0.1f).SetEase(Ease.OutBounce).SetDelay(0.8f)            
                        )
                    );
                }
                else
                {
                    _tmproAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_NORMAL_HIT_RED), 0);
                }
            }
        }
    }


    // 使用した文字を消すアニメーション
    public void ExecBreakAnimation()
    {
        var seq = DOTween.Sequence();

        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySe("break");

            for (int i = 0; i < _tmproAnimator.textInfo.characterCount; i++)
            {
                RegistBreakAnimation(i);
            }

            foreach (var alphaChangeTarget in alphaChangeTargetList)
            {
                alphaChangeTarget.DOFade(0, 1.0f);
            }

            // The 1.5-second wait is longer than the 1-second break tweens, so they finish before
            // the loop tween is killed, the animator is disposed and the object is destroyed.
            DOTween.Sequence()
                .AppendInterval(1.5f)
                .AppendCallback(() =>
                {
                    _loopMoveTweener?.Kill();
                    _tmproAnimator.Dispose();
                    Destroy(gameObject);
                });
        });
    }

    // 1文字分の消えるアニメーションを登録する
    void RegistBreakAnimation(int i)
    {

        var duration = 1.0f;

        // キャラクターを回転させる
        var rotateVector = new Vector3(360 * Random.Range(0, 3), 360 * Random.Range(0, 3), 360 * Random.Range(0, 3));

        _tmproAnimator.DORotateChar(i, rotateVector, duration, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);

        // キャラクターを移動させる
        var moveVector = new Vector3(Random.Range(-400f, 400f), Random.Range(-400f, 400f), Random.Range(-10f, 10f));

        _tmproAnimator.DOOffsetChar(i, moveVector, duration).SetEase(Ease.OutQuad);

        // フェードアウトさせる
        _tmproAnimator.DOFadeChar(i, 0, duration).SetEase(Ease.OutQuad);
    }

    // カーソルの移動先となる文字の中央座標を取得する
    public Vector3 GetTargetWordCenterOffsetPos(int index)
    {
        // The character's centre is the average of its four corners, shifted by the moving rect's
        // position and the text rect's position.
        var info = text.textInfo.characterInfo[index];

        var uiTextRect = text.GetComponent<RectTransform>();

        // 移動用Rectの座標 + テキストUIの座標 + 文字の中央の座標
        return selfRectTransform.localPosition + uiTextRect.localPosition + (info.topLeft + info.topRight + info.bottomLeft + info.bottomRight) / 4;
    }
}
