/*
 * Turns EventSystem pointer callbacks on a UI element into plain C# events for hover enter, exit,
 * stay and left click. A hover starts only while InputWrapper reports mouse movement. While
 * hovering, Update raises the stay event only on frames when the mouse has moved.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseEventDetection : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private bool _isHovering = false;
    
    public event System.Action OnHoverEnter;
    public event System.Action OnHoverExit;
    public event System.Action OnHoverStay;

    public event System.Action OnClicked;

    void Update()
    {
        if (_isHovering && OnHoverStay != null)
        {
            // マウスの移動がなければハンドルしない
            if (Input.GetAxis("Mouse X") == 0 && Input.GetAxis("Mouse Y") == 0)
            {
                return;
            }
            
            OnHoverStay?.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // When InputWrapper reports no mouse movement, the entry is ignored and hovering stays
        // false.
        if (!InputWrapper.Instance.IsMouseMove())
        {
            return;
        }
        
        _isHovering = true;
        OnHoverEnter?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit is raised even if the matching enter was ignored.
        _isHovering = false;
        OnHoverExit?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks are forwarded; right and middle clicks are dropped.
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        OnClicked?.Invoke();
    }
}
