/*
 * Drives a cursor that starts behind a wall. Before the wall breaks, the cursor crawls at 1/100
 * speed. Once it moves inside a margin of the ±800 by ±450 area, it breaks the wall with a sound,
 * a flash and a callback that fires once. After that it moves at full speed, jumps to the mouse
 * whenever the mouse moves, and is clamped inside the area. Update does nothing unless the cursor
 * is both shown and movable, and Start hides the object until SetShowStatus(true).
 */
using UnityEngine;
using DG.Tweening;

public class InnerWorldTalkCursorObjSpecial : MonoBehaviour
{
    private static InnerWorldTalkCursorObjSpecial _instance;
    public static InnerWorldTalkCursorObjSpecial Instance
    {
        get
        {
            if (_instance == null)
            {
                // Finds the scene object by name when Instance is read before Awake has run.
                _instance = GameObject.Find("InnerWorldTalkCursorObjSpecial").GetComponent<InnerWorldTalkCursorObjSpecial>();
            }
            return _instance;
        }
    }

    public Canvas canvas;
    public RectTransform canvasRect;
    public RectTransform cursorObjRect;
    public DOTweenAnimation selfRotateAnimation;

    private System.Action _wallBreakCallback;

    private bool _isShow = false;
    private bool _isCanMove = false;
    private bool _isBrokeWall = false;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }
    void Start()
    {
        this.gameObject.SetActive(false);
    }
    public void SetShowStatus(bool status)
    {
        _isShow = status;
        this.gameObject.SetActive(status);
    }

    public void SetIsCanMoveStatus(bool status)
    {
        _isCanMove = status;
        if (_isCanMove)
        {
            // The rotation animation plays only while the cursor may move.
            selfRotateAnimation.DOPlay();
        }
        else
        {
            selfRotateAnimation.DOPause();
        }
    }

    public void SetCallbackOnBreakWall(System.Action callback)
    {
        _wallBreakCallback = callback;
    }

    private float moveSpeed = 900f;

    void Update()
    {
        if (!_isShow) { return; }
        if (!_isCanMove) { return; }

        if (_isBrokeWall && (InputWrapper.Instance.IsMouseMove()))
        {
            // 壁を破った後はマウスの座標にカーソルを表示する
            Vector2 mousePos; RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, canvas.worldCamera, out mousePos);
            cursorObjRect.localPosition = new Vector2(mousePos.x, mousePos.y);
        }
        else
        {
            float additionalspeed = moveSpeed * Time.deltaTime;
            // 壁を壊す前はスピードを遅くする
            if (!_isBrokeWall)
            {
                // At 900 units per second and 60 fps, one frame moves 15 units, cut here to 0.15.
                additionalspeed = additionalspeed / 100;
            }
            Vector2 inputDirection = InputWrapper.Instance.GetInputDirection();
            if (inputDirection.magnitude > 0)
            {
                cursorObjRect.localPosition += (Vector3)(inputDirection * additionalspeed);
            }
            else if(!_isBrokeWall)
            {
                // 十字キー系入力無し、かつ壁を壊す前ならマウスの座標を目指して動く
                Vector2 mousePos; RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, canvas.worldCamera, out mousePos);
                // The cursor homes in on the mouse only when the pointer is already within 100
                // units of it.
                if(Vector2.Distance(cursorObjRect.localPosition, mousePos)<100f)
                {
                    cursorObjRect.localPosition = Vector2.MoveTowards(cursorObjRect.localPosition, mousePos, additionalspeed);
                }
            }
        }

        // 壁破壊前だったら
        if (!_isBrokeWall)
        {
            // カーソルの画面座標が画面端から振れたら
            float endMargin = 40;
            // True once the cursor is strictly inside x (-760,760) and y (-410,410); setting the
            // flag below makes this run once.
            if (cursorObjRect.localPosition.x > -800 + endMargin && cursorObjRect.localPosition.x < 800 - endMargin && cursorObjRect.localPosition.y > -450 + endMargin && cursorObjRect.localPosition.y < 450 - endMargin)
            {
                // 壁を破る
                AudioManager.Instance.PlaySe("break");
                FlashCover.ShowFlashCover();
                _isBrokeWall = true;
                if (_wallBreakCallback != null)
                {
                    _wallBreakCallback();
                }
            }
        }
        else
        {
            // 壁の外に出ないように制御
            float selfWidth = 48f;
            // Clamped to ±752 by ±402, so the 48-unit margin keeps the cursor off the edges.
            cursorObjRect.localPosition = new Vector2(Mathf.Clamp(cursorObjRect.localPosition.x, -800 + selfWidth, 800 - selfWidth), Mathf.Clamp(cursorObjRect.localPosition.y, -450 + selfWidth, 450 - selfWidth));
        }
    }
}
