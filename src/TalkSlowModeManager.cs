/*
 * Manages a slow-mode gauge measured in seconds, and a dog figure shown while slow mode is on.
 * While on, the gauge drains at the slow-mode delta time from TalkModeCommonManager; at zero it
 * asks TalkManager to end slow mode. While off, it refills at that delta divided by _reviveDivNum
 * up to the maximum. Both limits come from player status levels when the gauge is first made
 * available. The icon's fill shows the remaining fraction.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     スローモード関連全般
/// </summary>
public class TalkSlowModeManager : MonoBehaviour
{
    private static TalkSlowModeManager _instance;

    /// <summary>
    /// Finds the object by its scene name when no instance has registered yet, so one named
    /// "TalkSlowModeManager" must exist.
    /// </summary>
    public static TalkSlowModeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("TalkSlowModeManager").GetComponent<TalkSlowModeManager>();
            }
            return _instance;
        }
    }

    public  GameObject slowIconObj;
    public  Image      slowIconFillImage;
    public  GameObject dogContentNode;
    public  Transform  dogContentTransform;
    public  Animator   dogAnimator;

    /// <summary>
    /// Seconds of slow time a full gauge holds; replaced from the status level in InitSlowStatus.
    /// </summary>
    private float _maxSlowTime      = 2;
    private float _currentSlowTime;
    /// <summary>
    /// Divisor of the refill rate; larger values refill more slowly.
    /// </summary>
    private float _reviveDivNum     = 3;
    private bool  _isSlowMode;
    private bool  _isSlowModeAvailable;
    private bool  _isInitSlowStatus;

    private Vector3 _dogDefaultPos;
    private Tween _dogMoveTween;

    private bool _isCalcTotalSlowSec;
    private float _totalSlowSecSum;

    void Awake()
    {
        if ( _instance == null )
        {
            _instance = this;
        }
        // Managerが作られた時にはスロー使えないから
        slowIconObj.SetActive( false );
        dogContentNode.SetActive( false );
    }

    // Use this for initialization
    void Start()
    {
        _dogDefaultPos = dogContentTransform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // Until slow mode is made available, neither draining, refilling nor the total of slow
        // seconds changes.
        if (!_isSlowModeAvailable)
        {
            return;
        }
        
        if (_isSlowMode)
        {
            //  減少ゲージはタイムスロー直接速度依存
            float spendTime = TalkModeCommonManager.Instance.GetTimeDeltaTimeForSlowMode();
            // The gauge can dip below zero for one frame; the end request is made the same frame.
            _currentSlowTime -= spendTime;
            if ( _currentSlowTime <= 0 )
            {
                //  スロー終了するとき
                TalkManager.Instance.EndSlowMode();
            }

            if (_isCalcTotalSlowSec)
            {
                _totalSlowSecSum += spendTime;
            }

            UpdateFillImage();
        }
        else
        {
            //  回復ゲージはタイムスロー直接速度依存
            if ( _maxSlowTime > _currentSlowTime )
            {
                // For example, with a divisor of 2.5 a gauge of 2.5 seconds refills from empty in
                // 6.25 seconds of slow-mode delta time.
                _currentSlowTime += TalkModeCommonManager.Instance.GetTimeDeltaTimeForSlowMode() / _reviveDivNum;

                if ( _currentSlowTime > _maxSlowTime )
                {
                    //  回復しすぎてゲージ満タンを超えたやつ
                    _currentSlowTime = _maxSlowTime;
                }
                UpdateFillImage();
            }
        }
    }

    public bool IsSlowModeNow()
    {
        return _isSlowMode;
    }

    public void SetIsSlowModeAvailable( bool isAvailable )
    {
        _isSlowModeAvailable = isAvailable;

        slowIconObj.SetActive( isAvailable );

        if ( isAvailable )
        {
            InitSlowStatus();

            UpdateFillImage();
        }
    }

    /// <summary>
    /// Runs its body only once per instance, so making slow mode available again doesn't refill the
    /// gauge.
    /// </summary>
    private void InitSlowStatus()
    {
        //  会話開始時に一度だけ呼ばれればいいんだが
        if ( _isInitSlowStatus )
        {
            return;
        }

        // One extra second per level, for example level 2 gives 4.5 seconds.
        _maxSlowTime = 2.5f + SaveDataAccessor.GetStatusLv( PlayerStatusManager.STATUS_TYPE.SLOW_ADD_TIME ) * 1.0f;
        _currentSlowTime = _maxSlowTime;

        int statusLv = SaveDataAccessor.GetStatusLv( PlayerStatusManager.STATUS_TYPE.SLOW_REVIVE_FAST );
        // For example, level 1 gives 1.7; level 4 would give -0.7 and is raised to 0.1, keeping
        // the division in Update finite and the refill positive.
        _reviveDivNum = 2.5f - statusLv * 0.8f;
        if ( _reviveDivNum < 0.1f )
        {
            //  ゼロとかマイナスにはさせない
            _reviveDivNum = 0.1f;
        }

        _isInitSlowStatus = true;
    }

    /// <summary>
    /// Starting resets the dog to its default position plus the motion's offset and rotation, so
    /// each slow period starts fresh. Stopping kills any movement tween.
    /// </summary>
    public void SetSlowModeState( bool state, string currentSpeakerSide = "" )
    {
        _isSlowMode = state;
        dogContentNode.SetActive( state );
        //  犬モーション
        if ( state )
        {
            //  犬モーション：とっくん演出用モーションマスタリスト
            TalkDogMotionMaster motionMaster = TalkDogMotionMasterManager.Instance.GetRandom( currentSpeakerSide );

            dogAnimator.SetTrigger( motionMaster.trigger );

            //  犬の位置：モーションマスタのオフセット分移動する
            Vector3 pos = _dogDefaultPos;
            if ( motionMaster.offset_x != 0 )
            {
                pos.x += motionMaster.offset_x;
            }

            dogContentTransform.localPosition = pos;

            dogContentTransform.rotation = Quaternion.Euler( 0, motionMaster.rotation_y, 0 );

            if ( motionMaster.move_speed != 0 )
            {
                //  移動がある
                Vector3 dir = motionMaster.move_speed > 0 ? Vector3.right : Vector3.left;
                // A relative, speed-based move of 10000 units at the motion's speed that loops
                // incrementally, so the dog keeps walking in one direction until the tween is
                // killed.
                _dogMoveTween = dogContentTransform.DOLocalMove( dir * 10000, Mathf.Abs( motionMaster.move_speed ), false ).SetSpeedBased().SetEase( Ease.Linear ).SetRelative().SetLoops( -1, LoopType.Incremental );
            }
        }
        else
        {
            // 終了後は移動をやめる
            if ( _dogMoveTween != null )
            {
                _dogMoveTween.Kill();
                _dogMoveTween = null;
            }
        }
    }

    private void UpdateFillImage()
    {
        // Fill is the remaining fraction, for example 1.5 of 2.5 seconds gives 0.6.
        slowIconFillImage.fillAmount = _currentSlowTime / _maxSlowTime;
    }

    /// <summary>
    /// When on, each drained second is added to a running total that GetTotalSlowSecSum returns.
    /// </summary>
    public void SetIsCalcTotalSlowSecSum(bool state)
    {
        _isCalcTotalSlowSec = state;
    }

    public float GetTotalSlowSecSum()
    {
        return _totalSlowSecSum;
    }
}
