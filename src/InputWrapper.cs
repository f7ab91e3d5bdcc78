/*
 * Merges keyboard, mouse and InControl gamepad input into game-level queries through one lazily
 * created component that persists across scenes. Callers name a KEY_TYPE or a dedicated action and
 * get true when any bound source reports it, either as a press this frame or as held. Update runs
 * every frame to track cursor movement, which IsMouseMove keeps reporting for a short time after
 * the cursor stops. The gamepad checks read InputManager.ActiveDevice, so Awake first makes sure
 * an InControlManager exists.
 */
using UnityEngine;

using InControl;

public class InputWrapper : MonoBehaviour {
		private static InputWrapper _instance;

		/// <summary>
		/// Creates the GameObject and component on first access and keeps them across scene loads;
		/// AddComponent runs Awake at once, so the InControlManager check happens during that first
		/// access.
		/// </summary>
		public static InputWrapper Instance {
				get {
						if (_instance == null) {
								_instance = new GameObject("InputWrapper").AddComponent<InputWrapper>();
								DontDestroyOnLoad(_instance.gameObject);
						}
						return _instance;
				}
		}

		// 最後にマウスの情報を取得した時のマウス座標
		// 該当フレーム時点のマウス座標をキャッシュしておくためのバッファ
		private Vector3 _lastMousePosition;

		// マウスが動いたと判定したい場合に利用する
		private bool _isMouseMoveNow;

		// 計測用タイマー
		private float _mouseMoveFlagTimer;

		// 具体的にどのキーを指すのかを判断するための定数
		public enum KEY_TYPE {
				UP,
				RIGHT,
				DOWN,
				LEFT,
				DECIDE,
				CANCEL,
				START,
		}

		void Awake() {
				// Loads the manager prefab from Resources and keeps it across scene loads only
				// when none is found, so creating the wrapper again adds no second manager.
				if (UnityEngine.Object.FindObjectOfType(typeof(InControlManager)) == null) {
						UnityEngine.Object.DontDestroyOnLoad(Instantiate(Resources.Load<GameObject>("Prefab/common/InControlManager")));
				}
		}

		// Use this for initialization
		void Start() {
				// Seeds the cache with the current cursor position; otherwise the first Update
				// would compare against the zero vector and report a movement that never happened.
				UpdateLastMousePosition();
		}

		// Update is called once per frame
		void Update() {
				Vector3 currentMousePosition = Input.mousePosition;

				// Any change re-arms the flag for 0.1 seconds, and the timer then counts down in
				// the same frame. At 60 fps (about 0.0167 s per frame) the flag holds for roughly
				// six frames after the last movement and clears on the first frame the timer is no
				// longer positive.
				if (currentMousePosition != _lastMousePosition) {
						_isMouseMoveNow = true;
						_mouseMoveFlagTimer = 0.1f;
				}

				_lastMousePosition = currentMousePosition;

				// 時間計測によってフラグをリセットする
				if (_mouseMoveFlagTimer > 0)
						_mouseMoveFlagTimer -= Time.deltaTime;
				else
						_isMouseMoveNow = false;
		}

