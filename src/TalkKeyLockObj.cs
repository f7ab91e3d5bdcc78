/*
 * Runs a clickable lock object that moves across the talk screen and plays a breaking animation
 * when hit. SetTalkData must be called first: it hides one of two object groups, registers the
 * object with TalkManager, and either starts motion at once or arms a countdown that Update runs
 * down with skip-aware delta time. StartTextAnimation builds the position, rotation and shake
 * tweens and registers each with TalkTweenRegistManager. The tween that ends the movement
 * unregisters the object and destroys it. PlayHitAnimation grows and shrinks the mask while a
 * coroutine counter-scales the images.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TalkKeyLockObj : MonoBehaviour
{
    public RectTransform selfRectTransform;
    public RectTransform childRectTransform;
    public RectTransform imagesParentRect;
    public RectTransform maskRect;
    public Mask mask;

    public System.Collections.Generic.List<DG.Tweening.DOTweenAnimation> wingAnimations;

    public System.Collections.Generic.List<GameObject> transparentObjs;

    public System.Collections.Generic.List<GameObject> notTransparentObjs;

    /// <summary>
    /// Positive only while a delayed start is pending; Update starts the animation once, with the
    /// stored _talkMaster, on the frame this crosses zero.
    /// </summary>
    float _actionStartTimer = 0f;
    TalkMaster _talkMaster;
    bool _isTransparent;

    void Start()
    {
        // wingAnimations の各DOTweenAnimationのアニメーションをTalkTweenRegistManagerに登録する
        foreach (var wingAnimation in wingAnimations)
        {
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(wingAnimation.tween);
        }
    }

    void Update()
    {
        if (_actionStartTimer > 0f)
        {
            _actionStartTimer -= TalkManager.Instance.GetTimeDeltaTimeWithSkipMode();
            if (_actionStartTimer <= 0f)
            {
                StartTextAnimation(_talkMaster);
            }
        }
    }

    /// <summary>
    /// セッティング
    /// </summary>
    public void SetTalkData(TalkMaster talkMaster, bool isKeyLockStatusAvailable)
    {
        // A transparent object still moves, but OnClick always rejects it.
        _isTransparent = !isKeyLockStatusAvailable;

        if (_isTransparent)
        {
            // 透明状態の場合は不透明状態のオブジェクトを非表示にする
            foreach (var g in notTransparentObjs)
            {
                g.SetActive(false);
            }
        }
        else
        {
            // 不透明状態の場合は透明状態のオブジェクトを非表示にする
            foreach (var g in transparentObjs)
            {
                g.SetActive(false);
            }
        }

        TalkManager.Instance.RegistActiveTalkKeyLockObjList(this);

        // A delay of exactly 0 starts immediately; any other value, including a negative one, is
        // stored and left for Update to count down.
        if (talkMaster.delay == 0)
        {
            StartTextAnimation(talkMaster);
        }
        else
        {
            _talkMaster = talkMaster;
            _actionStartTimer = talkMaster.delay;
        }
    }

    /// <summary>
    /// アニメーションをスタート
    /// </summary>
    private void StartTextAnimation(TalkMaster talkMaster)
    {
        // 位置以外はTweenでアニメションさせる
        selfRectTransform.localPosition = new Vector3(talkMaster.pos_from_x, talkMaster.pos_from_y);

        Tweener tweener = null;

        if (talkMaster.key_lock_move_type == "ZIGZAG")
        {
            // The horizontal linear move over duration is the tween that ends the object's life,
            // while a separate relative vertical yoyo of -150 units per 0.5 s loops forever on top
            // of it.
            tweener = selfRectTransform.DOLocalMoveX(talkMaster.pos_to_x, talkMaster.duration).SetEase(Ease.Linear)
                .OnComplete(() => { TalkManager.Instance.RemoveActiveTalkKeyLockObjList(this); Destroy(this.gameObject); });
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tweener);

            // ジグザグの波の最大値
            float zigZagDistance = -150f;
            tweener = selfRectTransform.DOLocalMoveY(zigZagDistance, 0.5f).SetEase(Ease.InOutQuad).SetRelative().SetLoops(-1, LoopType.Yoyo);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tweener);
        }
        else
        {
            // 移動アニメーション
            // 一定速度で移動するように距離から移動時間を求める
            float moveDuration = Vector2.Distance(new Vector2(talkMaster.pos_from_x, talkMaster.pos_from_y), new Vector2(talkMaster.pos_to_x, talkMaster.pos_to_y)) / 500f;
            var yoyoStopTime = talkMaster.duration;

            tweener = selfRectTransform.DOLocalMove(new Vector3(talkMaster.pos_to_x, talkMaster.pos_to_y), moveDuration).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    // After arriving, the object waits duration seconds and then returns to its
                    // start point; only this return tween removes and destroys the object.
                    tweener = selfRectTransform.DOLocalMove(new Vector3(talkMaster.pos_from_x, talkMaster.pos_from_y), moveDuration).SetEase(Ease.InBack).SetDelay(yoyoStopTime)
                    .OnComplete(() => { TalkManager.Instance.RemoveActiveTalkKeyLockObjList(this); Destroy(this.gameObject); });
                    TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tweener);
                });
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tweener);
        }

        // 子オブジェクトに角度指定
        childRectTransform.rotation = Quaternion.Euler(0f, 0f, talkMaster.angle);

        // 回転アニメーション
        if (talkMaster.rotate_speed != 0)
        {
            // rotate_speed is used as the seconds per full turn, and FastBeyond360 with infinite
            // loops spins the child continuously.
            tweener = childRectTransform.DOLocalRotate(new Vector3(0.0f, 0f, 360f), talkMaster.rotate_speed, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tweener);
        }

        // 振動アニメーション
        if (talkMaster.shake_strengs != 0f)
        {
            // shake_strengs only decides whether to shake; the strength is fixed at 5.
            tweener = childRectTransform.DOShakePosition(talkMaster.duration, 5f, 20, 1f, false, false);
            TalkTweenRegistManager.Instance.RegistActiveTweenNormal(tweener);
        }
    }

    /// <summary>
    /// クリック処理
    /// </summary>
    /// <returns>クリックできるか</returns>
    public bool OnClick(Vector3 pos)
    {
        if (_isTransparent)
        {
            return false;
        }

        //ここで当たり判定をとる
        return Vector2.Distance(pos, selfRectTransform.position) < 0.5f;
    }

    /// <summary>
    /// 破られるアニメーション
    /// </summary>
    public void PlayHitAnimation(RectTransform cursorRect, System.Action callback)
    {
        AudioManager.Instance.PlaySe("ahn");
        AudioManager.Instance.PlaySe("key");

        AudioManager.Instance.StopBgmImmediately();

        //カーソルを追加する
        cursorRect.SetParent(imagesParentRect);
        cursorRect.localPosition = Vector3.zero;

        // WINDアニメーション停止
        foreach (var w in wingAnimations)
        {
            w.DOPause();
        }
        // The mask grows to 30 over 0.7 s, the images are moved inside it, and after a 0.7 s pause
        // it shrinks to 0 over 0.7 s, so the callback runs roughly 2.1 s after the hit.
        maskRect.DOScale(30f, 0.7f).OnComplete(() =>
        {
            // イメージを子要素に格納する
            imagesParentRect.SetParent(maskRect);

            // 大きさを維持するコルーチンを実行
            var coroutine = StartCoroutine(ExecImageScaleKeep());

            //0.7秒待ってから0まで縮める
            maskRect.DOScale(0, 0.7f).SetDelay(0.7f).OnComplete(() =>
            {
                // 大きさを維持するコルーチンを停止
                StopCoroutine(coroutine);

                callback();
            });
        });
    }

    /// <summary>
    /// イメージを常に同じ大きさに保つコルーチン
    /// </summary>
    IEnumerator ExecImageScaleKeep()
    {
        while (true)
        {
            // イメージをmaskの中に配置して大きさを調整する
            if (maskRect.localScale.x > 0)
            {
                // With the mask at scale 30 the images get 1/30, keeping their on-screen size; the
                // check skips a zero scale at the end of the shrink to avoid dividing by zero.
                var scale = 1 / maskRect.localScale.x;
                imagesParentRect.localScale = new Vector3(scale, scale, scale);
            }

            yield return null;
        }
    }
}
