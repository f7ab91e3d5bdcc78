/*
 * Builds a one-message dialog from a prefab in Resources, scales it in with a uTweenScale, and
 * waits for the decide key or a left click. That press runs the stored callback and, when
 * isAutoHide is set, destroys the dialog. SimpleShowMulti chains dialogs so that each string shows
 * after the previous dialog closes. Awake puts the canvas on the UI camera from the main camera's
 * stack and sorts it above earlier dialogs.
 */
using System;
using System.Collections.Generic;
using TMPro;
using uTools;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class DefaultDialog : MonoBehaviour{
	/// <summary>
	/// Only incremented, so each new dialog sorts above all earlier ones: the third dialog gets
	/// order 103.
	/// </summary>
	private static int dialogCount = 0;
	private static string prefabPath = "Prefab/ui/DefaultDialog";
	public bool isAutoHide = true;
	public TMP_Text bodyText;
	public uTweenScale utScale;

	private Action buttonClickCallback;
	protected bool _isButtonAvailable = false;

	//---------------------------------------------------
	public static DefaultDialog CreateInstance(){
		GameObject obj = ((GameObject)Instantiate(Resources.Load(prefabPath)));
		return obj.GetComponent<DefaultDialog>();
	}

	static public void SimpleShow( string body, Action callback=null ){
		DefaultDialog dialog = CreateInstance();
		dialog.SetData(body);
		dialog.Show(callback);
	}

	static public void SimpleShowMulti( List<string> bodies, Action callback=null ){
		if( bodies.Count == 0 ){
			if( callback != null ){
				callback();
			}
			return;
		}

		string body = bodies[0];
		// This removes from the caller's own list, which shrinks by one as each dialog opens; an
		// empty list runs the callback at once.
		bodies.RemoveAt(0);

		SimpleShow(
			body,
			() => {
				SimpleShowMulti(bodies,callback);
			}
		);
	}
	//---------------------------------------------
	protected void Awake() {
		Canvas canvas = GetComponent<Canvas>();

		//カメラを探す
		foreach( Camera camera in CameraExtensions.GetUniversalAdditionalCameraData(Camera.main).cameraStack ){
			if( camera.tag == "UICamera"){
				canvas.worldCamera = camera;
				break;
			}
		}

		canvas.sortingLayerName = "ui_dialog";
		dialogCount++;
		canvas.sortingOrder = 100 + dialogCount;
	}

	protected void Update(){
		if( _isButtonAvailable ){
			if( InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick() ){
				// Cleared before the callback so one press closes the dialog only once.
				_isButtonAvailable=false;
				OnButtonClick();
			}
		}
	}

	public void SetData(string body) {
		bodyText.text = body;
		if( body == "" && bodyText != null ){
			bodyText.gameObject.SetActive(false);
		}
	}

	public void Show( Action callback=null ) {
		utScale.Play(PlayDirection.Forward);
		buttonClickCallback = callback;
		_isButtonAvailable = true;
	}

	public void OnButtonClick() {
		if( buttonClickCallback != null ){
			buttonClickCallback();
		}
		if( isAutoHide ){
			Hide();
		}
	}

	public void Hide() {
		Destroy(this.gameObject);
	}
}
