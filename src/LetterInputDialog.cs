/*
 * Runs a name-entry dialog in which the player types into an InputField laid over nameText and
 * confirms with Enter or the decide button. Awake attaches the canvas to the UI camera and stacks
 * its sorting order. It also removes the cursor and left-side buttons and adds the field and a
 * help text. Show stores the callback and wires mouse events. After 0.1 seconds it enters
 * LETTER_SELECT, the only state in which the field is enabled and clicks act. Overlays and
 * animations switch to waiting states. A confirmed name passes IsValidChineseName before reaching
 * the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

using System.Collections.Generic;
using DG.Tweening;

public class LetterInputDialog : MonoBehaviour {
		public enum LETTER_TYPE {
				JA_HIRAGANA = 0,
				JA_KATAKANA = 1,
		}

		public enum STATE {
				NONE,
				LETTER_SELECT,
				OVERLAY_DIALOG_WAIT,
				ANIMATION_WAIT,
		}

		/// <summary>
		/// Each Awake adds one, so the first dialog sorts at 101 and the next at 102, which draws
		/// later dialogs above earlier ones.
		/// </summary>
		private static int dialogCount = 0;
		private static string prefabPath = "Prefab/ui/LetterInputDialog";

		public LetterInputOverlayDialog letterInputOverlayDialog;
		public LetterInputSpecialAnimation letterInputSpecialAnimation;
		public MouseEventDetection bgImageMouseEventDetection;

		public RectTransform nameBaseRect;
		public Text nameText;
		public Text lenText;
		public GridLayoutGroup gridLayoutGroup;
		public RectTransform letterObjParentRect;
		public GameObject letterObjPrefab;
		public RectTransform cursorRect;

		/// <summary>
		/// InitSpButton reads indexes 0 and 1 of this list and of spButtonRectList, so each list
		/// needs at least two entries.
		/// </summary>
		public List<Text> spButtonTextList = new List<Text>();
		public List<RectTransform> spButtonRectList = new List<RectTransform>();
		public List<MouseEventDetection> spButtonMouseEventDetectionList = new List<MouseEventDetection>();

		public RectTransform deleteButtonRect;
		public MouseEventDetection deleteButtonMouseEventDetection;

		public RectTransform decideButtonRect;
		public MouseEventDetection decideButtonMouseEventDetection;

		/// <summary>
		/// ShowSpecialAnimationForEnding1 deactivates these objects before its animation plays.
		/// </summary>
		public List<GameObject> hideObjectList = new List<GameObject>();

		private List<LetterObj> _letterObjList = new List<LetterObj>();
		private int _maxLetterLen = 8;

		// ※ 8x7 を横長にしるので列数と行数の関係が列＜行になっているのに注意
		private int _maxColumns = 8;
		private int _maxRows = 7;

		private List<RectTransform> _activeSpButtonRectList = new List<RectTransform>();

		// 現在操作対象とする st_button オブジェクト
		private RectTransform _currentSpButtonRect;

		private Action<string> _callback;
		// 決定ボタンをクリックすることができるかどうか
		private bool _isButtonAvailable;

		private STATE _state = STATE.NONE;

		private LETTER_TYPE _letterType;

		private InputField nameInputField;

		public static LetterInputDialog CreateInstance() {
				var obj = Instantiate(Resources.Load(prefabPath)) as GameObject;
				return obj.GetComponent<LetterInputDialog>();
		}

		private void Awake() {
				var canvas = GetComponent<Canvas>();

				// Takes the first camera tagged UICamera from the main camera's URP stack; if none
				// matches, worldCamera is left as it was.
				foreach (var cam in Camera.main.GetUniversalAdditionalCameraData().cameraStack) {
						if (cam.tag == "UICamera") {
								canvas.worldCamera = cam;
								break;
						}
				}

				canvas.sortingLayerName = "ui_dialog";
				dialogCount++;
				canvas.sortingOrder = 100 + dialogCount;

				ResetNameText();

				// nameText に対する InputField を追加し、カーソル表示を出す
				var nameInputFieldObj = DefaultControls.CreateInputField(new DefaultControls.Resources());
				nameInputFieldObj.transform.SetParent(nameText.transform, false);
				var nameInputField = nameInputFieldObj.GetComponent<InputField>();
				nameInputField.text = "";
				// Limits typing to _maxLetterLen (8), the same bound that IsValidChineseName
				// enforces.
				nameInputField.characterLimit = _maxLetterLen;
				// A fully transparent background leaves only the text and caret visible over the
				// existing name box.
				nameInputField.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				var nameInputFieldRect = nameInputFieldObj.GetComponent<RectTransform>();
				var nameTextRect = nameText.transform.GetComponent<RectTransform>();
				nameInputFieldRect.sizeDelta = new Vector2(nameTextRect.sizeDelta.x, nameTextRect.sizeDelta.y * 3.0f);
				nameInputFieldRect.anchoredPosition = nameTextRect.anchoredPosition;
				nameInputFieldRect.anchorMin = nameTextRect.anchorMin;
				nameInputFieldRect.anchorMax = nameTextRect.anchorMax;
				// The field renders through nameText, so nameText.text holds what was typed; the
				// length label and validation read it from there.
				nameInputField.textComponent = nameText;
				this.nameInputField = nameInputField;
				// Enter acts only in LETTER_SELECT, so a submit during an overlay or animation
				// does nothing.
				this.nameInputField.onSubmit.AddListener( delegate(string text) {
					if(_state == STATE.LETTER_SELECT) {
						AudioManager.Instance.PlaySe("decide42", 1.0f);
						ExecDecideName();
					}
				} );

				// Removes prefab parts this typed-entry mode does not use. A path that is not
				// found is skipped, and Destroy takes effect at the end of the frame.
				TryRemoveChildGameObject(canvas, "base_Image/leftSpButtonParent");
				TryRemoveChildGameObject(canvas, "base_Image/rightSpButtonParent/deleteButtonObj");
				TryRemoveChildGameObject(canvas, "base_Image/cursor");

				var description = new GameObject("descriptionTextObject");
				description.transform.SetParent(canvas.transform.Find("base_Image/name_base"), false);
				var text = description.AddComponent<Text>();
				// The {0} placeholder is filled with _maxLetterLen, so the stated limit follows
				// the same value as the field and the validation.
				text.text = string.Format("请在上方输入框中输入你的姓名。\r\n\r\n要求：\r\n• 仅包含汉字\r\n• 不包含空格、下划线、英文等字符\r\n• 长度不超过{0}\r\n\r\n输入完成后，按下确定键。",_maxLetterLen);
				text.font = nameText.font;
				text.color = new Color(0.36470588235294f, 0.31764705882353f, 0.32156862745098f);
				text.fontSize = nameText.fontSize;
				text.fontSize = 36;// ちょっと文字小さくしとく。ちょっとだけ余裕つくりたいので
				var textRect = text.GetComponent<RectTransform>();
				textRect.sizeDelta = new Vector2(640f, 640f);
				textRect.anchoredPosition = new Vector2( 32.0f, -410.0f );
		}

		void Update() {
			UpdateLenText();
			
			if(_state == STATE.LETTER_SELECT) {
				// Focus is re-applied every frame while selecting so that keystrokes reach the
				// field. Outside that state the field is disabled, so keys pressed during overlays
				// or animations leave the name unchanged.
				nameInputField.enabled = true;
				LetNameInputFieldGetFocus();
			} else {
				nameInputField.enabled = false;
			}
		}

		public void Show(LETTER_TYPE letterType, Action<string> callback) {
				_callback = callback;
				InitSpButton();

				bgImageMouseEventDetection.OnClicked += OnBgImageClickedByMouse;

				// まわりに流れている文字列の描写が終わってからキーを受付
				InstantTimer.Instance.Wait(0.1f, delegate {
						_state = STATE.LETTER_SELECT;
				});
		}

		public void Hide() {
				Destroy(gameObject);
		}

		private void InitSpButton() {
				//// 初期化
				spButtonTextList[0].text = "かな";
				spButtonTextList[1].text = "カナ";

				// Only these two rects join the nearest-button search; the delete and decide
				// buttons are compared separately in GetNearestSpButtonRect.
				_activeSpButtonRectList.Add(spButtonRectList[0]);
				_activeSpButtonRectList.Add(spButtonRectList[1]);

				RegistSpButtonMouseEvent();
		}

		public void SetState(STATE state) {
				_state = state;
		}

		public void ShowConfirmDialog(string bodyText, Action<bool> confirmCallback) {
				// This and the overlay and animation methods below leave LETTER_SELECT. Nothing in
				// this class restores it except SetState.
				_state = STATE.OVERLAY_DIALOG_WAIT;
				letterInputOverlayDialog.ShowYesNoDialog(
						bodyText, confirmCallback);
		}

		public void ShowAlertDialog(string bodyText, Action callback) {
				_state = STATE.OVERLAY_DIALOG_WAIT;
				letterInputOverlayDialog.ShowSimpleDialog(
						bodyText, callback);
		}

		public void ShowSpecialAnimation(Volume glitchVolume, Action callback) {
				_state = STATE.ANIMATION_WAIT;
				letterInputSpecialAnimation.PlayAnimation(glitchVolume, callback);
		}

		public void ShowSpecialAnimationForEnding1(Action callback) {
				_state = STATE.ANIMATION_WAIT;

				foreach (var obj in hideObjectList) {
						obj.SetActive(false);
				}

				letterInputSpecialAnimation.PlayAnimationForEnding1(callback);
		}

		public void ShowSmileAnimationForEnding1(Action callback) {
				_state = STATE.ANIMATION_WAIT;
				letterInputSpecialAnimation.PlaySmileAnimationForEnding1(callback);
		}

		private void OnBgImageClickedByMouse() {
				if (_state != STATE.LETTER_SELECT) {
						return;
				}

				ExecLetterSelectDecide();
		}

		private void ExecLetterSelectDecide() {
				// The sound plays even when no button is selected; in that case nothing else
				// happens.
				AudioManager.Instance.PlaySe("decide42", 1.0f);

				if (_currentSpButtonRect != null) {
						ExecSpButton();
						return;
				}
		}

		private void UpdateLenText() {
				lenText.text = nameText.text.Length.ToString() + "/" + _maxLetterLen.ToString();
		}

		// NameText とそれに対応する長さ情報を空に戻す
		public void ResetNameText() {
				nameText.text = "";
				UpdateLenText();
		}

		// 操作対象の SpButton RectTransrorm のうち、cursor の位置と最も近いものを返す
		private RectTransform GetNearestSpButtonRect() {
				RectTransform rectTransform = null;
				// Keeps the strictly closest rect, so a tie stays with the earlier candidate.
				// Delete and decide are compared after the list, and any finite distance beats
				// float.MaxValue, so one of them wins even when the list is empty. Positions are
				// in world space, and the Vector2 conversion drops z.
				float distance = float.MaxValue;

				foreach (var rect in _activeSpButtonRectList) {
						float spButtonDistance = Vector2.Distance(rect.position, cursorRect.position);
						if (spButtonDistance < distance) {
								distance = spButtonDistance;
								rectTransform = rect;
						}
				}

				var distanceDelete = Vector2.Distance(deleteButtonRect.position, cursorRect.position);
				if (distanceDelete < distance) {
						distance = distanceDelete;
						rectTransform = deleteButtonRect;
				}

				var distanceDecide = Vector2.Distance(decideButtonRect.position, cursorRect.position);
				if (distanceDecide < distance) {
						distance = distanceDecide;
						rectTransform = decideButtonRect;
				}

				return rectTransform;
		}

		// カーソルで選択中の Sp ボタンを実行する
		private void ExecSpButton() {
				// Only the decide button has an action; any other selected rect is ignored.
				if (_currentSpButtonRect == decideButtonRect) {
						// 名前を確定
						ExecDecideName();
				}
		}

		// 最後の 1 文字を削除
		private void ExecDeleteLastLetter() {
				if (nameInputField.text == "") {
						return;
				}

				// The text is edited through the field so that nameText follows it. For example,
				// "ABC" becomes "AB" and the label reads 2/8.
				nameInputField.text =  nameInputField.text.Remove(nameInputField.text.Length - 1);
				UpdateLenText();

		}

		private void RegistSpButtonMouseEvent() {
				// Only the decide button is wired: hover selects it, and a click executes it once
				// it is selected.
				decideButtonMouseEventDetection.OnHoverEnter += () => OnSpButtonSelectedByMouse(decideButtonRect);
				decideButtonMouseEventDetection.OnClicked += () => OnSpButtonClickedByMouse(decideButtonRect);
		}

		private void OnSpButtonSelectedByMouse(RectTransform targetRect) {
				if (_state != STATE.LETTER_SELECT) {
						return;
				}

				if (_currentSpButtonRect == targetRect) {
						return;
				}

				_currentSpButtonRect = targetRect;
				 AudioManager.Instance.PlaySe("cursor8", 1.0f);
		}

		private void OnSpButtonClickedByMouse(RectTransform targetRect) {
				if (_state != STATE.LETTER_SELECT) {
						return;
				}

				// A click on a button not yet selected only selects it, so executing takes a hover
				// then a click, or two clicks.
				if (_currentSpButtonRect != targetRect) {
						OnSpButtonSelectedByMouse(targetRect);
						return;
				}

				// ExecSpButton の中でぴょこぴょこするから効果音はここで流す
				 AudioManager.Instance.PlaySe("decide42", 1.0f);
				ExecSpButton();
		}

		// 名前を確定するキーが押されたにも関わらず対象の値が異常
		// （長さ 0）だったときに行う動作
		private void PlayNameBaseNgAnimation() {
				// Three relative moves of +10, -20 and +10 units, 0.05 seconds each, shake the box
				// and bring it back to its start after 0.15 seconds.
				var moveOffset = Vector2.right * 10.0f;

				 AudioManager.Instance.PlaySe("beap_cant", 1.0f);

				var seq = DOTween.Sequence();
				seq
						.Append(nameBaseRect.DOLocalMove(moveOffset, 0.05f).SetRelative())
						.Append(nameBaseRect.DOLocalMove(-moveOffset * 2.0f, 0.05f).SetRelative())
						.Append(nameBaseRect.DOLocalMove(moveOffset, 0.05f).SetRelative());
		}

		private void TryRemoveChildGameObject(Component root, string path) {
				var objTransform = root.transform.Find(path);
				if (objTransform != null) {
						Destroy(objTransform.gameObject);
				}
		}

		// ボタンを押して「確定」が発火したときに行う動作
		private void ExecDecideName() {
				// An invalid name only shakes the box and leaves the state unchanged, so the
				// dialog stays open for another try.
				if (IsValidChineseName(nameText.text) == false) {
						PlayNameBaseNgAnimation();
						return;
				}
				if (_callback == null) {
						return;
				}

				_callback(nameText.text);
		}

		private bool IsValidChineseName(string name) {
				// Rejects null or empty text and anything over 8 characters, such as a 9-character
				// name, before the character check in ChineseHelper runs.
				if (string.IsNullOrEmpty(name) == true) {
						return false;
				}

				if (name.Length > _maxLetterLen) {
						return false;
				}

				if (ChineseHelper.OnlyContainsChineseCharacters(name) == false) {
						return false;
				}

				return true;
		}

		private void LetNameInputFieldGetFocus() {
			// エディット時にはフォーカス当てる
			if(!nameInputField.isFocused ) {
				// Selecting the object and sending a synthetic pointer click activates the field,
				// so the caret appears and keystrokes go to it.
				EventSystem.current.SetSelectedGameObject(nameInputField.gameObject, null);
				nameInputField.OnPointerClick(new PointerEventData(EventSystem.current));
			}
		}
}
