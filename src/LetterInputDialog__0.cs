using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;

/// <summary>
/// Name-entry dialog. The player types into a runtime InputField drawn through nameText. The decide
/// button or Enter submits the name only when it passes IsValidChineseName.
/// </summary>
public class LetterInputDialog__0 : MonoBehaviour
{
    public List<Text> spButtonTextList = new List<Text>();
    public List<RectTransform> spButtonRectList = new List<RectTransform>();
    public List<MouseEventDetection> spButtonMouseEventDetectionList = new List<MouseEventDetection>();
    public List<GameObject> hideObjectList = new List<GameObject>();

    public LetterInputOverlayDialog letterInputOverlayDialog;
    public LetterInputSpecialAnimation letterInputSpecialAnimation;
    public MouseEventDetection bgImageMouseEventDetection;
    public RectTransform nameBaseRect;
    public Text nameText;
    InputField nameInputField;
    public Text lenText;
    public GridLayoutGroup gridLayoutGroup;
	public RectTransform letterObjParentRect;
    public GameObject letterObjPrefab;
    public RectTransform cursorRect;
	public RectTransform deleteButtonRect;
	public MouseEventDetection deleteButtonMouseEventDetection;
	public RectTransform decideButtonRect;
    public MouseEventDetection decideButtonMouseEventDetection;

    private int _maxColumns;
    private int _maxRows;

    List<LetterObj> _letterObjList = new List<LetterObj>();

    List<RectTransform> _activeSpButtonRectList = new List<RectTransform>();

    int _maxLetterLen = 8;
    RectTransform _currentSpButtonRect;
    Action<string> _callback;
    bool _isButtonAvailable = false;

    STATE _state = STATE.NONE;

    LETTER_TYPE _letterType = LETTER_TYPE.JA_HIRAGANA;
    
    public enum LETTER_TYPE
    {
        JA_HIRAGANA = 0,
        JA_KATAKANA,
    }

    public enum STATE
    {
        NONE = 0,
        LETTER_SELECT,
        OVERLAY_DIALOG_WAIT,
        ANIMATOION_WAIT
    }

    /// <summary>
    /// Never decremented, so each new dialog sorts above earlier ones: the first gets order 101,
    /// the second 102.
    /// </summary>
    static int dialogCount = 0;
    static string prefabPath = "Prefab/ui/LetterInputDialog";
    public static LetterInputDialog__0 CreateInstance()
    {
        var prefab = Resources.Load(prefabPath) as GameObject;
        return Instantiate(prefab).GetComponent<LetterInputDialog__0>();
    }

    void Awake()
    {
        var canvas = GetComponent<Canvas>();
        // Uses the first camera tagged "UICamera" in the main camera's URP stack. If none exists,
        // worldCamera stays unchanged.
        foreach (Camera camera in UnityEngine.Rendering.Universal.CameraExtensions.GetUniversalAdditionalCameraData(Camera.main).cameraStack)
        {
            if (camera.tag == "UICamera")
            {
                canvas.worldCamera = camera;
                break;
            }
        }
        canvas.sortingLayerName = "ui_dialog";
        dialogCount++;
        canvas.sortingOrder = 100 + dialogCount;
        ResetNameText();

        // The field's textComponent is nameText. Typed text therefore lands in nameText.text,
        // which the length display and validation read.
        GameObject InputFieldObject = DefaultControls.CreateInputField(new DefaultControls.Resources());
        InputFieldObject.transform.SetParent(nameText.transform, false);
        InputField inputField = InputFieldObject.GetComponent<InputField>();
        inputField.text = "";
        // Kept equal to _maxLetterLen so typing cannot exceed the length that IsValidChineseName
        // accepts.
        inputField.characterLimit = _maxLetterLen;
        // Transparent background, so only nameText shows.
        inputField.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        RectTransform inputFieldRect = InputFieldObject.GetComponent<RectTransform>();
        RectTransform nameTextRect = nameText.GetComponent<RectTransform>();
        inputFieldRect.sizeDelta = new Vector2(nameTextRect.sizeDelta.x, nameTextRect.sizeDelta.y * 3);
        inputFieldRect.anchoredPosition = nameTextRect.anchoredPosition;
        inputFieldRect.anchorMin = nameTextRect.anchorMin;
        inputFieldRect.anchorMax = nameTextRect.anchorMax;
        inputField.textComponent = nameText;
        nameInputField = inputField;
        LetNameInputFieldGetFocus();

        nameInputField.onSubmit.AddListener(OnEnterKeyHit);

        // Prefab children unused by typed entry are removed. Paths that are absent are ignored.
        TryRemoveChildGameObject(canvas, "base_Image/leftSpButtonParent");
        TryRemoveChildGameObject(canvas, "base_Image/rightSpButtonParent/deleteButtonObj");
        TryRemoveChildGameObject(canvas, "base_Image/cursor");

        GameObject descriptionTextObject = new GameObject("descriptionTextObject");
        descriptionTextObject.transform.SetParent(canvas.transform.Find("base_Image/name_base"), false);
        var descriptionText = descriptionTextObject.AddComponent<Text>();
        // The limit is interpolated so the shown rule always matches _maxLetterLen.
        descriptionText.text = $"请在上方输入框中输入你的姓名。\r\n\r\n要求：\r\n• 仅包含汉字\r\n• 不可包含空格、下划线、英文等字符\r\n• 长度不可超过{_maxLetterLen}\r\n\r\n输入完成后，按下确定键。";
        descriptionText.font = nameText.font;
        descriptionText.color = Color.black;
        descriptionText.fontSize = nameText.fontSize;
        descriptionText.fontSize = 36;
        var rt = descriptionText.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(640, 640);
        rt.anchoredPosition = new Vector2(32, -410);
    }

