/*
 * Drives the main camera during talk scenes. For each talk line it builds a two-step move queue: a
 * quick ease to a start point, then a linear drift to a goal that frames the speaker. It also
 * builds a one-step roll queue. It plays both queues as DOTween tweens, with each step's
 * OnComplete starting the next step. A new talk line replaces both queues and kills the running
 * tweens with their completion cleared, so only the latest line's motion continues. Every tween is
 * registered with TalkTweenRegistManager.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TalkCameraManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every move and roll acts on this camera's transform.
    /// </summary>
    private Camera targetCamera;


    private List<CameraMoveQue> cameraMoveQueList = new List<CameraMoveQue>();
    private List<CameraRotateQue> cameraRotateQueList = new List<CameraRotateQue>();

    private Tweener currentCameraMoveTweener;
    private Tweener currentCameraRotateTweener;

    /// <summary>
    /// Length of the first move step; the second step gets the rest of the talk line's duration.
    /// </summary>
    private const float CAMERA_START_MOVE_DURATION = 0.5f; 

    /// <summary>
    /// 長い会話中の回転量オフセット値。読み込み直した際の違和感をなくすため、角度は5に設定
    /// </summary>
    private const float CAMERA_LONG_ROTATE_OFFSET_ANGLE = 5f;



    private static TalkCameraManager _instance;
    public static TalkCameraManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent on a new active object runs Awake at once, so _instance and
                // targetCamera are set before this returns.
                _instance = new GameObject("TalkCameraManager").AddComponent<TalkCameraManager>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        // The first instance is kept; a later one does not replace it but still fetches its own
        // camera.
        if (_instance == null)
        {
            _instance = this;
        }

        this.targetCamera = CameraGetter.Instance.GetMainCamera();
    }



    public void ExecNewCameraMove(TalkMaster currentTalkData, Vector3 leftCharaPos, Vector3 rightCharaPos)
    {
        List<CameraMoveQue> newCameraMoveQueList = new List<CameraMoveQue>();
        List<CameraRotateQue> newCameraRotateQueList = new List<CameraRotateQue>();

        Vector3 speakerCharaPos = Vector3.zero;
        // "left" and "right" pick a character; any other value frames a point at x = 0 with the
        // left character's y and z.
        switch (currentTalkData.speaker_side)
        {
            case "left":
                speakerCharaPos = leftCharaPos;
                break;
            case "right":
                speakerCharaPos = rightCharaPos;
                break;
            default:
                speakerCharaPos = new Vector3(0, leftCharaPos.y, leftCharaPos.z);
                break;
        }


        float targetCameraFocusTalkPosX = speakerCharaPos.x;
        // Shifts the focus 3 units right of a left speaker and 3 units left of a right speaker;
        // any other side gets no shift.
        switch (currentTalkData.speaker_side)
        {
            case "left":
                targetCameraFocusTalkPosX += 3f;
                break;
            case "right":
                targetCameraFocusTalkPosX -= 3f;
                break;
        }

        float targetCameraFocusTalkPosY = speakerCharaPos.y + 6f;
        // The camera sits 6 above the speaker and 6 back in z, and half of camera_zoom moves it
        // forward; speaker z 0 with zoom 4 gives z = -4.
        float targetCameraFocusTalkPosZ = speakerCharaPos.z - 6f + currentTalkData.camera_zoom / 2f;

        Vector3 startPos = Vector3.zero;
        Vector3 goalPos = Vector3.zero;

        // The type picks the point the quick first step eases to, so the linear step makes the
        // visible motion. UP rises 0.8, DOWN sinks from +0.4 to -0.4, and the ZOOM types travel
        // 0.5 along z. STOP holds still. Any other type starts 90% of the way from the current
        // camera position, leaving a short drift for the last 10%.
        switch (currentTalkData.camera_move_type)
        {
            case "UP":
                goalPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ);
                startPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY - 0.8f, targetCameraFocusTalkPosZ);
                break;
            case "DOWN":
                goalPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY - 0.4f, targetCameraFocusTalkPosZ);
                startPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY + 0.4f, targetCameraFocusTalkPosZ);
                break;
            case "ZOOM_OUT":
                goalPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ);
                startPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ +0.5f);
                break;
            case "ZOOM_IN":
                goalPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ);
                startPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ-0.5f);
                break;
            case "STOP":
                goalPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ);
                startPos = goalPos;
                break;
            default:
                goalPos = new Vector3(targetCameraFocusTalkPosX, targetCameraFocusTalkPosY, targetCameraFocusTalkPosZ);
                startPos = Vector3.Lerp(targetCamera.transform.position,goalPos,0.9f);
                break;
        }


        // For a talk line lasting 3 s: a 0.5 s OutCirc ease to startPos, then 2.5 s linear to
        // goalPos.
        newCameraMoveQueList.Add(new CameraMoveQue { goalPos = startPos, duration = CAMERA_START_MOVE_DURATION ,ease = Ease.OutCirc});
        newCameraMoveQueList.Add(new CameraMoveQue { goalPos = goalPos, duration = currentTalkData.duration - CAMERA_START_MOVE_DURATION, ease = Ease.Linear });





        // The roll is an absolute z angle in degrees. NONE snaps to 0 instantly; the LONG types
        // roll to -5 or +5 over the whole line; any other type tilts to a random angle within ±1
        // over 0.5 s.
        switch (currentTalkData.camera_rotate_type)
        {
            case "NONE":
                newCameraRotateQueList.Add(new CameraRotateQue { goalAngle = 0, duration = 0 ,ease=Ease.Linear});
                break;
            case "LONG_LEFT":
                newCameraRotateQueList.Add(new CameraRotateQue { goalAngle = -CAMERA_LONG_ROTATE_OFFSET_ANGLE, duration = currentTalkData.duration ,ease = Ease.Linear });
                break;
            case "LONG_RIGHT":
                newCameraRotateQueList.Add(new CameraRotateQue { goalAngle = CAMERA_LONG_ROTATE_OFFSET_ANGLE, duration = currentTalkData.duration, ease = Ease.Linear });
                break;
            default:
                newCameraRotateQueList.Add(new CameraRotateQue { goalAngle = Random.Range(-1f,1f), duration = CAMERA_START_MOVE_DURATION,ease=Ease.OutCirc });
                break;
        }




        RegistNewCameraMoveQueList(newCameraMoveQueList);
        RegistNewCameraRotateQueList(newCameraRotateQueList);
        

       


    }

    void RegistNewCameraMoveQueList(List<CameraMoveQue> newCameraMoveQueList) {
        cameraMoveQueList.Clear();
        cameraMoveQueList = newCameraMoveQueList;

        //途中キャンセルでのキルを行う
        if (currentCameraMoveTweener != null) {
            // If the old callback ran, it would pull a step off the new list before the call below
            // does.
            currentCameraMoveTweener.onComplete = null;//キルの呼び出しでcompleteが呼ばれてしまうから消す
            currentCameraMoveTweener.Kill();
        }

        StartNextCameraMoveQue();
    }
    /// <summary>
    /// Pops the head step and tweens to it; completion recurses through the list until it is empty,
    /// leaving currentCameraMoveTweener on the last tween started.
    /// </summary>
    void StartNextCameraMoveQue() {

        if (cameraMoveQueList.Count <= 0) {
            return;
        }

        CameraMoveQue que = cameraMoveQueList[0];
        cameraMoveQueList.RemoveAt(0);

        currentCameraMoveTweener = targetCamera.transform.DOMove(que.goalPos, que.duration).SetEase(que.ease).OnComplete(() => { StartNextCameraMoveQue(); });

        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(currentCameraMoveTweener);

    }
    void RegistNewCameraRotateQueList(List<CameraRotateQue> newCameraRotateQueList) {
        cameraRotateQueList.Clear();
        cameraRotateQueList = newCameraRotateQueList;

        //途中キャンセルでのキルを行う
        if (currentCameraRotateTweener != null) {
            currentCameraRotateTweener.onComplete = null;
            currentCameraRotateTweener.Kill();
        }

        StartNextCameraRotateQue();
    }
    void StartNextCameraRotateQue() {

        if (cameraRotateQueList.Count <= 0) {
            return;
        }

        CameraRotateQue que = cameraRotateQueList[0];
        cameraRotateQueList.RemoveAt(0);

        // DORotate sets the full Euler angle (0, 0, angle), so each step also resets any x or y
        // rotation of the camera to zero.
        currentCameraRotateTweener = targetCamera.transform.DORotate(new Vector3(0, 0, que.goalAngle), que.duration ).SetEase(que.ease).OnComplete(() => { StartNextCameraRotateQue(); });

        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(currentCameraRotateTweener);

    }


}






/// <summary>
/// One camera move step: world-space target, seconds, and ease.
/// </summary>
public class CameraMoveQue
{
    public Vector3 goalPos;
    public float duration;
    public Ease ease = Ease.Linear;
}




/// <summary>
/// One camera roll step: target z angle in degrees, seconds, and ease.
/// </summary>
public class CameraRotateQue
{
    public float goalAngle;
    public float duration;
    public Ease ease = Ease.Linear;
}
