/*
 * Runs one talk stage scene: it loads the stage's talk entries, plays an opening animation, then
 * feeds entries one at a time into on-screen text objects while the player shoots hidden words,
 * dodges damage objects and collects coins, and finally scores the run and changes scene. Start
 * picks the stage, counts the findable words and waits for the tutorial callback. That callback
 * runs the opening animation, whose own callback makes the first progressStoryData call. After
 * that, Update drives a state machine: DISP_TEXT counts talkProgressTimer down and advances
 * entries, and MESSAGE_END_WAIT waits until text, damage and coin objects are all gone before the
 * result screen, whose callback saves found words and leaves the scene. Pause, time stop (slow
 * mode) and fast-forward sit on top by changing the time scales given to TalkTweenRegistManager
 * and the scaled delta times other objects read, while those objects report back through the
 * public register, count and flag methods.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// トーク(物語モード)の進行管理
/// </summary>
public class TalkManager : MonoBehaviour
{
    /// <summary>
    /// Phases of the scene read by Update and by the Is...Available checks. PAUSE, RESULT,
    /// RESULT_BUTTON_WAIT, SCENE_CHANGE, KEY_LOCK_ANIMATION_WAIT and TUTORIAL_WAIT block pausing,
    /// slow mode and fast-forward. ANIMATION_WAIT only marks the opening animation, and NONE is the
    /// field's default value until Start sets TUTORIAL_WAIT.
    /// </summary>
    public enum STATE
    {
        NONE,
        DISP_TEXT,
        MESSAGE_END_WAIT,
        RESULT,
        RESULT_BUTTON_WAIT,
        KEY_LOCK_ANIMATION_WAIT,
        ANIMATION_WAIT,
        PAUSE,
        SCENE_CHANGE,
        TUTORIAL_WAIT,
    }

    /// <summary>
    /// Cached scene instance. Awake claims the slot for the first instance, and the getter falls
    /// back to searching the scene while it is still null, so a caller that reaches it before Awake
    /// has run still gets the object.
    /// </summary>
    private static TalkManager _instance;
    public static TalkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TalkManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Stage to play, static so it outlives scene loads. Zero means none was chosen: Start then
    /// uses debugPlayStageId in debug mode when it is non-zero, and stage 1 otherwise.
    /// </summary>
    public static int playStageId = 0;
    //デバッグ参照するステージID
    public int debugPlayStageId = 12;

    //エリア管理
    private int dataIndex = -1;
    /// <summary>
    /// Current phase. Update's switch and every Is...State check read it, and the pause handler
    /// saves it and restores it on cancel.
    /// </summary>
    private STATE state;
    private List<TalkMaster> talkDataList;
    private TalkMaster currentTalkData;
    /// <summary>
    /// Seconds left before the next talk entry. dispText subtracts the scaled delta each frame and
    /// advances when it reaches zero or below, so a value of 0 shows the next entry on the
    /// following DISP_TEXT frame.
    /// </summary>
    private float talkProgressTimer = 0;
    private float textEndTimer = 0;

    /// <summary>
    /// Counters reported by other objects through IncrementMissShotCount and IncrementDamageCount
    /// and handed to the result screen; Start resets both.
    /// </summary>
    private int missShotCount = 0;
    private int damageCount = 0;
    private TalkStageMaster currentTalkStageMaster;

    //所持している必殺技
    private bool _isFastForwardAvailable = false;
    private bool _isSlowAvailable = false;
    private bool _isHeadShotAvailable = false;
    private bool _isDamageObjExist = false;
    private bool _isKeyLockAvailable = false;
    /// <summary>
    /// These two feed the "hit/max" label: the maximum is counted once in CalcStageMaxWordCount,
    /// and the hit count grows through IncrementWordHitCount.
    /// </summary>
    private int _hitWordCount = 0;
    private int _stageMaxWordCount = 0;

    //スキップ
    private bool isFastButtonPressing = false;
    /// <summary>
    /// True between StartSlowMode and EndSlowMode. Fast-forward and slow mode exclude each other:
    /// fast input is ignored while this is set, and slow mode cannot start while
    /// isFastButtonPressing is true.
    /// </summary>
    private bool isDuringSlowMode = false;
    /// <summary>
    /// Time-scale multipliers. Holding fast-forward makes scaled time run five times as fast. The
    /// slow multiplier is zero, so during slow mode the talk timer and the tweens driven by the
    /// skip-mode scales stand still, while GetTimeDeltaForSlowMode keeps running.
    /// </summary>
    private const float FAST_MODE_MULTI_NUM = 5.0f;
    private const float SLOW_MODE_MULTI_NUM = 0f;
    private bool isDuringHitAnimation = false;
    private bool isDuringDamage = false;
    private bool _isDuringSlowTutorial = false;

    /// <summary>
    /// Set on the first slow-mode start in this scene instance, so the first-time-stop achievement
    /// is requested only once per scene load.
    /// </summary>
    private bool _isExecSlow;

    //参照
    public GameObject talkTextPrefab;
    public GameObject talkKeyLockPrefab;

    public RectTransform talkTextObjParentRectTransform;
    /// <summary>
    /// Text and key-lock objects that are currently alive, kept up to date by the objects
    /// themselves through the Regist/Remove methods. CheckMessageEnd waits for the text list to
    /// become empty before it shows the result.
    /// </summary>
    private List<TalkTextObj> activeTalkTextObjList = new List<TalkTextObj>();
    private List<TalkKeyLockObj> activeTalkKeyLockObjList = new List<TalkKeyLockObj>();

    public SpriteRenderer bgImage;
    public SpriteRenderer leftCharaImage;
    public SpriteRenderer rightCharaImage;
    public SpriteRenderer centerCharaImage;
    public TMP_Text startText;
    public TMP_Text startBattleText;

    public GameObject slowModeCoverObj;
    public ParticleSystem slowStartParticle;

    public TMP_Text remainWordCountText;

    /// <summary>
    /// One entry per text object that reported its hidden-word results. CalcAndShowResult both
    /// scores these and tallies the hit words from them.
    /// </summary>
    private List<TalkWordResultData> _talkWordResultDataList = new List<TalkWordResultData>();
    /// <summary>
    /// Word ids found in this stage on earlier runs, loaded in Start. New hits are merged in and
    /// saved after the result screen.
    /// </summary>
    private List<int> _alreadyHitWordIdList = new List<int>();
    /// <summary>
    /// True when the found-word colour option is at value 0. Only then are the earlier hits passed
    /// to text objects and to the result screen; otherwise they get null or an empty list.
    /// </summary>
    private bool _isFoundWordColorChange = true;


    //------------------------------------------------------------------------
    // 初期化お
    //------------------------------------------------------------------------
    private void Awake()
    {
        // Only the first instance to wake claims the static slot; a second TalkManager leaves the
        // first one as Instance.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Setup order matters: skill flags and stage data must be loaded before the word count and
    /// views are initialised, and input stays disabled until the tutorial callback runs.
    /// </summary>
    void Start()
    {
        AudioManager.Instance.StopBgmImmediately();

        //デバッグ
        if (Define.DEBUG_MODE && Define.IS_HIDE_WORD_COUNT)
        {
            remainWordCountText.gameObject.SetActive(false);
        }

        //必殺技所持しているか
        _isFastForwardAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.FAST_FORWARD) != 0;
        // Each special skill counts as owned when its saved level is non-zero.
        _isSlowAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.SLOW) != 0;
        _isHeadShotAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT) != 0;
        _isKeyLockAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.KEY_LOCK) != 0;


        //データ初期化
        int stageId = playStageId;
        // Example: playStageId 0 with DEBUG_MODE on and debugPlayStageId 12 plays stage 12; with
        // DEBUG_MODE off it plays stage 1. Any non-zero playStageId is used as it is.
        if (stageId == 0)
        {
            if (Define.DEBUG_MODE && debugPlayStageId != 0)
            {
                stageId = debugPlayStageId;
            }
            else
            {
                stageId = 1;
            }
        }
        currentTalkStageMaster = TalkStageMasterManager.Instance.Get(stageId);
        talkDataList = TalkMasterManager.Instance.GetDataList(stageId);
        _alreadyHitWordIdList = SaveDataAccessor.GetTalkStageHitWordIdList(stageId);
        _isFoundWordColorChange = (SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.FOUND_WORD_COLOR_CHANGE) == 0);

        //ダメージオブジェクトが存在するか
        _isDamageObjExist = false;
        // Any entry with a damage object label makes the stage a battle. That choice selects the
        // battle start text, shows the damage score row and is passed to the tutorial check.
        foreach (var talkData in talkDataList)
        {
            if (talkData.damage_obj_label != "")
            {
                _isDamageObjExist = true;
                break;
            }
        }

        // Per-run counters are reset here. CalcStageMaxWordCount reads talkDataList, so it must
        // stay after the data load above.
        _talkWordResultDataList.Clear();
        damageCount = 0;
        missShotCount = 0;
        _hitWordCount = 0;
        CalcStageMaxWordCount();
        UpdateRemainWordCount();

        //---------------------

        //各要素の初期化
        InitializeAllViews();
        // Cursor and shooting stay off during the tutorial. In this class, only the tutorial
        // callback turns them back on.
        TalkCursorObj.Instance.SetShowStatus(false);
        TalkCursorObj.Instance.SetIsCanMoveStatus(false);
        TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);

        //チュートリアル
        state = STATE.TUTORIAL_WAIT;
        // TalkTutorialManager calls this callback when it is done. The callback moves to
        // ANIMATION_WAIT, and the opening animation's callback makes the first progressStoryData
        // call, which reads entry 0 because dataIndex starts at -1.
        TalkTutorialManager.Instance.ExecTutorialIfNeeded(_isDamageObjExist, () =>
        {
            TalkCursorObj.Instance.SetShowStatus(true);
            TalkCursorObj.Instance.SetIsCanMoveStatus(true);
            TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(true);
            TalkSlowModeManager.Instance.SetIsSlowModeAvailable(_isSlowAvailable);

            //開始アニメーション&進行
            state = STATE.ANIMATION_WAIT;
            ExecStartAnimation(() =>
            {
                progressStoryData();
            });
        });
    }

    /// <summary>
    /// Counts every non-overlapping occurrence of each target text in each entry's body with tags
    /// removed, giving the denominator of the remaining-word label. Example: body
    /// "&lt;b&gt;cat&lt;/b&gt; and cat" with entry "cat@3" becomes "cat and cat"; IndexOf finds 0,
    /// resumes at 3, finds 8, resumes at 11 and stops, adding 2. A body "aaa" with target "aa" adds
    /// only 1, because the search resumes after each match.
    /// </summary>
    private void CalcStageMaxWordCount()
    {
        _stageMaxWordCount = 0;
        foreach (var talkData in talkDataList)
        {
            if (talkData.target_word_list != "")
            {
                // Entries are comma-separated "text@id" pairs. Line breaks are stripped first so a
                // list can span lines, and malformed entries are logged and not counted.
                var targetWordEntries = StringUtility.RemoveNewLines(talkData.target_word_list).Split(",");
                foreach(var targetWordEntry in targetWordEntries)
                {
                    var word_split = targetWordEntry.Split("@");
                    // An entry with no text before "@" is malformed too: an empty text is found everywhere.
                    if (word_split.Length != 2 || word_split[0] == "")
                    {
                        Debug.LogError("TalkMasterのtarget_word_list[" + talkData.target_word_list + "]の構造がおかしい");
                        continue;
                    }

                    var target_text = word_split[0];
                    var target_id = word_split[1];

                    int start_index = 0;
                    //タグ除去
                    var bodySanitized = Regex.Replace(talkData.body, "<.*?>", string.Empty);
                    while (true)
                    {
                        // The search is ordinal and starts at start_index. Moving past the whole
                        // match keeps matches from overlapping, and the loop ends because
                        // start_index only grows.
                        int now_index = bodySanitized.IndexOf(target_text, start_index, System.StringComparison.Ordinal);
                        if (now_index == -1)
                        {
                            break;
                        }
                        else
                        {
                            //見つけだよ
                            _stageMaxWordCount++;
                            start_index = now_index + target_text.Length;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Called with the number of newly hit words; the label is refreshed right away.
    /// </summary>
    public void IncrementWordHitCount(int count)
    {
        _hitWordCount += count;
        UpdateRemainWordCount();
    }

    private void UpdateRemainWordCount()
    {
        // The label is optional; without it the counts are still kept. Example: 2 hits out of 7
        // shows "2/7".
        if (remainWordCountText != null)
        {
            remainWordCountText.text = _hitWordCount.ToString() + "/" + _stageMaxWordCount.ToString();
        }
    }

    /// <summary>
    /// Per-frame order: pause input, slow-mode input, fast-forward input, then the tween time
    /// scales are pushed with the flags just updated, and only then does the state's own step run,
    /// so dispText already sees this frame's fast or slow setting.
    /// </summary>
    private void Update()
    {
        //ポーズ画面
        if (IsCanPauseState())
        {
            // Slow mode is ended before pausing so its TIME_STOP coin pause, loop sound and cover
            // are undone. The pause then stops coins under its own PAUSE_MENU reason and sets
            // PAUSE, which makes every time scale zero.
            if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL) || InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.START))
            {
                //時止め中ならスロー終了
                if (isDuringSlowMode)
                {
                    EndSlowMode();
                }

                AudioManager.Instance.PlaySe("decide42");
                // The state before pausing is kept so that closing the menu with CANCEL can return
                // to it; CANCEL is the only choice that restores it.
                var beforeState = state;
                state = STATE.PAUSE;
                TalkCoinObjManager.Instance.PauseAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.PAUSE_MENU);
                TalkPauseCanvas.SimpleShow(result => 
                {
                    switch (result)
                    {
                        // Restart reloads the active scene after the cover fade, which runs Start
                        // again with the same static playStageId.
                        case TalkPauseCanvas.MENU_TYPE.RESTART:
                            AudioManager.Instance.StopBgm(0f);
                            AudioManager.Instance.StopLoopSe();
                            ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_OUT, () => 
                            {
                                //リロード
                                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                            });
                            break;
                        // Leaving for the map reports the stage with score and coins set to 0
                        // before the scene change.
                        case TalkPauseCanvas.MENU_TYPE.BACK_TO_MAP:
                            AudioManager.Instance.StopBgm(0f);
                            AudioManager.Instance.StopLoopSe();
                            StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.TALK;
                            StageSelectManager.playedStageTypeId = currentTalkStageMaster.stage_id;
                            StageSelectManager.playedStageScore = 0;
                            StageSelectManager.playedStageEarnCoin = 0;
                            ExecSceneChangeToStageSelect();
                            break;
                        case TalkPauseCanvas.MENU_TYPE.CANCEL:
                            //閉じるだけなので特に何もしない
                            TalkCoinObjManager.Instance.ResumeAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.PAUSE_MENU);
                            state = beforeState;
                            break;
                        case TalkPauseCanvas.MENU_TYPE.MANUAL:
                            break;
                        default:
                            break;
                    }
                });
            }
        }

        //時止め
        if (IsCanSlowState() && _isSlowAvailable)
        {
            // While fast-forward is held, damage is running or a hit animation plays, slow input
            // is not read at all, so slow mode neither starts nor ends here. SetDuringDamageState
            // and SetArrowAnimationPauseState end it themselves.
            if(isFastButtonPressing || isDuringDamage || isDuringHitAnimation)
            {
                //fastボタン押さていたら処理なしに

                //ダメージステート中に飛び込んだら解除
                //矢玉ヒットアニメーション中ならパス
            }
            else
            {
                // Slow mode lasts only while the key is held: it starts on key down and ends on
                // the first frame the key is not pressed.
                if (isDuringSlowMode)
                {
                    if (!InputWrapper.Instance.GetSlowKeyPressing())
                    {
                        EndSlowMode();
                    }
                }
                else
                {
                    if (InputWrapper.Instance.GetSlowKeyDown())
                    {
                        StartSlowMode();
                    }
                }
            }

        }

        // isFastButtonPressing is only refreshed in states that allow fast-forward; in other
        // states it keeps its last value.
        if (IsCanFastState())
        {
            //ボタンでスキップ機能
            if (_isFastForwardAvailable && !isDuringSlowMode)
            {
                isFastButtonPressing = InputWrapper.Instance.GetFastForwardKeyPressing();
            }
            else
            {
                isFastButtonPressing = false;
            }
        }

        // The three scales differ in what stops them. The first also stops for hit animation and
        // damage, the second ignores those, and the third also ignores slow mode.
        TalkTweenRegistManager.Instance.UpdateActiveTweenListTimeScale(GetTimeScaleWithSkipMode(), GetTimeScaleWithSkipModeThroughHitAnimation(), GetTimeScaleWithSkipModeThroughHitAnimationAndSlow());

        switch (state)
        {
            case STATE.DISP_TEXT:
                dispText();
                break;
            case STATE.MESSAGE_END_WAIT:
                CheckMessageEnd();
                break;
            case STATE.RESULT:
                break;
            case STATE.RESULT_BUTTON_WAIT:
                // The decide key or a left click on the result screen leaves for stage select.
                // SCENE_CHANGE is set first, so the next frame no longer reads this input and
                // pausing stays blocked during the fade.
                if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
                {
                    state = STATE.SCENE_CHANGE;
                    ExecSceneChangeToStageSelect();
                }
                break;
            case STATE.KEY_LOCK_ANIMATION_WAIT:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Pause is allowed in NONE, DISP_TEXT, MESSAGE_END_WAIT and ANIMATION_WAIT. It is not allowed
    /// in the result, scene-change, key-lock and tutorial states, or when the game is already
    /// paused.
    /// </summary>
    private bool IsCanPauseState()
    {
        return state != STATE.PAUSE && state != STATE.RESULT && state != STATE.RESULT_BUTTON_WAIT && state != STATE.SCENE_CHANGE && state != STATE.KEY_LOCK_ANIMATION_WAIT && state != STATE.TUTORIAL_WAIT;
    }

    /// <summary>
    /// Uses the same state list as pause, except that slow mode is also allowed during
    /// TUTORIAL_WAIT while the slow tutorial flag is set.
    /// </summary>
    private bool IsCanSlowState()
    {
        if(state == STATE.TUTORIAL_WAIT && _isDuringSlowTutorial)
        {
            return true;
        }

        return state != STATE.PAUSE && state != STATE.RESULT && state != STATE.RESULT_BUTTON_WAIT && state != STATE.SCENE_CHANGE && state != STATE.KEY_LOCK_ANIMATION_WAIT && state != STATE.TUTORIAL_WAIT;
    }

    /// <summary>
    /// Set from outside while the slow-mode tutorial runs, so Update reads slow input during
    /// TUTORIAL_WAIT.
    /// </summary>
    public void SetIsDuringSlowTutorial(bool value)
    {
        _isDuringSlowTutorial = value;
    }

    /// <summary>
    /// Uses the same state list as IsCanPauseState.
    /// </summary>
    private bool IsCanFastState()
    {
        return state != STATE.PAUSE && state != STATE.RESULT && state != STATE.RESULT_BUTTON_WAIT && state != STATE.SCENE_CHANGE && state != STATE.KEY_LOCK_ANIMATION_WAIT && state != STATE.TUTORIAL_WAIT;
    }

    public STATE GetState()
    {
        return state;
    }

    //------------------------------------------------------------------------
    //  各エリア初期化
    //------------------------------------------------------------------------

    //各エリアの初期化
    private void InitializeAllViews()
    {
        //時止めカバーを非表示に
        slowModeCoverObj.SetActive(false);

        //キャラ画像
        leftCharaImage.sprite = null;
        rightCharaImage.sprite = null;
        centerCharaImage.sprite = null;
        // The first entry's background, music and character images are applied up front so the
        // opening animation shows them. With an empty list the characters stay without sprites.
        if (talkDataList.Count > 0)
        {
            UpdateEnvironmentData(talkDataList[0]);
        }
        // ExecCharaImageChange activates any character it loads, so all three are hidden again
        // afterwards. ExecStartAnimation reveals only those that have a sprite.
        leftCharaImage.gameObject.SetActive(false);
        rightCharaImage.gameObject.SetActive(false);
        centerCharaImage.gameObject.SetActive(false);

        //スタートマーク
        startText.alpha = 0;
        startText.gameObject.SetActive(false);

        startBattleText.alpha = 0;
        startBattleText.gameObject.SetActive(false);
    }

    //最初の画像流し
    private void ExecStartAnimation(System.Action callback)
    {
        // The camera is reset to z -13 and eased towards the first entry's zoom over 3.5 s. That
        // matches the 0.5 s + 3 s wait before the callback.
        var cameraObj = CameraGetter.Instance.GetMainCamera();
        cameraObj.transform.position = new Vector3(0f, 0f, -13f);

        //カメラ寄り
        var targetZPosition = leftCharaImage.gameObject.transform.position.z - 6f + talkDataList[0].camera_zoom / 2 - 1;
        // Target z = left character z - 6 + camera_zoom / 2 - 1. With the character at z 0 and
        // camera_zoom 4, this is 0 - 6 + 2 - 1 = -3.
        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(cameraObj.transform.DOMove(new Vector3(0, 0, targetZPosition), 3.5f).SetEase(Ease.InQuad));

        //セットでキャラ表示
        ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_IN, null);
        // Timeline after the fade-in cover: at 0.5 s the characters start spinning in, at 1.5 s
        // the start text animates, and at 3.5 s the callback begins the story. Every tween and
        // timer is registered with TalkTweenRegistManager, the list whose time scales Update sets
        // each frame.
        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(0.5f, () => 
        {
            // Characters with a sprite appear in the order center, left, right, 0.7 s apart. A
            // missing character takes no slot, so two present characters start at 0 s and 0.7 s.
            var order = 0;
            var delay = 0.7f;
            if (centerCharaImage.sprite != null)
            {
                PlayCharaStartAnimation(centerCharaImage, order * delay);
                order++;
            }
            if (leftCharaImage.sprite != null)
            {
                PlayCharaStartAnimation(leftCharaImage, order * delay);
                order++;
            }
            if (rightCharaImage.sprite != null)
            {
                PlayCharaStartAnimation(rightCharaImage, order * delay);
                order++;
            }
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(1f, () =>
            {
                // Battle stages animate startBattleText, other stages startText. Each character
                // first snaps to scale 0 and 150 units below its place before its sequence starts.
                DOTweenTMPAnimator tmpAnimator = null;
                if(_isDamageObjExist)
                {
                    startBattleText.gameObject.SetActive(true);
                    tmpAnimator = new DOTweenTMPAnimator(startBattleText);
                }
                else
                {
                    startText.gameObject.SetActive(true);
                    tmpAnimator = new DOTweenTMPAnimator(startText);
                }
                //文字種類数分、各文字の表示装飾を初期値に設定しセットアップしておき、遅延実行予約している
                for (int i = 0; i < tmpAnimator.textInfo.characterCount; ++i)
                {
                    // ビュンビュンさせる！
                    tmpAnimator.DOScaleChar(i, 0, 0);
                    tmpAnimator.DOOffsetChar(i, new Vector3(0, -150, 0), 0);
                }

                // Per character, scale and offset return over 0.6 s with OutBack while it spins
                // three turns over 1.0 s. eachDelay spreads the starts over 0.35 s: a
                // five-character text gives 0.07 s steps starting at 0, 0.07, 0.14, 0.21 and 0.28
                // s, and the fade-out timer waits 5 × 0.07 + 1.0 = 1.35 s.
                float animSecond = 0.6f;
                float rollAnimDuration = 1.0f;

                //1文字表示する間隔を考慮した最後の表示時刻
                float eachDelay = 0.35f / tmpAnimator.textInfo.characterCount;

                //文字別遅延呼び出し
                for (int i = 0; i < tmpAnimator.textInfo.characterCount; ++i)
                {
                    //遅延時間満了後、各文字の表示装飾を目標値に補間変更しながら指定時間呼び続ける
                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(DOTween.Sequence().Append(tmpAnimator.DOScaleChar(i, 1, animSecond).SetEase(Ease.OutBack)).Join(tmpAnimator.DOOffsetChar(i, new Vector3(0, 0, 0), animSecond).SetEase(Ease.OutBack)).Join(tmpAnimator.DORotateChar(i, new Vector3(0, 360 * 3, 0), rollAnimDuration, RotateMode.FastBeyond360).SetEase(Ease.OutQuad)).Join(tmpAnimator.DOFadeChar(i, 1, 0)).SetDelay(eachDelay * i));
                }

                //文字表示し終わるまで経過したら、文字を消していく
                TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(eachDelay * tmpAnimator.textInfo.characterCount + rollAnimDuration, () =>
                {
                    //Goが消えていく
                    float animDuration = 0.3f;
                    //前から順に文字別遅延呼び出し
                    for (int i = 0; i < tmpAnimator.textInfo.characterCount; ++i)
                    {
                        //遅延時間満了後、各文字の表示装飾を目標値に補間変更しながら指定時間呼び続ける
                        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(DOTween.Sequence().Append(tmpAnimator.DOOffsetChar(i, new Vector3(0, 100, 0), animDuration).SetEase(Ease.InBack)).Join(tmpAnimator.DOFadeChar(i, 0, animDuration).SetEase(Ease.InQuad)).SetDelay(eachDelay * i));
                    }

                }));
            }));

            //スタート描画
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(3f, callback));
        }));

    }

    /// <summary>
    /// Waits the given delay, then makes the character transparent, activates it, spins it three
    /// turns over 1 s and fades it in over 0.5 s.
    /// </summary>
    private void PlayCharaStartAnimation(SpriteRenderer targetSprite, float delay)
    {
        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(delay, () =>
        {
            targetSprite.color = ColorGetter.GetAlphaChangedColor(targetSprite.color, 0);
            targetSprite.gameObject.SetActive(true);


            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(targetSprite.gameObject.transform.DORotate(new Vector3(0, 360 * 3, 0), 1f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad));
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(targetSprite.DOFade(1f, 0.5f));
        }));
    }

    private void ExitStoryImmediately()
    {
        AudioManager.Instance.StopBgmImmediately();
    }

    //------------------------------------------------------------------------
    //  トークデータ進行
    //------------------------------------------------------------------------

    //トークディスプレイ進行
    private void dispText()
    {
        // Uses the skip-mode delta, so the countdown freezes during pause, slow mode, damage and
        // hit animation, and runs five times as fast while fast-forward is held.
        talkProgressTimer -= GetTimeDeltaTimeWithSkipMode();
        if (talkProgressTimer <= 0)
        {
            //ディスプレイ進行
            progressStoryData();
        }
    }

    //ディスプレイ進行
    private void progressStoryData()
    {
        Debug.Log("_progressStoryData:" + talkDataList.Count);

        // The bounds test is the same as dataIndex < Count. Example: with 3 entries, the calls
        // read entries 0, 1 and 2, and the fourth call sets MESSAGE_END_WAIT.
        dataIndex++;
        if (talkDataList.Count >= (dataIndex + 1))
        {
            //表示情報更新
            currentTalkData = talkDataList[dataIndex];

            // Music, background and character images change before any text object is created for
            // this entry.
            UpdateEnvironmentData(currentTalkData);


            //ダメージ
            if (currentTalkData.damage_obj_label != "")
            {
                // A labelled damage object is launched with the entry's delay, whether the entry
                // is a key lock or text.
                TalkDamageObjManager.Instance.ExecShot(currentTalkData.damage_obj_label, currentTalkData.delay);
            }

            //鍵付きトークオブジェクト生成
            if (currentTalkData.is_key_lock)
            {
                //鍵開けていたら無視
                if (SaveDataAccessor.GetTalkStageKeyLockState(currentTalkData.stage_id) == false)
                {
                    // A locked entry shows a key-lock object instead of text. With timer 0 and
                    // DISP_TEXT, the next entry is read on the next DISP_TEXT frame unless the
                    // state is changed before then. When the lock is already saved as open,
                    // neither the timer nor the state is touched.
                    GameObject talkKeyLockObj = Instantiate(talkKeyLockPrefab, talkTextObjParentRectTransform, false);
                    talkKeyLockObj.GetComponent<TalkKeyLockObj>().SetTalkData(currentTalkData, _isKeyLockAvailable);
                    talkProgressTimer = 0;

                    state = STATE.DISP_TEXT;
                }

                //ここで進行停止
            }
            else
            {
                //トークオブジェクト生成
                if (currentTalkData.body != "")
                {
                    // An entry with an empty body creates no text object but still updates the
                    // scene and its timing.
                    GameObject talkObj = Instantiate(talkTextPrefab, talkTextObjParentRectTransform, false);
                    // The text object gets its entry, its index and the earlier found word ids,
                    // the last only when the found-word colour option is on.
                    talkObj.GetComponent<TalkTextObj>().SetTalkData(currentTalkData, dataIndex, _isFoundWordColorChange ? _alreadyHitWordIdList : null);
                }

                //サブテキストならキャラ光らせない等する
                //サブテキストだとデータ進行までの時間短くしてテンポ良くする
                if (currentTalkData.is_sub_text == true)
                {
                    // Sub text moves on at once, without speaker emphasis or a camera move.
                    talkProgressTimer = 0;
                    state = STATE.DISP_TEXT;
                }
                else
                {
                    // The speaking side's character scales to 1.55 and the others to 1.4375, over
                    // 0.2 s. A speaker_side other than left, right or center shrinks all three.
                    var scaleTween = leftCharaImage.gameObject.transform.DOScale(currentTalkData.speaker_side == "left" ? new Vector2(1.55f, 1.55f) : new Vector2(1.4375f, 1.4375f), 0.2f).SetEase(Ease.OutQuad);
                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(scaleTween);

                    scaleTween = rightCharaImage.gameObject.transform.DOScale(currentTalkData.speaker_side == "right" ? new Vector2(1.55f, 1.55f) : new Vector2(1.4375f, 1.4375f), 0.2f).SetEase(Ease.OutQuad);
                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(scaleTween);

                    scaleTween = centerCharaImage.gameObject.transform.DOScale(currentTalkData.speaker_side == "center" ? new Vector2(1.55f, 1.55f) : new Vector2(1.4375f, 1.4375f), 0.2f).SetEase(Ease.OutQuad);
                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(scaleTween);

                    //カメラ移動
                    TalkCameraManager.Instance.ExecNewCameraMove(currentTalkData, leftCharaImage.gameObject.transform.position, rightCharaImage.gameObject.transform.position);

                    // The entry stays for its duration plus delay in scaled seconds. For example,
                    // duration 3 and delay 0.5 wait 3.5 s, or 0.7 s while fast-forward is held.
                    talkProgressTimer = currentTalkData.duration + currentTalkData.delay;
                    state = STATE.DISP_TEXT;
                }
            }
        }
        else
        {
            //データ進行終了
            state = STATE.MESSAGE_END_WAIT;
        }
    }

    //状態更新
    private void UpdateEnvironmentData(TalkMaster talkMaster)
    {
        //BGM処理
        if (talkMaster.bgm != "")
        {
            // A non-empty bgm is either a keyword (stop, pause, fadeout) or a track name passed to
            // PlayBgm. An empty one leaves the music as it is.
            if (talkMaster.bgm == "stop")
            {
                AudioManager.Instance.StopBgmImmediately();
            }
            else if (talkMaster.bgm == "pause")
            {
                AudioManager.Instance.PauseBgm();
            }
            else if (talkMaster.bgm == "fadeout")
            {
                AudioManager.Instance.StopBgm(0);
            }
            else
            {
                AudioManager.Instance.PlayBgm(talkMaster.bgm);
            }
        }

        //BG処理
        if (talkMaster.bg != "")
        {
            // The background loads from Resources under Sprites/Bg; an empty field keeps the
            // current one.
            bgImage.sprite = Resources.Load<Sprite>("Sprites/Bg/" + talkMaster.bg);
        }
        ExecCharaImageChange(leftCharaImage, talkMaster.left_image);
        ExecCharaImageChange(rightCharaImage, talkMaster.right_image);
        ExecCharaImageChange(centerCharaImage, talkMaster.center_image);
    }

    private void ExecCharaImageChange(SpriteRenderer targetCharaImage, string imageName)
    {
        if (imageName.Contains("@flip"))
        {
            targetCharaImage.flipX = true;
            imageName = imageName.Replace("@flip", "");
        }
        else if (imageName != "")
        {
            targetCharaImage.flipX = false;
        }

        if (imageName != "")
        {
            if (imageName == "null")
            {
                //表示なし
                targetCharaImage.sprite = null;
            }
            else
            {
                //キャラ画像変更
                targetCharaImage.sprite = Resources.Load<Sprite>("Sprites/Character/" + imageName);
                if (!targetCharaImage.gameObject.activeInHierarchy)
                {
                    targetCharaImage.gameObject.SetActive(true);
                }
            }
        }
    }

    //ねじ込み用
    public void ForceExecCharaImageAndCamera(TalkMaster talkMaster)
    {
        //キャラ画像
        leftCharaImage.sprite = null;
        // All three are cleared and shown first, so images the given entry leaves empty stay blank
        // instead of keeping earlier sprites.
        rightCharaImage.sprite = null;
        centerCharaImage.sprite = null;
        leftCharaImage.gameObject.SetActive(true);
        rightCharaImage.gameObject.SetActive(true);
        centerCharaImage.gameObject.SetActive(true);

        UpdateEnvironmentData(talkMaster);

        // Unlike progressStoryData, this always moves the camera, even for sub text, and changes
        // no state or timer.
        TalkCameraManager.Instance.ExecNewCameraMove(talkMaster, leftCharaImage.gameObject.transform.position, rightCharaImage.gameObject.transform.position);
    }

    //全て表示し終わったか確認
    private void CheckMessageEnd()
    {
        // The result waits until no text object is registered and the damage and coin managers
        // report nothing active. Objects still on screen after the last entry has been read
        // therefore delay the result.
        if (activeTalkTextObjList.Count == 0 && TalkDamageObjManager.Instance.IsExistActiveTalkDamageObj() == false && TalkCoinObjManager.Instance.IsExistActiveTalkCoinObj() == false)
        {
            //操作終了
            TalkCursorObj.Instance.SetShowStatus(false);
            TalkCursorObj.Instance.SetIsCanMoveStatus(false);
            TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);

            //スローモード終了
            if (isDuringSlowMode)
            {
                // Slow mode is ended so its cover, sounds and tint are undone. Further slow use is
                // then switched off and the word label is hidden before RESULT is set.
                EndSlowMode();
            }
            TalkSlowModeManager.Instance.SetIsSlowModeAvailable(false);
            remainWordCountText.gameObject.SetActive(false);

            state = STATE.RESULT;
            CalcAndShowResult();
        }
        else
        {
            //still displaying
        }
    }

    //結果表示
    private void CalcAndShowResult()
    {
        AudioManager.Instance.StopBgm(0);

        //結果表示用に情報受け渡し
        TalkScoreResultManager.Instance.SetIsShowHShotScore(_isHeadShotAvailable);
        // The hidden-word and damage rows appear only when the head-shot skill is owned or the
        // stage has damage objects. The three heart thresholds and the displayed maximum come from
        // the stage master.
        TalkScoreResultManager.Instance.SetIsShowDamageScore(_isDamageObjExist);
        TalkScoreResultManager.Instance.SetHeartRequireScore(currentTalkStageMaster.heart_require_score_1, currentTalkStageMaster.heart_require_score_2, currentTalkStageMaster.heart_require_score_3);
        TalkScoreResultManager.Instance.SetDispMaxScore(currentTalkStageMaster.disp_max_score);
        // Earlier found ids go to the result only when the colour option is on; otherwise it gets
        // an empty list. The callback receives the final score and heart count and runs the save
        // and scene-change steps.
        TalkScoreResultManager.Instance.ShowScoreResultAnimation(_talkWordResultDataList, _isFoundWordColorChange ? _alreadyHitWordIdList : new List<int>(), missShotCount, SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.MISS_SHOT), damageCount, SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.DAMAGE), (finalScore, heartCount) => 
        {
            // Tallies hits per hidden word across all reported lines, skipping NO_HIT results, and
            // merges each hit word id into the found list without duplicates. Example: the same
            // word hit in two lines adds 2 to its saved hit count, and its id is added once.
            var wordCountDictionary = new Dictionary<string, int>();
            foreach (var word_result_data in _talkWordResultDataList)
            {
                foreach (var hiddenWordResultData in word_result_data.talkHiddenWordResultDataList)
                {
                    if(hiddenWordResultData.result != HIDDEN_WORD_RESULT.NO_HIT)
                    {
                        if(wordCountDictionary.ContainsKey(hiddenWordResultData.hiddenWord))
                        {
                            wordCountDictionary[hiddenWordResultData.hiddenWord]++;
                        }
                        else
                        {
                            wordCountDictionary.Add(hiddenWordResultData.hiddenWord, 1);
                        }

                        if(_alreadyHitWordIdList.Contains(hiddenWordResultData.wordId) == false)
                        {
                            _alreadyHitWordIdList.Add(hiddenWordResultData.wordId);
                        }
                    }
                }
            }

            //見つけた単語のリストを保存する
            SaveDataAccessor.SetTalkStageHitWordIdList(currentTalkStageMaster.stage_id, _alreadyHitWordIdList);

            // The found list is saved before the per-word counts, and both are written before the
            // special battle branch below.
            foreach (var kvp in wordCountDictionary)
            {
                SaveDataAccessor.AddTalkWordHitCount(kvp.Key, kvp.Value);
            }

            // The special battle flag sends the player to the inner world story instead of stage
            // select. Any heart counts as a clear, three hearts also set the perfect achievement,
            // and zero hearts offer retry or giving up. The flag is reset before that scene loads,
            // and this branch returns without setting stage select results.
            if(TalkModeCommonManager._isInnerWorldSpecialTalkBattle)
                {
                    //表示物をすべて消す
                    TalkScoreResultManager.Instance.HideScoreBaseObj();

                    if (heartCount > 0)
                    {
                        if (heartCount == 3)
                        {
                            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.SECRET_BATTLE_PERFECT);
                        }
                        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, 1.5f, () =>
                        {
                            StoryManager.isAfterSpecialTalkBattleStory = true;
                            StoryManager.playStoryId = Define.ENDING_5_LAST_BATTLE_CLEAR_STORY_ID;
                            TalkModeCommonManager._isInnerWorldSpecialTalkBattle = false;
                            SceneManager.LoadScene("InnerWorldScene");
                        });
                    }
                    else
                    {
                        //リトライするか確認
                        var selectOverlay = SelectOverlay.CreateInstance();
                        selectOverlay.SetData(new List<string>() { StringMasterManager.Instance.Get("BATTLE_LOSE_SELECT_CONTINUE"), StringMasterManager.Instance.Get("BATTLE_LOSE_SELECT_GIVE_UP") }, (int selectIndex) => 
                        {
                            // Index 0 (continue) reloads this scene. Index 1 asks for
                            // confirmation, and declining re-enables the overlay's keys so another
                            // choice can be made.
                            if(selectIndex == 0)
                            {
                                //もう一度
                                ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_OUT, () =>
                                {
                                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                                });
                            }
                            else
                            {
                                SelectDialog.SimpleShow(StringMasterManager.Instance.Get("CONFIRM_BATTLE_LOSE_GIVE_UP"), (isYes) => 
                                {
                                    if (isYes)
                                    {
                                        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, 1.5f, () =>
                                        {
                                            StoryManager.isAfterSpecialTalkBattleStory = true;
                                            StoryManager.playStoryId = Define.ENDING_5_LAST_BATTLE_NOT_CLEAR_STORY_ID;
                                            TalkModeCommonManager._isInnerWorldSpecialTalkBattle = false;
                                            SceneManager.LoadScene("InnerWorldScene");
                                        });
                                    }
                                    else
                                    {
                                        selectOverlay.SetKeyAvailableState(true);
                                    }
                                });
                            }
                        });
                    }
                    return;
                }

        

            // Normal stages report the score and the coins earned to stage select, then fade out
            // to it.
            StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.TALK;
            StageSelectManager.playedStageTypeId = currentTalkStageMaster.stage_id;
            StageSelectManager.playedStageScore = finalScore;
            StageSelectManager.playedStageEarnCoin = TalkCoinObjManager.Instance.GetEarnCoinSum();

            state = STATE.SCENE_CHANGE;
            ExecSceneChangeToStageSelect();
        });
    }

    //ステージセレクトシーンに戻る
    private void ExecSceneChangeToStageSelect()
    {
        // The scene change happens inside the cover's completion callback, so the current scene
        // stays until the heart fade-out ends.
        ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_OUT, () => 
        {
            //画面遷移
            SceneManager.LoadScene("StageSelectScene");
        });
    }

    /// <summary>
    /// Called from outside to hold the scene during a key-lock animation. This state blocks pause,
    /// slow mode and fast-forward, and Update does nothing in it.
    /// </summary>
    public void SetStateKeyLockAnimationWait()
    {
        state = STATE.KEY_LOCK_ANIMATION_WAIT;
    }

    /// <summary>
    /// Leaving through an opened lock reports score 0, the coins earned so far and the key-lock
    /// flag. The achievement call runs right after the fade starts, because the scene loads only
    /// when the fade completes.
    /// </summary>
    public void ExecKeyLockStageClear()
    {

        StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.TALK;
        StageSelectManager.playedStageTypeId = currentTalkStageMaster.stage_id;
        StageSelectManager.playedStageScore = 0;
        StageSelectManager.playedStageEarnCoin = TalkCoinObjManager.Instance.GetEarnCoinSum();
        StageSelectManager.playedStageKeyLockClear = true;

        ExecSceneChangeToStageSelect();

        AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_KEY_GOAL);
    }

    //------------------------------------------------------------------------
    //  TimeDelta管理
    //------------------------------------------------------------------------

    //スキップモードの倍率
    public float GetTimeDeltaTimeWithSkipMode()
    {
        // Scaled delta that stops during pause, slow mode, damage and hit animation; fast-forward
        // multiplies it by 5.
        return Time.deltaTime * GetTimeScaleWithSkipMode();
    }

    /// <summary>
    /// Scaled delta that ignores slow mode, damage and hit animation and stops only for pause;
    /// fast-forward still applies.
    /// </summary>
    public float GetTimeDeltaTimeWithSkipModeWithoutSlow()
    {
        return Time.deltaTime * GetTimeScaleWithSkipModeThroughHitAnimationAndSlow();
    }

    /// <summary>
    /// Scaled delta for things that keep moving in slow mode. It stops for pause and hit animation
    /// but not for damage or slow mode.
    /// </summary>
    public float GetTimeDeltaForSlowMode()
    {
        return Time.deltaTime * GetTimeScaleForSlowMode();
    }

    /// <summary>
    /// Priority runs top to bottom: a stopping condition wins over fast-forward, and fast-forward
    /// wins over slow. Example: fast held during a hit animation gives 0 here and 5 from the
    /// through-hit-animation scale.
    /// </summary>
    private float GetTimeScaleWithSkipMode()
    {
        var timeScaleMulti = 0f;

        if (isDuringHitAnimation || isDuringDamage || state == STATE.PAUSE)
        {
            timeScaleMulti = 0f;
        }
        else if (isFastButtonPressing)
        {
            timeScaleMulti = FAST_MODE_MULTI_NUM;
        }
        else if (isDuringSlowMode)
        {
            timeScaleMulti = SLOW_MODE_MULTI_NUM;
        }
        else
        {
            timeScaleMulti = 1.0f;
        }

        return timeScaleMulti;
    }

    private float GetTimeScaleWithSkipModeThroughHitAnimation()
    {
        var timeScaleMulti = 0f;

        if (state == STATE.PAUSE)
        {
            timeScaleMulti = 0f;
        }
        else if (isFastButtonPressing)
        {
            timeScaleMulti = FAST_MODE_MULTI_NUM;
        }
        else if (isDuringSlowMode)
        {
            timeScaleMulti = SLOW_MODE_MULTI_NUM;
        }
        else
        {
            timeScaleMulti = 1.0f;
        }

        return timeScaleMulti;
    }

    private float GetTimeScaleWithSkipModeThroughHitAnimationAndSlow()
    {
        var timeScaleMulti = 0f;

        if (state == STATE.PAUSE)
        {
            timeScaleMulti = 0f;
        }
        else if (isFastButtonPressing)
        {
            timeScaleMulti = FAST_MODE_MULTI_NUM;
        }
        else
        {
            timeScaleMulti = 1.0f;
        }

        return timeScaleMulti;
    }

    private float GetTimeScaleForSlowMode()
    {
        var timeScaleMulti = 0f;

        if (state == STATE.PAUSE || isDuringHitAnimation)
        {
            timeScaleMulti = 0f;
        }
        else if (isFastButtonPressing)
        {
            timeScaleMulti = FAST_MODE_MULTI_NUM;
        }
        else
        {
            timeScaleMulti = 1.0f;
        }

        return timeScaleMulti;
    }

    //------------------------------------------------------------------------
    //  TalkDisplayObj
    //------------------------------------------------------------------------

    public void RegistActiveTalkTextObjList(TalkTextObj talkTextObj)
    {
        activeTalkTextObjList.Add(talkTextObj);
    }

    public void RemoveActiveTalkTextObjList(TalkTextObj talkTextObj)
    {
        activeTalkTextObjList.Remove(talkTextObj);
    }

    /// <summary>
    /// Returns the live list itself, so callers see later additions and removals.
    /// </summary>
    public List<TalkTextObj> GetActiveTalkTextObjList()
    {
        return activeTalkTextObjList;
    }

    public void RegistActiveTalkKeyLockObjList(TalkKeyLockObj talkKeyLockObj)
    {
        activeTalkKeyLockObjList.Add(talkKeyLockObj);
    }

    public void RemoveActiveTalkKeyLockObjList(TalkKeyLockObj talkKeyLockObj)
    {
        activeTalkKeyLockObjList.Remove(talkKeyLockObj);
    }

    public List<TalkKeyLockObj> GetActiveTalkKeyLockObjList()
    {
        return activeTalkKeyLockObjList;
    }

    /// <summary>
    /// A hit animation that starts while slow mode runs ends slow mode at once; clearing the flag
    /// does not restart it.
    /// </summary>
    public void SetArrowAnimationPauseState(bool state)
    {
        isDuringHitAnimation = state;
        if (isDuringHitAnimation && isDuringSlowMode)
        {
            EndSlowMode();
        }
    }

    public bool GetArrowAnimationPauseState()
    {
        return isDuringHitAnimation;
    }

    /// <summary>
    /// Stores the entry with a copy of the list, so later changes to the caller's list do not alter
    /// the stored results.
    /// </summary>
    public void RegistTalkHiddenWordResultData(TalkMaster talkMaster, List<TalkHiddenWordResultData> list)
    {
        var talkWordResultData = new TalkWordResultData();
        talkWordResultData.talkMaster = talkMaster;
        talkWordResultData.talkHiddenWordResultDataList = new List<TalkHiddenWordResultData>(list);

        _talkWordResultDataList.Add(talkWordResultData);
    }

    //------------------------------------------------------------------------
    //  結果処理
    //------------------------------------------------------------------------

    public void IncrementMissShotCount()
    {
        missShotCount++;
    }

    public void IncrementDamageCount()
    {
        damageCount++;
    }

    //------------------------------------------------------------------------
    // ダメージ
    //------------------------------------------------------------------------

    public void SetDuringDamageState(bool state)
    {
        // Damage that starts during slow mode ends slow mode, as the hit animation does. Update
        // then ignores slow input until the flag is cleared.
        isDuringDamage = state;
        if (isDuringDamage && isDuringSlowMode)
        {
            EndSlowMode();
        }
    }


    /// <summary>
    /// Damage can land only during DISP_TEXT or MESSAGE_END_WAIT, outside a hit animation or
    /// ongoing damage, and while the cursor is not invincible.
    /// </summary>
    public bool IsDamageHitAvailable()
    {
        if (isDuringHitAnimation || isDuringDamage)
        {
            return false;
        }

        if (state != STATE.DISP_TEXT && state != STATE.MESSAGE_END_WAIT)
        {
            return false;
        }

        if (TalkCursorObj.Instance.IsInvincible())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Coins use a looser rule than damage: only the state and the hit animation matter, not damage
    /// or invincibility.
    /// </summary>
    public bool IsCoinHitAvailable()
    {
        if (state != STATE.DISP_TEXT && state != STATE.MESSAGE_END_WAIT)
        {
            return false;
        }

        if (isDuringHitAnimation)
        {
            return false;
        }

        return true;
    }

    //------------------------------------------------------------------------
    // スロー処理
    //------------------------------------------------------------------------

    private void StartSlowMode()
    {
        // Freezes the story. Coins pause under the TIME_STOP reason, separate from the pause
        // menu's, the characters are tinted, and a loop sound replaces the paused music. The slow
        // mode manager is told which side is speaking, or gets an empty side before any entry is
        // read.
        isDuringSlowMode = true;

        AudioManager.Instance.PlaySe("slow_start");
        slowStartParticle.Play();

        slowModeCoverObj.SetActive(true);
        TalkCoinObjManager.Instance.PauseAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.TIME_STOP);
        var grayColor = ColorGetter.GetColorFromHTMLColorCode("#B8D6AD");
        centerCharaImage.color = grayColor;
        leftCharaImage.color = grayColor;
        rightCharaImage.color = grayColor;

        AudioManager.Instance.PlayLoopSe("slow_timer");

        //BGMストップ
        AudioManager.Instance.PauseBgm();

        //話し手指定
        var targetSide = currentTalkData != null ? currentTalkData.speaker_side : "";
        TalkSlowModeManager.Instance.SetSlowModeState(true, targetSide);

        //実績
        if(_isExecSlow == false)
        {
            _isExecSlow = true;
            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_TIME_STOP);
        }
    }

    /// <summary>
    /// Returns at once when slow mode is off, so callers can call it without checking first and
    /// music and coins are not resumed twice.
    /// </summary>
    public void EndSlowMode()
    {
        if (isDuringSlowMode == false)
        {
            return;
        }

        isDuringSlowMode = false;

        AudioManager.Instance.StopLoopSe();

        slowModeCoverObj.SetActive(false);
        TalkCoinObjManager.Instance.ResumeAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.TIME_STOP);
        var normalColor = Color.white;
        centerCharaImage.color = normalColor;
        leftCharaImage.color = normalColor;
        rightCharaImage.color = normalColor;

        //BGM再開
        AudioManager.Instance.ResumeBgm();
        TalkSlowModeManager.Instance.SetSlowModeState(false, "");
    }



    /// <summary>
    /// Acts only on the easiest difficulty (config value 0). It collects the distinct parts after
    /// "@" from every entry in first-seen order and shows them joined by ", " before calling back;
    /// on other difficulties the callback runs at once. Example: "a@x,b@y,c@x" lists "x, y".
    /// </summary>
    private void ShowAllTargetWordIfNeeded(System.Action callback)
    {
        //難易度が簡単以外ならパス
        if(SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY) >= 1)
        {
            callback.Invoke();
            return;
        }

        var targetWordList = new List<string>();
        foreach (var talkData in talkDataList)
        {
            if (talkData.target_word_list != "")
            {
                var targetWordEntries = StringUtility.RemoveNewLines(talkData.target_word_list).Split(",");
                foreach (var targetWordEntry in targetWordEntries)
                {
                    var word_split = targetWordEntry.Split("@");
                    if (word_split.Length != 2)
                    {
                        Debug.LogError("TalkMasterのtarget_word_list[" + talkData.target_word_list + "]の構造がおかしい");
                        continue;
                    }

                    var target_text = word_split[1];
                    if(targetWordList.Contains(target_text) == false)
                    {
                        targetWordList.Add(target_text);
                    }
                }
            }
        }

        var wordString = "";
        foreach (var word in targetWordList)
        {
            if(wordString != "")
            {
                wordString += ", ";
            }
            wordString += word;
        }
        DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("DIALOG_STAGE_ALL_TARGET_WORDS", wordString), callback);
    }

    public void DebugClear()
    {
        if(Define.DEBUG_MODE)
        {
            StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.TALK;
            StageSelectManager.playedStageTypeId = currentTalkStageMaster.stage_id;
            // Debug-only shortcut: it reports the stage with the score of its third heart
            // threshold and loads stage select directly, without the fade.
            StageSelectManager.playedStageScore = TalkStageMasterManager.Instance.Get(StageSelectManager.playedStageTypeId).heart_require_score_3;
            SceneManager.LoadScene("StageSelectScene");
        }
    }
}