    private void TryRemoveChildGameObject(Component root, string path)
    {
        Transform child = root.transform.Find(path);
        if (child != null)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The field is enabled only in LETTER_SELECT, so typing and Enter are blocked while an overlay
    /// or animation runs.
    /// </summary>
    void Update()
    {
        // Refreshed every frame because typing changes nameText without calling UpdateLenText.
        UpdateLenText();
        if(_state == STATE.LETTER_SELECT)
        {
            nameInputField.enabled = true;
        }
        else
        {
            nameInputField.enabled = false;
        }
    }

    public void Show(LETTER_TYPE letterType, Action<string> callback)
    {
        _callback = callback;
        InitSpButton();
        bgImageMouseEventDetection.OnClicked += OnBgImageClickedByMouse;
        // State stays NONE for 0.1 s after Show, and every input handler returns early until then.
        InstantTimer.Instance.Wait(0.1f, () => _state = STATE.LETTER_SELECT);
    }

    public void Hide()
    {
        Destroy(gameObject);
    }

    private void InitSpButton()
    {
        spButtonTextList[0].text = "かな";
        spButtonTextList[1].text = "カナ";
        _activeSpButtonRectList.Add(spButtonRectList[0]);
        _activeSpButtonRectList.Add(spButtonRectList[1]);
        RegistSpButtonMouseEvent();
    }

    public void SetState(STATE state)
    {
        _state = state;
    }

    /// <summary>
    /// Nothing in this class returns the state to LETTER_SELECT after an overlay or animation.
    /// Callers must use SetState.
    /// </summary>
    public void ShowConfirmDialog(string bodyText, Action<bool> confirmCallback)
    {
        _state = STATE.OVERLAY_DIALOG_WAIT;
        letterInputOverlayDialog.ShowYesNoDialog(bodyText, confirmCallback);
    }

    public void ShowAlertDialog(string bodyText, Action callback)
    {
        _state = STATE.OVERLAY_DIALOG_WAIT;
        letterInputOverlayDialog.ShowSimpleDialog(bodyText, callback);
    }

    public void ShowSpecialAnimation(UnityEngine.Rendering.Volume glitchVolume, Action callback)
    {
        _state = STATE.ANIMATOION_WAIT;
        letterInputSpecialAnimation.PlayAnimation(glitchVolume, callback);
    }

    public void ShowSpecialAnimationForEnding1(System.Action callback)
    {
        _state = STATE.ANIMATOION_WAIT;
        foreach(var obj in hideObjectList)
        {
            obj.SetActive(false);
        }
        letterInputSpecialAnimation.PlayAnimationForEnding1(callback);
    }

    public void ShowSmileAnimationForEnding1(System.Action callback)
    {
        _state = STATE.ANIMATOION_WAIT;
        letterInputSpecialAnimation.PlaySmileAnimationForEnding1(callback);
    }

    private void OnBgImageClickedByMouse()
    {
        if (_state != STATE.LETTER_SELECT) return;
        ExecLetterSelectDecide();
    }

    /// <summary>
    /// Acts only when a special button is current. Only the decide button is ever registered.
    /// </summary>
    private void ExecLetterSelectDecide()
    {
        AudioManager.Instance.PlaySe("decide42", 1.0f);
        if (_currentSpButtonRect != null)
        {
            ExecSpButton();
            return;
        }
    }

    private void UpdateLenText()
    {
        lenText.text = nameText.text.Length.ToString() + "/" + _maxLetterLen.ToString();
    }

    public void ResetNameText()
    {
        nameText.text = "";
        UpdateLenText();
    }

    /// <summary>
    /// Picks whichever of the active special buttons, delete and decide is closest to the cursor.
    /// On a tie, the earlier candidate wins.
    /// </summary>
    RectTransform GetNearestSpButtonRect()
    {
        RectTransform rect = null;
        float minDist = float.MaxValue;
        foreach(var spButtonRect in _activeSpButtonRectList)
        {
            var dist = Vector2.Distance(spButtonRect.position, cursorRect.position);
            if(dist < minDist)
            {
                minDist = dist;
                rect = spButtonRect;
            }
        }
        var deleteButtonDist = Vector2.Distance(deleteButtonRect.position, cursorRect.position);
        if(deleteButtonDist < minDist)
        {
            minDist = deleteButtonDist;
            rect = deleteButtonRect;
        }
        var acceptButtonDist = Vector2.Distance(decideButtonRect.position, cursorRect.position);
        if(acceptButtonDist < minDist)
        {
            minDist = acceptButtonDist;
            rect = decideButtonRect;
        }
        return rect;
    }

    /// <summary>
    /// A valid name goes to the callback, which may be null. An invalid one shakes the name box and
    /// refocuses the field for retyping.
    /// </summary>
    private void ExecDecideName()
    {
        if (IsValidChineseName(nameText.text))
        {
            _callback?.Invoke(nameText.text);
        }
        else
        {
            PlayNameBaseNgAnimation();
            LetNameInputFieldGetFocus();
        }
    }

    /// <summary>
    /// Name rules: non-empty, at most _maxLetterLen UTF-16 chars, and every char accepted by
    /// IsHanzi.
    /// </summary>
    private bool IsValidChineseName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        if (name.Length > _maxLetterLen)
        {
            return false;
        }

        foreach (char ch in name)
        {
            if (!hyjiacan.py4n.PinyinUtil.IsHanzi(ch))
            {
                return false;
            }
        }

        return true;
    }

