/*
 * One entry in the selection list: it shows a label, animates a cover image fill when highlighted,
 * and colors the text for selected, unselected and disabled states. Hover and click from its
 * MouseEventDetection are raised again as events that carry this button, so the panel can tell
 * which button was used. The disabled flag only dims the text; it blocks neither selection nor the
 * mouse events.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TitleSelectPanelButton : MonoBehaviour
{
    [SerializeField] public TMP_Text text;
    [SerializeField] public Image coverImage;
    [SerializeField] public Image bgImage;
    [SerializeField] public RectTransform selfRectTransform;
    [SerializeField] public MouseEventDetection mouseEventDetection;

    public event System.Action<TitleSelectPanelButton> OnSelectedByMouse;
    public event System.Action<TitleSelectPanelButton> OnClickedByMouse;

    private Tween _activeTween;
    private DOTweenTMPAnimator _tmproAnimator;
    private bool _isDisabled = false;

    private void Start()
    {
        if (_tmproAnimator == null)
        {
            _tmproAnimator = new DOTweenTMPAnimator(text);
        }

        // Without a detector the button still responds to keys; only its mouse events never fire.
        if (mouseEventDetection != null)
        {
            mouseEventDetection.OnHoverEnter += OnHoverEnter;
            mouseEventDetection.OnClicked += OnClicked;
        }
    }

    public void SetText(string buttonText)
    {
        text.text = buttonText;
    }

    /// <summary>
    /// One-way: nothing in this class clears the flag.
    /// </summary>
    public void SetDisabled()
    {
        _isDisabled = true;
    }

    public bool IsDisabled()
    {
        return _isDisabled;
    }

    private void OnDestroy()
    {
        // A fill still running stops with the button, so it no longer writes to its image.
        _activeTween?.Kill();
    }

    public void SetSelectedState(bool isSelected)
    {
        if (isSelected)
        {
            // Highlight cover grows from 0 to 0.7 fill over 0.25 s; a fill still running is killed first.
            _activeTween?.Kill();
            _activeTween = DOVirtual.Float(0f, 0.7f, 0.25f, (value) => { coverImage.fillAmount = value; }).SetEase(Ease.OutQuad);
        }
        else
        {
            // Deselecting kills only a tween that is still playing, then snaps the fill to 0; a
            // finished tween keeps its reference until the next select kills it.
            if (_activeTween != null && _activeTween.IsPlaying())
            {
                _activeTween.Kill();
                _activeTween = null;
            }
            coverImage.fillAmount = 0f;
        }

        // Selected text uses Define.COLOR_WHITE and unselected text a fixed color code.
        text.color = isSelected ? ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_WHITE) : ColorGetter.GetColorFromHTMLColorCode("#5D5152");

        if (_isDisabled)
        {
            // Disabled halves the alpha of whichever color was just chosen, so selected white
            // becomes half-transparent white.
            text.color = ColorGetter.GetAlphaChangedColor(text.color, 0.5f);
        }
    }

    private void OnHoverEnter()
    {
        OnSelectedByMouse?.Invoke(this);
    }
    private void OnClicked()
    {
        OnClickedByMouse?.Invoke(this);
    }
}
