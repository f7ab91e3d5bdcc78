/*
 * Displays one letter in a UI text slot and forwards mouse hover and left clicks from a
 * MouseEventDetection as events that carry this instance. A blank letter, full-width or ASCII
 * space, is stored as empty text, which is what IsEmpty checks. Hover on an empty slot is not
 * forwarded, but clicks are.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LetterObj : MonoBehaviour
{
    public enum STATE
    {
        SELECTED,
        NOT_SELECTED
    }

    private STATE _state = STATE.NOT_SELECTED;
    
    public RectTransform selfRect;
    public Text letterText;
    public MouseEventDetection mouseEventDetection;

    public event System.Action<LetterObj> OnSelectedByMouse;
    public event System.Action<LetterObj> OnClickedByMouse;

    void Start()
    {
        // The detection component is optional; without it neither event ever fires.
        if (mouseEventDetection != null)
        {
            mouseEventDetection.OnHoverEnter += OnHoverEnter;
            mouseEventDetection.OnClicked += OnClicked;
        }
    }

    public void SetLetter(string letter)
    {
        // Full-width and half-width spaces both become empty text, which IsEmpty and OnHoverEnter
        // rely on.
        if (letter == "　" || letter == " ")
        {
            letterText.text = "";
        }
        else
        {
            letterText.text = letter;
        }
    }

    public bool IsEmpty()
    {
        return letterText.text == "";
    }
    
    public string GetLetter()
    {
        return letterText.text;
    }

    public void SetSelectedState(STATE newState)
    {
        if (_state == newState)
        {
            return;
        }

        // Only the stored state changes; nothing visual is updated here.
        _state = newState;
    }

    private void UpdateBgImage()
    {
        
    }

    public Vector3 GetPosition()
    {
        return selfRect.position;
    }

    private void OnHoverEnter()
    {
        // 何も入ってないときは処理をとおさない
        if (IsEmpty())
        {
            return;
        }

        OnSelectedByMouse?.Invoke(this);
    }

    private void OnClicked()
    {
        OnClickedByMouse?.Invoke(this);
    }
}
