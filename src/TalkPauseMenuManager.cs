/*
 * Shows a pause overlay with a dimmed background and a button list. Up and down keys move a cursor
 * between the buttons, and the choice is reported as RESTART, BACK_TO_MAP or CANCEL through the
 * callback given to Show. Key input is off while an animation runs: during the background fade-in,
 * during a cursor slide, and after a choice. Cancel fades the overlay out before calling back; the
 * other results call back at once and leave the overlay shown.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TalkPauseMenuManager : MonoBehaviour
{
    private static TalkPauseMenuManager _instance;

    public static TalkPauseMenuManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // If no instance exists yet, a new object is created with this component and kept
                // across scene loads.
                _instance = new GameObject(nameof(TalkPauseMenuManager)).AddComponent<TalkPauseMenuManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    public GameObject baseObj;

    public Image bgImage; //ちょっと暗くして背景を見えにくくする

    /// <summary>
    /// 再開、戻る、カーソルの増減はボタンだけでほぼ完結できる
    /// </summary>
    public GameObject buttonContainer;

    public List<RectTransform> buttonRectList;

    public RectTransform cursolRect; //再開、戻るのカーソル

    private bool _isKeyInputAvailable;
    private int _currentCursorIndex;
    private Action<RESULT> _resultCallback;
    private float _bgDefaultAlpha;

    public enum RESULT
    {
        RESTART,
        BACK_TO_MAP,
        CANCEL,
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        // The prefab's background alpha is stored as the target of every fade-in before the
        // overlay is hidden.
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
            ExecPauseMenuResult(GetCurrentIndexResult());
        }
        else if ((InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.CANCEL) ||
                  InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.START)))
        {
            ExecPauseMenuResult(RESULT.CANCEL);
        }
        else
        {
            // Up and Down are checked separately, so both can act in the same frame. The index
            // wraps past either end.
            if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
            {
                _currentCursorIndex--;
                if (_currentCursorIndex < 0)
                {
                    _currentCursorIndex = buttonRectList.Count - 1;
                }

                MoveCursor(_currentCursorIndex);
            }

            if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
            {
                _currentCursorIndex++;
                if (_currentCursorIndex >= buttonRectList.Count)
                {
                    _currentCursorIndex = 0;
                }

                MoveCursor(_currentCursorIndex);
            }
        }
    }

    public void Show(Action<RESULT> resultCallback)
    {
        _isKeyInputAvailable = false;

        //値をセット
        _resultCallback = resultCallback;

        _currentCursorIndex = 0;
        // Places the cursor instantly; input waits for the background fade below.
        MoveCursor(_currentCursorIndex, true);

        // The background starts fully transparent and fades to the stored alpha over 0.1s; keys
        // are accepted only after that.
        bgImage.color = ColorGetter.GetAlphaChangedColor(bgImage.color, 0);

        baseObj.SetActive(true);

        //表示直後はカーソルが移動することもあるので、表示直後もある程度キー操作できないように
        buttonContainer.SetActive(true);

        float bgAppendAnimationTimeSec = 0.10f;

        bgImage.DOFade(_bgDefaultAlpha, bgAppendAnimationTimeSec)
            .OnComplete(() => { _isKeyInputAvailable = true; });
    }

    /// <summary>
    /// ポーズメニューの選択結果を実行する
    /// </summary>
    /// <param name="result"></param>
    private void ExecPauseMenuResult(RESULT result)
    {
        _isKeyInputAvailable = false;

        //そのまま消さずにアニメーションしてから元の処理にもどってあげる
        if (result == RESULT.CANCEL)
        {
            // The button list vanishes at once and the background fades over 0.1s. The overlay is
            // then deactivated, and only after that does the callback get CANCEL.
            Hide(() =>
            {
                if (_resultCallback != null)
                {
                    _resultCallback(result);
                }
            });
        }
        //しーんいどう
        else if (_resultCallback != null)
        {
            _resultCallback(result);
        }
    }

    private void Hide(Action callback)
    {
        buttonContainer.SetActive(false);
        float bgAppendAnimationTimeSec = 0.10f;

        bgImage.DOFade(0, bgAppendAnimationTimeSec).OnComplete(() =>
        {
            baseObj.SetActive(false);
            callback();
        });
    }

    /// <summary>
    /// カーソルを移動させる
    /// </summary>
    /// <param name="cursorIndex"></param>
    /// <param name="isNoTime"></param>
    private void MoveCursor(int cursorIndex, bool isNoTime = false)
    {
        // Input is off during the slide and comes back in the OnComplete below.
        _isKeyInputAvailable = false;

        float animationTime = isNoTime ? 0f : 0.15f;

        //移動中は下から登場し、移動が終わったら定位置にある
        {
            //ワープみたいにメニューへとカーソルを移動させる
            cursolRect.DOMove(buttonRectList[cursorIndex].position, 0f);

            //スライドしてきたみたいに横へ移動する
            cursolRect.DOScaleX(0.5f, 0f);
            cursolRect.DOScaleY(0.7f, 0f);

            // Read before the instant fade to zero, so the fade-in returns the image to this
            // alpha.
            var defaultColor = cursolRect.GetComponent<Image>().color;
            cursolRect.GetComponent<Image>().DOFade(0, 0f);

            // Over 0.15s the cursor fades in and grows from 0.5 by 0.7 to full size with OutBack,
            // which overshoots slightly before settling.
            cursolRect.GetComponent<Image>().DOFade(defaultColor.a, animationTime);
            // An instant placement (on Show) leaves input to the background fade.
            cursolRect.DOScale(1f, animationTime).SetEase(Ease.OutBack).OnComplete(() => { if (!isNoTime) _isKeyInputAvailable = true; });
        }
    }

    private RESULT GetCurrentIndexResult()
    {
        // The cursor index is cast to RESULT by value: 0 is RESTART, 1 BACK_TO_MAP and 2 CANCEL,
        // so buttonRectList must follow that order.
        return (RESULT)Enum.ToObject(typeof(RESULT), _currentCursorIndex);
    }
}
