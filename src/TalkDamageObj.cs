using UnityEngine;
using DG.Tweening;

public class TalkDamageObj : MonoBehaviour
{
	//アサインオブジェクト
	public RectTransform selfRect;
	public DOTweenAnimation selfRotateAnimation;
	public UnityEngine.UI.Image selfImage;

	//非アサイン変数
	private RectTransform _targetRect;
	private bool _isStartShot;
	//生成されたのが画面内か
	private bool _isInScreen;
	//変数
	private float defaultScale = 1.0f;

	//初期化処理
	private void Awake()
	{
		//スケールの初期設定を記録する
		this.defaultScale = this.selfRect.localScale.x;

		//スケールを0にしておく
		this.selfRect.localScale = Vector3.zero;
	}

	void Start ()
	{
		//回転アニメ登録
		if (selfRotateAnimation != null) {
			TalkTweenRegistManager.Instance.RegistActiveTweenNormal (selfRotateAnimation.tween);
		}
	}

	//更新処理
	private void Update ()
	{
		//判断開始していなかったらスキップ
		if (!_isStartShot) return;

		//画面外判定
		if (IsOutOfScreen ()) {
			//一度画面内に行っていたらリムーブ or
			//画面外に更に一定距離外だったら自発リムーブ
			if (this._isInScreen || this.IsOutOfScreenVeryFar())
			{
				// Reached only after the object has been inside the screen and then left, or when
				// it is also beyond the far bounds, so one shot in from outside can still enter.
				_isStartShot = false;
				this._isInScreen = false;
				//ステージリストから外す
				TalkDamageObjManager.Instance.RemoveActiveTalkDamageObjList(this);
				//消す
				Destroy (gameObject);
				return;
			}
		} else {
			//画面内にいたらフラグを立てる
			this._isInScreen = true;
		}

		//ターゲットと当たり判定
		if (IsCircularOverlapping () && TalkModeCommonManager.Instance.IsManagerDamageHitAvailable()) {
			OnHit ();
		}
	}

	//矢印射出処理
	/// <param name="startPos">射出点座標</param>
	/// <param name="angle">射出角度</param>
	/// <param name="speed">射出速度</param>
	/// <param name="targetRect">贈答先のオブジェ</param>
	public void ExecShot(Vector3 startPos, float angle, float speed, RectTransform targetRect)
	{
		// The target must be set before the scale tween completes, because the hit test then reads
		// it every frame.
		_targetRect = targetRect;
		//sスタートポイント設定
		selfRect.localPosition = startPos;
		//角度設定
		selfRect.localRotation = Quaternion.Euler (0f, 0f, angle);

		//射出
		//角度から単位ベクトル作成
		var vec = AngleToVector2 (angle);
		//指定の速度で射出s
		//画面上の距離算出
		var tween = selfRect.DOLocalMove ((Vector3)vec * 10000, speed).SetSpeedBased (true).SetEase (Ease.Linear).SetRelative (true).SetLoops (-1, LoopType.Incremental);
		//t登録
		TalkTweenRegistManager.Instance.RegistActiveTweenNormal (tween);

		//出た時は小さく現れる
		var scaleTime = 0.3f;
		// Screen and hit checks start only after the 0.3 second scale-in, so a hazard cannot hit
		// while it is still appearing.
		TalkTweenRegistManager.Instance.RegistActiveTweenNormal (selfRect.DOScale (this.defaultScale, scaleTime).SetEase (Ease.OutQuad).OnComplete (() => {
			//発射可能に
			this._isStartShot = true;
		}));
	}

	// 座標が重なっているか
	private bool IsCircularOverlapping()
	{
		//自分の座標
		Vector2 pos = selfRect.localPosition;
		//ターゲットの座標
		Vector2 targetPos = _targetRect.localPosition;

		//自分の半径
		var myR = Mathf.Min(selfRect.sizeDelta.x, selfRect.sizeDelta.y) * 0.3f;
		//ターゲットの半径
		float targetR = Mathf.Min(_targetRect.sizeDelta.x, _targetRect.sizeDelta.y) * 0.2f;

		//距離判定
		return Vector2.Distance (pos, targetPos) <= (myR + targetR);
	}

	//画面外判定
	private bool IsOutOfScreen()
	{
		//画面の端
		float screenEndX = 800 + selfRect.sizeDelta.x;
		// The bounds reach one object size beyond the 800 by 450 half extents, so a hazard is
		// fully off screen before it counts as out.
		float screenEndY = 450 + selfRect.sizeDelta.y;

		//対象オブジェの座標
		Vector3 pos = selfRect.localPosition;

		if (pos.x < -screenEndX || pos.x > screenEndX || pos.y < -screenEndY || pos.y > screenEndY) {
			return true;
		}
		return false;
	}

	//追加の一定距離画面外か判定する
	private bool IsOutOfScreenVeryFar()
	{
		//画面の端からさらに画面半分（800 x 450）外
		float screenEndX = 800 * 2 + selfRect.sizeDelta.x;
		float screenEndY = 450 * 2 + selfRect.sizeDelta.y;

		//対象オブジェの座標
		Vector3 pos = selfRect.localPosition;

		if (pos.x < -screenEndX || pos.x > screenEndX || pos.y < -screenEndY || pos.y > screenEndY) {
			return true;
		}
		return false;
	}

	//ヒット時
	private void OnHit() {
		//マネージャにヒットしたことを通知して処理を投げる
		TalkDamageObjManager.Instance.OnHit(this);
	}

	//渡された角度からベクトルを作り出す
	private Vector2 AngleToVector2(float angle)
	{
		//ラジアンに変換
		float rad = angle * Mathf.Deg2Rad;
		//cosとsinで成分を求める
		float x = Mathf.Cos (rad);
		float y = Mathf.Sin (rad);

		//単位ベクトルにして返す
		return new Vector2 (x, y).normalized;
	}
}
