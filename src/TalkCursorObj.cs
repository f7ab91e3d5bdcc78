/*
 * Keeps a singleton cursor that follows the mouse, mapped into canvas local space, or a controller
 * direction at 900 units per second. Position is clamped each active frame, and optional movement
 * time is accumulated. It moves only when shown, movable and not paused. A separate
 * press-invincibility timer runs alongside, with an alpha blink tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TalkCursorObj : MonoBehaviour
{
	//インスタンス
	private static TalkCursorObj _instance;
	public static TalkCursorObj Instance
	{
		get
		{
			if (TalkCursorObj._instance == null) {
				TalkCursorObj._instance = GameObject.Find("TalkCursorObj").GetComponent<TalkCursorObj>();
			}
			return TalkCursorObj._instance;
		}
	}

	//アサインオブジェクト
	public Canvas canvas;
	public RectTransform canvasRect;
	public RectTransform cursorObjRect;
	public DOTweenAnimation selfRotateAnimation;
	public Image selfImage;

	//変数
	private float moveSpeed = 900f;
	private bool _isShow;
	private bool _isCanMove;
	private bool _isCalcTotalMoveSec;
	private float _totalMoveSecSum;
	private float _invincibleTimer;
	private float defaultAlpha;
	private const float INVINCIBLE_TIME = 1.5f;

	//決定キーが押された時の点滅
	private DG.Tweening.Tween _invincibleBlinkTween;
	
	//初期化処理
	private void Awake()
	{
		//インスタンスセット
		if (_instance == null) _instance = this;
	}

	/// <summary>
	/// Deactivates itself after setup, so nothing runs until SetShowStatus(true) is called.
	/// </summary>
	void Start()
	{
		//カーソル回転アニメ登録
		TalkTweenRegistManager.Instance.RegistActiveTweenNormal (selfRotateAnimation.tween);

		//中心に合わせる
		cursorObjRect.localPosition = Vector2.zero;
		//選択時の透明度を記憶しておく
		defaultAlpha = selfImage.color.a;
		//ステータスチェック
		gameObject.SetActive (false);
	}

	//表示ステータスのセット
	public void SetShowStatus(bool status)
	{
		_isShow = status;
		// Deactivating also stops Update, which freezes any running invincibility countdown.
		gameObject.SetActive (status);
	}
	/// <summary>
	/// 動作権限を移譲するか
	/// 移譲しない時は矢印を静止させて回転を停止させる
	/// </summary>
	/// <param name="status">If set to <c>true</c> status.</param>
	public void SetIsCanMoveStatus(bool status)
	{
		_isCanMove = status;
		if (_isCanMove)
		{
			selfRotateAnimation.DOPlay();
		}
		else
		{
			// Stopping movement also pauses the rotation tween, so the cursor freezes visually.
			selfRotateAnimation.DOPause();
		}
	}

	//更新処理
	private void Update ()
	{
		//動作チェック
		if (!_isShow || !_isCanMove || TalkModeCommonManager.Instance.IsManagerPauseState())
		{
			return;
		}
		//マウスが動いたか
		if (InputWrapper.Instance.IsMouseMove())
		{
			//オブジェクトに対してマウスの座標を計算して移動させる
			Vector2 localPos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (
				canvasRect,
				Input.mousePosition,
				canvas.worldCamera,
				out localPos);
			// Mouse movement takes priority; controller input is read only in frames where the
			// mouse did not move.
			cursorObjRect.localPosition = new Vector2(localPos.x, localPos.y);

			//カーソル移動ログを計測するかどうか
			if (this._isCalcTotalMoveSec)
			{
				//マウスの移動時間計算なので内部で密度を半分にして計算する
				this._totalMoveSecSum += (Time.deltaTime * 2);
			}
		}
		else
		{
			//コントローラ移動
			{
				//移動座標
				var inputDirection = InputWrapper.Instance.GetInputDirection();

				// Example at 60 fps: 900 × 0.0167 ≈ 15 units per frame, scaled by the direction
				// vector.
				if (inputDirection.magnitude > 0.0f)
				{
					//移動ベクトル
					float moveDist = moveSpeed * Time.deltaTime;
					cursorObjRect.localPosition += (Vector3)inputDirection * moveDist;

					//カーソル移動ログを計測するかどうか
					if (this._isCalcTotalMoveSec)
					{
						//キー操作の移動時間計算なので内部で密度は同じで計算する
						this._totalMoveSecSum += Time.deltaTime;
					}
				}
			}
		}

		//座標をクランプ
		//カーソルオブジェの画素サイズ48から、このオブジェの中心で射撃点判定が取られるので
		//移動可能エリアの上下左右に発生する移動不可領域は少し狭めに取って、移動可能エリアの端ギリギリが射撃点になるようにしているっぽい。
		float adjustSize = 48; //カーソルの画像サイズ
		// Clamps x to −752..752 and y to −402..402, that is ±800 and ±450 less 48, after either
		// input path.
		cursorObjRect.localPosition = new Vector2(
			Mathf.Clamp(cursorObjRect.localPosition.x, -800.0f + adjustSize, 800.0f - adjustSize),
			Mathf.Clamp(cursorObjRect.localPosition.y, -450.0f + adjustSize, 450.0f - adjustSize));

		//押下無敵処理
		if (IsInvincible())
		{
			// Counts down with the skip-mode delta rather than Time.deltaTime.
			_invincibleTimer -= TalkModeCommonManager.Instance.GetTimeDeltaTimeWithSkipMode();
			if (_invincibleTimer <= 0)
			{
				//点滅を停止
				if (_invincibleBlinkTween != null)
				{
					// Killed without completing, so the alpha is restored explicitly on the next
					// line.
					_invincibleBlinkTween.Kill(false);
					_invincibleBlinkTween = null;
				}
				
				//元の透明度に戻す
				selfImage.color = ColorGetter.GetAlphaChangedColor(selfImage.color, defaultAlpha);
			}
		}
	}

	/// <summary>
	/// 押下無敵か
	/// </summary>
	/// <returns></returns>
	public bool IsInvincible()
	{
		return _invincibleTimer > 0.0f;
	}

	/// <summary>
	/// 押下無敵を開始する
	/// </summary>
	public void StartInvincible()
	{
		// Restarts the countdown at 1.5 seconds and fades toward alpha 0.1 over the same period
		// with a flashing ease.
		_invincibleTimer = INVINCIBLE_TIME;
		
		//点滅
		_invincibleBlinkTween = selfImage.DOFade(0.1f, INVINCIBLE_TIME).SetEase(Ease.OutFlash, 20, 0.4f);
		TalkTweenRegistManager.Instance.RegistActiveTweenNormal(_invincibleBlinkTween);
	}

	//カーソル移動ログを計測するかどうかを設定する
	public void SetIsCalcTotalMoveSecSum(bool state)
	{
		this._isCalcTotalMoveSec = state;
	}

	//マウスやキー入力操作の合計時間秒数
	//X秒移動し続けたらX秒そのまま出力している
	public float GetTotalMoveSecSum()
	{
		// Mouse frames add twice their delta time, while controller frames add it once.
		return this._totalMoveSecSum;
	}
}
