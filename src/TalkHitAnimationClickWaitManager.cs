/*
 * Waits, frame by frame, for the decide key or a left click, then runs a callback. An optional
 * indicator object is shown during the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TalkHitAnimationClickWaitManager : MonoBehaviour {
    /// <summary>
    /// Lazily looks up the scene object named TalkHitAnimationClickWaitManager when no instance has
    /// registered in Awake yet.
    /// </summary>
    public static TalkHitAnimationClickWaitManager Instance {
        get {
            if (_instance == null) {
                _instance = GameObject.Find("TalkHitAnimationClickWaitManager").GetComponent<TalkHitAnimationClickWaitManager>();
            }
            return _instance;
        }
    }
    private static TalkHitAnimationClickWaitManager _instance;

    public GameObject clickWaitObj;
    
    private void Awake() {
        if (_instance == null) {
            _instance = this;
        }

        if(clickWaitObj != null) {
            clickWaitObj.SetActive(false);
        }
    }
    
    public void WaitEnterKeyIfNeeded(System.Action callback) {
        StartCoroutine(WaitEnterKey(callback));
    }

    private IEnumerator WaitEnterKey(System.Action callback) {
        if(clickWaitObj != null) {
            clickWaitObj.SetActive(true);
        }

        // Input counts only after one unpaused frame has passed, so a press in the frame the wait
        // starts is ignored. Each paused frame resets this counter.
        int skipFrame = 0;
        while(true) {
            if (TalkModeCommonManager.Instance.IsManagerPauseState()) {
                skipFrame = 0;
            }
            else {
                if(skipFrame >= 1) {
                    if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick()) {
                        break;
                    }
                }
                else {
                    ++skipFrame;
                }
            }
            yield return null;
        }
        
        if(clickWaitObj != null) {
            clickWaitObj.SetActive(false);
        }
        // The indicator is hidden before the callback runs.
        callback.Invoke();
    }

    public void IsClickWaiting() {
        
    }
}
