/*
 * Moves one background word in a straight line each frame, then fades it out and destroys it once
 * it is finished. SetText sends the word, one time in three, from z = 20 straight toward the
 * camera, and otherwise from outside the 16 by 9 view area toward a point inside it at constant z.
 * Such words are removed after 60 seconds, on leaving the view after having entered it, or once z
 * drops below -8. SetTextSpecial instead marks a word to be removed only when the given camera
 * comes within 5 units of it on z. isStartDestroy ensures the fade and Destroy start only once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Bgテキスト個別オブジェクト
/// 射出→カメラ通過後の領域逸脱で自動削除
/// </summary>
public class InnerWorldTalkBgTextObj : MonoBehaviour
{
	public TMP_Text text;

	void Update()
	{
		// 射出処理
		transform.position += moveDirection * speed * Time.deltaTime;

		// 特別演出
		if (_isCameraDestroy && !isStartDestroy)
		{
			// Only the z distance is compared; x and y are ignored.
			if (Mathf.Abs(_mainCameraTransform.position.z - transform.position.z) < 5f)
			{
				StartDestroy();
			}
			// Special words return here every frame, so the timer, bounds and z checks below never
			// apply to them.
			return;
		}

		// Camera中心通過後とビュー領域より下に行けば削除する
		if (!_isCameraDestroy && !isStartDestroy)
		{
			// 一定時間で自動削除
			timer += Time.deltaTime;
			if (timer > 60f)
			{
				StartDestroy();
				return;
			}

			Vector2 pos = new Vector2(transform.position.x, transform.position.y);
			// The first frame inside the bounds sets the flag, and the first frame outside after
			// that removes the word. A word that never enters the view lasts until the timer runs
			// out or z drops below -8.
			if (!hasPassedCamera && IsWithinCameraBounds(pos))
			{
				hasPassedCamera = true;
			}
			else if (hasPassedCamera && !IsWithinCameraBounds(pos))
			{
				StartDestroy();
				return;
			}

			if (transform.position.z < -8f)
			{
				StartDestroy(); 
				return;
			}
		}
	}

	/// <summary>
	/// 強制削除
	/// </summary>
	public void ForceDestroy()
	{
		if (!isStartDestroy)
		{
			StartDestroy();
		}
	}

	/// <summary>
	/// 削除する時の共通処理 フェードアウト後にオブジェクトを削除
	/// </summary>
	private void StartDestroy()
	{
		isStartDestroy = true;
		// The GameObject is destroyed only after the one-second fade completes.
		text.DOFade(0f, 1f).OnComplete(() => Destroy(gameObject));
	}

	/// <summary>
	/// テキスト表示開始
	/// 奥から手前に向かって射出する場合と、カメラ外側からカメラ内に向かって射出する場合
	/// </summary>
	public void SetText(string word)
	{
		// 透明に初期化
		text.DOFade(0f, 0f);
		text.text = word;

		// 速度はランダム
		speed = Random.Range(0.5f, 1.5f);

		// 1/3の確率で奥から手前に射出、それ以外は外側からカメラ内に向かう
		if (Random.Range(0, 3) == 0)
		{
			// ランダムな角度で回転　上下左右
			var randomRotationX = Random.Range(-20f, 20f);
			var randomRotationY = Random.Range(-20f, 20f);
			var randomRotationZ = Random.Range(-20f, 20f);
			transform.Rotate(new Vector3(randomRotationX, randomRotationY, randomRotationZ));

			// 射出先はカメラ内ランダム
			var targetPosition = GetRandomPositionInsideCamera();

			transform.position = new Vector3(targetPosition.x, targetPosition.y, 20f);
			// Only z differs between start and target, so the direction is (0, 0, -1). At a speed
			// of 0.5–1.5 the word covers the 28 units to z = -8 in about 19–56 seconds.
			moveDirection = (new Vector3(targetPosition.x, targetPosition.y, -9f) - transform.position).normalized;
		}
		else
		{
			// ランダムな角度で回転　上下左右
			var randomRotationX = Random.Range(-180f, 180f);
			var randomRotationY = Random.Range(-180f, 180f);
			var randomRotationZ = Random.Range(-180f, 180f);
			transform.Rotate(new Vector3(randomRotationX, randomRotationY, randomRotationZ));

			// 射出元はカメラ外領域ランダム
			var pos = GetRandomPositionOutsideCamera();
			// The target below keeps this same z, so the word moves only in the x-y plane.
			transform.position = new Vector3(pos.x, pos.y, Random.Range(-3f, 20f));

			// カメラ内に向かって射出
			var targetPosition = GetRandomPositionInsideCamera();
			moveDirection = (new Vector3(targetPosition.x, targetPosition.y, transform.position.z) - transform.position).normalized;
		}

		// Ends at an alpha of 128–192 out of 255, which is about 0.5–0.75.
		text.DOFade(Random.Range(128f, 192f) / 255f, 1f);// 少し不透明度を落とす　128~192
	}

	/// <summary>
	/// 特別な開始
	/// </summary>
	public void SetTextSpecial(string word, float zPos, bool isCenter, int index, Transform mainCameraTransform)
	{
		_isCameraDestroy = true;
		_mainCameraTransform = mainCameraTransform;

		// 透明に初期化
		text.DOFade(0f, 0f);
		text.text = word;

		// 速度
		speed = 0.3f;

		// ランダムな角度で回転　上下左右
		var randomRotationX = Random.Range(-20f, 20f) + Random.Range(0, 0) * 180;
		var randomRotationY = Random.Range(-20f, 20f) + Random.Range(0, 0) * 180;

		var randomRotationZ = Random.Range(-20f, 20f);
		transform.Rotate(new Vector3(randomRotationX, randomRotationY, randomRotationZ));

		// どの地点から生成するか確定する
		Vector2 targetPosition = Vector2.zero;
		// 中央
		if (isCenter)
		{
			targetPosition = Vector2.zero;
		}
		else
		{
			float offset = 0.7f;
			// index % 4 chooses right, up, left or down at 0.7 units; for example, index 5 gives
			// (0, 0.7).
			switch (index % 4)
			{
				case 0:
					targetPosition += new Vector2(offset, 0f);
					break;
				case 1:
					targetPosition += new Vector2(0f, offset);
					break;
				case 2:
					targetPosition += new Vector2(-offset, 0f);
					break;
				case 3:
					targetPosition += new Vector2(0f, -offset);
					break;
			}
		}

		transform.position = new Vector3(targetPosition.x, targetPosition.y, zPos);
		// The target differs from the start only in z, so the word moves along -z at 0.3 units per
		// second.
		moveDirection = (new Vector3(targetPosition.x, targetPosition.y, -9f + zPos) - transform.position).normalized;

		text.DOFade(1f, 1f);
	}

	public void ChangeSortingLayer(string layer, int order)
	{
		// Sorting is set on the MeshRenderer so the caller chooses which layer and order the text
		// draws in.
		meshRenderer.sortingLayerName = layer;
		meshRenderer.sortingOrder = order;
	}

	public MeshRenderer meshRenderer;

	/// <summary>
	/// カメラビューにランダムな位置を取得
	/// </summary>
	Vector2 GetRandomPositionInsideCamera()
	{
		float x = Random.Range(-8f, 8f);
		float y = Random.Range(-4.5f, 4.5f);

		return new Vector2(x, y);
	}

	/// <summary>
	/// カメラビューの外側のランダムな位置を取得
	/// </summary>
	Vector2 GetRandomPositionOutsideCamera()
	{
		float x = Random.Range(-12f, 12f); // ビューの横幅より広い範囲で生成
		float y;

		// Inside the view width, y is forced above or below the view; outside it, any y is
		// allowed. For example, x = -10 can take any y from -12 to 12.
		if (x >= -8f && x <= 8f)
		{
			// ビューの横幅内であれば、上下どちらかを選択
			y = Random.value > 0.5f ? Random.Range(-12f, -4.5f) : Random.Range(4.5f, 12f);
		}
		else
		{
			// ビューの横幅外ならば、ビュー全体の高さをカバー
			y = Random.Range(-12f, 12f);
		}

		return new Vector2(x, y);
	}

	/// <summary>
	/// カメラビューの領域にいるかどうか
	/// </summary>
	bool IsWithinCameraBounds(Vector2 position)
	{
		// カメラビューの幅と高さに基づいて範囲をチェックする
		return position.x >= -8f && position.x <= 8f && position.y >= -4.5f && position.y <= 4.5f;
	}

	// 移動軸
	Vector3 moveAxis;

	// 移動方向
	Vector3 moveDirection;

	// カメラの中心を通過したか
	bool hasPassedCamera;

	// 削除アニメーション開始フラグ　文字のフェードアウト挟むと二重処理になるのでフラグで対応
	bool isStartDestroy;

	// 速度
	float speed = 1f;

	// 削除されるまでのタイマー
	float timer = 0;

	// カメラに突っ込む演出を行うか　専用演出用
	bool _isCameraDestroy;

	// メインカメラTransform 専用演出用
	Transform _mainCameraTransform;
}