		public bool GetKeyDown(KEY_TYPE keyType) {
				switch (keyType) {
						case KEY_TYPE.UP:
								// Keyboard and D-pad count on their press edge. The stick uses
								// WasDown, which is true when the value reaches 0.5 or more after
								// a last value of 0.5 or less, so a held stick does not repeat.
								// For example, LastValue 0.3 then Value 0.8 gives true, while 0.8
								// then 0.9 gives false.
								return Input.GetKeyDown(KeyCode.UpArrow) ||
								Input.GetKeyDown(KeyCode.W) ||
								InputManager.ActiveDevice.DPadUp.WasPressed ||
								InputManager.ActiveDevice.LeftStickUp.WasDown();
						case KEY_TYPE.RIGHT:
								return Input.GetKeyDown(KeyCode.RightArrow) ||
								Input.GetKeyDown(KeyCode.D) ||
								InputManager.ActiveDevice.DPadRight.WasPressed ||
								InputManager.ActiveDevice.LeftStickRight.WasDown();
						case KEY_TYPE.DOWN:
								return Input.GetKeyDown(KeyCode.DownArrow) ||
								Input.GetKeyDown(KeyCode.S) ||
								InputManager.ActiveDevice.DPadDown.WasPressed ||
								InputManager.ActiveDevice.LeftStickDown.WasDown();
						case KEY_TYPE.LEFT:
								return Input.GetKeyDown(KeyCode.LeftArrow) ||
								Input.GetKeyDown(KeyCode.A) ||
								InputManager.ActiveDevice.DPadLeft.WasPressed ||
								InputManager.ActiveDevice.LeftStickLeft.WasDown();
						case KEY_TYPE.DECIDE:
								return Input.GetKeyDown(KeyCode.Space) ||
								Input.GetKeyDown(KeyCode.Return) ||
								Input.GetKeyDown(KeyCode.Z) ||
								InputManager.ActiveDevice.Action1.WasPressed ||
								InputManager.ActiveDevice.Action3.WasPressed;
						case KEY_TYPE.CANCEL:
								return Input.GetKeyDown(KeyCode.Escape) ||
								Input.GetKeyDown(KeyCode.X) ||
								InputManager.ActiveDevice.Action2.WasPressed ||
								InputManager.ActiveDevice.Action4.WasPressed;
						case KEY_TYPE.START:
								// START also accepts the device's Options control and the middle
								// mouse button.
								return Input.GetKeyDown(KeyCode.O) ||
								Input.GetKeyDown(KeyCode.P) ||
								InputManager.ActiveDevice.Command.WasPressed ||
								InputManager.ActiveDevice.GetControl(InputControlType.Options).WasPressed ||
								Input.GetMouseButtonDown(2);
						default:
								return false;
				}
		}

		/// <summary>
		/// Held-state counterpart of GetKeyDown with the same bindings for each key, except that
		/// the stick uses its own IsPressed instead of the 0.5 crossing test.
		/// </summary>
		public bool GetKeyPressing(KEY_TYPE keyType) {
				switch (keyType) {
						case KEY_TYPE.UP:
								return Input.GetKey(KeyCode.UpArrow) ||
								Input.GetKey(KeyCode.W) ||
								InputManager.ActiveDevice.DPadUp.IsPressed ||
								InputManager.ActiveDevice.LeftStickUp.IsPressed;
						case KEY_TYPE.RIGHT:
								return Input.GetKey(KeyCode.RightArrow) ||
								Input.GetKey(KeyCode.D) ||
								InputManager.ActiveDevice.DPadRight.IsPressed ||
								InputManager.ActiveDevice.LeftStickRight.IsPressed;
						case KEY_TYPE.DOWN:
								return Input.GetKey(KeyCode.DownArrow) ||
								Input.GetKey(KeyCode.S) ||
								InputManager.ActiveDevice.DPadDown.IsPressed ||
								InputManager.ActiveDevice.LeftStickDown.IsPressed;
						case KEY_TYPE.LEFT:
								return Input.GetKey(KeyCode.LeftArrow) ||
								Input.GetKey(KeyCode.A) ||
								InputManager.ActiveDevice.DPadLeft.IsPressed ||
								InputManager.ActiveDevice.LeftStickLeft.IsPressed;
						case KEY_TYPE.DECIDE:
								return Input.GetKey(KeyCode.Space) ||
								Input.GetKey(KeyCode.Return) ||
								Input.GetKey(KeyCode.Z) ||
								InputManager.ActiveDevice.Action1.IsPressed ||
								InputManager.ActiveDevice.Action3.IsPressed;
						case KEY_TYPE.CANCEL:
								return Input.GetKey(KeyCode.Escape) ||
								Input.GetKey(KeyCode.X) ||
								InputManager.ActiveDevice.Action2.IsPressed ||
								InputManager.ActiveDevice.Action4.IsPressed;
						case KEY_TYPE.START:
								return Input.GetKey(KeyCode.O) ||
								Input.GetKey(KeyCode.P) ||
								InputManager.ActiveDevice.Command.IsPressed ||
								InputManager.ActiveDevice.GetControl(InputControlType.Options).IsPressed ||
								Input.GetMouseButton(2);
						default:
								return false;
				}
		}

