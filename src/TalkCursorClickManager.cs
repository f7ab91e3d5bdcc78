/*
 * When shots are enabled and the mode is not paused, a decide-key press or left click spawns an
 * arrow that flies to the cursor's local position. On arrival the shot is counted and hit-tested.
 * Inner-world mode tests only text objects; normal mode tests key-lock objects first, then text.
 * The _isDuringShotAnimation flag blocks further clicks from the moment of firing until a miss, or
 * the end of a text-hit animation, clears it. Text hits pause arrow animation, show the cover
 * background and play a single or double hit animation before everything resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// カーソル位置クリック系マネージャ
/// </summary>
public class TalkCursorClickManager : MonoBehaviour
{
	//==============================================================
	//変数定義
	//==============================================================
	//インスタンス
	private static TalkCursorClickManager _instance;
	public static TalkCursorClickManager Instance
	{
		get
		{
			// Lazily looks up the object by name when Instance is used before this component's
			// Awake has set the field.
			if (TalkCursorClickManager._instance == null) {
				TalkCursorClickManager._instance = GameObject.Find("TalkCursorClickManager").GetComponent<TalkCursorClickManager>();
			}
			return TalkCursorClickManager._instance;
		}
	}

	//public変数
	public Camera uiCamera;
	public GameObject talkArrowObjPrefab;
	public TalkNormalHitAnimation talkNormalHitAnimation;
	public TalkDoubleShotAnimation talkDoubleShotAnimation;
	public RectTransform uiEffectCanvasRect;
	public RectTransform cursorObjRect;
	//ステージクリア演出時の背景カバーstageClearMovecommonEffectCoverBg
	public GameObject animationBgCoverObj;
	//private変数
	private bool _isCanArrowShot; //矢印を飛ばすことが可能な状態か
	private bool _isDuringShotAnimation; //射撃中か
	private int _arrowSpeedLv; //矢印飛行速度Lv
	private int _headShotLv; //ヘッドショットLv
	private int _headShotCount; //ヘッドショット回数
	private int _totalShotCount; //総矢を撃った回数
	//文字命中演出の終了時に通知するコールバック
	private System.Action _onHitAnimationEndCallback;

	//==============================================================
	//関数定義
	//==============================================================
	//初期化
	private void Awake()
	{
		//インスタンスセット
		if (_instance == null) _instance = this;
	}

	private void Start()
	{
		// Levels are read once here, so a level change after Start has no effect on speed or
		// head-shot checks.
		_arrowSpeedLv = SaveDataAccessor.GetStatusLv (PlayerStatusManager.STATUS_TYPE.ARROW_SPEED);
		_headShotLv = SaveDataAccessor.GetStatusLv (PlayerStatusManager.STATUS_TYPE.HEAD_SHOT);

		//ヘッドショット無効化項目
		if (Define.DEBUG_MODE && Define.IS_DISABLE_HEAD_SHOT) {
			_headShotLv = 0;
		}
		
		if (animationBgCoverObj!=null)
		{
			animationBgCoverObj.SetActive(false);
		}
	}

	/// <summary>
	/// 矢印射出のステータスをセットする
	/// </summary>
	public void SetArrowShotAvailableStatus(bool status)
	{
		_isCanArrowShot = status;
	}

	//更新
	private void Update()
	{
		//入力チェック
		if (_isCanArrowShot && !_isDuringShotAnimation && !TalkModeCommonManager.Instance.IsManagerPauseState() &&
		    InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
		{
			//カーソル位置クリック演出
			ExecArrowShot();
		}
	}

	//矢印射出処理
	private void ExecArrowShot()
	{
		// Set before the arrow is spawned so Update ignores clicks while it flies; only the judge
		// methods below reset it.
		_isDuringShotAnimation = true;

		//ゴール座標
		var goalUiPos = cursorObjRect.localPosition;

		//カーソル座標取得
		Vector3 cursorPos = cursorObjRect.position;
		// Both positions are captured at firing time, so moving the cursor during flight does not
		// move the hit point. The world position is used for key locks and the screen point for
		// text.
		var cursorScreenPos = RectTransformUtility.WorldToScreenPoint (uiCamera, cursorObjRect.position);

		//矢印オブジェ生成
		GameObject obj = Instantiate (talkArrowObjPrefab, uiEffectCanvasRect) as GameObject;
		TalkArrowObj talkArrowObj = obj.GetComponent<TalkArrowObj>();
		//射出
		talkArrowObj.ExecArrowMove(_arrowSpeedLv, goalUiPos, () => {
			// Counted on arrival for every shot, hit or miss.
			_totalShotCount++;
			if (TalkModeCommonManager.Instance.IsInnerWorldNow())
			{
				//インナーワールド用の処理
				InnerWorldModeHitJudge(talkArrowObj, cursorPos, cursorScreenPos, goalUiPos);
			}
			else
			{
				//通常処理
				NormalModeHitJudge(talkArrowObj, cursorPos, cursorScreenPos, goalUiPos);
			}

		});
	}

	//通常時のヒット判定
	private void NormalModeHitJudge(TalkArrowObj talkArrowObj, Vector3 cursorPos, Vector3 cursorScreenPos, Vector3 goalUiPos)
	{
		//鍵のヒット判定
		foreach (TalkKeyLockObj lockObj in TalkManager.Instance.GetActiveTalkKeyLockObjList())
		{
			// The first lock reporting a hit wins and text is not tested. The arrow is kept alive
			// because its rect is handed to the lock animation. _isDuringShotAnimation is left
			// true, so no further shots are accepted on this path.
			if (lockObj.OnClick(cursorPos))
			{
				//ヒット時の演出
				TalkManager.Instance.SetArrowAnimationPauseState(true);
				//鍵が外れるまで矢印も画面更新も待つ
				TalkManager.Instance.SetStateKeyLockAnimationWait();
				TalkCursorObj.Instance.SetShowStatus(false);
				TalkCursorObj.Instance.SetIsCanMoveStatus(false);
				if (animationBgCoverObj!=null)
				{
					animationBgCoverObj.SetActive(true);
				}
				lockObj.PlayHitAnimation(talkArrowObj.selfRect, () => TalkManager.Instance.ExecKeyLockStageClear());

				return;
			}
		}

		//文字のヒット判定
		talkArrowObj.Destroy();

		//ヒット判定
		foreach (TalkTextObj talkObj in TalkManager.Instance.GetActiveTalkTextObjList()) {
			//ヒット判定処理
			var hitResultDataList = talkObj.OnClick(cursorScreenPos, uiCamera, _headShotLv);
			//ヒットしていたら演出カットイン
			if (hitResultDataList != null && hitResultDataList.Count > 0) {
				//ダブルヒットか
				var isDoubleHit = hitResultDataList.Count > 1;

				//ヒット演出
				TalkManager.Instance.SetArrowAnimationPauseState(true);
				// A double hit adds 2 to the word hit count, a single hit adds 1.
				TalkManager.Instance.IncrementWordHitCount(isDoubleHit ? 2 : 1);
				//ヒット演出時の背景
				if (animationBgCoverObj!=null)
				{
					animationBgCoverObj.SetActive(true);
				}
				//コイン制御API
				TalkCoinObjManager.Instance.PauseAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.HIT_ANIMATION);

				//ヒットアニメ
				PlayHitAnimation(hitResultDataList, goalUiPos, () => {
					//再開
					if (animationBgCoverObj!=null)
					{
						animationBgCoverObj.SetActive(false);
					}
					// Coins are judged only after the animation, using the same hit list and arrow
					// goal position.
					TalkCoinObjManager.Instance.JudgeAndPopCoinObj (hitResultDataList, goalUiPos);
					TalkManager.Instance.SetArrowAnimationPauseState(false);
					//コイン制御API
					TalkCoinObjManager.Instance.ResumeAllCoinMove(TalkCoinObjManager.COIN_PAUSE_REASON.HIT_ANIMATION);
					// Cleared before the end callback runs, so shooting is already re-enabled when
					// the callback is notified.
					_isDuringShotAnimation = false;
					
					//文字命中演出の終了を通知する処理
					_onHitAnimationEndCallback?.Invoke();
					
				});

				// Only the first text object that returns hits is handled; later objects in the
				// list are not tested.
				return;
			}
		}

		//ヒットしなかったら演出終了
		_isDuringShotAnimation = false;
		//ミス回数を加算
		TalkManager.Instance.IncrementMissShotCount();
	}

	//インナーワールド用のヒット判定
	private void InnerWorldModeHitJudge(TalkArrowObj talkArrowObj, Vector3 cursorPos, Vector3 cursorScreenPos, Vector3 goalUiPos)
	{
		//文字のヒット判定
		talkArrowObj.Destroy();

		//ヒット判定
		foreach (TalkTextObj talkObj in InnerWorldTalkManager.Instance.GetActiveTalkTextObjList()) {
			//ヒット判定処理
			var hitResultDataList = talkObj.OnClick(cursorScreenPos, uiCamera, _headShotLv);
			//ヒットしていたら演出カットイン
			if (hitResultDataList != null && hitResultDataList.Count > 0) {
				//1回だけヒット判定する
				if (hitResultDataList.Count > 1)
				{
					// Keeps only the first hit and forces it to NORMAL_HIT, so PlayHitAnimation
					// always takes its single-hit branch here. This branch never invokes the end
					// callback.
					hitResultDataList.RemoveRange(1, hitResultDataList.Count-1);
				}
				hitResultDataList[0].result = HIDDEN_WORD_RESULT.NORMAL_HIT;

				//ヒット演出
				InnerWorldTalkManager.Instance.SetArrowAnimationPauseState(true);
				//ヒット演出時の背景
				if (animationBgCoverObj!=null)
				{
					animationBgCoverObj.SetActive(true);
				}

				//ヒットアニメ
				PlayHitAnimation(hitResultDataList, goalUiPos, () => {
					//演出再開
					talkObj.ExecBreakAnimation(hitResultDataList[0]);
					if (animationBgCoverObj!=null)
					{
						animationBgCoverObj.SetActive(false);
					}
					// Arrow animation and shooting resume only after the break animation for the
					// kept hit has been started.
					InnerWorldTalkManager.Instance.SetArrowAnimationPauseState(false);
					_isDuringShotAnimation = false;
				});

				return;
			}
		}

		//ヒットしなかったら演出終了
		_isDuringShotAnimation = false;
		//ミス回数を加算
		InnerWorldTalkManager.Instance.IncrementMissShotCount();
	}

	//ヒットアニメ再生
	private void PlayHitAnimation(List<TalkHiddenWordResultData> hitResultDataList, Vector2 hitPos, System.Action callback)
	{
		//ヒット内容で処理切り替え
		if (hitResultDataList.Count == 1) {
			talkNormalHitAnimation.Show(hitResultDataList[0], hitPos, callback);
		} else if (hitResultDataList.Count == 2) {
			//前の文字列を取得
			string text1 = hitResultDataList[0].hiddenWord;
			//後ろの文字列を取得
			string text2 = hitResultDataList[1].hiddenWord;

			//同じ文字の部分を探す
			var sameCharCount = Mathf.Min (text1.Length, text2.Length);
			// Finds the longest suffix of text1 that equals a prefix of text2, starting from the
			// shorter length. The loop always ends, because at 0 both substrings are empty.
			// Example: "abcd" and "cdef" fail at 4 and 3 and match at 2 ("cd"), giving essence
			// "ab", shared "cd", added "ef" and hint "abcdef".
			while (true) {
				//text1の後ろsameCharCount分と、text2の前sameCharCount文字が同じならbreak
				if (text2.Substring (0, sameCharCount) == text1.Substring (text1.Length - sameCharCount, sameCharCount)) {
					break;
				}
				//一文字減らして再チャレンジ
				sameCharCount--;
			}

			//唯一部分の文字列を取得
			var firstEssenceText = text1.Substring (0, text1.Length - sameCharCount);
			//同じ文字部分の文字列を取得
			var sameCharText = text2.Substring (0, sameCharCount);
			// The part of text2 after the overlap; in the example above this is "ef".
			var addCharText = text2.Substring (sameCharCount, text2.Length - sameCharCount);

			//最初に開く用の文字列を作成する
			string firstText = firstEssenceText + sameCharText + "<color=#0000>" + addCharText + "</color>";
			//ヒント用の文字列を作成する
			string hintText = firstEssenceText + sameCharText + addCharText;
			//ここで暗号の背景透過文字
			string replaceText = "<color=#0000>" + firstEssenceText + "</color>" + sameCharText + addCharText;
			//星4以上にモザイクがありの処理
			var isMosaicHit = TalkTempMosaicWordList.IsContain(text1) || TalkTempMosaicWordList.IsContain(text2);

			//演出再生
			talkDoubleShotAnimation.Show(hintText, firstText, replaceText, isMosaicHit, hitPos, callback);
		} else {
			// Any other count, including 3 or more, still calls the callback so the shot state is
			// reset.
			Debug.LogError ("ヒット数が例外");
			callback ();
		}

	}

	/// <summary>
	/// 総矢数を返す
	/// </summary>
	public int GetTotalShotCount()
	{
		// Includes misses, and shots from both normal and inner-world modes.
		return _totalShotCount;
	}
	
	//文字命中演出の終了時に通知するコールバックを登録する
	public void RegistHitAnimationEndCallback(System.Action callback)
	{
		// Replaces any earlier callback; only normal-mode text hits invoke it.
		_onHitAnimationEndCallback = callback;
	}
}
