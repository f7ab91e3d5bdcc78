/*
 * Drives one menu row that shows either plain text or, in select mode, a body text plus a value
 * between left and right arrows. Hover and click signals from the attached MouseEventDetection
 * components are raised again as events that pass the row itself, so one handler in the owner can
 * serve many rows. Selected rows are drawn in full white and unselected ones at half alpha.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ConfigMenu : MonoBehaviour
{

    public enum ARROW_DIR
    {
        RIGHT,
        LEFT
    }
    public Text text;
    public RectTransform selfRect;

    public MouseEventDetection mouseEventDetection;

    // mouse

    public event Action<ConfigMenu> OnSelectedByMouse;
    public event Action<ConfigMenu> OnClickedByMouse;
    public event Action<ConfigMenu, ARROW_DIR> OnArrowClickedByMouse;

    private bool _state;

    // 選択モード（左右選択ありのモード）
    public GameObject selectModeNode;
    private bool _isSelectMode;

    public Text selectModeBodyText;
    public Text selectModeValueText;

    public Image leftArrowImage;
    public Image rightArrowImage;

    public MouseEventDetection leftArrowMouseEventDetection;
    public MouseEventDetection rightArrowMouseEventDetection ;

    private bool _isInitialized;

    void Awake()
    {
        if (selectModeNode != null)
        {
            // Awake runs during Instantiate, before the creator can call SetSelectMode, so a later
            // SetSelectMode(true) turns this node back on.
            selectModeNode.SetActive(false);
        }
    }

    void Start()
    {
        // Subscriptions happen in Start, so hover and click signals raised before the first frame
        // are not forwarded.
        if (mouseEventDetection != null)
        {
            mouseEventDetection.OnHoverEnter += OnHoverEnterByMouse;
            mouseEventDetection.OnClicked += OnMenuClickedByMouse;
        }

        if (leftArrowMouseEventDetection != null)
        {
            leftArrowMouseEventDetection.OnClicked += OnLeftArrowClickedByMouse;
        }

        if (rightArrowMouseEventDetection != null)
        {
            rightArrowMouseEventDetection.OnClicked += OnRightArrowClickedByMouse;
        }
    }

    /// <summary>
    /// Call this before SetText, since SetText places the text according to this flag.
    /// </summary>
    public void SetSelectMode(bool state)
    {
        _isSelectMode = state;

        if (selectModeNode != null)
        {
            selectModeNode.SetActive(state);
        }
    }

    public void SetText(string textBody)
    {
        if (_isSelectMode)
        {
            // In select mode the plain text is emptied and the body goes to the select-mode text;
            // the layout is rebuilt at once so the node's size matches the new text in the same
            // frame.
            text.text = "";
            selectModeBodyText.text = textBody;

            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(selectModeNode.GetComponent<RectTransform>());

            return;
        }

        text.text = textBody;
    }

    public void SetSelectedStatus(bool state)
    {
        // The first call always applies colors because _isInitialized starts false; after that, a
        // repeated state returns early.
        if (_isInitialized && state == _state)
        {
            return;
        }
        _isInitialized = true;
        _state = state;

        Color nextColor = ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_WHITE);

        // 色の調整
        if (!state)
        {
            // Unselected rows keep white but with alpha 0.5.
            nextColor = ColorGetter.GetAlphaChangedColor(nextColor, 0.5f);
        }

        text.color = nextColor;

        if (selectModeBodyText != null)
        {
            selectModeBodyText.color = nextColor;
        }

        if (selectModeValueText!=null)
        {
            selectModeValueText.color = nextColor;
        }

        // Arrow colors, like arrow visibility in SetArrowActive, change only when both arrow
        // images are assigned.
        if (leftArrowImage!=null && rightArrowImage!=null)
        {
            leftArrowImage.color = nextColor;
            rightArrowImage.color = nextColor;
        }
    }

    public void SetSelectValueText(string body)
    {
        if (selectModeValueText!=null)
        {
            selectModeValueText.text = body;
        }
    }

    public void SetArrowActive(bool left, bool right)
    {
        if (leftArrowImage!=null && rightArrowImage!=null)
        {
            leftArrowImage.gameObject.SetActive(left);
            rightArrowImage.gameObject.SetActive(right);
        }
    }

    private void OnHoverEnterByMouse()
    {
        OnSelectedByMouse?.Invoke(this);
    }

    private void OnMenuClickedByMouse()
    {
        OnClickedByMouse?.Invoke(this);
    }

    private void OnLeftArrowClickedByMouse()
    {
        OnArrowClickedByMouse?.Invoke(this, ARROW_DIR.LEFT);
    }

    private void OnRightArrowClickedByMouse()
    {
        OnArrowClickedByMouse?.Invoke(this, ARROW_DIR.RIGHT);
    }
}
