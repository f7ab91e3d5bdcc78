/*
 * Runs the end-of-talk score screen: it tallies hidden-word results into counts, then reveals one
 * score line at a time through a chain of callbacks. Each reveal adds its points to a running
 * total, plays a rising-pitch sound and waits 0.4 seconds before the next. The total is then
 * compared with three heart thresholds, and the final score and hearts are animated. Update then
 * takes input in two stages, the score page and then an optional history page. Finishing hands the
 * score and heart count to the callback the caller passed in. Layout values changed for a
 * five-line result are captured in Start and put back at the start of each result.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
///     スコア関連全般
/// </summary>
public class TalkScoreResultManager : MonoBehaviour
{
    /// <summary>
    /// Drives Update: NONE ignores all input, SCORE is entered only after the heart animation ends,
    /// and HISTORY is entered only from SCORE when the difficulty setting is below 2.
    /// </summary>
    private enum RESULT_PROGRESS
    {
        NONE,
        SCORE,
        HISTORY,
    }

    // 見つけた数 20点
    // 外した弾の数 -5
    // ダメージを受けた回数 -10
    // ヘッドショット 10
    // 同時ショット 50

    private const int WORD_SCORE       = 20;
    /// <summary>
    /// Penalty constants are negative and are multiplied by a count already reduced by a status
    /// level, so a high enough level turns the product positive; the callers clamp that back to
    /// zero.
    /// </summary>
    private const int MISS_SHOT_SCORE  = -5;
    private const int DAMAGE_SCORE     = -10;
    private const int HEAD_SHOT_SCORE  = 10;
    private const int DOUBLE_SHOT_SCORE = 50;

    private static TalkScoreResultManager _instance;

    [Header("-----------------------------")]
    // 全体のコンテナ
    public GameObject scoreBaseObj;
    public RectTransform scoreDetailListParentRect;
    public VerticalLayoutGroup scoreDetailListParentLayout;
    public GameObject particlePrefab;
    public RectTransform particleParentRect;
    [Header("-----------------------------")]
    // 見つけた
    public GameObject findNumContainer;
    public Text findNumText;
    public Text findMaxNumText;
    public Text findNumScoreText;
    public RectTransform findNumLineObj;
    [Header("-----------------------------")]
    // ロックオンヘッドショットの個数
    public GameObject hShotNumContainer;
    public Text hShotNumText;
    public Text hShotScoreText;
    public RectTransform hShotLineObj;
    [Header("-----------------------------")]
    // 外した弾の個数
    public GameObject missShotNumContainer;
    public Text missShotNumText;
    public Text missShotScoreText;
    public RectTransform missShotLineObj;
    public GameObject missShotFixLineObj;
    public Text missShotFixNumText;
    [Header("-----------------------------")]
    // ダメージを受けた回数
    public GameObject damageNumContainer;
    public Text damageNumText;
    public Text damageScoreText;
    public RectTransform damageLineObj;
    public GameObject damageFixLineObj;
    public Text damageFixNumText;
    [Header("-----------------------------")]
    // 同時ショットの個数
    public GameObject doubleShotNumContainer;
    public Text doubleShotNumText;
    public Text doubleShotScoreText;
    public RectTransform doubleShotLineObj;
    [Header("-----------------------------")]
    // 最後の得点
    public GameObject finalJudgeContainer;
    public Text finalScoreText;
    public Text finalMaxScoreText;
    
    [Header("-----------------------------")]
    // 最後の判定と、結果の履歴を切り替えて見れるような機能
    // 最後の判定から履歴の遷移を見せる
    public GameObject historyContainer;
    public Text findNumText2;
    public Text findMaxNumText2;
    public RectTransform historyTextObjParentRect;
    public GameObject historyTextObjPrefab;
    public ScrollRect historyScrollRect;

    public GameObject remainWordListContainer;
    public RectTransform remainWordListContainerRect;
    public Text remainWordListText;

    public GameObject historyMenuProgressButtonContainer;
    public DialogButton historyMenuProgressDialogButton;

    [Header("-----------------------------")]
    public GameObject curesorObj;

    private bool _isShowMissShotScore;
    /// <summary>
    /// Set by the caller before ShowScoreResultAnimation; each flag decides both whether its line
    /// is revealed and whether it counts toward the layout's line number.
    /// </summary>
    private bool _isShowHShotScore;
    private bool _isShowDamageScore;
    /// <summary>
    /// Only displayed, as the maximum in the final-score text; it takes no part in the score or
    /// heart calculation.
    /// </summary>
    private int _dispMaxScore;
    /// <summary>
    /// Replaced by the caller's list on each result, not copied, and read again later by
    /// ShowHistory and ShowRemainWordListIfNeeded.
    /// </summary>
    private List<TalkWordResultData> _talkWordResultDataList = new List<TalkWordResultData>();
    private List<int> _alreadyHitWordIdList = new List<int>();
    [Header("-----------------------------")]
    // ハート
    public List<GameObject> resultHeartImageObjList = new List<GameObject>();
    public List<Text> resultHeartRequireScoreTextList = new List<Text>();
    /// <summary>
    /// Kept sorted ascending by SetHeartRequireScore, so heart label i shows the i-th lowest
    /// threshold.
    /// </summary>
    private List<int> _heartRequireScoreList = new List<int>();

    private bool _isKeyInputAvailable;
    private Action<int, int> _finishResultCallback;
    /// <summary>
    /// Written only once the heart animation completes, and passed to _finishResultCallback by
    /// FinishScoreResultSequence.
    /// </summary>
    private int _finalScore;
    private int _heartCount;

    /// <summary>
    /// Reset to 1 at the start of each result and raised by 0.1 for each revealed line, so
    /// consecutive lines sound higher.
    /// </summary>
    private float _resultDispSePitch = 1f;

    private RESULT_PROGRESS _progress;

    // The layout as the scene sets it, put back before each result (5 lines change it).
    private float _defaultScoreDetailSpacing;
    private Vector3 _defaultFinalJudgePos;

    /// <summary>
    /// Returns the registered instance; if none exists, it creates a bare GameObject with this
    /// component and keeps it across scene loads.
    /// </summary>
    public static TalkScoreResultManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("TalkScoreResultManager").AddComponent<TalkScoreResultManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Only the first instance registers itself; any later one stays unregistered but still runs
    /// its own Update.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The layout defaults captured here are what each later result restores, so a result
        // should not be shown before Start has run.
        scoreBaseObj.gameObject.SetActive(false);
        _defaultScoreDetailSpacing = scoreDetailListParentLayout.spacing;
        _defaultFinalJudgePos = finalJudgeContainer.GetComponent<RectTransform>().localPosition;
        
        historyContainer.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Input stays off during the reveal chain; the last reveal callback turns it on.
        if (_isKeyInputAvailable)
        {
            switch (_progress)
            {
                case RESULT_PROGRESS.SCORE:

                    // 得点表示中にOK押下
                    if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
                    {
                        // Turned off before the branch, so a second press in later frames can't
                        // finish twice; the history branch turns it back on.
                        _isKeyInputAvailable = false;

                        AudioManager.Instance.PlaySe("decide42");

                        //  入力無し特訓は履歴情報を取らない
                        if ( SaveDataAccessor.GetConfigValue( ConfigCanvas.CONFIG_TYPE.DIFFICULTY ) >= 2 )
                        {
                            FinishScoreResultSequence();
                        }
                        else
                        {
                            // 得点履歴を見れる
                            ShowHistory();
                            _progress = RESULT_PROGRESS.HISTORY;
                            _isKeyInputAvailable = true;
                        }
                    }
                    break;

                case RESULT_PROGRESS.HISTORY:

                    // キーが押されたらリザルト終わり
                    {
                        // 決定か終了メニュー
                        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
                        {
                            // 終了
                            FinishScoreResultSequence();
                        }

                        // Uses the held state rather than key-down, so scrolling continues each
                        // frame the key stays held.
                        if (InputWrapper.Instance.GetKeyPressing(InputWrapper.KEY_TYPE.UP))
                        {
                            ExecHistoryListScroll(true);
                        }

                        if (InputWrapper.Instance.GetKeyPressing(InputWrapper.KEY_TYPE.DOWN))
                        {
                            ExecHistoryListScroll(false);
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Input is disabled and the progress reset before the callback, so nothing in Update or the
    /// mouse handler can finish the sequence again. The callback gets the stored values from the
    /// last completed reveal.
    /// </summary>
    private void FinishScoreResultSequence()
    {
        _isKeyInputAvailable = false;

        AudioManager.Instance.PlaySe("decide42");
        
        _progress = RESULT_PROGRESS.NONE;
        _finishResultCallback?.Invoke(_finalScore, _heartCount);
    }

    public void SetIsShowHShotScore( bool isShow )
    {
        _isShowHShotScore = isShow;
    }

    public void SetIsShowDamageScore( bool isShow )
    {
        _isShowDamageScore = isShow;
    }

    /// <summary>
    /// Exactly three thresholds are stored; sorting makes the order of the arguments irrelevant,
    /// for example (300, 100, 200) becomes 100, 200, 300.
    /// </summary>
    public void SetHeartRequireScore(int score1, int score2, int score3) {
        _heartRequireScoreList.Clear();
        _heartRequireScoreList.Add(score1);
        _heartRequireScoreList.Add(score2);
        _heartRequireScoreList.Add(score3);

        _heartRequireScoreList.Sort();
    }

    public void SetDispMaxScore(int maxScore) {
        _dispMaxScore = maxScore;
    }

    /// <summary>
    /// Counts results, fixes the layout by line number, then nests the reveals find, miss, damage,
    /// head shot, double shot, final score and hearts. Each reveal calls the next when its wait
    /// ends or at once when skipped, and the shared locals finalScore and addScore carry the total
    /// through the lambdas.
    /// </summary>
    public void ShowScoreResultAnimation(List<TalkWordResultData> talkWordResultDataList, List<int> alreadyHitWordIdList,
                                         int missShotSum,
                                         int missShotStatusLv,
                                         int damageSum,
                                         int damageStatusLv,
                                         Action<int, int> callback)
    {
        _talkWordResultDataList = talkWordResultDataList;
        _alreadyHitWordIdList = alreadyHitWordIdList;
        _finishResultCallback = callback;

        // 全部非表示にしておく
        findNumContainer.SetActive( false );
        missShotNumContainer.SetActive( false );
        hShotNumContainer.SetActive( false );
        damageNumContainer.SetActive( false );
        doubleShotNumContainer.SetActive( false );
        finalJudgeContainer.SetActive(false);
        curesorObj.SetActive( false );
        foreach (GameObject obj in resultHeartImageObjList)
        {
            obj.SetActive(false);
        }

        _resultDispSePitch = 1f;

        // 見つけた
        int wordNum = 0;
        int hitCount = 0;
        int hShotSum = 0;
        int doubleShotSum = 0;
        // Every hidden word counts toward wordNum; every result except NO_HIT counts as a hit.
        // Head shots and first multi-shots also count toward their bonus sums, but
        // MULTI_SHOT_DUPLICATE earns only the word score.
        foreach (var result in _talkWordResultDataList)
        {
            foreach (var talkHiddenWordResultData in result.talkHiddenWordResultDataList)
            {
                wordNum++;

                switch (talkHiddenWordResultData.result)
                {
                    case HIDDEN_WORD_RESULT.NO_HIT:
                        break;

                    case HIDDEN_WORD_RESULT.NORMAL_HIT:
                        hitCount++;
                        break;

                    // ヘッドショットは得点を足す
                    case HIDDEN_WORD_RESULT.HEAD_SHOT:
                        hitCount++;
                        hShotSum++;
                        break;

                    // 同時ショットは得点を足す
                    case HIDDEN_WORD_RESULT.MULTI_SHOT:
                        hitCount++;
                        doubleShotSum++;
                        break;

                    case HIDDEN_WORD_RESULT.MULTI_SHOT_DUPLICATE:
                        hitCount++;
                        break;

                    default:
                        // Any enum value not listed stops the whole result with an exception
                        // before anything is shown.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        // The find line always counts; the other lines add one each when they will be revealed.
        // Double shot counts only when at least one occurred, matching ShowDoubleShotNum's skip.
        int lineNum = 1;
        if ( _isShowMissShotScore )
        {
            lineNum++;
        }

        if ( _isShowHShotScore )
        {
            lineNum++;
        }
 
        if ( _isShowDamageScore )
        {
            lineNum++;
        }

        if ( doubleShotSum > 0 )
        {
            lineNum++;
        }

        // Restores the scene's spacing and final-score position before the switch, because only
        // the five-line case changes them.
        scoreDetailListParentLayout.spacing = _defaultScoreDetailSpacing;
        finalJudgeContainer.GetComponent<RectTransform>().localPosition = _defaultFinalJudgePos;

        float y = 0f;
        // Picks the list's vertical offset; for example, with head shot and damage shown and two
        // double shots, lineNum is 4 and y is 210. Values outside 1 to 5 leave y at 0.
        switch ( lineNum )
        {
            case 1:
            case 2:
                y = 96f;
                break;

            case 3:
                y = 149f;
                break;

            case 4:
                y = 210f;
                break;

            case 5:
                y = 254f;
                // 5行の場合は行間を消す
                scoreDetailListParentLayout.spacing = 0f;
                // 5行の場合は最終結果の位置も調整
                finalJudgeContainer.GetComponent<RectTransform>().localPosition = new Vector2( 0, -23f );
                break;
        }

        // Applied after the switch; spacing and the final container position set for 5 lines were
        // put back before it, so a later result with fewer lines has the scene's layout.
        scoreDetailListParentRect.localPosition = new Vector2( 0, y );

        scoreBaseObj.SetActive( true );

        scoreDetailListParentRect.gameObject.SetActive( true );

        // The find score is added before any reveal; for example, 7 hits give 20 × 7 = 140.
        int finalScore = 0;
        int addScore = 0;
        addScore = WORD_SCORE * hitCount;
        finalScore += addScore;

        // 「見つけた」
        ShowFindNum(wordNum, hitCount, addScore, () =>
        {
            // 外れた弾
            if ( _isShowMissShotScore )
            {
                // For example, 4 misses at status level 1 give -5 × 3 = -15; at status level 6 the
                // product is +10 and is clamped to 0.
                addScore = MISS_SHOT_SCORE * ( missShotSum - missShotStatusLv );

                // 減点方式でも繰り上がった処理はプラスにならないように
                if ( addScore > 0 )
                {
                    addScore = 0;
                }

                finalScore += addScore;
            }

            ShowMissShotNum(missShotSum, missShotStatusLv, addScore, () =>
            {
                // ダメージ
                addScore = DAMAGE_SCORE * ( damageSum - damageStatusLv );
                // 減点方式でも繰り上がった処理はプラスにならないように
                if ( addScore > 0 )
                {
                    addScore = 0;
                }

                // The damage deduction enters finalScore whether or not the damage line is
                // revealed. For example, 3 hits taken at status level 1 give -10 × 2 = -20.
                finalScore += addScore;
                ShowDamageNum(damageSum, damageStatusLv, addScore, () =>
                {
                    // Hショット
                    addScore = HEAD_SHOT_SCORE * hShotSum;
                    finalScore += addScore;
                    ShowHShotNum(hShotSum, addScore, () =>
                    {
                        // 同時ショット
                        addScore = DOUBLE_SHOT_SCORE * doubleShotSum;
                        finalScore += addScore;
                        ShowDoubleShotNum(doubleShotSum, addScore, () =>
                        {
                            // 最終結果
                            int heartCount = 0;
                            // Counts the thresholds met, not their positions; for example, a score
                            // of 250 against 100, 200 and 300 gives 2 hearts. If thresholds were
                            // never set, the count is 0.
                            foreach (int requireScore in _heartRequireScoreList) {
                                if (finalScore >= requireScore) {
                                    heartCount ++;
                                }
                            }
                            ShowFinalScore(finalScore, heartCount, () =>
                            {
                                ShowHeartNum(heartCount, () =>
                                {
                                    /// 通常通り表示がされた場合はその値を入れる
                                    _finalScore = finalScore;
                                    _heartCount = heartCount;

                                    // Only here do the cursor and key input come on, so pressing
                                    // during the reveal chain has no effect.
                                    curesorObj.SetActive( true );

                                    _progress = RESULT_PROGRESS.SCORE;
                                    _isKeyInputAvailable = true;
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Uses the current pitch before raising it, so the first line plays at 1.0, the second at 1.1
    /// and so on.
    /// </summary>
    private void PlayResultDispSe()
    {
        AudioManager.Instance.PlaySeWithPitch("result_disp", _resultDispSePitch, 1f);
        _resultDispSePitch += 0.1f;
    }
    
    private void ShowFindNum(int wordNum, int num, int score, Action callback)
    {
        PlayResultDispSe();

        findNumText.text = "";
        findMaxNumText.text = wordNum.ToString();
        findNumText.text = num.ToString();
        findNumScoreText.text = score.ToString();

        findNumContainer.SetActive(true);

        findMaxNumText2.text = wordNum.ToString();
        findNumText2.text = num.ToString();
        //  履歴にもセットしておかないと、スキップリザルト時にhistory側に表示情報が残らない

        ExecLineAnimation(findNumLineObj);

        // The next reveal starts 0.4 seconds after this one, while the line's 0.2-second scale-in
        // is still running.
        InstantTimer.Instance.Wait(0.4f, callback);
    }

    private void ShowMissShotNum(int num, int statusLv, int score, Action callback)
    {
        // A hidden line passes control on at once, without sound or delay, so the chain still
        // reaches the final score.
        if ( !_isShowMissShotScore )
        {
            callback();
            return;
        }

        PlayResultDispSe();

        missShotNumText.text = num.ToString();
        missShotScoreText.text = score.ToString();

        // ステータスレベルが上がっている場合
        if ( num > 0 && statusLv > 0 )
        {
            // オーラを表示
            missShotFixLineObj.SetActive( true );

            // Shows the count after the status reduction, floored at zero; for example, 4 misses
            // at level 1 show 3, and 2 misses at level 5 show 0.
            int dispNum = num - statusLv;
            if ( dispNum < 0 )
            {
                dispNum = 0;
            }
            missShotFixNumText.text = dispNum.ToString();
        }
        else
        {
            missShotFixLineObj.SetActive( false );
        }

        missShotNumContainer.SetActive(true);

        ExecLineAnimation(missShotLineObj);

        InstantTimer.Instance.Wait(0.4f, callback);
    }

    private void ShowDamageNum(int num, int statusLv, int score, Action callback)
    {
        if ( !_isShowDamageScore )
        {
            callback();
            return;
        }

        PlayResultDispSe();

        damageNumText.text = num.ToString();
        damageScoreText.text = score.ToString();

        damageNumContainer.SetActive(true);

        // ステータスレベルが上がっている場合
        if ( num > 0 && statusLv > 0 )
        {
            // オーラを表示
            damageFixLineObj.SetActive( true );

            int dispNum = num - statusLv;
            if ( dispNum < 0 )
            {
                dispNum = 0;
            }
            damageFixNumText.text = dispNum.ToString();
        }
        else
        {
            damageFixLineObj.SetActive( false );
        }

        ExecLineAnimation(damageLineObj);

        InstantTimer.Instance.Wait(0.4f, callback);
    }

    private void ShowHShotNum(int num, int score, Action callback)
    {
        if ( !_isShowHShotScore )
        {
            callback();
            return;
        }

        PlayResultDispSe();

        hShotNumText.text = "";
        hShotNumText.text = num.ToString();
        hShotScoreText.text = score.ToString();
        hShotNumContainer.SetActive(true);

        ExecLineAnimation(hShotLineObj);

        InstantTimer.Instance.Wait(0.4f, callback);

        // The achievement is set after the wait is scheduled, so it runs before the next reveal
        // starts.
        if (num > 0)
        {
            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_HEAD_SHOT);
        }
    }

    private void ShowDoubleShotNum(int num, int score, Action callback)
    {
        // No double shots means no line, sound or delay, which matches lineNum not counting this
        // line.
        if (num == 0)
        {
            callback();
            return;
        }

        PlayResultDispSe();

        doubleShotNumText.text = "";
        doubleShotNumText.text = num.ToString();
        doubleShotScoreText.text = score.ToString();
        doubleShotNumContainer.SetActive(true);

        ExecLineAnimation( doubleShotLineObj );

        InstantTimer.Instance.Wait(0.4f, callback);

        if (num > 0)
        {
            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_DOUBLE_SHOT);
        }
    }

    /// <summary>
    /// Collapses the line's width to zero and grows it back to full over 0.2 seconds, with OutBack
    /// overshooting slightly before settling.
    /// </summary>
    private void ExecLineAnimation( RectTransform targetRect )
    {
        targetRect.localScale = new Vector3( 0, 1, 1 );
        targetRect.DOScaleX( 1, 0.2f ).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Calls the callback at once, so the hearts start while the score is still counting up.
    /// </summary>
    private void ShowFinalScore(int finalScore, int heartNum, Action callback)
    {
        finalScoreText.text = "";
        finalMaxScoreText.text = StringMasterManager.Instance.Get("UI_RESULT_SCORE_NUM_WITH_SUFFIX", _dispMaxScore);

        finalJudgeContainer.SetActive(true);

        // Counts from 0 to the score over 0.2 seconds per heart; for example, 3 hearts take 0.6
        // seconds, and with 0 hearts the duration is zero.
        finalScoreText.DOCounter(0, finalScore, heartNum * 0.2f).OnComplete(() => {});

        callback();
    }


    /// <summary>
    /// Plays one sound chosen by heart count, labels the thresholds, then pops in each earned heart
    /// 0.2 seconds apart. The callback is timed to the last heart's start.
    /// </summary>
    private void ShowHeartNum(int heartCount, Action callback)
    {
        if (heartCount > 0)
        {
            if (heartCount == 1)
            {
                AudioManager.Instance.PlaySe("stage_clear_heart_1");
            }
            if (heartCount == 2)
            {
                AudioManager.Instance.PlaySe("stage_clear_heart_2");
            }
            if (heartCount == 3)
            {
                AudioManager.Instance.PlaySe("stage_clear_heart_3");
            }
        }
        else
        {
            AudioManager.Instance.PlaySe("stage_fail");
        }

        // Labels are filled in ascending threshold order; if there are more labels than
        // thresholds, each extra label logs an error and keeps its old text.
        for (int i = 0; i < resultHeartRequireScoreTextList.Count; i++)
        {
            if (_heartRequireScoreList.Count > i) {
                resultHeartRequireScoreTextList[i].text = _heartRequireScoreList[i].ToString();
            }
            else {
                Debug.LogError("ハート必要スコアの要素数が不足しています");
            }
        }

        float delay = 0f;
        // Hearts beyond heartCount stay hidden from the reset in ShowScoreResultAnimation; earned
        // hearts shrink from twice their size and fade in together, each delayed i × 0.2 seconds.
        for (int i = 0; i < resultHeartImageObjList.Count; i ++)
        {
            if (heartCount > i)
            {
                resultHeartImageObjList[i].SetActive(true);
                RectTransform imageRectTransform = resultHeartImageObjList[i].GetComponent<RectTransform> ();
                imageRectTransform.localScale = new Vector2(2f, 2f);
                imageRectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce).SetDelay(i * 0.2f);

                var image = resultHeartImageObjList[i].GetComponent<UnityEngine.UI.Image> ();
                Color color = image.color;
                color.a = 0f;
                image.color = color;
                DOTween.ToAlpha(() => image.color, newColor => image.color = newColor, 1f, 0.2f).SetDelay(i * 0.2f);

                // A copy of the loop variable, because the lambda runs later and would otherwise
                // see the final value of i; the particle plays only for the third heart, at 0.4
                // seconds.
                int index = i;
                InstantTimer.Instance.Wait(delay, () => {
                    if (index == 2) {
                        Instantiate (particlePrefab, particleParentRect);
                    }
                });

                delay += 0.2f;
            }
        }
        //非アクティブになるので、delayの秒後にcallbackが呼ばれるように、
        //InstantTimerを使用。
        InstantTimer.Instance.Wait(delay, () => {
            callback();
        });
    }

    /// <summary>
    /// Swaps the score page for the history page, rebuilds one row per talk result, scrolls to the
    /// top, shows the remaining words, and arms the progress button for the mouse.
    /// </summary>
    private void ShowHistory()
    {
        finalJudgeContainer.SetActive(false);
        scoreDetailListParentRect.gameObject.SetActive(false);
        curesorObj.SetActive(false);

        remainWordListContainer.SetActive( false );

        historyContainer.SetActive(true);

        // An earlier result's lines go first, so the list shows this result's lines only.
        foreach (Transform oldLine in historyTextObjParentRect)
        {
            Destroy(oldLine.gameObject);
        }

        foreach (var talkWordResultData in _talkWordResultDataList)
        {
            // Each row gets its talk result and the list of already-hit word ids, and fills itself
            // in.
            GameObject container = Instantiate(historyTextObjPrefab, historyTextObjParentRect);

            container.GetComponent<TalkReultHistoryTextContainer>().SetData(talkWordResultData, _alreadyHitWordIdList);
        }

        // A normalized position of 1 is the top of a ScrollRect, so the first talk is shown first.
        historyScrollRect.verticalNormalizedPosition = 1;

        ShowRemainWordListIfNeeded();

        curesorObj.SetActive(false);

        // 次に進むボタンを表示
        historyMenuProgressButtonContainer.SetActive( true );
        // Removed first, so opening the page on another result keeps one handler.
        historyMenuProgressDialogButton.OnClickedByMouse -= OnHistoryMenuProgressButtonClickedByMouse;
        historyMenuProgressDialogButton.OnClickedByMouse += OnHistoryMenuProgressButtonClickedByMouse;
        historyMenuProgressDialogButton.SetSelectedState( true );
    }

    /// <summary>
    /// Both checks are needed because the handler stays subscribed after the result ends; a click
    /// on any other page, or after finishing, does nothing.
    /// </summary>
    private void OnHistoryMenuProgressButtonClickedByMouse(DialogButton dialogButton)
    {
        // リザルトシーケンス内ではなかった場合は処理しない
        if (!_isKeyInputAvailable)
        {
            return;
        }

        if (_progress != RESULT_PROGRESS.HISTORY)
        {
            return;
        }

        // 終了
        FinishScoreResultSequence();
    }

    private void ExecHistoryListScroll( bool isUp )
    {
        // Converts 750 units per second into normalized position; e.g. 1750 content over a 1000
        // viewport gives 1.0 per second. Content no taller than the viewport has nothing to scroll.
        float scrollableHeight = historyScrollRect.content.rect.height - historyScrollRect.viewport.rect.height;
        if ( scrollableHeight <= 0 )
        {
            return;
        }
        float baseScrollValue = 750f / scrollableHeight;

        float scrollValue = baseScrollValue * Time.deltaTime;

        if ( !isUp )
        {
            scrollValue *= -1;
        }

        float verticalPos = historyScrollRect.verticalNormalizedPosition;
        verticalPos += scrollValue;
        verticalPos = Mathf.Clamp( verticalPos, 0, 1 );

        historyScrollRect.verticalNormalizedPosition = verticalPos;
    }

    /// <summary>
    /// Joins the words of every NO_HIT result into one comma-separated line, for example two missed
    /// words give "a, b". The box stays hidden when there are none or when the difficulty setting
    /// is 2 or more.
    /// </summary>
    private void ShowRemainWordListIfNeeded()
    {
        //  入力無し特訓は見てないワード登場しないので表示しない
        if ( SaveDataAccessor.GetConfigValue( ConfigCanvas.CONFIG_TYPE.DIFFICULTY ) >= 2 )
        {
            return;
        }

        string remainWordList = "";
        int remainWordNum = 0;
        bool isOverflow = false;

        foreach (var talkWordResultData in _talkWordResultDataList)
        {
            foreach (var talkHiddenWordResultData in talkWordResultData.talkHiddenWordResultDataList)
            {
                if ( talkHiddenWordResultData.result == HIDDEN_WORD_RESULT.NO_HIT )
                {
                    // The separator goes before every word except the first, so the text has no
                    // leading or trailing comma.
                    if ( remainWordNum > 0 )
                    {
                        remainWordList += ", ";
                    }

                    string hiddenWord = talkHiddenWordResultData.hiddenWord;
                    //  モザイクいれたもん
                    if ( TalkTempMosaicWordList.IsContain( hiddenWord ) )
                    {
                        // Replaces the middle character with the mosaic letter; for a
                        // five-character word the index is 2, so characters 0–1, the letter, then
                        // 3–4 are kept.
                        int centerCharIdx = hiddenWord.Length / 2;
                        hiddenWord = hiddenWord.Substring( 0, centerCharIdx ) + Define.MOSAIC_REPLACE_LETTER + hiddenWord.Substring( centerCharIdx + 1 );
                    }

                    remainWordList += hiddenWord;
                    remainWordNum++;
                }
            }

            if ( isOverflow )
            {
                break;
            }
        }

        // 0なら表示しない
        if ( remainWordNum == 0 )
        {
            return;
        }

        remainWordListText.text = remainWordList;
        remainWordListContainer.SetActive( true );
    }

    /// <summary>
    /// Hides the whole score display, including the history page, which lives under it.
    /// </summary>
    public void HideScoreBaseObj()
    {
        scoreBaseObj.gameObject.SetActive(false);
    }
}
