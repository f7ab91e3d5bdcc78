/*
 * Displays one toggleable word entry: SetState colors its text and toggle image, and hover or
 * click events from an assigned mouse detector are raised again as OnSelectedByMouse and
 * OnClickedByMouse, passing this entry along so one listener can serve many entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConfigMosaicMenu : MonoBehaviour
{
    public Text text;
    public RectTransform selfRect;
    public Image toggleImage;

    public MouseEventDetection mouseEventDetection;

    public event Action<ConfigMosaicMenu> OnSelectedByMouse = null;
    public event Action<ConfigMosaicMenu> OnClickedByMouse = null;

    private bool _state = false;


    // Start is called before the first frame update
    void Start()
    {
        // Without a detector the entry never raises its mouse events, and the events are hooked up
        // only here in Start, so a detector assigned later is not hooked up.
        if (mouseEventDetection != null)
        {
            mouseEventDetection.OnHoverEnter += OnMouseOn;
            mouseEventDetection.OnClicked += OnMouseClick;
        }
    }

    public void SetText(string textBody)
    {
        this.text.text = textBody;
    }

    public void SetState(bool state)
    {
        _state = state;
        Color col = ColorGetter.GetColorFromHTMLColorCode(state ? Define.COLOR_NORMAL_HIT_RED : Define.COLOR_WHITE);
        text.color = col;
        // The off state halves only the toggle image's alpha; the text keeps full opacity.
        if (!_state)
        {
            col = ColorGetter.GetAlphaChangedColor(col, 0.5f);
        }
        toggleImage.color = col;

    }

    public string GetWord()
    {
        return this.text.text;
    }

    public bool GetState()
    {
        return _state;
    }


    private void OnMouseOn()
    {
        OnSelectedByMouse?.Invoke(this);
    }

    private void OnMouseClick()
    {
        OnClickedByMouse?.Invoke(this);
    }


}