		public Vector2 GetInputDirection() {
				Vector2 direction= new Vector2();
				// Digital directions add up to a vector that is then normalized, so Up plus Right
				// gives (1,1) and returns about (0.707, 0.707). Opposite keys cancel: Up plus Down
				// leaves y at 0.
				if( Input.GetKey(KeyCode.UpArrow) ||
					Input.GetKey(KeyCode.W) ||
					InputManager.ActiveDevice.DPadUp.IsPressed) {
										direction.y++;	
				}
				if( Input.GetKey(KeyCode.RightArrow) ||
					Input.GetKey(KeyCode.D) ||
					InputManager.ActiveDevice.DPadRight.IsPressed) {
										direction.x++;
				}
				if( Input.GetKey(KeyCode.DownArrow) ||
					Input.GetKey(KeyCode.S) ||
					InputManager.ActiveDevice.DPadDown.IsPressed) {
										direction.y--;	
				}
				if( Input.GetKey(KeyCode.LeftArrow) ||
					Input.GetKey(KeyCode.A) ||
					InputManager.ActiveDevice.DPadLeft.IsPressed) {
										direction.x--;	
				}

				// The raw left-stick pair is returned only when the digital inputs sum to zero,
				// and it is not normalized, so analog tilt keeps its magnitude.
				if( direction.magnitude > 0 ) {
					return direction.normalized;
				}

				return new Vector2(
					InputManager.ActiveDevice.LeftStickX,
					InputManager.ActiveDevice.LeftStickY);
		}

		private void UpdateLastMousePosition() {
				_lastMousePosition = Input.mousePosition;
		}

		public bool IsMouseMove() {
				return _isMouseMoveNow;
		}

		/// <summary>
		/// A left click counts as DECIDE only here; GetKeyDown ignores the mouse for DECIDE.
		/// </summary>
		public bool GetDecideKeyDownOrMouseLeftClick() {
				return GetKeyDown(KEY_TYPE.DECIDE) || Input.GetMouseButtonDown(0);
		}

		public bool GetFastForwardKeyPressing() {
				return Input.GetKey(KeyCode.R) ||
				Input.GetKey(KeyCode.RightShift) ||
				InputManager.ActiveDevice.RightBumper.IsPressed ||
				InputManager.ActiveDevice.RightTrigger.IsPressed;
		}

		/// <summary>
		/// GetStageSelectOptionKeyDown also reads right mouse button 1, so one right click
		/// satisfies both in the same frame.
		/// </summary>
		public bool GetSlowKeyDown() {
				return Input.GetKeyDown(KeyCode.E) ||
				Input.GetKeyDown(KeyCode.L) ||
				Input.GetKeyDown(KeyCode.LeftShift) ||
				InputManager.ActiveDevice.LeftBumper.WasPressed ||
				InputManager.ActiveDevice.LeftTrigger.WasPressed ||
				Input.GetMouseButtonDown(1);
		}

		public bool GetSlowKeyPressing() {
				return Input.GetKey(KeyCode.E) ||
				Input.GetKey(KeyCode.L) ||
				Input.GetKey(KeyCode.LeftShift) ||
				InputManager.ActiveDevice.LeftBumper.IsPressed ||
				InputManager.ActiveDevice.LeftTrigger.IsPressed||
				Input.GetMouseButton(1);
		}

		public bool GetStageSelectOptionKeyDown() {
				return GetKeyDown(KEY_TYPE.CANCEL) ||
				GetKeyDown(KEY_TYPE.START) ||
				Input.GetMouseButtonDown(1);
		}

		/// <summary>
		/// Uses the same bindings as GetFastForwardKeyPressing, so both report true together.
		/// </summary>
		public bool GetStorySkipKeyPressing() {
				return Input.GetKey(KeyCode.R) ||
				Input.GetKey(KeyCode.RightShift) ||
				InputManager.ActiveDevice.RightBumper.IsPressed ||
				InputManager.ActiveDevice.RightTrigger.IsPressed;
		}
}
