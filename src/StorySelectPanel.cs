/*
 * Builds a list of choice buttons from titles and moves one shared cursor through them by keyboard
 * (up, down, decide through InputWrapper) or by mouse hover and click. It reports the chosen index
 * through the callback after fading out and destroying the panel. Input is ignored until the
 * background fade-in completes, and again once a choice is decided. The cursor starts at -1,
 * meaning nothing is selected, and deciding in that state does nothing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StorySelectPanel : MonoBehaviour
{
    public GameObject baseObj = null;
    public Image bgImage = null;
    public RectTransform buttonContainerRect = null;
    public GameObject buttonPrefab = null;

    private bool _isKeyInputAvailable = false;
    private Action<int> _resultCallback = null;
    /// <summary>
    /// At -1, the first up or down press goes to index 0 rather than stepping.
    /// </summary>
    private int _currentCursorIndex = -1;
    private List<StorySelectPanelButton> _storySelectPanelButtonList = new List<StorySelectPanelButton>();
    /// <summary>
    /// The prefab's alpha is saved in Awake so Show can zero it and fade back to it.
    /// </summary>
    private float _bgDefaultAlpha = 0f;

    private void Awake()
    {
        _bgDefaultAlpha = bgImage.color.a;
        baseObj.SetActive(false);
    }

    private void Update()
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }

        // Decide is checked first and returns, so arrow presses in the same frame are ignored.
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            DecideResult(_currentCursorIndex);
            return;
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
        {
            if (_currentCursorIndex == -1)
            {
                _currentCursorIndex = 0;
            }
            else
            {
                // Movement wraps: up from 0 goes to the last button, and down from the last goes
                // back to 0.
                _currentCursorIndex--;
                if (_currentCursorIndex < 0)
                {
                    _currentCursorIndex = _storySelectPanelButtonList.Count - 1;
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
                if (_currentCursorIndex >= _storySelectPanelButtonList.Count)
                {
                    _currentCursorIndex = 0;
                }
            }
            MoveCursor(_currentCursorIndex);
        }
    }

    public void Show(List<string> buttonTitleList, Action<int> resultCallback)
    {
        // Input stays off until the 0.1 s fade completes. Each title becomes a button under
        // buttonContainerRect whose mouse events route into this panel.
        _isKeyInputAvailable = false;
        _resultCallback = resultCallback;

        foreach (string buttonTitle in buttonTitleList)
        {
            StorySelectPanelButton storySelectPanelButton = GameObject.Instantiate(this.buttonPrefab, buttonContainerRect).GetComponent<StorySelectPanelButton>();
            storySelectPanelButton.SetText(buttonTitle);
            storySelectPanelButton.SetSelectedState(false);
            storySelectPanelButton.OnSelectedByMouse += OnButtonSelectedByMouse;
            storySelectPanelButton.OnClickedByMouse += OnButtonClickedByMouse;

            _storySelectPanelButtonList.Add(storySelectPanelButton);
        }
        _currentCursorIndex = -1;
        // Resetting with sound off leaves every button deselected and quiet.
        MoveCursor(_currentCursorIndex, true);

        // Alpha is zeroed before activation so the background doesn't flash at full strength
        // before fading in.
        bgImage.color = ColorGetter.GetAlphaChangedColor(bgImage.color, 0f);
        baseObj.SetActive(true);
        buttonContainerRect.gameObject.SetActive(true);

        // フェードイン開始
        float tweenDuration = 0.1f;
        bgImage.DOFade(_bgDefaultAlpha, tweenDuration).OnComplete(()=>
        {
            _isKeyInputAvailable = true;
        });
    }

    private void OnButtonSelectedByMouse(StorySelectPanelButton storySelectPanelButton)
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }

        // Hovering the button already under the cursor returns early, so the cursor sound doesn't
        // repeat.
        if (_currentCursorIndex == _storySelectPanelButtonList.IndexOf(storySelectPanelButton))
        {
            // 既に選択状態の場合は何もしない
            return;
        }

        _currentCursorIndex = _storySelectPanelButtonList.IndexOf(storySelectPanelButton);
        MoveCursor(_currentCursorIndex);
    }

    private void OnButtonClickedByMouse(StorySelectPanelButton storySelectPanelButton)
    {
        if (!_isKeyInputAvailable)
        {
            return;
        }
        // A click on a button that isn't selected only selects it; the next click on it decides.
        if (_currentCursorIndex != _storySelectPanelButtonList.IndexOf(storySelectPanelButton))
        {
            OnButtonSelectedByMouse(storySelectPanelButton);
            return;
        }
        DecideResult(_currentCursorIndex);
    }

    private void DecideResult(int index)
    {
        if (index == -1)
        {
            return;
        }

        AudioManager.Instance.PlaySe("decide42");

        // Input is disabled before the fade, so a second decide during the fade cannot fire the
        // callback again.
        _isKeyInputAvailable = false;
        Hide(()=>
        {
            _resultCallback?.Invoke(index);
        });
    }

    /// <summary>
    /// Buttons vanish at once while the background fades out over 0.1 s. The callback then runs
    /// before Destroy.
    /// </summary>
    public void Hide(Action callback)
    {
        buttonContainerRect.gameObject.SetActive(false);
        float tweenDuration = 0.1f;
        bgImage.DOFade(0f, tweenDuration).OnComplete(()=>
        {
            callback();
            Destroy(gameObject);
        });
    }

    private void MoveCursor(int cursorIndex, bool isNoSound = false)
    {
        if (!isNoSound)
        {
            AudioManager.Instance.PlaySe("cursor8");
        }

        for (int i = 0; i < _storySelectPanelButtonList.Count; i++)
        {
            _storySelectPanelButtonList[i].SetSelectedState(i == cursorIndex);
        }
    }

    /// <summary>
    /// The cursor index is left as it is. Only Show turns input back on here.
    /// </summary>
    public void DisableButtonSelect()
    {
        _isKeyInputAvailable = false;
        foreach (StorySelectPanelButton storySelectPanelButton in _storySelectPanelButtonList)
        {
            storySelectPanelButton.SetSelectedState(false);
        }
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect the panel.
    /// </summary>
    public List<StorySelectPanelButton> GetButtonList()
    {
        return _storySelectPanelButtonList;
    }

    /// <summary>
    /// Stretches the container to its parent's rect size and places it at the parent's local
    /// origin.
    /// </summary>
    public void SetCenterMode()
    {
        RectTransform parentRect = buttonContainerRect.parent.GetComponent<RectTransform>();
        buttonContainerRect.sizeDelta = new Vector2(parentRect.rect.width, parentRect.rect.height);
        buttonContainerRect.localPosition = Vector3.zero;
    }
}
