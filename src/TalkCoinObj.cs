/*
 * A coin moved by physics in UI space. It is launched with an impulse, falls under Rigidbody2D
 * gravity, and is collected through TalkCoinObjManager.OnHit when its circle overlaps the cursor
 * rect. After launch it ignores hits for 0.2 s of unpaused time. A coin that falls below the
 * bottom edge after being on screen, or falls far below without ever entering, unregisters itself
 * and is destroyed. Pause and Resume freeze its physics and spin; the hit-delay timer also stops
 * while paused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TalkCoinObj : MonoBehaviour
{
    public RectTransform selfRect;
    public DOTweenAnimation selfRotateAnimation;
    public Image coinImage;

    RectTransform _targetRect;
    private bool _isCanHit;//ここの値がfalseなら当たり判定が起きない、ヒットアニメの到達まで拾われない判定のために使用
    private bool _isInScreen;//一度でも画面内に入ったか、落下早すぎ時用

    private Rigidbody2D rb;

    /// <summary>
    /// 1, 2 or 3; also the coin's value and its appearing scale.
    /// </summary>
    private int _coinSize;

    private float _hitBeforeTimer;
    private bool _isRigidBodyPausing;

    private void Awake()
    {
        // Adds a Rigidbody2D when the prefab lacks one, so ExecAppear can always set a velocity.
        rb = GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = this.gameObject.AddComponent<Rigidbody2D>();
        }
        rb.gravityScale = 1.5f;
        rb.drag = 0f;
    }

    private void Start()
    {
    }



    private void Update()
    {
        if (!_isCanHit)
        {
            //主人公の周りから落ちるまでが早すぎる時はタイマー待つ
            if (_hitBeforeTimer > 0 && !_isRigidBodyPausing)
            {
                _hitBeforeTimer -= Time.deltaTime;
                if (_hitBeforeTimer < 0)
                {
                    _hitBeforeTimer = 0;
                    _isCanHit = true;
                }
            }
            return;
        }
        if (IsOutOfScreen())
        {
            // A coin never seen on screen is removed only a full coin height below the limit,
            // rather than half a height.
            if (_isInScreen || IsOutOfScreenVeryFar() )
            {
                _isCanHit = false;
                _isInScreen = false;
                TalkCoinObjManager.Instance.RemoveActiveTalkCoinObjList(this);
                Destroy(this.gameObject);
                return;
            }
        }
        else
        {
            _isInScreen = true;
        }

        // Collection also needs TalkManager to allow coin hits at that moment.
        if (IsCircularOverlapping()
            && TalkManager.Instance.IsCoinHitAvailable()
            )
        {
            OnHit();
        }
    }

    public void ExecAppear(Vector3 startPos, float angle, int size, RectTransform targetRect)
    {
        // Pitch is 1.2, 1.0 and 0.8 for sizes 1, 2 and 3.
        AudioManager.Instance.PlaySeWithPitch("coin_drop",1.2f - 0.2f * (size-1));

        _coinSize = size;
        // Scale 0 with zero duration hides the coin before it grows in.
        this.selfRect.DOScale(0, 0);
        //コインの出現初期位置は親の中心座標
        selfRect.localPosition = startPos;

        //ドラッグマウス座標格納
        this._targetRect = targetRect;

        float angleRad = angle * Mathf.Deg2Rad;

        // Speed of 9 to 11 along the given angle; the manager passes roughly 68 to 112 degrees, so
        // coins launch upward.
        float power = UnityEngine.Random.Range(9f, 11f);//だけど勢いは適当

        Vector2 impulse = new Vector2(power * Mathf.Cos(angleRad), power * Mathf.Sin(angleRad));


        rb.velocity = impulse;

        this.selfRect.DOScale(0, 0);


        // Final scale equals the size, except that size 1 uses 1.3; scale and alpha, which starts
        // at 0, both animate over 0.3 s.
        float scale = size;
        if (size == 1)
        {
            scale = 1.3f;
        }
        float duration = 0.3f;
        TalkTweenRegistManager.Instance.RegistActiveTweenCoin(this.selfRect.DOScale(scale, duration));

        coinImage.color = ColorGetter.GetAlphaChangedColor(coinImage.color, 0);

        TalkTweenRegistManager.Instance.RegistActiveTweenCoin(coinImage.DOFade(1, duration));

        this._hitBeforeTimer = 0.2f;
        this._isCanHit = false;
        this._isRigidBodyPausing = false;

    }

    private bool IsCircularOverlapping() {
        Vector2 pos1 = this.selfRect.localPosition;
        Vector2 pos2 = _targetRect.localPosition;
        // The coin's radius is half its smaller side times its current x scale; the target's
        // radius ignores scale, and both centres are compared as local positions.
        float radius1 = Mathf.Min(this.selfRect.sizeDelta.x, this.selfRect.sizeDelta.y) * 0.5f * this.selfRect.localScale.x;
        float radius2 = Mathf.Min(_targetRect.sizeDelta.x, _targetRect.sizeDelta.y) * 0.5f;

        return Vector2.Distance(pos1, pos2) <= radius1 + radius2;

    }



    private bool IsOutOfScreen()
    {
        //画面外に、コインのサイズ分はみ出たら消し判定を行う
        float maxY = 450f + selfRect.sizeDelta.y * selfRect.localScale.y / 2f;
        // A coin 100 high at scale 1.3 is off screen below -515; the very-far test below uses
        // -580.
        return selfRect.localPosition.y < -maxY;
    }

    private bool IsOutOfScreenVeryFar()
    {
        float maxY = 450f + selfRect.sizeDelta.y * selfRect.localScale.y * 1f;
        return selfRect.localPosition.y < -maxY;

    }




    private void OnHit() {
        TalkCoinObjManager.Instance.OnHit(this);
    }
    /// <summary>
    /// Gives the unit vector for an angle in degrees.
    /// </summary>
    Vector2 AngleToVector2(float angle)//角度からベクトル返す
    {
        // 角度を弧度法に変換
        float angleRad = angle * Mathf.Deg2Rad;

        // ベクトルを計算
        float x = Mathf.Cos(angleRad);
        float y = Mathf.Sin(angleRad);

        // ベクトルを正規化
        Vector2 direction = new Vector2(x, y).normalized;

        return direction;
    }



    public int GetCoinSize() {
        return _coinSize;
    }


    public void Pause()
    {
        // This flag also stops the hit-delay timer in Update.
        _isRigidBodyPausing = true;
        rb.Pause(this.gameObject);
        if (selfRotateAnimation != null)
        {
            selfRotateAnimation.tween.Pause();
        }
    }

    public void Resume()
    {
        _isRigidBodyPausing = false;
        rb.Resume(this.gameObject);
        if (selfRotateAnimation != null)
        {
            selfRotateAnimation.tween.Play();
        }
    }






}
