/*
 * Runs the NPC talk sequence for a stage. It takes the first talk row, replaces its body with the
 * player's saved NG word (or a random listed word) and marks that word as the one to shoot. After
 * 4 seconds the cursor glides to the word; one second after it arrives, an arrow flies to the
 * cursor. When the arrow lands, the text object is hit-tested: a hit plays the hit animation, then
 * the break animation, then the caller's callback. Each step starts only from the callback of the
 * step before it, so when nothing is hit the callback is never called.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InnerWorldNpcTalkAnimationManager : MonoBehaviour
{
    private static InnerWorldNpcTalkAnimationManager _instance;
    public static InnerWorldNpcTalkAnimationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("InnerWorldNpcTalkAnimationManager").GetComponent<InnerWorldNpcTalkAnimationManager>();
            }
            return _instance;
        }
    }

    public InnerWorldNpcTalkCursorObj cursorObj;

    public TalkNormalHitAnimation normalHitAnimation;

    public GameObject textObjPrefab;
    public RectTransform textObjParentRect;

    public GameObject talkArrowObjPrefab;
    public RectTransform uiEffectCanvasRect;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    // NPC会話アニメーションの開始
    public void PlayAnimation(int stageId, Action callback)
    {
        // Only the first row of the stage is used, so the stage needs at least one row.
        TalkMaster talkMaster = TalkMasterManager.Instance.GetDataList(stageId)[0];

        // プレイヤーが入力したNGワードを取得する
        var playerInputNgWord = SaveDataAccessor.GetPlayerInputNgWord();

        // 入力文字が空か単語リストにない場合は指定リストからランダムな言葉を出力する
        if (playerInputNgWord == "" || NgWordMasterManager.Instance.GetFromWord(playerInputNgWord) == null)
        {
            playerInputNgWord = NgWordMasterManager.Instance.GetRandom().word;
        }

        // データベースの body の置き換え
        talkMaster.body = playerInputNgWord;

        // 日本語モードの場合は検索用にひらがなに変換しておく
        var word = playerInputNgWord;

        // The lookup and IndexOf use the hiragana form, but the substring below is cut from the
        // unconverted body. The index is therefore expected to line up between the two forms,
        // character for character.
        if (StringMasterManager.Instance.IsCurrentLangJa())
        {
            word = StringUtility.ToHiragana(word);
        }

        NgWordMaster ngWordMaster = NgWordMasterManager.Instance.GetFromWord(word);

        // 単語は上でリストにあるものに絞ってあるので開始地点は見つかる
        int startIndex = word.IndexOf(ngWordMaster.word);

        // 撃ち落とす単語を指定する
        talkMaster.target_word_list = talkMaster.body.Substring(startIndex, ngWordMaster.word.Length) + "@" + ngWordMaster.disp_word;

        GameObject textObj = Instantiate(textObjPrefab, textObjParentRect);

        InnerWorldNpcTalkTextObj innerWorldNpcTalkTextObj = textObj.GetComponent<InnerWorldNpcTalkTextObj>();

        innerWorldNpcTalkTextObj.SetTalkData(talkMaster);

        InstantTimer.Instance.Wait(4, () =>
        {
            // カーソルを表示して対象単語へ移動させる
            cursorObj.gameObject.SetActive(true);

            // The cursor heads for the centre of the word's first character. Each frame it
            // re-reads the text object's local position, so it follows the text while the text
            // moves.
            cursorObj.MoveToTarget(textObj.GetComponent<RectTransform>(), innerWorldNpcTalkTextObj.GetTargetWordCenterOffsetPos(startIndex), () =>
            {
                // 到着してから 1 秒経った後に実行する
                InstantTimer.Instance.Wait(1, () =>
                {
                    // 矢印を発射する。着弾座標はカーソルの位置
                    var hitPos = cursorObj.GetComponent<RectTransform>().localPosition;

                    var talkArrowGameObj = Instantiate(talkArrowObjPrefab, uiEffectCanvasRect);

                    var talkArrowObj = talkArrowGameObj.GetComponent<InnerWorldNpcTalkArrowObj>();

                    talkArrowObj.ExecArrowMove(hitPos, () =>
                    {
                        cursorObj.gameObject.SetActive(false);

                        talkArrowObj.Destroy();

                        // こっちの処理でヒットしていそうな単語があるかどうかを見る
                        List<TalkHiddenWordResultData> list = innerWorldNpcTalkTextObj.OnClick();

                        if (list == null || list.Count == 0)
                        {
                            // ヒットしなかった場合は何もしない
                            return;
                        }
                        else
                        {
                            // 当たった最初の単語のヒットアニメーションを表示する
                            normalHitAnimation.Show(list[0], hitPos, () =>
                            {
                                // The break animation starts before the callback runs, and it
                                // destroys the text object about 1.5 seconds later.
                                innerWorldNpcTalkTextObj.ExecBreakAnimation();

                                callback();
                            });
                        }
                    });
                });
            });
        });
    }
}
