/*
 * Shows a list of choice buttons built from a list of titles and lets the player move a cursor
 * with the up and down keys and confirm with the decide key. Show spawns the buttons, fades the
 * background in and only then enables key input. Confirming plays a sound, fades the background
 * out, passes the chosen index to the result callback and destroys the panel. A cursor index of -1
 * means nothing is selected yet, and decide is ignored in that state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class TitleSelectPanel : MonoBehaviour
{
    [SerializeField] public GameObject baseObj;
    [SerializeField] public Image bgImage;
    [SerializeField] public RectTransform buttonContainerRect;
    [SerializeField] public GameObject buttonPrefab;

    /// <summary>
    /// -1 means no button is selected; any other value is an index into
    /// _titleSelectPanelButtonList.
    /// </summary>
    private int _currentCursorIndex = -1;
    private List<TitleSelectPanelButton> _titleSelectPanelButtonList = new List<TitleSelectPanelButton>();

    /// <summary>
    /// False until Show's fade finishes, and false again once a choice is made or
    /// DisableButtonSelect runs, so Update ignores keys during transitions.
    /// </summary>
    bool _isKeyInputAvailable;

    Action<int> _resultCallback;

    private float _bgDefaultAlpha;

    private void Awake()
    {
        // Keeps the alpha set in the scene, so Show can fade back to it after zeroing it.
        _bgDefaultAlpha = bgImage.color.a;

        baseObj.SetActive(false);
    }

    private void Update()
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            //SE
            DecideResult(_currentCursorIndex);
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
        {
            // From no selection, up and down both land on the first button; up from 0 wraps to the
            // last, so with 3 buttons it goes to index 2.
            if (_currentCursorIndex == -1)
            {
                _currentCursorIndex = 0;
            }
            else
            {
                _currentCursorIndex--;
                if (_currentCursorIndex < 0)
                {
                    _currentCursorIndex = _titleSelectPanelButtonList.Count - 1;
                }
            }

            MoveCursor(_currentCursorIndex);
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
        {
            if (_currentCursorIndex == -1)
            {
                _currentCursorIndex = 0;
            }
            else
            {
                _currentCursorIndex++;
                // Down past the last button wraps to 0.
                if (_currentCursorIndex >= _titleSelectPanelButtonList.Count)
                {
                    _currentCursorIndex = 0;
                }
            }
            MoveCursor(_currentCursorIndex);
        }
    }

    public void Show(List<string> buttonTitleList, Action<int> resultCallback)
    {
        _isKeyInputAvailable = false;

        _resultCallback = resultCallback;

        //buttonContainerRect配下にInstantiate
        foreach (var buttonTitle in buttonTitleList)
        {
            // Buttons are appended in title order, so the index given to the callback matches the
            // position in buttonTitleList when the list starts empty.
            TitleSelectPanelButton button = Instantiate(buttonPrefab, buttonContainerRect).GetComponent<TitleSelectPanelButton>();

            button.SetText(buttonTitle);
            button.SetSelectedState(false);

            _titleSelectPanelButtonList.Add(button);
        }

        _currentCursorIndex = -1;
        // Marks every button unselected without the cursor sound.
        MoveCursor(_currentCursorIndex, true);

        bgImage.color = ColorGetter.GetAlphaChangedColor(bgImage.color, 0);

        baseObj.SetActive(true);
        buttonContainerRect.gameObject.SetActive(true);
        float duration = 0.1f;
        bgImage.DOFade(_bgDefaultAlpha, duration).OnComplete(() =>
        {
            _isKeyInputAvailable = true;
        });
    }

    private void DecideResult(int index)
    {
        if (index == -1)
        {
            return;
        }
        AudioManager.Instance.PlaySe("decide42");
        // Input stops before the fade, so a second decide press can't invoke the callback twice.
        _isKeyInputAvailable = false;

        Hide(() =>
        {
            _resultCallback?.Invoke(index);
        });
    }

    /// <summary>
    /// Hides the buttons at once, fades the background over 0.1 s, then runs the callback before
    /// destroying this component's GameObject.
    /// </summary>
    public void Hide(System.Action callback)
    {
        buttonContainerRect.gameObject.SetActive(false);

        float duration = 0.1f;
        bgImage.DOFade(0f, duration).OnComplete(() =>
        {
            callback();
            Destroy(this.gameObject);
        });
    }

    private void MoveCursor(int cursorIndex, bool isNoSound = false)
    {
        if (!isNoSound)
        {
            AudioManager.Instance.PlaySe("cursor8");
        }

        for (int i = 0; i < _titleSelectPanelButtonList.Count; i++)
        {
            //cursorIndex == -1なら、すべて未選択状態になる
            _titleSelectPanelButtonList[i].SetSelectedState(i == cursorIndex);
        }
    }

    /// <summary>
    /// Clears every highlight and stops key input, while leaving the panel visible.
    /// </summary>
    public void DisableButtonSelect()
    {
        _isKeyInputAvailable = false;
        foreach (var button in _titleSelectPanelButtonList)
        {
            button.SetSelectedState(false);
        }
    }

    /// <summary>
    /// Returns the panel's own list rather than a copy, so callers see and can change its buttons.
    /// </summary>
    public List<TitleSelectPanelButton> GetButtonList()
    {
        return _titleSelectPanelButtonList;
    }
}
