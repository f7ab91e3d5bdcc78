/*
 * A dialog button that shows selection by filling its cover image from 0 to 1 with an OutQuad
 * tween and by switching its text colour. Deselecting stops a running fill and empties the image.
 * Mouse hover and click from mouseEventDetection are forwarded as events that carry this button,
 * so the owning dialog decides which button is selected.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogButton : MonoBehaviour {
    public Text text;
    public Image coverImage;
    public MouseEventDetection mouseEventDetection;

    public event Action<DialogButton> OnSelectedByMouse;
    public event Action<DialogButton> OnClickedByMouse;

    private Tween _activeTween;
    private bool _isBroken = false;

    private void Start() {
        // Without a detector the button changes only through SetSelectedState calls.
        if (mouseEventDetection != null) {
            mouseEventDetection.OnHoverEnter += OnHover;
            mouseEventDetection.OnClicked += OnClicked;
        }
    }

    public void SetText(string buttonText) {
        text.text = buttonText;
    }
    
    private void OnDestroy() {
        // A fill still running stops with the button, so it no longer writes to its image.
        _activeTween?.Kill();
    }

    public void SetSelectedState( bool isSelected, float duration = 0.25f ) {

        if( isSelected ){
            // A fill still running from an earlier select is killed, so only one fills the image.
            _activeTween?.Kill();
            _activeTween = DOVirtual.Float(0, 1, duration, (value) => {
                coverImage.fillAmount = value;
            }).SetEase(Ease.OutQuad);
        }
        else{
            // Only a fill that is still playing is stopped; a finished one stays referenced until
            // the next select replaces it.
            if( _activeTween != null && _activeTween.IsPlaying() ){
                _activeTween.Kill();
                _activeTween = null;
            }
            coverImage.fillAmount = 0f;
        }
        text.color = isSelected
            ? ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_WHITE)
            : ColorGetter.GetColorFromHTMLColorCode("#5D5152");
    }

    private void OnHover() {
        OnSelectedByMouse?.Invoke(this);
    }
    
    private void OnClicked() {
        OnClickedByMouse?.Invoke(this);
    }
}
