/*
 * Runs one talk stage as a per-frame state machine. StartStage loads the stage's TalkMaster lines,
 * resets the per-stage results and shows the first line. In DISP_TEXT, Update keeps taking lines,
 * and each line may fire a damage shot and spawn a text object. After the last line the state
 * moves to MESSAGE_END_WAIT until no text object is registered and no damage object is active.
 * Then the cursor is disabled, hidden-word hits are saved and StoryManager is told. The manager
 * also turns fast-forward, hit animations, damage and pause into time scales for tweens and talk
 * timing.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InnerWorldTalkManager : MonoBehaviour
{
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
    }
    private static InnerWorldTalkManager _instance;
    public static InnerWorldTalkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Lets callers reach the manager before its Awake has run by finding the scene
                // object named InnerWorldTalkManager.
                _instance = GameObject.Find("InnerWorldTalkManager").GetComponent<InnerWorldTalkManager>();
            }
            return _instance;
        }
    }
                                                 

    //デバッグ用
    public int debugPlayStageId = 12;

    public GameObject talkTextPrefab;
    public RectTransform talkTextObjParentRectTransform;

    /// <summary>
    /// NONE until StartStage runs, and again after a stage ends; Start relies on this.
    /// </summary>
    InnerWorldTalkManager.STATE state;



    private List<TalkMaster> talkDataList;
    private TalkMaster currentTalkData;
    /// <summary>
    /// -1 means no line taken yet, so the first progressStoryData call reads index 0.
    /// </summary>
    private int dataIndex = -1;

    private float talkProgressTimer;

    private float textEndTimer;

    //何回ショットを外したか(showResult)
    private int missShotCount;

    //何回ダメージを受けたか(showResult)
    private int damageCount;


    private bool _isFastForwardAvailable;
    private bool _isHeadShotAvailable;
    private bool _isDamageObjExist;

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

        // A status level of 0 means the skill is locked; any other level enables it.
        _isFastForwardAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.FAST_FORWARD) != 0;
        _isHeadShotAvailable = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT) != 0;

        _talkWordResultDataList.Clear();

        // Only when no stage has started yet do the cursor and arrow shots begin switched off.
        if (state == STATE.NONE) {
            TalkCursorObj.Instance.SetShowStatus(false);
            TalkCursorObj.Instance.SetIsCanMoveStatus(false);
            TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);
        }
    }

    private List<TalkTextObj> activeTalkTextObjList = new List<TalkTextObj>();

    private List<TalkWordResultData> _talkWordResultDataList = new List<TalkWordResultData>();

    /// <summary>
    /// ストーリー選択画面からシナリオをスタートする
    /// </summary>
    /// <param name="stageId"></param>
    public void StartStage(int stageId, bool onlyTextObjReady = false)
    {
        // This is the second call after one with onlyTextObjReady true. The stage is already
        // loaded and its first line shown, so this only turns the cursor on and resumes progress;
        // stageId is ignored.
        if(_alreadyReadyStageTextObj)
        {
            EnableCursor();
            state = STATE.DISP_TEXT;

            _alreadyReadyStageTextObj = false;
            return;
        }


        talkDataList = TalkMasterManager.Instance.GetDataList(stageId);

        Debug.Log(string.Format("StartStage:{0}, talkDataList.Count:{1}", stageId, talkDataList.Count));
        // Returns before results, counters or state are reset.
        if (talkDataList.Count == 0)
        {
            Debug.LogError("stageId:" + stageId + "のトークデータが存在しません");
            return;
        }

        //このステージにダメージオブジェクトが存在するか確認
        _isDamageObjExist = false;
        // The stage has damage objects if any line has a non-empty damage_obj_label.
        foreach (TalkMaster talkData in talkDataList)
        {
            if(talkData.damage_obj_label!="")
            {
                _isDamageObjExist = true;
                break;
            }
        }

        _talkWordResultDataList.Clear();

        damageCount = 0;
        missShotCount = 0;

        // With onlyTextObjReady the cursor stays off, and the flag makes the next StartStage call
        // finish the start.
        if (!onlyTextObjReady) { 
            EnableCursor();
        }
        else
        {
            _alreadyReadyStageTextObj = true;
        }
        InitTempData();
        progressStoryData();


        // A prepared stage waits after its first line until the second call.
        state = onlyTextObjReady ? STATE.ANIMATION_WAIT : STATE.DISP_TEXT;
    }

    public void HideAllActiveTextObj()
    {
        // Only deactivates the objects, which stay in the list, so CheckMessageEnd still waits for
        // them to be removed.
        foreach (TalkTextObj talkTextObj in activeTalkTextObjList)
        {
            talkTextObj.gameObject.SetActive(false);
        }
    }
    public void EnableCursor()
    {
        TalkCursorObj.Instance.SetShowStatus(true);
        TalkCursorObj.Instance.SetIsCanMoveStatus(true);
        TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(true);
    }

    void Update()
    {

        // The fast-forward key is read only outside these states; inside them isFastButtonPressing
        // keeps its last value.
        if (state != STATE.PAUSE && state != STATE.RESULT && state != STATE.RESULT_BUTTON_WAIT && state != STATE.SCENE_CHANGE && state != STATE.KEY_LOCK_ANIMATION_WAIT)
        {
            if (_isFastForwardAvailable)
            {
                isFastButtonPressing = InputWrapper.Instance.GetFastForwardKeyPressing();
            }
            else
            {
                isFastButtonPressing = false;
            }
        }

        //UI用演出のスピードを調整する
        TalkTweenRegistManager.Instance.UpdateActiveTweenListTimeScale(GetTimeScaleWithSkipMode(), GetTimeScaleWithSkipModeThroughHitAnimation(), GetTimeScaleWithSkipModeThroughHitAnimation());

        switch (state)
        {
            case STATE.DISP_TEXT:
                dispText();
                break;
            case STATE.MESSAGE_END_WAIT:
                CheckMessageEnd();
                break;
            case STATE.RESULT:
            case STATE.RESULT_BUTTON_WAIT:
            case STATE.KEY_LOCK_ANIMATION_WAIT:
            case STATE.ANIMATION_WAIT:
                break;
            default:
                break;
        }

    }

    public STATE GetState()
    {
        return state;
    }

    private void InitTempData()
    {
        dataIndex = -1;
    }

    //会話文進行
    private void dispText()
    {


        // progressStoryData leaves the timer at 0, so this subtraction never makes it positive,
        // and each DISP_TEXT frame takes the next line.
        talkProgressTimer -= GetTimeDeltaTimeWithSkipMode();
        if (talkProgressTimer > 0)
        {
            return;
        }

        progressStoryData();

    }

    private void progressStoryData()
    {
        Debug.Log("_progressStoryData:" + talkDataList.Count);
        dataIndex++;
        // Same as dataIndex < Count: with three lines, indices 0 to 2 are shown and the fourth
        // call switches to MESSAGE_END_WAIT.
        if (talkDataList.Count >= dataIndex + 1)
        {
            currentTalkData = talkDataList[dataIndex];


            if (currentTalkData.damage_obj_label != "")
            {
                TalkDamageObjManager.Instance.ExecShot(currentTalkData.damage_obj_label, currentTalkData.delay);
            }

            // A line with an empty body adds no text object but still uses one step.
            if (currentTalkData.body != "")
            {
                GameObject prefab = talkTextPrefab;
                if (currentTalkData.sp_prefab != "")
                {
                    // sp_prefab picks a prefab under Resources/Prefab/talk_text_obj; a missing
                    // prefab is logged and replaced by the default.
                    prefab = Resources.Load<GameObject>("Prefab/talk_text_obj/" + currentTalkData.sp_prefab);
                    if(prefab==null)
                    {
                        Debug.LogError("Prefab/talk_text_obj/" + currentTalkData.sp_prefab + "がありません");
                        prefab = talkTextPrefab;
                    }
                }

                GameObject talkTextObjGameObject = Instantiate(prefab, talkTextObjParentRectTransform, false);
                talkTextObjGameObject.GetComponent<TalkTextObj>().SetTalkData(currentTalkData);
            }

            talkProgressTimer = 0;

            state = STATE.DISP_TEXT;
        }
        else
        {
            state = STATE.MESSAGE_END_WAIT;
        }
    }

    private bool _alreadyReadyStageTextObj = false;

    private void CheckMessageEnd()
    {

        // The stage ends only once the text list is empty and no damage object is active.
        if (activeTalkTextObjList.Count == 0 && !TalkDamageObjManager.Instance.IsExistActiveTalkDamageObj())
        {
            TalkCursorObj.Instance.SetShowStatus(false);
            TalkCursorObj.Instance.SetIsCanMoveStatus(false);
            TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);
            // Set before ExecStageEnd so Update stops calling this check and the save runs once.
            state = STATE.NONE;

            ExecStageEnd();
        }
    }


    private void ExecStageEnd()
    {

        //保留してあった隠し言葉に対する何回正解したかをセーブデータに保存する
        //隠し言葉当たり回数の取得
        Dictionary<string, int> hiddenWordAddHitCountDictionary = new Dictionary<string, int>();
        // Any result other than NO_HIT counts as a hit. Counts are grouped by word, so a word hit in
        // several lines is saved with one call carrying the total.
        foreach (TalkWordResultData oneTalkWordResultData in _talkWordResultDataList)
        {
            // For example, word A hit in two lines and B in one gives AddTalkWordHitCount(A, 2)
            // and AddTalkWordHitCount(B, 1).
            foreach (TalkHiddenWordResultData oneTalkHiddenWordResultData in oneTalkWordResultData.talkHiddenWordResultDataList)
            {
                if (oneTalkHiddenWordResultData.result != HIDDEN_WORD_RESULT.NO_HIT)
                {
                    if (!hiddenWordAddHitCountDictionary.ContainsKey(oneTalkHiddenWordResultData.hiddenWord))
                    {
                        hiddenWordAddHitCountDictionary.Add(oneTalkHiddenWordResultData.hiddenWord, 1);
                    }
                    else
                    {
                        hiddenWordAddHitCountDictionary[oneTalkHiddenWordResultData.hiddenWord]++;
                    }
                }
            }
        }

        //セーブデータに保存
        foreach (KeyValuePair<string, int> oneResult in hiddenWordAddHitCountDictionary)
        {
            SaveDataAccessor.AddTalkWordHitCount(oneResult.Key, oneResult.Value);
        }

        // Cleared so the same results are not saved again.
        _talkWordResultDataList.Clear();

        StoryManager.Instance.OnInnerWorldTalkStageEnd();
    }


    private bool isFastButtonPressing;
    private const float FAST_MODE_MULTI_NUM = 5f;

    /// <summary>
    /// SKIPモード（早進みとかポーズとかの制御）を考慮して、Time.deltaTimeを返します
    /// </summary>
    /// <returns></returns>
    public float GetTimeDeltaTimeWithSkipMode()
    {
        // For example, 0.016 s per frame with fast-forward held gives 0.08; during pause, a hit
        // animation or damage it gives 0.
        return Time.deltaTime * GetTimeScaleWithSkipMode();
    }

    /// <summary>
    /// SKIPモード（早進みとかポーズとかの制御）用のTimeScaleを返します
    /// </summary>
    /// <returns></returns>
    private float GetTimeScaleWithSkipMode()
    {
        float timeScale = 0;
        // Pause, a hit animation or damage freezes time first; fast-forward, which multiplies by
        // 5, matters only otherwise.
        if (isDuringHitAnimation || isDuringDamage || state == InnerWorldTalkManager.STATE.PAUSE)
        {
            timeScale = 0;
        }
        else if (isFastButtonPressing)
        {
            timeScale = FAST_MODE_MULTI_NUM;
        }
        else
        {
            timeScale = 1;
        }
        return timeScale;
    }

    /// <summary>
    /// SKIPモード（早進みとかポーズとかの制御）用であり、矢印アニメーションの影響を受けないTimeScaleを返します
    /// </summary>
    /// <returns></returns>
    private float GetTimeScaleWithSkipModeThroughHitAnimation()
    {
        float timeScale = 0;
        // Unlike GetTimeScaleWithSkipMode, this scale is frozen only by pause, not by a hit
        // animation or damage.
        if (state == InnerWorldTalkManager.STATE.PAUSE)
        {
            timeScale = 0;
        }
        else if (isFastButtonPressing)
        {
            timeScale = FAST_MODE_MULTI_NUM;
        }
        else
        {
            timeScale = 1;
        }
        return timeScale;
    }
    public void RegistTalkHiddenWordResultData(TalkMaster talkMaster, List<TalkHiddenWordResultData> list)
    {
        TalkWordResultData oneData = new TalkWordResultData();
        oneData.talkMaster = talkMaster;
        // Copies the list so later changes to the caller's list leave stored results alone; the
        // entries themselves are shared.
        oneData.talkHiddenWordResultDataList = new List<TalkHiddenWordResultData>(list);
        _talkWordResultDataList.Add(oneData);
    }


    public void RegistActiveTalkTextObjList(TalkTextObj talkTextObj)
    {
        activeTalkTextObjList.Add(talkTextObj);
    }
    public void RemoveActiveTalkTextObjList(TalkTextObj talkTextObj)
    {
        activeTalkTextObjList.Remove(talkTextObj);
    }
    public List<TalkTextObj> GetActiveTalkTextObjList()
    {
        // Returns the live list rather than a copy, so callers' changes affect the emptiness check
        // in CheckMessageEnd.
        return activeTalkTextObjList;
    }

    private bool isDuringHitAnimation;
    public void SetArrowAnimationPauseState(bool state)
    {
        // While true, GetTimeScaleWithSkipMode returns 0 and IsDamageHitAvailable returns false.
        isDuringHitAnimation = state;
    }

    public bool GetArrowAnimationPauseState()
    {
        return isDuringHitAnimation;
    }

    public void IncrementMissShotCount()
    {
        // StartStage resets both this counter and damageCount to 0.
        missShotCount++;
    }

    public void IncrementDamageCount()
    {
        damageCount++;
    }

    private bool isDuringDamage;

    public void SetDuringDamageState(bool state)
    {
        // Has the same effect as the hit-animation flag on the time scale and on damage hits.
        isDuringDamage = state;
    }

    //この瞬間いつも着弾させることが許されるかのフラグ
    public bool IsDamageHitAvailable()
    {
        if (isDuringHitAnimation || isDuringDamage)
        {
            return false;
        }
        // Hits are allowed only while lines are progressing or ending, not during waits, pause or
        // results.
        if (state != STATE.DISP_TEXT && state != STATE.MESSAGE_END_WAIT)
        {
            return false;
        }

        return true;
    }

    public void DebugClear()
    {
        if (!Define.DEBUG_MODE)
        {
            return;
        }
    }
}
