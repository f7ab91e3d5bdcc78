/*
 * Moves a cursor at 500 units per second toward a target rect's current local position plus an
 * offset. The target is re-read every frame, so the cursor follows a moving target. It snaps to
 * the point and fires the callback once it is within one frame's step. Start hides the object, and
 * MoveToTarget shows it again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InnerWorldNpcTalkCursorObj : MonoBehaviour
{
    public RectTransform cursorObjRect;

    private float moveSpeed = 500;

    private System.Action _callback;

    private bool _isMove = false;

    private RectTransform _targetRect;
    private Vector3 _offset;

    private void Start()
    {
        gameObject.SetActive(false);       
    }

    private void Update()
    {
        if (_isMove)
        {
            var speed = moveSpeed * Time.deltaTime;

            var position = _targetRect.localPosition + _offset;

            var nowPosition = cursorObjRect.localPosition;

            // The cursor moves by this difference in local space, so the cursor and the target are
            // expected to share a parent space.
            var diff = position - nowPosition;

            // 現在位置と、次に移動する場所の距離が、移動スピードより短くなったら強制的に0にしてムーブを終了させる
            if (diff.magnitude < speed)
            {
                cursorObjRect.localPosition = position;

                _isMove = false;

                _callback();
            }
            else
            {
                cursorObjRect.localPosition += (diff.normalized * speed);
            }
        }
    }

    public void MoveToTarget(RectTransform targetRect, Vector3 offset, System.Action callback)
    {
        _targetRect = targetRect;

        _offset = offset;

        _callback = callback;

        gameObject.SetActive(true);

        _isMove = true;
    }
}
