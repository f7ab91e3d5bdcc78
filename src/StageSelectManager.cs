/*
 * Runs the stage-select map: it puts a player marker on one of the registered stage units, shows
 * the current chapter's titles, background and BGM, and turns keyboard and mouse input into marker
 * moves, chapter switches or starting the unit under the marker. One private state value gates all
 * input: Update polls keys only in WAITING_KEY_INPUT, and each action first sets a waiting state,
 * then starts a tween, fade or dialog whose callback sets it back. Other scenes report the stage
 * just played through the public static fields; Start reads them after a short cover animation,
 * updates save data, plays heart and coin gain effects, opens newly unlocked units and then clears
 * the fields. Stage units join the map through RegistStageUnitList, and the lookup in Start only
 * sees units registered by then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Scene singleton that owns the registered unit list, the unit the marker stands on and the master
/// of the chapter on screen; those three are changed only by the methods below.
/// </summary>
public class StageSelectManager : MonoBehaviour {

    /// <summary>
    /// Every state except WAITING_KEY_INPUT stops key polling. Only MouseMoveInput also accepts
    /// WAITING_PLAYER_MOVE_END, so hovering can redirect a move that is still running. NONE is the
    /// field's default until Start assigns a state.
    /// </summary>
    private enum STATE {
        NONE,
        //キー入力待ち
        WAITING_KEY_INPUT,
        //プレイヤー移動終了待ち
        WAITING_PLAYER_MOVE_END,
        //演出終了待ち
        WAITING_ANIMATION_END,
        //シーン遷移待ち
        WAITING_SCENE_CHANGE,
        //設定画面終了待ち
        WAITING_CONFIG_CLOSE,
    }

    private static StageSelectManager _instance;
    public static StageSelectManager Instance {
        get {
            // Lazy lookup for callers that run before Awake. It needs a scene object with exactly
            // this name; without one, GameObject.Find returns null and the GetComponent call
            // throws.
            if(_instance == null) {
                _instance = GameObject.Find("StageSelectManager").GetComponent<StageSelectManager>();
            }
            return _instance;
        }
    }

    [Header("デバッグ用")]
    //繋がりタグを荒く描画するか
    public bool isDispConnectLine;

    //開放タグを荒く描画するか
    public bool isDispOpenLine;

    //強制ロードモードにするか
    public bool isDispRoadMode;

    [Header("--------------------")]
    //章番号テキスト
    public Text chapterNumText;

    //章タイトルテキスト
    public Text chapterTitleText;

    //BG画像
    public Image bgImage;

    //総ハート数テキスト
    public Text heartSumNumText;

    //総獲得コイン数テキスト
    public Text coinSumNumText;

    //各ステージユニット
    private List<StageUnit> _allStageUnitList = new List<StageUnit>();

    //章毎のステージユニットの親GameObjectリスト
    public List<GameObject> stageUnitsChapterParentList = new List<GameObject>();

    //ステージユニットの親object
    public GameObject stageUnitsParent;

    //プレイヤーObject
    public RectTransform playerObjRect;

    //UIエフェクト用の親Canvas
    public RectTransform uiEffectCanvasRect;

    //ハートObjectのPrefab
    public GameObject heartMoveObjPrefab;

    //ハートObjectのゴールObject
    public RectTransform heartMoveObjGoalRect;

    //コインObjectのPrefab
    public GameObject coinMoveObjPrefab;

    //コインObjectのゴールObject
    public RectTransform coinMoveObjGoalRect;

    //チュートリアル表示時の拾えなかったアイテムObjectの親Object
    public GameObject tutorialCoverObjParent;

    //チュートリアル表示時の拾えなかったアイテムObjectのアイコン
    public RectTransform tutorialCoverIconRect;

    //所持PlayerStatus表示のObject
    private List<StageSelectOwnPlayerStatusObj> _dispOwnPlayerStatusObjList = new List<StageSelectOwnPlayerStatusObj>();

    //所持PlayerStatus表示の親Object
    public RectTransform ownPlayerStatusObjNode;

    //所持PlayerStatus表示のPrefab
    public GameObject ownPlayerStatusObjPrefab;

    //遊んだステージ情報
    //StageUnit.STAGE_UNIT_TYPE
    public static StageUnit.STAGE_UNIT_TYPE playedStageType;
    //StoryMaster.idまたはTalkMaster.id
    public static int playedStageTypeId;
    //クリア時のスコア
    public static int playedStageScore;
    //獲得できたコイン数
    public static int playedStageEarnCoin;
    //クリアした時のキーロックフラグ
    public static bool playedStageKeyLockClear;
    //セーブデータを更新しないフラグ。
    public static bool denyPlayedStageSave;

    //状態
    private STATE _state;

    //現在プレイヤーが居るステージ
    private StageUnit _currentPlayerStageUnit;

    //現在の章のマスタ。
    private ChapterMaster _currentChapterMaster;

    // Use this for initialization
    void Awake() {
        // Unity's == treats a destroyed component as null, so a reference left over from an
        // earlier load of this scene is replaced here.
        if(_instance == null) {
            _instance = this;
        }
    }

    // Use this for initialization
    void Start() {

        // Input stays blocked until the after-play chain started below reaches its last callback.
        _state = STATE.WAITING_ANIMATION_END;

        //背景セットのため、セットしたGameObjectをActiveにしておく
        foreach(GameObject i in stageUnitsChapterParentList) {
            // SetUpChapterData later deactivates every chapter parent except the one for the
            // chapter on screen.
            i.SetActive(true);
        }

        //チュートリアル用オブジェクトは非表示で初期化する
        HideTutorialCoverObj();

        //プレイヤーをActiveなステージに移動させる
        _currentPlayerStageUnit = GetCurrentPlayerStageUnit();
        // The marker snaps with no tween. If no unit has registered, GetCurrentPlayerStageUnit
        // returns null and this line throws.
        playerObjRect.localPosition = _currentPlayerStageUnit.GetComponent<RectTransform>().localPosition;

        //チャプターを表示する
        _currentChapterMaster = ChapterMasterManager.Instance.Get(GetChapterFromStageUnit(_currentPlayerStageUnit));
        // Besides the texts and background, this also cross-fades to the chapter's BGM.
        SetUpChapterData(_currentChapterMaster);
        
        //所持ハート数を表示する
        heartSumNumText.text = SaveDataAccessor.GetTotalHeartNum().ToString();

        //所持コイン数を表示する
        coinSumNumText.text = SaveDataAccessor.GetCoinNum().ToString();

        //所持プレイヤーステータスUPを表示する
        UpdateOwnPlayerStatusObjView();

        //シーン遷移演出をしつつ、再生しおえたステージの、再生後演出を開始する
        string imageScaleType = "";
        // The cover animation matches the one used when the stage was left: STORY uses "story",
        // while TALK and every other type, NONE included, use "heart".
        switch(playedStageType) {
            case StageUnit.STAGE_UNIT_TYPE.TALK:
                imageScaleType = "heart";
                break;
            case StageUnit.STAGE_UNIT_TYPE.STORY:
                imageScaleType = "story";
                break;
            default:
                imageScaleType = "heart";
                break;
        }
        ImageScaleCover.Show(imageScaleType, ImageScaleCover.FADE_TYPE.FADE_IN, playerObjRect.localPosition, null);
        // After 0.3 s the chain runs in a fixed order: after-play effects, then the unlock check,
        // then input. The unlock check uses the unit just found from the played stage, so units
        // that require that stage open as soon as the player returns from clearing it.
        InstantTimer.Instance.Wait(0.3f, delegate () {

            //再生後演出を行う
            _state = STATE.WAITING_ANIMATION_END;
            ExecAfterSceneAnimationIfNeeded(delegate () {

                ExecStageOpenAnimationIfNeeded(delegate () {
                    _state = STATE.WAITING_KEY_INPUT;
                });
            });
        });
    }

    //チャプター情報を表示する
    private void SetUpChapterData(ChapterMaster chapterMaster) {


        //表示文字列をセット
        chapterNumText.text = StringMasterManager.Instance.Get(chapterMaster.chapter_pre_title_string_key);
        // Texts come from the string master by key. The background is loaded from Resources at
        // Sprites/Bg/<name>, and Resources.Load returns null when nothing is at that path.
        chapterTitleText.text = StringMasterManager.Instance.Get(chapterMaster.chapter_title_string_key);

        //背景画像をセットする
        bgImage.sprite = Resources.Load<Sprite>("Sprites/Bg/" + chapterMaster.stage_select_bg);

        //BGMを再生する。
        AudioManager.Instance.PlayBgmCrossFade(chapterMaster.stage_select_bgm);

        //背景セットする
        for(int i = 0; i < stageUnitsChapterParentList.Count;i++) {
            //表示中の章の背景セットのみActiveにしておく
            stageUnitsChapterParentList[i].SetActive((i + 1) == chapterMaster.chapter);
        }
    }

    //章数を返す。なんらかのエラーでセットされていない場合、1を返す
    private int GetChapterFromStageUnit(StageUnit stageUnit) {
        // Chapter numbers are list index plus one, found by comparing the unit's grandparent with
        // each chapter parent. For example, a unit under a row object under the third parent gives
        // chapter 3. A unit nested at any other depth matches nothing and gets chapter 1, and a
        // unit with fewer than two ancestors makes the parent chain throw.
        int retChapter = 1;
        GameObject stageUnitParent = stageUnit.gameObject.transform.parent.parent.gameObject;
        for(int i = 0; i < stageUnitsChapterParentList.Count; i++) {
            if(stageUnitsChapterParentList[i] == stageUnitParent) {
                retChapter = i + 1;
                break;
            }
        }
        return retChapter;
    }

    //章を変更
    private void ExecChapterChange(int nextChapter) {
        // Called when the marker lands on a CHAPTER_CHANGER unit, with that unit's type id used as
        // the chapter number. Input stays blocked through both fades.
        _state = STATE.WAITING_ANIMATION_END;

        ChapterMaster nextChapterMaster = ChapterMasterManager.Instance.Get(nextChapter);

        //フェードアウト
        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, 0.15f, delegate () {

            //背景を変更する
            SetUpChapterData(nextChapterMaster);

            //遷移先の設定
            string[] targetUnitStrings;
            // _currentChapterMaster still holds the chapter being left, because it is replaced
            // only after the fade-in. Going to a higher chapter lands on its start_unit; going to
            // a lower or equal one lands on its end_unit.
            if (nextChapterMaster.chapter > _currentChapterMaster.chapter) {
                // Units are written as "TYPE_ID". For example, "STORY_12" gives type STORY and id
                // 12.
                targetUnitStrings = nextChapterMaster.start_unit.Split("_");
            }
            else {
                targetUnitStrings = nextChapterMaster.end_unit.Split("_");
            }
            //アンダースコア区切りで2つになっていない場合はデータ構造がおかしい
            if (targetUnitStrings.Length != 2) {
                // Logging does not stop the method. The parsing below still needs exactly a type
                // name and a number.
                Debug.LogError(string.Format("Chapter{0}のstart_unitまたはend_unitの構造がおかしい", nextChapterMaster.chapter));
            }
            // Enum.Parse here is case-sensitive, so the text must match an enum member name
            // exactly.
            StageUnit.STAGE_UNIT_TYPE targetUnitType = (StageUnit.STAGE_UNIT_TYPE)System.Enum.Parse(typeof(StageUnit.STAGE_UNIT_TYPE), targetUnitStrings[0]);
            int targetUnitTypeId = int.Parse(targetUnitStrings[1]);

            //ストーリー未読の場合はストーリー再生に遷移する
            //ストーリー再生後リザルトシーンへ遷移させるためのデータ受け渡し
            if (targetUnitType == StageUnit.STAGE_UNIT_TYPE.STORY && !SaveDataAccessor.GetStoryDoneFlag(targetUnitTypeId)) {
                // If the landing unit is an unread story, the map is left entirely. The result
                // scene is set to show the chapter just below the destination, and the chapter
                // scene gets the destination chapter and story id. Returning here skips the
                // fade-in, so the state stays WAITING_ANIMATION_END until the scene unloads. This
                // branch is taken in both directions whenever that story is unread.
                AudioManager.Instance.StopBgm(4f);
                ChapterResultSceneManager.dispChapter = nextChapterMaster.chapter - 1;
                ChapterSceneManager.dispChapter = nextChapterMaster.chapter;
                ChapterSceneManager.playStoryId = targetUnitTypeId;
                SceneManager.LoadScene("ChapterResultScene");
                return;
            }

            //プレイヤーの移動
            foreach (StageUnit i in _allStageUnitList) {
                if (i.stageUnitType == targetUnitType && i.stageUnitTypeId == targetUnitTypeId) {
                    _currentPlayerStageUnit = i;
                    break;
                }
            }
            playerObjRect.localPosition = _currentPlayerStageUnit.GetComponent<RectTransform>().localPosition;

            //フェードイン
            FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_IN, 0.15f, delegate () {

                // Updated only now, so the direction test above always compared against the
                // chapter being left.
                _currentChapterMaster = nextChapterMaster;
                _state = STATE.WAITING_KEY_INPUT;

            });
        });

    }

    //ステージユニットをリストに登録する
    public void RegistStageUnitList(StageUnit stageUnit) {
        // Duplicates are ignored. Registration order is list order, which decides first matches in
        // lookups and which unit GetCurrentPlayerStageUnit falls back to.
        if (!_allStageUnitList.Contains(stageUnit)) {
            _allStageUnitList.Add(stageUnit);
        }
    }

    //ステージの再生後演出を行うか。
    //いずれの演出も完了したらcallbackが呼ばれる
    private void ExecAfterSceneAnimationIfNeeded(System.Action callback) {

        // Each branch resets the static play fields before continuing. Other types, NONE included,
        // continue at once and leave those fields untouched.
        switch (playedStageType) {
            case StageUnit.STAGE_UNIT_TYPE.TALK:
                ExecAfterTalkSceneAnimationIfNeeded(delegate () {
                    callback.Invoke();
                });
                break;
            case StageUnit.STAGE_UNIT_TYPE.STORY:
                ExecAfterStorySceneAnimationIfNeeded(delegate () {
                    callback.Invoke();
                });
                break;
            default:
                callback.Invoke();
                break;
        }
    }

    //ステージ開放演出を行うか
    private void ExecStageOpenAnimationIfNeeded(System.Action callback) {
        // A unit opens when it is still closed, it names the current unit as the stage it needs,
        // and the current unit counts as cleared under that unit's key-lock requirement.
        int unitOpenCount = 0;
        foreach (StageUnit i in _allStageUnitList) {
            if(i.openRequireClearStage == _currentPlayerStageUnit && !i.IsOpened()) {
                if(_currentPlayerStageUnit.IsStageCleared(i.isOpenRequireKeyLockClear)) {
                    i.ExecOpenWithAnimation();
                    unitOpenCount++;
                }
            }
        }
        //ステージユニットが開放されたなら、音を再生する
        if (unitOpenCount > 0) {
            // One sound plays however many units open at the same time.
            AudioManager.Instance.PlaySe("stage_open", 1f);
        }

        // Called right away; the open animations are not awaited.
        callback.Invoke();
    }

    private void Update() {
        if(_state == STATE.WAITING_KEY_INPUT) {
            // Keys are read only while idle. Every other state relies on some callback to return
            // to WAITING_KEY_INPUT.
            CheckKeyInput();
        }
    }

    //現在プレイヤーが存在するStageを返す。
    private StageUnit GetCurrentPlayerStageUnit() {
        // Fallback order: the stage just played, then the last stage saved on leaving, then STORY
        // id 1, then the first registered unit, and null if no unit is registered. A NONE type or
        // an id of 0 counts as having no value.
        StageUnit retUnit = null;
        StageUnit.STAGE_UNIT_TYPE targetUnitType = playedStageType;
        int targetUnitTypeId = playedStageTypeId;

        //再生したステージ情報がない場合、最後に再生したステージを対象にする
        if (targetUnitType == StageUnit.STAGE_UNIT_TYPE.NONE || targetUnitTypeId == 0) {
            targetUnitType = SaveDataAccessor.GetLastPlayerStageType();
            targetUnitTypeId = SaveDataAccessor.GetLastPlayerStageTypeId();
        }

        //再生したステージIDがなければ1章1話にいるとして扱う
        if (targetUnitType == StageUnit.STAGE_UNIT_TYPE.NONE || targetUnitTypeId == 0) {
            targetUnitType = StageUnit.STAGE_UNIT_TYPE.STORY;
            targetUnitTypeId = 1;
        }

        foreach (StageUnit i in _allStageUnitList) {
            if(i.stageUnitType == targetUnitType && i.stageUnitTypeId == targetUnitTypeId) {
                retUnit = i;
                break;
            }
        }

        //ステージユニットが1個も見つからない場合は何かがおかしいのでエラーになるまえに先頭ステージユニットを返しておく
        if(retUnit == null && _allStageUnitList.Count > 0) {
            retUnit = _allStageUnitList[0];
        }

        return retUnit;
    }

    //会話での演出を行うか
    private void ExecAfterTalkSceneAnimationIfNeeded(System.Action callback) {

        //セーブデータ更新を無視するフラグが立っている場合は何も演出しない
        if (denyPlayedStageSave) {
            // With saving denied nothing is stored, not even coins, and no effects play.
            ResetPlayedStageInfo();
            callback.Invoke();
            return;
        }

        //キーロック解除ステージの場合はセーブデータのハート取得数は増やさない
        if (playedStageKeyLockClear) {
            // A key-lock clear records only the key-lock state and coins; score and hearts stay as
            // they were.
            SaveDataAccessor.SetTalkStageKeyLockState(playedStageTypeId, true);

            //コイン獲得演出をする
            ExecCoinGetIfNeeded(playedStageEarnCoin);
            ResetPlayedStageInfo();

            callback.Invoke();
            return;
        }

        //増分ハート発生数を取得する
        int beforeMaxScore = SaveDataAccessor.GetTalkStageMaxScore(playedStageTypeId);
        int beforeEarnHeart = SaveDataAccessor.GetTalkStageHeartCountFromScore(playedStageTypeId, beforeMaxScore);
        int increaseHeart = SaveDataAccessor.GetTalkStageHeartCountFromScore(playedStageTypeId, playedStageScore) - beforeEarnHeart;
        if (increaseHeart <= 0) {

            //最大ハートを更新してsave
            SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(playedStageTypeId, playedStageScore);

            //コイン獲得演出をする
            ExecCoinGetIfNeeded(playedStageEarnCoin);
            ResetPlayedStageInfo();

            callback.Invoke();
            return;
        }

        //MAXハートを加算して保存する
        int beforeDispHeartSum = SaveDataAccessor.GetTotalHeartNum();
        SaveDataAccessor.AddTotalHeartNum(increaseHeart);

        //最大ハートを更新してsave
        SaveDataAccessor.UpdateTalkStageMaxScoreIfNeeded(playedStageTypeId, playedStageScore);

        //獲得ハートの表示を更新して、ハート獲得演出を開始する。
        _currentPlayerStageUnit.UpdateHeartObjShowCount();
        // Only this branch hands the callback to an animation, so stage opening waits until the
        // last heart lands. The other branches call it at once.
        ExecHeartMoveAnimation(beforeDispHeartSum, increaseHeart, callback);

        //コイン獲得演出をする
        ExecCoinGetIfNeeded(playedStageEarnCoin, increaseHeart * 0.35f);
        ResetPlayedStageInfo();

        //最大ハート75で全ステージパーフェクト実績
        if(SaveDataAccessor.GetTotalHeartNum() >= 75) {
            // Checked after the total has been saved, so it counts the hearts just earned.
            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ALL_STAGE_PERFECT);
        }

    }

    //コインゲット演出を行うか
    private void ExecCoinGetIfNeeded(int earnCoin, float startDelay = 0f, System.Action callback = null) {
        // With fewer than one coin, nothing happens and the optional callback is never invoked. No
        // caller in this class passes a callback.
        if (earnCoin < 1) {
            return;
        }

        //MAXコイン数を加算して保存する
        int beforeDispCoinSum = SaveDataAccessor.GetCoinNum();
        // The save is updated before the animation, so the counter text lags behind the stored
        // value until every coin lands.
        SaveDataAccessor.AddCoinNum(earnCoin);


        //コイン獲得演出を開始する
        ExecCoinMoveAnimation(beforeDispCoinSum, earnCoin, startDelay, callback);

        //コイン所持数100で100コイン実績
        if (beforeDispCoinSum + earnCoin >= 100) {
            AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.MANY_COINS);
        }
    }

    //コインの増加演出を開始する
    private void ExecCoinMoveAnimation(int beforeDispSum, int addCount, float delay = 0f, System.Action callback = null) {

        InstantTimer.Instance.Wait(delay, delegate () {

            //一つずつ増加させる
            int alreadyAddCount = 0;
            // One flying coin object per coin, each given its index and the total so it can
            // stagger its own movement.
            for (int i = 0; i < addCount; i++) {
                GameObject obj = Instantiate(coinMoveObjPrefab, uiEffectCanvasRect);
                CoinMoveObj coinMoveObj = obj.GetComponent<CoinMoveObj>();
                coinMoveObj.StartMove(i, addCount, playerObjRect.position, coinMoveObjGoalRect.localPosition, delegate () {

                    //コイン到着後、1ずつインクリメントして表示を増加させる
                    alreadyAddCount++;
                    // The counter moves up by one per arrival. For example, 40 held + 3 earned
                    // shows 41, 42, then 43.
                    coinSumNumText.text = (beforeDispSum + alreadyAddCount).ToString();
                    coinMoveObjGoalRect.DORotate(new Vector3(0, 360, 0), 0.15f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);

                    //コイン増加演出からcallbackを実行
                    if (alreadyAddCount == addCount) {
                        if (callback != null) {
                            callback.Invoke();
                        }
                    }
                });
            }

        });
    }

    //ハートの増加演出を開始する
    private void ExecHeartMoveAnimation(int beforeDispHeartSum,int addHeartCount,System.Action callback) {

        //一つずつ増加させる
        int alreadyAddCount = 0;
        // Works like the coin animation but with no start delay, and the callback must not be
        // null. With a count of 0 nothing spawns and the callback never runs; the only caller
        // passes a positive count.
        for (int i = 0; i < addHeartCount; i++) {
            GameObject obj = Instantiate(heartMoveObjPrefab, uiEffectCanvasRect);
            HeartMoveObj heartMoveObj = obj.GetComponent<HeartMoveObj>();
            heartMoveObj.StartMove(i, playerObjRect.position, heartMoveObjGoalRect.localPosition, delegate () {

                //ハート到着後、1ずつインクリメントして表示を増加させる
                alreadyAddCount++;
                heartSumNumText.text = (beforeDispHeartSum + alreadyAddCount).ToString();
                heartMoveObjGoalRect.DORotate(new Vector3(0, 360, 0), 0.15f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);

                //ハート増加演出からcallbackを実行
                if (alreadyAddCount == addHeartCount) {
                    callback.Invoke();
                }
            });
        }
    }

    //ストーリーでの演出を行うか
    private void ExecAfterStorySceneAnimationIfNeeded(System.Action callback) {

        //セーブデータ更新を無視するフラグが立っていない場合は、再生したストーリーを読んだことにする
        if (!denyPlayedStageSave) {

            // The story is marked read unless saving is denied. The unit's display below is
            // refreshed either way.
            SaveDataAccessor.SetStoryDoneFlag(playedStageTypeId);
        }

        //チェックLineの表示を更新する
        _currentPlayerStageUnit.UpdateStoryUnitStatus();
        ResetPlayedStageInfo();
        callback.Invoke();
    }

    //再生したステージ関連の情報をすべてクリアする。
    private void ResetPlayedStageInfo() {
        // Clearing these means a later Start with no new play result falls back to the saved last
        // stage.
        playedStageType = StageUnit.STAGE_UNIT_TYPE.NONE;
        playedStageTypeId = 0;
        playedStageScore = 0;
        playedStageEarnCoin = 0;
        playedStageKeyLockClear = false;
        denyPlayedStageSave = false;
    }


    //キー入力のチェック
    private void CheckKeyInput() {

        //決定
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE)) {
            // One action per frame at most, checked in this order: decide, up, right, down, left,
            // then options.
            ExecEnterKeyInput();
            return;
        }

        //上
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP)) {
            ExecArrowKeyInput(Vector2.up, true);
            return;
        }

        //右
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.RIGHT)) {
            ExecArrowKeyInput(Vector2.right, true);
            return;
        }

        //下
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN)) {
            ExecArrowKeyInput(Vector2.down, true);
            return;
        }

        //左
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.LEFT)) {
            ExecArrowKeyInput(Vector2.left, true);
            return;
        }

        //設定
        if (InputWrapper.Instance.GetStageSelectOptionKeyDown()) {
            AudioManager.Instance.PlaySe("decide42", 1f);

            // The difficulty is recorded before the config screen opens so a change can be
            // detected when it closes.
            int lastDifficulty = SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY);
            _state = STATE.WAITING_CONFIG_CLOSE;
            ConfigCanvas.SimpleShowWithoutCredit(delegate () {

                //難易度が変わった場合は拡大アニメーションを再生する
                if(SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY) != lastDifficulty) {
                    // Replays the current unit's enter animation whenever the difficulty changed.
                    _currentPlayerStageUnit.ShowPlayerEnterAnimationIfNeeded();
                }

                _state = STATE.WAITING_KEY_INPUT;
            });
        }
    }

    //決定ボタンに相当するキーボード入力
    private void ExecEnterKeyInput() {

        //プレイヤーが居るステージユニットが遊べる状態なら遷移させる
        if (_currentPlayerStageUnit.IsCanStartStage()) {

            // Units of a type not listed here, such as CHAPTER_CHANGER, do nothing and input stays
            // open.
            switch (_currentPlayerStageUnit.GetUnitType()) {
                case StageUnit.STAGE_UNIT_TYPE.TALK:

                    //SEを再生する
                    AudioManager.Instance.PlaySe("stage_start", 0.7f);

                    // This state is never set back; the scene is unloaded in the cover callback.
                    _state = STATE.WAITING_SCENE_CHANGE;

                    //BGMを停止させ、演出を開始する
                    AudioManager.Instance.StopBgm(0f);
                    ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_OUT, playerObjRect.localPosition, delegate () {

                        //選択中の会話Idを書き出して、会話再生シーンに遷移する
                        SaveDataAccessor.SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE.TALK);
                        SaveDataAccessor.SetLastPlayerStageTypeId(_currentPlayerStageUnit.stageUnitTypeId);
                        TalkManager.playStageId = _currentPlayerStageUnit.stageUnitTypeId;
                        SceneManager.LoadScene("TalkScene");
                    });
                    break;
                case StageUnit.STAGE_UNIT_TYPE.STORY:

                    //SEを再生する
                    AudioManager.Instance.PlaySe("stage_start", 0.7f);
                    _state = STATE.WAITING_SCENE_CHANGE;

                    //BGMを停止させ、演出を開始する
                    AudioManager.Instance.StopBgm(0f);
                    ImageScaleCover.Show("story", ImageScaleCover.FADE_TYPE.FADE_OUT, playerObjRect.localPosition, delegate () {

                        //選択中のストーリーIdを書き出して、ストーリー再生シーンに遷移する
                        SaveDataAccessor.SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE.STORY);
                        SaveDataAccessor.SetLastPlayerStageTypeId(_currentPlayerStageUnit.stageUnitTypeId);
                        StoryManager.playStoryId = _currentPlayerStageUnit.stageUnitTypeId;
                        SceneManager.LoadScene("StoryScene");
                    });
                    break;
                case StageUnit.STAGE_UNIT_TYPE.STATUS_UP:

                    //SEを再生する
                    AudioManager.Instance.PlaySe("decide42", 1f);

                    _state = STATE.WAITING_ANIMATION_END;
                    PlayerStatusUpMaster playerStatusUpMaster = PlayerStatusUpMasterManager.Instance.Get(_currentPlayerStageUnit.stageUnitTypeId);
                    //購入済みかどうか
                    if (SaveDataAccessor.GetPlayerStatusUpUnitDoneFlag(_currentPlayerStageUnit.stageUnitTypeId)) {
                        PlayerStatusPurchaseDialog.SimpleShow(playerStatusUpMaster, PlayerStatusPurchaseDialog.DISP_TYPE.BUY_DONE, delegate (bool temp) {
                            _state = STATE.WAITING_KEY_INPUT;
                        });
                    }
                    else {
                        PlayerStatusPurchaseDialog.SimpleShow(playerStatusUpMaster, PlayerStatusPurchaseDialog.DISP_TYPE.BUY, delegate (bool isYes) {

                            //いいえを選択の場合
                            if (!isYes) {
                                _state = STATE.WAITING_KEY_INPUT;
                                return;
                            }

                            //所持コインが足りないと購入できないとダイアログを表示する
                            if (!SaveDataAccessor.HasCoinNum(playerStatusUpMaster.price)) {
                                // The tutorial cover moves to the coin counter's x position while
                                // the not-enough message is shown, and hides when the message is
                                // closed.
                                bool isShowTutorialCover = true;

                                //所持コイン数の位置にチュートリアル表示をする
                                if (isShowTutorialCover) {
                                    ShowTutorialCoverObj(SaveDataAccessor.TUTORIAL_TYPE.COIN_NOT_ENOUGH);
                                }

                                DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("PLAYER_STATUS_UP_PURCHASE_COIN_NOT_ENOUGH"), delegate () {

                                    //チュートリアルを表示していたら、非表示状態に戻しておく
                                    if (isShowTutorialCover) {
                                        HideTutorialCoverObj();
                                    }
                                    _state = STATE.WAITING_KEY_INPUT;
                                });
                                return;
                            }

                            //現在アイテムを表示しているコイン数を保存する
                            int beforeCoinNum = SaveDataAccessor.GetCoinNum();

                            //コイン分を引き、引いた後のコイン数を取得する
                            SaveDataAccessor.ConsumeCoinNum(playerStatusUpMaster.price);
                            int afterCoinNum = SaveDataAccessor.GetCoinNum();

                            //ステータスアップを適用させる
                            PlayerStatusManager.ExecPlayerStatusUp(playerStatusUpMaster);

                            //ステータスアップ済みフラグをセットする
                            SaveDataAccessor.SetPlayerStatusUpUnitDoneFlag(_currentPlayerStageUnit.stageUnitTypeId);

                            //ステータスアップSEを再生する
                            AudioManager.Instance.PlaySe("register", 1f);

                            //コインの減少アニメーションを開始する
                            DOTween.To(() => beforeCoinNum, (n) => beforeCoinNum = n, afterCoinNum, 0.5f).OnUpdate(delegate () {

                                //アニメーション中の整数を適用する
                                coinSumNumText.text = beforeCoinNum.ToString("#,0");
                            });

                            //ステータス強化アニメーションを開始し、完了したら所持チケット一覧を更新して、購入完了ダイアログを表示する
                            _currentPlayerStageUnit.ExecStatusUpAnimation(delegate () {
                                PlayerStatusPurchaseDialog.SimpleShow(playerStatusUpMaster, PlayerStatusPurchaseDialog.DISP_TYPE.BUY_DONE, delegate (bool temp) {
                                    _state = STATE.WAITING_KEY_INPUT;
                                });
                                _currentPlayerStageUnit.UpdatePlayerStatusUpUnitStatus();
                                UpdateOwnPlayerStatusObjView();
                            });

                            // This check runs right away and does not wait for the animation. It
                            // counts every master entry, in any order, including the one just
                            // bought.
                            bool isAllBuy = true;
                            foreach(PlayerStatusUpMaster i in PlayerStatusUpMasterManager.Instance.GetAll()) {
                                //未購入がある状態なら実績は取れない
                                if (!SaveDataAccessor.GetPlayerStatusUpUnitDoneFlag(i.unit_id)) {
                                    isAllBuy = false;
                                    break;
                                }
                            }
                            //強化一覧にある強化チケットをすべて購入していたらすべて強化実績
                            if (isAllBuy) {
                                AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.ALL_ITEM);
                            }
                        });
                    }
                    break;
                case StageUnit.STAGE_UNIT_TYPE.TREASURE:

                    //重複ポイントを選択した場合は何もしない
                    if (SaveDataAccessor.GetTreasureUnitDoneFlag(_currentPlayerStageUnit.stageUnitTypeId)) {
                        break;
                    }

                    _state = STATE.WAITING_ANIMATION_END;

                    //SEを再生
                    AudioManager.Instance.PlaySe("decide42", 1f);

                    //コインの増分&取得状態にする
                    int earnCoin = TreasureMasterManager.Instance.Get(_currentPlayerStageUnit.stageUnitTypeId).coin;
                    // Coins are granted and the taken flag is set before the dialog shows, so
                    // closing the dialog cannot undo them.
                    ExecCoinGetIfNeeded(earnCoin);
                    SaveDataAccessor.SetTreasureUnitDoneFlag(_currentPlayerStageUnit.stageUnitTypeId);
                    _currentPlayerStageUnit.UpdateTreasureUnitStatus();

                    //ダイアログを表示し、状態をもどす
                    DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("TREASURE_GET_COIN", earnCoin), delegate () {

                        //配置済みコインを使用するチュートリアルが未完了なら完了させる
                        //配置しているアイテムを直接触っても起動するので早い者勝ちになる。
                        if (!SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.STAGE_COIN_FIRST_GET)) {
                            DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("TUTORIAL_STAGE_COIN_FIRST_GET"), delegate () {
                                SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.STAGE_COIN_FIRST_GET, true);
                                _state = STATE.WAITING_KEY_INPUT;
                            });
                        }
                        else {
                            _state = STATE.WAITING_KEY_INPUT;
                        }
                    });
                    break;
                case StageUnit.STAGE_UNIT_TYPE.TUTORIAL:
                    _state = STATE.WAITING_ANIMATION_END;

                    List<string> tutorialMessageStringList = new List<string>();
                    // Collects the tutorial messages for this unit's id in master order. An entry
                    // with a status condition is skipped once that status has a level of at least
                    // 1.
                    foreach(StageSelectTutorialMaster i in StageSelectTutorialMasterManager.Instance.GetList(_currentPlayerStageUnit.stageUnitTypeId)) {

                        //レベルを確認する条件がある場合の判定
                        if(i.sp_condition_status_type != "") { 

                            //条件のステータスタイプを名前から取得する。
                            PlayerStatusManager.STATUS_TYPE statusType = PlayerStatusManager.STATUS_TYPE.NONE;
                            try {
                                // If the name is not a status type, the exception is only written
                                // out and statusType stays NONE, so the level check below runs
                                // against NONE.
                                statusType = (PlayerStatusManager.STATUS_TYPE)System.Enum.Parse(typeof(PlayerStatusManager.STATUS_TYPE), i.sp_condition_status_type);
                            }
                            catch (System.Exception e) {
                                System.Console.WriteLine(e);
                            }

                            //チェック対象のステータスレベルが1以上（すでに購入済み）の場合は追加しない
                            if (SaveDataAccessor.GetStatusLv(statusType) > 0) {
                                continue;
                            }
                        }
                        tutorialMessageStringList.Add(StringMasterManager.Instance.Get(i.body_key));
                    }

                    AudioManager.Instance.PlaySe("accent", 1f);
                    AudioManager.Instance.PlaySe("laugh", 1f);
                    // All collected messages are shown in a row, and input opens again after the
                    // last one.
                    DefaultDialog.SimpleShowMulti(tutorialMessageStringList, delegate () {
                        _state = STATE.WAITING_KEY_INPUT;
                    });
                    break;
            }
        }
        else {
            _state = STATE.WAITING_ANIMATION_END;

            // A unit that cannot start plays its own refusal animation, and input opens again when
            // it ends.
            _currentPlayerStageUnit.PlayHeartNotEnoughAnimationIfNeeded(delegate () {
                _state = STATE.WAITING_KEY_INPUT;
            });
        }

    }

    //方向キーに相当するキーボード入力
    //isKeyDown => 単発入力かどうか。falseでホールドの時に呼ばれている。
    private void ExecArrowKeyInput(Vector2 dir, bool isKeyDown) {

        //上
        if (dir == Vector2.up) {
            // Only one of the four direction checks can match. Every caller here passes isKeyDown
            // as true, so a blocked direction always plays the bump.
            if (_currentPlayerStageUnit.IsCanMoveUpConnect()) {
                ExecPlayerMove(_currentPlayerStageUnit.GetUpConnectUnit());
            }
            //接続が無い方向を単発入力した場合、入力不可表示にする
            else if (isKeyDown) {
                ExecPlayerCantMoveAnimation(dir);
            }
        }

        //右
        if (dir == Vector2.right) {
            if (_currentPlayerStageUnit.IsCanMoveRightConnect()) {
                ExecPlayerMove(_currentPlayerStageUnit.GetRightConnectUnit());
            }
            //接続が無い方向を単発入力した場合、入力不可表示にする
            else if (isKeyDown) {
                ExecPlayerCantMoveAnimation(dir);
            }
        }

        //下
        if (dir == Vector2.down) {
            if (_currentPlayerStageUnit.IsCanMoveDownConnect()) {
                ExecPlayerMove(_currentPlayerStageUnit.GetDownConnectUnit());
            }
            //接続が無い方向を単発入力した場合、入力不可表示にする
            else if (isKeyDown) {
                ExecPlayerCantMoveAnimation(dir);
            }
        }

        //左
        if (dir == Vector2.left) {
            if (_currentPlayerStageUnit.IsCanMoveLeftConnect()) {
                ExecPlayerMove(_currentPlayerStageUnit.GetLeftConnectUnit());
            }
            //接続が無い方向を単発入力した場合、入力不可表示にする
            else if (isKeyDown) {
                ExecPlayerCantMoveAnimation(dir);
            }
        }
    }

    //マウスホバーによるキー入力
    public void MouseMoveInput(StageUnit targetStageUnit) {

        //キー入力待ち、または移動終了待ちの場合は移動可能とする
        if(_state != STATE.WAITING_KEY_INPUT && _state != STATE.WAITING_PLAYER_MOVE_END) {
            return;
        }

        //対象が現在のステージの場合は移動しない
        if(_currentPlayerStageUnit == targetStageUnit) {
            return;
        }

        //未開放の場合は移動しない
        if (!targetStageUnit.IsOpened()) {
            return;
        }

        //ステージ移動する
        ExecPlayerMove(targetStageUnit);
    }

    //マウスクリックによる入力
    public void MouseClickInput(StageUnit targetStageUnit) {

        //キー入力待ち以外は移動しない
        if (_state != STATE.WAITING_KEY_INPUT) {
            // A click is taken only while idle. Clicking the unit the marker is on acts like the
            // decide key.
            return;
        }

        //未開放の場合は移動しない
        if (!targetStageUnit.IsOpened()) {
            return;
        }

        //他のステージなら移動する
        if (_currentPlayerStageUnit != targetStageUnit) {
            ExecPlayerMove(targetStageUnit);
            return;
        }
        //現在のステージでクリックした場合、エンターキーと同じ挙動をとる。
        ExecEnterKeyInput();
    }

    //プレイヤーの移動を行う
    private void ExecPlayerMove(StageUnit nextStageUnit, float duration = 0.2f) {

        //章移動の線の場合は、章移動完了までキー入力不可とする
        if (nextStageUnit.stageUnitType == StageUnit.STAGE_UNIT_TYPE.CHAPTER_CHANGER) {
            _state = STATE.WAITING_ANIMATION_END;
        }
        //章移動線以外は移動時のみ入力不可にする
        else {
            _state = STATE.WAITING_PLAYER_MOVE_END;
        }

        //移動前ステージの退室アニメーションを再生する。
        _currentPlayerStageUnit.ShowPlayerExitAnimationIfNeeded();

        //プレイヤー移動先を変更
        _currentPlayerStageUnit = nextStageUnit;

        //移動後ステージの入室アニメーションを再生する。
        _currentPlayerStageUnit.ShowPlayerEnterAnimationIfNeeded();

        //SEを再生する
        AudioManager.Instance.PlaySe("cursor8", 1f);

        //座標移動
        playerObjRect.DOLocalMove(nextStageUnit.GetComponent<RectTransform>().localPosition, duration).OnComplete(delegate () {

            //遷移先が章遷移の場合はクロスフェードして演出する
            if(_currentPlayerStageUnit.stageUnitType == StageUnit.STAGE_UNIT_TYPE.CHAPTER_CHANGER) {
                ExecChapterChange(_currentPlayerStageUnit.stageUnitTypeId);
            }
            else {
                _state = STATE.WAITING_KEY_INPUT;
            }
        });
    }

    //移動中に指定方向に進むと入力不可となる演出
    private void ExecPlayerCantMoveAnimation(Vector2 dir) {

        _state = STATE.WAITING_ANIMATION_END;
        // A 20-unit bump toward the blocked direction and back, 0.05 s each way. Both moves are
        // relative, so the marker ends where it started; for example, right gives +20 x and then
        // -20 x.
        Vector2 addPos = dir * 20f;

        //SEを再生する
        AudioManager.Instance.PlaySe("beap_cant", 1f);

        float duration = 0.05f;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(playerObjRect.DOLocalMove(addPos, duration).SetRelative(true));
        sequence.Append(playerObjRect.DOLocalMove(-addPos, duration).SetRelative(true));
        sequence.AppendCallback(delegate () {
            _state = STATE.WAITING_KEY_INPUT;
        });
    }

    //UIエフェクト用のCanvasを返す
    public RectTransform GetUIEffectRectTransform() {
        return uiEffectCanvasRect;
    }

    //チュートリアルObjを表示する。
    public void ShowTutorialCoverObj(SaveDataAccessor.TUTORIAL_TYPE tutorialType) {

        //X座標のみ変更
        float posX = tutorialCoverIconRect.localPosition.x;
        // Only X is changed, to sit under the heart or coin counter. Other tutorial types keep the
        // icon's current X. The new Vector3 sets z to 0.
        if(tutorialType == SaveDataAccessor.TUTORIAL_TYPE.STAGE_HEART_NOT_ENOUGH) {
            posX = heartMoveObjGoalRect.localPosition.x;
        }
        else if (tutorialType == SaveDataAccessor.TUTORIAL_TYPE.COIN_NOT_ENOUGH) {
            posX = coinMoveObjGoalRect.localPosition.x;
        }

        //移動してから表示する
        tutorialCoverIconRect.localPosition = new Vector3(posX, tutorialCoverIconRect.localPosition.y);
        tutorialCoverObjParent.SetActive(true);
    }

    //チュートリアルObjを非表示にする。
    public void HideTutorialCoverObj() {
        tutorialCoverObjParent.SetActive(false);
    }

    //現在所有中の強化チケットのViewを更新する。
    private void UpdateOwnPlayerStatusObjView() {

        //現在表示すべき内容を先頭から表示していく
        List<PlayerStatusUpMaster> playerStatusUpMasterList = new List<PlayerStatusUpMaster>(PlayerStatusUpMasterManager.Instance.GetAll());
        // Sorted ascending by list_disp_order. For example, orders 1 and 3 give -2, so the entry
        // with order 1 comes first.
        playerStatusUpMasterList.Sort(delegate (PlayerStatusUpMaster a, PlayerStatusUpMaster b) {
            return (a.list_disp_order - b.list_disp_order);
        });

        int dispCount = 0;
        foreach (PlayerStatusUpMaster i in playerStatusUpMasterList) {
            bool isBuy = SaveDataAccessor.GetPlayerStatusUpUnitDoneFlag(i.unit_id);

            //すでに表示済みの場合は購入フラグを反映して表示する
            if (_dispOwnPlayerStatusObjList.Count > dispCount) {
                _dispOwnPlayerStatusObjList[dispCount].SetData(i, isBuy);
                dispCount++;
            }
            //表示出来る分が足りないなら、追加で表示用のオブジェクトを生成して表示する
            else {
                StageSelectOwnPlayerStatusObj dispOwnPlayerStatusObj = Instantiate(ownPlayerStatusObjPrefab, ownPlayerStatusObjNode).GetComponent<StageSelectOwnPlayerStatusObj>();
                dispOwnPlayerStatusObj.SetData(i, isBuy);
                dispOwnPlayerStatusObj.OnClickedByMouse += OnOwnPlayerStatusObjClickedByMouse;
                _dispOwnPlayerStatusObjList.Add(dispOwnPlayerStatusObj);
                dispCount++;
            }
        }
    }

    //所持しているステータス側をマウスでクリックした時のイベント
    private void OnOwnPlayerStatusObjClickedByMouse(PlayerStatusUpMaster playerStatusUpMaster) {
        // Clicks on owned upgrades are ignored unless input is idle. The dialog opens in its NONE
        // display type, and its bool result is ignored.
        if(_state != STATE.WAITING_KEY_INPUT) {
            return;
        }

        _state = STATE.WAITING_ANIMATION_END;

        //SEを再生する
        AudioManager.Instance.PlaySe("decide42", 1f);

        PlayerStatusPurchaseDialog.SimpleShow(playerStatusUpMaster, PlayerStatusPurchaseDialog.DISP_TYPE.NONE, delegate (bool temp) {
            _state = STATE.WAITING_KEY_INPUT;
        });
    }

}
