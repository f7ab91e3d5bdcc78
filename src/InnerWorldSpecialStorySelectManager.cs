/*
 * Runs a special two-button choice that works apart from the normal talk flow.
 * ShowSpecialStorySelectWindow parses a seven-field parameter, spawns a choice panel, gives each
 * button hidden-word data and shows a special cursor. Picking a button reports that button's jump
 * label. Once the cursor breaks a wall, the buttons are disabled and Update fires an arrow on each
 * decide input. An arrow that lands on an unbroken button plays a hit animation and breaks it, and
 * the second hit closes the panel and reports the break label. _isDuringShotAnimation keeps only
 * one arrow resolving at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 会話マップ中の特殊選択肢の管理オブジェクト
/// 会話の進行とは関係なく単独で動く処理を管理
/// </summary>
public class InnerWorldSpecialStorySelectManager : MonoBehaviour
{
	private static InnerWorldSpecialStorySelectManager _instance;

	public static InnerWorldSpecialStorySelectManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Falls back to a lookup by GameObject name when Instance is read before this
				// object's Awake has run.
				_instance = GameObject.Find("InnerWorldSpecialStorySelectManager").GetComponent<InnerWorldSpecialStorySelectManager>();
			}
			return _instance;
		}
	}

	// 選択肢のパネル
	public GameObject storySelectPanelPrefab;
	// UI描画キャンバス
	public RectTransform uiCanvasRect;
	// エフェクトキャンバス
	public RectTransform uiEffectCanvasRect;
	// 放つ矢印
	public GameObject talkArrowObjPrefab;
	// カーソルオブジェクト
	public InnerWorldTalkCursorObjSpecial innerWorldTalkCursorObjSpecial;
	// uiカメラ
	public Camera uiCamera;

	// ヒットアニメーション
	public TalkNormalHitAnimation talkNormalHitAnimation;

	// 飛び先ラベルを渡すコールバック
	private System.Action<string> _callback;

	// 表示中の選択肢パネル
	private StorySelectPanel _storySelectPanel;

	// 矢を撃てる状態か
	private bool _isCanArrowShot;

	// 射出からヒットアニメーション終了までの処理中か
	private bool _isDuringShotAnimation;

	// 飛び先ラベルリスト 0,1は選択肢のラベル、2は破壊時のラベル
	private List<string> _jumpLabels = new List<string>();

	// ヒットしたカウント
	private int _arrowHitCount;


	private void Awake()
	{
		// Instanceを設定
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private void Start()
	{

	}

	/// <summary>
	/// 淫語選択肢の表示 ここからスタート
	/// パラメータは[ボタン文言,淫語データ,飛び先ラベル]のセットx2と、破壊時の飛び先ラベルの順番固定
	/// </summary>
	public void ShowSpecialStorySelectWindow(string param, System.Action<string> callback)
	{
		_callback = callback;

		// 選択肢の表示
		var instance = Instantiate(storySelectPanelPrefab, uiCanvasRect);
		_storySelectPanel = instance.GetComponent<StorySelectPanel>();

		// After newlines are stripped, fields 0–2 are the first button's text, hidden-word data
		// and label, 3–5 are the second button's, and 6 is the break label.
		var list = StringUtility.RemoveNewLines(param).Split(",");
		// Any count other than seven logs an error and destroys the new panel, and this method
		// does not invoke the callback.
		if (list.Length != 7)
		{
			Debug.LogError("storySelectSpecialのパラメータ数が偶数ではありません。[ボタン文言,淫語データ,飛び先ラベル]のセットx2と、破壊時の飛び先ラベルを設定してください");
			Destroy(instance);
			return;
		}

		var normalButtonTextList = new List<string>();
		normalButtonTextList.Add(list[0]);
		normalButtonTextList.Add(list[3]);
		var normalButtonInfoList = new List<string>();
		normalButtonInfoList.Add(list[1]);
		normalButtonInfoList.Add(list[4]);
		// A new choice starts over: its own labels, no hits, no shot in flight.
		_jumpLabels.Clear();
		_arrowHitCount = 0;
		_isDuringShotAnimation = false;
		_jumpLabels.Add(list[2]);
		_jumpLabels.Add(list[5]);
		_jumpLabels.Add(list[6]);

		// 選択肢の表示
		_storySelectPanel.Show(normalButtonTextList, (selectedButtonIndex) =>
		{
			// 一旦カーソルを消しておく
			DisableCursorObj();

			// The button index is used directly into _jumpLabels, so button 0 reports field 2 and
			// button 1 reports field 5.
			callback(_jumpLabels[selectedButtonIndex]);
		});

		// 淫語データを各ボタンにセット
		var storySelectPanelButtonList = _storySelectPanel.GetButtonList();
		for (var i = 0; i < storySelectPanelButtonList.Count; i++)
		{
			// Each entry must split into exactly two parts around '@'. A malformed entry only
			// leaves that button without hidden-word data; the other button is still set up.
			var normalInfoParamList = normalButtonInfoList[i].Split("@");
			if (normalInfoParamList.Length != 2)
			{
				Debug.LogError("storySelectSpecialの淫語データのパラメータがおかしい。[表示語@淫語]の形で設定してください");
				continue;
			}
			storySelectPanelButtonList[i].ReadyHiddenWordDataList(normalInfoParamList[0], normalInfoParamList[1]);
		}

		// カーソル表示
		innerWorldTalkCursorObjSpecial.SetShowStatus(true);
		innerWorldTalkCursorObjSpecial.SetIsCanMoveStatus(true);

		// 壁が壊れた際のコールバックをセットしておく
		innerWorldTalkCursorObjSpecial.SetCallbackOnBreakWall(() =>
		{
			// ボタンを選択不可にする
			_storySelectPanel.DisableButtonSelect();

			// 矢印が打てるのを許可する
			_isCanArrowShot = true;
		});
	}

	private void Update()
	{
		// A press counts only after the wall-break callback has enabled shooting and no earlier
		// arrow is still resolving.
		if (_isCanArrowShot && !_isDuringShotAnimation && InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
		{
			ExecArrowShot();
		}
	}

	/// <summary>
	/// 矢を撃つ処理
	/// </summary>
	private void ExecArrowShot()
	{
		// Set before the arrow is launched so further presses are ignored until HitJudge or the
		// hit animation clears it.
		_isDuringShotAnimation = true;

		var cursorObjRect = innerWorldTalkCursorObjSpecial.cursorObjRect;
		// Both the local and screen positions are captured at firing time, so moving the cursor
		// while the arrow flies does not change the target or the hit test.
		var goalUiPos = cursorObjRect.localPosition;

		var cursorPos = cursorObjRect.position;
		var cursorScreenPos = RectTransformUtility.WorldToScreenPoint(uiCamera, cursorObjRect.position);
		var instance = Instantiate(talkArrowObjPrefab, uiEffectCanvasRect);
		var talkArrowObj = instance.GetComponent<TalkArrowObj>();
		talkArrowObj.ExecArrowMove(0, goalUiPos, () =>
		{
			HitJudge(talkArrowObj, cursorPos, cursorScreenPos, goalUiPos);
		});
	}

	/// <summary>
	/// 矢印のあたり判定
	/// </summary>
	private void HitJudge(TalkArrowObj talkArrowObj, Vector3 cursorPos, Vector3 cursorScreenPos, Vector3 goalUiPos)
	{
		// The arrow is removed first, whether or not anything is hit.
		talkArrowObj.Destroy();

		foreach (var storySelectPanelButton in _storySelectPanel.GetButtonList())
		{
			// 既に壊れてる場合はなし
			if (storySelectPanelButton.IsBroken())
			{
				continue;
			}

			// A null or empty result means the arrow missed this button, and the next button is
			// tried.
			var hitResultDataList = storySelectPanelButton.OnClick(cursorScreenPos, uiCamera);
			if (hitResultDataList == null || hitResultDataList.Count == 0)
			{
				continue;
			}

			// 複数ヒットの場合は先頭のみにしておく
			if (hitResultDataList.Count > 1)
			{
				// For example, three results become one after RemoveRange(1, 2).
				hitResultDataList.RemoveRange(1, hitResultDataList.Count - 1);
			}

			// 必ず通常ヒット扱い
			hitResultDataList[0].result = HIDDEN_WORD_RESULT.NORMAL_HIT;

			// 最後にヒットアニメーション
			PlayHitAnimation(hitResultDataList, goalUiPos, () =>
			{
				// ヒットアニメーション終わってたら文字を消して次へ
				storySelectPanelButton.ExecBreakAnimation(hitResultDataList[0]);

				// ヒット数が上限に達したら終了
				_arrowHitCount++;
				// Two hits end the choice; the flag is left set so no more shots fire while the
				// panel closes and jumps to the break label. The next choice clears both.
				if (_arrowHitCount >= 2)
				{
					// 処理終了
					DisableCursorObj();

					// The break label is reported only after the panel's hide finishes.
					_storySelectPanel.Hide(() =>
					{
						// 飛び先ラベルを取得
						_callback(_jumpLabels[2]);
					});

					return;
				}

				// DuringAnimationのフラグを戻して、次
				_isDuringShotAnimation = false;
			});
			// Only the first button that is hit is handled per arrow. The flag stays set until the
			// hit animation's callback clears it.
			return;
		}

		// ヒットしてなかった場合は、ここでフラグを戻す
		_isDuringShotAnimation = false;
	}

	/// <summary>
	/// ヒットアニメーションの再生
	/// </summary>
	private void PlayHitAnimation(List<TalkHiddenWordResultData> hitResultDataList, Vector2 hitPos, System.Action callback)
	{
		// 通常ヒット
		talkNormalHitAnimation.Show(hitResultDataList[0], hitPos, callback);
	}

	/// <summary>
	/// カーソルを非表示にする処理
	/// </summary>
	private void DisableCursorObj()
	{
		// Also clears _isCanArrowShot, so Update stops firing arrows after either a normal
		// selection or the second hit.
		innerWorldTalkCursorObjSpecial.SetShowStatus(false);
		innerWorldTalkCursorObjSpecial.SetIsCanMoveStatus(false);

		// 射出キャンセル
		_isCanArrowShot = false;
	}
}
