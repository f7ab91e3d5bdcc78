/*
 * Decides whether hidden-word hits drop coins, spawns the coins, and tracks what is collected.
 * Start reads which sizes are unlocked from status levels, and also reads the force-drop flags.
 * Each JudgeAndPopCoinObj call rolls S, M and L in that order. Drops that succeed are staggered by
 * 0.2 s and fanned around one shared random angle. A call where nothing drops raises the S chance
 * by 5 points for the next call. Coins enter the active list when spawned and leave it when
 * collected or lost off screen. Pause reasons are kept as a set, so coins stay frozen until every
 * reason is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TalkCoinObjManager : MonoBehaviour
{

    public GameObject coinObjPrefab;
    public GameObject coinGetTextObjPrefab;
    public GameObject coinGetEffectPrefab;

    public RectTransform coinObjParentRect;
    public RectTransform cursorObjRect;

    /// <summary>
    /// True when that size's status level is above zero; only unlocked sizes are rolled.
    /// </summary>
    private bool _isAvailableCoinS;
    private bool _isAvailableCoinM;
    private bool _isAvailableCoinL;
    /// <summary>
    /// In-memory copies of the saved force-drop flags; each is cleared in memory and in save data
    /// once used.
    /// </summary>
    private bool _isForceDropCoinS;
    private bool _isForceDropCoinM;
    private bool _isForceDropCoinL;
    private int _earnCoinSum;
    /// <summary>
    /// Added to the S chance only.
    /// </summary>
    private int _dropPerAddBonus;

    List<TalkCoinObj> activeTalkCoinObjList = new List<TalkCoinObj>();

    private static TalkCoinObjManager _instance;
    public static TalkCoinObjManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Finds the object by name when accessed before this component's Awake has run.
                _instance = GameObject.Find("TalkCoinObjManager").GetComponent<TalkCoinObjManager>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        this._earnCoinSum = 0;
        this._isAvailableCoinS = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.COIN_S) > 0;
        this._isAvailableCoinM = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.COIN_M) > 0;
        this._isAvailableCoinL = SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.COIN_L) > 0;
        this._isForceDropCoinS = SaveDataAccessor.GetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_S);
        this._isForceDropCoinM = SaveDataAccessor.GetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_M);
        this._isForceDropCoinL = SaveDataAccessor.GetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_L);
    }

    public void JudgeAndPopCoinObj(List<TalkHiddenWordResultData> hitResultDataList,Vector3 pos)
    {
        // The debug switch and the special talk battle both suppress drops entirely.
        if (Define.DEBUG_MODE && Define.IS_DISABLE_DROP_COIN)
        {
            return;
        }
        if (TalkModeCommonManager._isInnerWorldSpecialTalkBattle)
        {
            return;
        }



        float popDelay = 0;
        // Chance in percent against Random.Range(0, 100); doubled to 60 when there is more than
        // one hit result.
        int dropPer = 30;
        //「何か」が付いていない会話…干支のやつ用
        if (hitResultDataList.Count > 1)
        {
            dropPer *=2;
            popDelay = 0;
        }

        int beforeDropCount = 0;
        //中心方向
        float centerAngle = UnityEngine.Random.Range(75f,105f);


        if (this._isAvailableCoinS)
        {
            // After two calls with no drop the bonus is 10, so S rolls at 40.
            if (JudgeAndPopCoinObjWithSize(pos , dropPer + _dropPerAddBonus, popDelay, 1 , beforeDropCount,centerAngle))
            {
                beforeDropCount++;
            }
        }

        if (this._isAvailableCoinM)
        {
            if (JudgeAndPopCoinObjWithSize(pos, dropPer,  popDelay,  2, beforeDropCount, centerAngle))
            {
                beforeDropCount++;
            }
        }

        if (this._isAvailableCoinL)
        {
            if (JudgeAndPopCoinObjWithSize(pos, dropPer ,  popDelay,  3, beforeDropCount, centerAngle))
            {
                beforeDropCount++;
            }
        }

        // A call where nothing dropped, including one with no size unlocked, adds 5; any drop
        // resets the bonus to 0.
        if (beforeDropCount == 0)
        {
            _dropPerAddBonus += 5;
        }
        else {
            _dropPerAddBonus = 0;
        }

    }
    bool JudgeAndPopCoinObjWithSize(Vector3 pos, float dropPer,float popDelay , int size, int beforeDropCount, float centerAngle )
    {
        // Float division by size: a base of 30 gives S 30, M 15 and L 10.
        dropPer = dropPer / size;

        // The roll is at most 99, so 100 makes the drop certain; the flag is spent on the first
        // roll of that size.
        if (size == 1 && this._isForceDropCoinS)
        {
            dropPer = 100;
            this._isForceDropCoinS = false;
            SaveDataAccessor.SetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_S, false);
        }
        if (size == 2 && this._isForceDropCoinM)
        {
            dropPer = 100;
            this._isForceDropCoinM = false;
            SaveDataAccessor.SetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_M, false);
        }
        if (size == 3 && this._isForceDropCoinL)
        {
            dropPer = 100;
            this._isForceDropCoinL = false;
            SaveDataAccessor.SetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE.COIN_L, false);
        }

        int random = UnityEngine.Random.Range(0, 100);
        if (random < dropPer)
        {
            // Each earlier drop in this call adds 0.2 s; if S and L both drop, L appears 0.2 s
            // after S.
            popDelay += beforeDropCount * 0.2f;

            // Spreads each coin ±7 degrees around the shared centre angle.
            float angle = centerAngle + UnityEngine.Random.Range(-7f,7f) ;
            
            InstantiateCoinObjWithDelay(pos, angle, popDelay, size);
            return true;
        }
        else {
            return false;
        }
    }

    void InstantiateCoinObjWithDelay(Vector3 pos, float angle, float delay, int size)
    {
        // The wait is registered as a hit-animation tween with TalkTweenRegistManager; the coin
        // spawns under coinObjParentRect and aims its hit test at the cursor rect.
        TalkTweenRegistManager.Instance.RegistActiveTweenHitAnimation(
            InstantTimer.Instance.Wait(delay, () =>
        {
            TalkCoinObj talkCoinObj = Instantiate(coinObjPrefab, this.coinObjParentRect).GetComponent<TalkCoinObj>();
            talkCoinObj.ExecAppear(pos, angle, size, this.cursorObjRect);
            RegistActiveTalkCoinObjList(talkCoinObj);
            // Coins spawned during slow mode start paused, without adding a pause reason.
            if (TalkSlowModeManager.Instance.IsSlowModeNow())
            {
                talkCoinObj.Pause();
            }

        }));
    }

    public void OnHit(TalkCoinObj talkCoinObj) {
        int coinSize = talkCoinObj.GetCoinSize();

        // The earned sum adds the size, so S = 1, M = 2 and L = 3.
        this._earnCoinSum += coinSize;




        AudioManager.Instance.PlaySeWithPitch("coin_get", 1 + 0.1f * (coinSize-1));

        GameObject obj = Instantiate(coinGetTextObjPrefab, this.coinObjParentRect);
        TalkCoinGetTextObj talkCoinGetTextObj = obj.GetComponent<TalkCoinGetTextObj>();
        talkCoinGetTextObj.StartMove(talkCoinObj.selfRect.localPosition, coinSize);


        GameObject effectObj = Instantiate(coinGetEffectPrefab, this.coinObjParentRect);
        effectObj.GetComponent<RectTransform>().localPosition = talkCoinObj.selfRect.localPosition;


        RemoveActiveTalkCoinObjList(talkCoinObj);
        Destroy(talkCoinObj.gameObject);
    }

    public bool IsExistActiveTalkCoinObj()
    {
        return this.activeTalkCoinObjList.Count > 0;
    }


    void RegistActiveTalkCoinObjList(TalkCoinObj talkCoinObj)
    {
        this.activeTalkCoinObjList.Add(talkCoinObj);
    }
    public void RemoveActiveTalkCoinObjList(TalkCoinObj talkCoinObj)
    {
        // List.Remove does nothing for a coin that is not listed, so both OnHit and the coin's own
        // Update can call this.
        this.activeTalkCoinObjList.Remove(talkCoinObj);
    }

    public int GetEarnCoinSum()
    {
        return this._earnCoinSum;
    }


    List<COIN_PAUSE_REASON> _coinPauseReasonList = new List<COIN_PAUSE_REASON>();
    /// <summary>
    /// A reason that is already listed changes nothing; coins are paused only when the count goes
    /// from zero to one.
    /// </summary>
    public void PauseAllCoinMove(COIN_PAUSE_REASON reason)
    {
        if (!_coinPauseReasonList.Contains(reason))
        {
            _coinPauseReasonList.Add(reason);
        }

        if (_coinPauseReasonList.Count == 1)
        {
            foreach (TalkCoinObj talkCoinObj in this.activeTalkCoinObjList)
            {
                talkCoinObj.Pause();
            }
        }
    }

    /// <summary>
    /// Coins resume only when no reason remains; a call with an unlisted reason while the list is
    /// empty resumes them again.
    /// </summary>
    public void ResumeAllCoinMove(COIN_PAUSE_REASON reason)
    {
        if (_coinPauseReasonList.Contains(reason))
        {
            _coinPauseReasonList.Remove(reason);
        }

        if (_coinPauseReasonList.Count == 0)
        {
            foreach (TalkCoinObj talkCoinObj in this.activeTalkCoinObjList)
            {
                talkCoinObj.Resume();
            }
        }
    }
    public enum COIN_PAUSE_REASON
    {
        PAUSE_MENU,
        TIME_STOP,//限界まで遅くするとき
        HIT_ANIMATION
    }

}