    private void LetNameInputFieldGetFocus()
    {
        // Selecting alone does not activate the caret. The synthetic click does, so keys go
        // straight into the field.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(nameInputField.gameObject, null);
        nameInputField.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
    }

    private void OnEnterKeyHit(string str)
    {
        if(_state == STATE.LETTER_SELECT)
        {
            AudioManager.Instance.PlaySe("decide42", 1.0f);
            ExecDecideName();
        }
    }

    private void ExecSpButton()
    {
        if (_currentSpButtonRect == decideButtonRect)
        {
            ExecDecideName();
        }
    }

    private void ExecDeleteLastLetter()
    {
        if (nameInputField.text == "") return;
        nameInputField.text = nameInputField.text.Remove(nameInputField.text.Length - 1);
        UpdateLenText();
    }

    private void RegistSpButtonMouseEvent()
    {
        decideButtonMouseEventDetection.OnHoverEnter += () => OnSpButtonSelectedByMouse(decideButtonRect);
        decideButtonMouseEventDetection.OnClicked += () => OnSpButtonClickedByMouse(decideButtonRect);
    }

    private void OnSpButtonSelectedByMouse(RectTransform targetRect)
    {
        if (_state != STATE.LETTER_SELECT) return;
        if (_currentSpButtonRect == targetRect) return;
        _currentSpButtonRect = targetRect;
        AudioManager.Instance.PlaySe("cursor8", 1.0f);
    }

    /// <summary>
    /// A click on a button that is not current only selects it, and a second click executes it.
    /// After a hover has selected the button, one click executes.
    /// </summary>
    private void OnSpButtonClickedByMouse(RectTransform targetRect)
    {
        if (_state != STATE.LETTER_SELECT) return;
        if(_currentSpButtonRect != targetRect)
        {
            OnSpButtonSelectedByMouse(targetRect);
            return;
        }
        AudioManager.Instance.PlaySe("decide42", 1.0f);
        ExecSpButton();
    }

    private void PlayNameBaseNgAnimation()
    {
        // Relative shake of +10, -20, +10 px over 0.15 s, ending where it started.
        var moveDist = Vector2.right * 10f;
        AudioManager.Instance.PlaySe("beap_cant", 1.0f);
        DOTween.Sequence()
            .Append(nameBaseRect.DOLocalMove(moveDist, 0.05f).SetRelative(true))
            .Append(nameBaseRect.DOLocalMove(-moveDist * 2, 0.05f).SetRelative(true))
            .Append(nameBaseRect.DOLocalMove(moveDist, 0.05f).SetRelative(true));
    }
}
