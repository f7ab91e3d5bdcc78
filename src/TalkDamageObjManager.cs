/*
 * Spawns moving damage objects in patterns defined by master records, and runs the hit reaction
 * when one of them strikes the cursor. ExecShot looks up a record by label and waits the given
 * delay. It then loads the prefab and chooses start positions and angles from shot_type. Each shot
 * is scheduled through InstantTimer, and every wait on this path is registered with
 * TalkTweenRegistManager as a normal tween. Spawned objects are parented under
 * damageObjParentRect, handed the cursor RectTransform, and kept in an active list until
 * RemoveActiveTalkDamageObjList drops them, as OnHit does after its 0.3 second reaction. Paint
 * shot types read a text grid from Resources and fire one shot per '*' cell, one grid line at a
 * time.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exposes itself through a static Instance so other code can start shots and report hits without
/// holding a reference.
/// </summary>
public class TalkDamageObjManager : MonoBehaviour
{
    /// <summary>
    /// Resolves lazily: if Awake has not stored a reference yet, it looks up the scene object named
    /// TalkDamageObjManager and caches its component, so that GameObject's name must match this
    /// string.
    /// </summary>
    public static TalkDamageObjManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("TalkDamageObjManager").GetComponent<TalkDamageObjManager>();
            }
            return _instance;
        }
    }
    private static TalkDamageObjManager _instance;

    /// <summary>
    /// Faded up to full opacity and back down on each hit to flash the screen.
    /// </summary>
    public Image damageFlushImage;
    /// <summary>
    /// Every spawned object is instantiated as a child of this transform.
    /// </summary>
    public RectTransform damageObjParentRect; // ダメージオブジェクトの親のRectTransform
    /// <summary>
    /// Its localPosition is the aim point for every homing shot, and the same RectTransform is
    /// passed to each spawned object.
    /// </summary>
    public RectTransform cursorObjRect; // カーソルのRectTransform
    public Transform shakeMoveParentTransform; // 揺れが発生するオブジェクトの親オブジェクトのTransform

    /// <summary>
    /// Holds each spawned object from the moment it is created until RemoveActiveTalkDamageObjList
    /// is called for it.
    /// </summary>
    private List<TalkDamageObj> activeTalkDamageObjList = new List<TalkDamageObj>();
    
    private float timer;

    /// <summary>
    /// Only the first instance is kept, so a reference that Instance has already cached is never
    /// replaced by a later component.
    /// </summary>
    private void Awake()
    {
        // インスタンスが未登録の場合はインスタンスを登録する
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// 指定したメッセージをもとにダメージオブジェクトを発射する
    /// </summary>
    public void ExecShot(string masterLabel, float delay)
    {
        // An unknown label is logged, and nothing is scheduled.
        var master = TalkDamageObjMasterManager.Instance.Get(masterLabel);
        if (master == null)
        {
            Debug.LogError("TalkDamageObjManager.ExecShot() master is null. masterLabel:" + masterLabel);
            return;
        }

        // The whole pattern is built only after delay seconds, so every per-shot interval below
        // counts from that moment, not from the call.
        TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(delay, () =>
        {
            // The prefab is loaded once per call and shared by every shot of the pattern; if it is
            // missing, the call logs and fires nothing.
            var prefab = Resources.Load<GameObject>("Prefab/talk_damage_obj/" + master.prefab);
            if (prefab == null)
            {
                Debug.LogError("TalkDamageObjManager.ExecShot() prefab is null. masterLabel:" + masterLabel);
                return;
            }

            // These locals are shared by all cases, and each case sets the ones it uses before
            // spawning.
            var startPos = Vector3.zero;
            var angle = 0f;
            var interval = 0f;

            var instanceNum = 0; // 何回まで同時に生成するか
            var laneStart = 0f;
            var incX = 0f;
            var laneStep = 0f;

            switch (master.shot_type)
            {
                // CIRCLE fans shot_num shots out from one point, releasing one shot every interval
                // seconds.
                case "CIRCLE":
                    // 指定値の設定がない場合は1
                    if (master.shot_type_arg != "")
					{
                        // Empty text leaves instanceNum at 0, which the check below turns into 1.
                        instanceNum = int.Parse(master.shot_type_arg);
                    }
                    if (instanceNum == 0)
                    {
						instanceNum = 1;
                    }

                    startPos = new Vector3(master.shot_pos_x, master.shot_pos_y, 0); // 生成位置を作成
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        // shot_num / instanceNum is integer division, so it truncates before the
                        // float divide. With shot_num 8 and instanceNum 2 the step is 360 / 4 =
                        // 90, so shots 0 to 7 leave at 0, 90, 180, 270, 360, 450, 540 and 630
                        // degrees, which makes two rings. With shot_num 7 and instanceNum 2 the
                        // quotient is 3, so the step is 120.
                        angle = i * (360f / (master.shot_num / instanceNum));
                        // Shot i leaves i * interval seconds after the pattern starts, so the ring
                        // is drawn one shot at a time.
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "CIRCLE_RANDOM":
                    startPos = new Vector3(master.shot_pos_x, master.shot_pos_y, 0); // 生成位置を作成
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        // Each shot gets its own direction, independent of the others.
                        angle = Random.Range(0f, 360f);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "CIRCLE_FOUR":
                    // Here shot_type_arg must parse as an integer, because this case has no
                    // empty-text branch like the one in CIRCLE.
                    instanceNum = int.Parse(master.shot_type_arg);
                    startPos = new Vector3(master.shot_pos_x, master.shot_pos_y, 0); // 生成位置を作成
                    if (instanceNum == 0)
					{
                        instanceNum = 1;
                    }
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        interval = i * master.interval;
                        // Each step fires four shots 90 degrees apart, so the cross turns by one
                        // step every interval.
                        for (var j = 0; j < 4; j++)
                        {
                            // With shot_num 8 and instanceNum 1 the step is 45. At i = 3 and j = 3
                            // the angle is 135 + 270 = 405, and the branch below brings it back to
                            // 45.
                            angle = i * (360f / (master.shot_num / instanceNum)) + j * 90f;
                            if (angle < 0)
                            {
                                angle += 360;
                            }
                            else if (angle >= 360)
                            {
                                angle -= 360;
                            }
                            InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                        }
                    }
                    break;
                // HOMING fires every shot from one point, each aimed at the cursor.
                case "HOMING":
                    startPos = new Vector3(master.shot_pos_x, master.shot_pos_y, 0); // 生成位置を作成
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        interval = i * master.interval;
						TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(interval, () =>
						{
						    // The angle is computed inside the delayed callback, so each shot aims
						    // at where the cursor is when that shot fires, not where it was when
						    // the pattern began.
						    angle = GetTargetAngle(startPos, cursorObjRect.localPosition);
						    InstantiateDamageObj(prefab, startPos, angle, master.speed);
						}));
                    }
                    break;
                // HOMING_DOWN starts its shots on a row at y = 500, spread evenly from x = -750 to
                // 750, and aims each one at the cursor when it fires.
                case "HOMING_DOWN":
                    laneStart = -750;
                    // With shot_num 5 the step is 1500 / 4 = 375, which gives x = -750, -375, 0,
                    // 375 and 750.
                    laneStep = 1500f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        // This is declared inside the loop so each delayed callback captures its
                        // own start position. One variable shared across iterations would hand the
                        // last position to every callback that runs later.
                        var tempStartPos = new Vector3(laneStart + laneStep * i, 500, 0);
                        interval = i * master.interval;
						TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(interval, () =>
						{
						    angle = GetTargetAngle(tempStartPos, cursorObjRect.localPosition);
						    InstantiateDamageObj(prefab, tempStartPos, angle, master.speed);
						}));
                    }
                    break;
                // HOMING_RIGHT starts its shots at x = -850, spread from y = -400 to 400, each
                // aimed at the cursor when it fires.
                case "HOMING_RIGHT":
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        var tempStartPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
						TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(interval, () =>
						{
						    angle = GetTargetAngle(tempStartPos, cursorObjRect.localPosition);
						    InstantiateDamageObj(prefab, tempStartPos, angle, master.speed);
						}));
                    }
                    break;
                // HOMING_LEFT mirrors HOMING_RIGHT, starting from x = 850.
                case "HOMING_LEFT":
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        var tempStartPos = new Vector3(850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
						TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(interval, () =>
						{
						    angle = GetTargetAngle(tempStartPos, cursorObjRect.localPosition);
						    InstantiateDamageObj(prefab, tempStartPos, angle, master.speed);
						}));
                    }
                    break;
                // OVERLAY_DOWN fires a straight row from y = 500 at 270 degrees. In the Atan2
                // convention that GetTargetAngle returns, 270 degrees points toward negative y.
                case "OVERLAY_DOWN":
                    angle = 270f;
                    laneStart = -750;
                    // With one shot the divisor shot_num - 1 would be 0, so the single shot is
                    // placed at x = 0 instead.
                    if (master.shot_num == 1)
					{
                        laneStart = 0;
                        laneStep = 0;
                    }
                    else
					{
                        laneStep = 1500f / (master.shot_num - 1);
                    }
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(laneStart + laneStep * i, 500, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // Each shot draws its own x between -800 and 800 on the y = 500 row.
                case "OVERLAY_DOWN_RANDOM":
                    angle = 270f;
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(Random.Range(-800f, 800f), 500, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // OVERLAY_UP mirrors OVERLAY_DOWN: the same x lanes, starting from y = -500 and
                // moving at 90 degrees.
                case "OVERLAY_UP":
                    angle = 90f;
                    laneStart = -750;
                    laneStep = 1500f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(laneStart + laneStep * i, -500, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // OVERLAY_LEFT spreads its lanes from y = -400 to 400 at x = 850, moving at 180
                // degrees. Shot i starts at -400 + i * step, so the lowest lane fires first.
                case "OVERLAY_LEFT":
                    angle = 180f;
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // Each shot draws its own y between -450 and 450 at x = 850.
                case "OVERLAY_LEFT_RANDOM":
                    angle = 180f;
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(850, Random.Range(-450f, 450f), 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "OVERLAY_HALF_UP_LEFT":
                    angle = 180f;
                    laneStart = 0;
                    // The start points run from y = 0 to 400, the upper half as OVERLAY_HALF_UP_RIGHT.
                    laneStep = 400f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "OVERLAY_HALF_DOWN_LEFT":
                    angle = 180f;
                    laneStart = -400;
                    // The start points run from y = -400 to 0, the lower half as OVERLAY_HALF_DOWN_RIGHT.
                    laneStep = 400f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // This is the centre band: with shot_num 3 the step is 200, giving y = -200, 0 and
                // 200.
                case "OVERLAY_HALF_CENTER_LEFT":
                    angle = 180f;
                    laneStart = -200;
                    laneStep = 400f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // OVERLAY_RIGHT mirrors OVERLAY_LEFT, starting at x = -850 and moving at 0
                // degrees.
                case "OVERLAY_RIGHT":
                    angle = 0f;
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "OVERLAY_HALF_UP_RIGHT":
                    angle = 0f;
                    laneStart = 400;
                    // The step is negative, so the lanes run from y = 400 down to 0 and the top
                    // lane fires first. With shot_num 3 they are 400, 200 and 0.
                    laneStep = -400f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "OVERLAY_HALF_DOWN_RIGHT":
                    angle = 0f;
                    laneStart = 0;
                    // The lanes run from y = 0 down to -400, top lane first.
                    laneStep = -400f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "OVERLAY_HALF_CENTER_RIGHT":
                    angle = 0f;
                    // The lanes run from y = 200 down to -200, so with shot_num 3 they are 200, 0
                    // and -200.
                    laneStart = 200;
                    laneStep = -400f / (master.shot_num - 1);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        startPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                case "OVERLAY_RIGHT_RANDOM":
                    angle = 0f;
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        // Each shot draws its own y between -450 and 450 at x = -850.
                        startPos = new Vector3(-850, Random.Range(-450f, 450f), 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // OVERLAY_RIGHT_EMPTY fires the OVERLAY_RIGHT lanes but leaves out shot_type_arg
                // of them, chosen at random.
                case "OVERLAY_RIGHT_EMPTY":
                    angle = 0f;
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);

                    var emptyPosList = new List<int>();
                    var emptyNum = int.Parse(master.shot_type_arg);
                    // The loop is also bounded by shot_num, so asking for more gaps than there are
                    // lanes still ends once every lane index has been drawn.
                    for (var i = 0; i < emptyNum && i < master.shot_num; i++)
                    {
                        // ランダムな値を取得し、すでに取得済みの値なら取り直す
                        var randomValue = Random.Range(0, master.shot_num);
                        // The integer form of Random.Range excludes its upper bound, so each draw
                        // is a lane index from 0 to shot_num - 1.
                        if (emptyPosList.Contains(randomValue))
                        {
                            // Stepping i back means a repeated draw does not count, so the loop
                            // ends holding that many distinct indices.
                            i--;
                            continue;
                        }
                        emptyPosList.Add(randomValue);
                    }

                    for (var i = 0; i < master.shot_num; i++)
                    {
                        if (emptyPosList.Contains(i))
                        {
                            continue;
                        }
                        startPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        // The delay still uses the lane index, so a skipped lane leaves a gap in
                        // time as well as in space. For example, shot_num 5 with lanes 1 and 3
                        // empty fires y = -400, 0 and 400 after 0, 2 and 4 intervals.
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // Only the one lane named in shot_type_arg is left out; an index outside 0 to
                // shot_num - 1 leaves out no lane.
                case "OVERLAY_RIGHT_EMPTY_INDEX":
                    angle = 0f;
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);

                    var rightEmptyIndex = int.Parse(master.shot_type_arg);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        if (i == rightEmptyIndex)
                        {
                            continue;
                        }
                        startPos = new Vector3(-850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // This mirrors OVERLAY_RIGHT_EMPTY_INDEX, starting from x = 850 and moving at 180
                // degrees.
                case "OVERLAY_LEFT_EMPTY_INDEX":
                    angle = 180f;
                    laneStart = -400;
                    laneStep = 800f / (master.shot_num - 1);

                    var leftEmptyIndex = int.Parse(master.shot_type_arg);
                    for (var i = 0; i < master.shot_num; i++)
                    {
                        if (i == leftEmptyIndex)
                        {
                            continue;
                        }
                        startPos = new Vector3(850, laneStart + laneStep * i, 0);
                        interval = i * master.interval;
                        InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                    }
                    break;
                // For the paint types, shot_type_arg is the name of a grid file, not a number.
                case "PAINT_HOMING":
                    ExecPaintHomingShot(master);
                    break;
                case "PAINT_DOWN":
                    ExecPaintDownShot(master);
                    break;
                // An unsupported type is logged, and nothing is fired.
                default:
                    Debug.LogError(master.shot_type + " is not supported. masterLabel:" + masterLabel);
                    break;
            }
        }));
    }

    /// <summary>
    /// ダメージオブジェクトを遅延生成する
    /// </summary>
    private void InstantiateDamageObjWithDelay(GameObject prefab, Vector3 startPos, float angle, float speed, float delay)
    {
		// Even a delay of 0 goes through InstantTimer, so the spawn always happens in a later
		// callback, under the registered normal tween.
		TalkTweenRegistManager.Instance.RegistActiveTweenNormal(InstantTimer.Instance.Wait(delay, () =>
		{
		    InstantiateDamageObj(prefab, startPos, angle, speed);
		}));
    }

    /// <summary>
    /// ダメージオブジェクトを生成する
    /// </summary>
    private void InstantiateDamageObj(GameObject prefab, Vector3 startPos, float angle, float speed)
    {
        // The prefab must carry a TalkDamageObj component. The new object gets its start, angle,
        // speed and the cursor, then joins the active list.
        var newObj = Instantiate(prefab, damageObjParentRect);
        var script = newObj.GetComponent<TalkDamageObj>();
        script.ExecShot(startPos, angle, speed, cursorObjRect);
        RegistActiveTalkDamageObjList(script);
    }

    /// <summary>
    /// ダメージオブジェクトに当たった際の処理
    /// </summary>
    public void OnHit(TalkDamageObj talkDamageObj)
    {
        // The mode is read once, at hit time, and reused in the delayed callback, so the damage
        // state is cleared on the same manager that set it.
        var isInnerWorld = TalkModeCommonManager.Instance.IsInnerWorldNow();
        if (isInnerWorld)
        {
            InnerWorldTalkManager.Instance.SetDuringDamageState(true);
            InnerWorldTalkManager.Instance.IncrementDamageCount();
        }
        else
        {
            TalkManager.Instance.SetDuringDamageState(true);
            TalkManager.Instance.IncrementDamageCount();
        }
        // Cursor movement is locked for the 0.3 second reaction and restored in the callback
        // below.
        TalkCursorObj.Instance.SetIsCanMoveStatus(false);
        // SEを再生
        AudioManager.Instance.PlaySe("damage_voice", 1f);
        AudioManager.Instance.PlaySe("damage", 1f);
        // 画面を赤くして画面を揺らす演出
        TalkTweenRegistManager.Instance.RegistActiveTweenDamage(damageFlushImage.DOFade(1f, 0.15f).OnComplete(() =>
        {
			TalkTweenRegistManager.Instance.RegistActiveTweenDamage(damageFlushImage.DOFade(0f, 0.15f));
        }));
        // DOTween shake for 0.3 seconds with strength 1, vibrato 20 and randomness 1, no snapping,
        // fading out toward the end.
        TalkTweenRegistManager.Instance.RegistActiveTweenDamage(shakeMoveParentTransform.DOShakePosition(0.3f, 1, 20, 1, false, true));
        // Cleanup waits until the effects end. Until then the hit object stays in the active list,
        // so IsExistActiveTalkDamageObj still reports true.
        TalkTweenRegistManager.Instance.RegistActiveTweenDamage(InstantTimer.Instance.Wait(0.3f, () =>
        {
            RemoveActiveTalkDamageObjList(talkDamageObj);
            Destroy(talkDamageObj.gameObject);
            // Invincibility starts in the same callback that gives movement back, so the cursor is
            // protected as soon as it can move again.
            TalkCursorObj.Instance.StartInvincible();
            TalkCursorObj.Instance.SetIsCanMoveStatus(true);
            if (isInnerWorld)
            {
                InnerWorldTalkManager.Instance.SetDuringDamageState(false);
            }
            else {
                TalkManager.Instance.SetDuringDamageState(false);
            }
        }));
    }

    /// <summary>
    /// アクティブとなっているダメージオブジェクトを所持しているかを判定する
    /// </summary>
    public bool IsExistActiveTalkDamageObj()
    {
        // Reports true while any spawned object has not yet been removed from the list.
        return activeTalkDamageObjList.Count > 0;
    }

    /// <summary>
    /// アクティブなダメージオブジェクトリストに登録する
    /// </summary>
    private void RegistActiveTalkDamageObjList(TalkDamageObj talkDamageObj)
    {
        activeTalkDamageObjList.Add(talkDamageObj);
    }

    /// <summary>
    /// アクティブなダメージオブジェクトリストから削除する
    /// </summary>
    public void RemoveActiveTalkDamageObjList(TalkDamageObj talkDamageObj)
    {
        // Removing an object that is not in the list changes nothing.
        activeTalkDamageObjList.Remove(talkDamageObj);
    }

    /// <summary>
    /// Returns the direction from startPos to targetPos in degrees, with 0 along +x and 90 along
    /// +y, shifted into 0 to 360. For example, from (0, 0) to (-1, -1) Atan2 gives -135, which is
    /// returned as 225.
    /// </summary>
    private float GetTargetAngle(Vector3 startPos, Vector3 targetPos)
	{
        var dir = targetPos - startPos;
        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
	}

    /// <summary>
    /// ペイントで指定した図柄に対してホーミングで発射する
    /// </summary>
    private void ExecPaintHomingShot(TalkDamageObjMaster master)
    {
        // Degrees between neighbouring columns of the fan, used for both the offset and each
        // column's angle.
        var shotArgLength = 2; // 弾のオブジェクト間の角度

        // The grid is read once per call; null or an empty list logs and fires nothing.
        var paintData = LoadPaintData(master.shot_type_arg);
        if (paintData == null || paintData.Count <= 0)
        {
            Debug.LogError(master.shot_type_arg + " Cannot shot because PaintDataText load error.");
            return;
        }
        var startPos = new Vector3(master.shot_pos_x, master.shot_pos_y);
        // The aim is fixed once for the whole grid, so later lines fire along the same fan even if
        // the cursor moves.
        var targetAngle = GetTargetAngle(startPos, cursorObjRect.localPosition);
        // This offset places the first column so that the fan sits on the line to the cursor. With
        // 5 columns the offset is 4, so the columns fire at the target minus 4, minus 2, 0, plus 2
        // and plus 4. With 4 columns the offset is 3, so they fire at minus 3, minus 1, plus 1
        // and plus 3.
        var initialAngle = targetAngle - (
                                            paintData[0].Count % 2 == 0 ?
                                            shotArgLength * paintData[0].Count / 2f - shotArgLength / 2f : // 偶数個なら軸の両サイド
                                            shotArgLength * Mathf.Floor(paintData[0].Count / 2f) // 奇数個なら軸
                                          );
                            
        var prefab = Resources.Load<GameObject>("Prefab/talk_damage_obj/" + master.prefab);
        // LoadPaintData reverses the lines, so index 0 is the last grid line in the file. That
        // line fires first, and each line above it follows interval seconds later.
        for (var paintDataX = 0; paintDataX < paintData.Count; paintDataX++)
        {
            var interval = paintDataX * master.interval;
            var paintDataXList = paintData[paintDataX];
            for (var paintDataY = 0; paintDataY < paintDataXList.Count; paintDataY++)
            {
                if (paintDataXList[paintDataY] == 1)
                {
                    // Column j fires 2 * j degrees past the first column. In a 5-wide row, column
                    // 0 fires at the target minus 4 and column 4 at the target plus 4.
                    var angle = initialAngle + shotArgLength * paintDataY; // 発射角度
                    InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                }
            }
        }
    }

    /// <summary>
    /// ペイントで指定した図柄の下方から発射する
    /// </summary>
    private void ExecPaintDownShot(TalkDamageObjMaster master)
    {
        var paintData = LoadPaintData(master.shot_type_arg);
        if (paintData == null || paintData.Count <= 0)
        {
            Debug.LogError(master.shot_type_arg + " Cannot shot because PaintDataText load error.");
            return;
        }
        var shotWidth = 800f; // 発射される弾の横幅
        // The spacing comes from the first row's width; with 8 columns it is 100.
        var shotSpace = shotWidth / paintData[0].Count; // 弾の間隔
        // With shot_pos_x 0 this gives -400, so the columns start at -400, -300 and so on up to
        // 300, all moving at 270 degrees.
        var decX = master.shot_pos_x - shotWidth / 2; // 発射位置からX軸の始点を割り出す
        var angle = 270f; // 発射角度
        
        var prefab = Resources.Load<GameObject>("Prefab/talk_damage_obj/" + master.prefab);
        for (var paintDataX = 0; paintDataX < paintData.Count; paintDataX++)
        {
            var interval = paintDataX * master.interval;
            var paintDataXList = paintData[paintDataX];
            for (var paintDataY = 0; paintDataY < paintDataXList.Count; paintDataY++)
            {
                if (paintDataXList[paintDataY] == 1)
                {
                    var startPos = new Vector3(decX + shotSpace * paintDataY, master.shot_pos_y); // 発射位置
                    InstantiateDamageObjWithDelay(prefab, startPos, angle, master.speed, interval);
                }
            }
        }
    }

    /// <summary>
    /// 指定したファイル名から.txtを探し読み込む
    /// </summary>
    private List<List<int>> LoadPaintData(string paintDataName)
    {
        // Grid files are TextAssets under a Resources PaintShotData folder; a missing or empty
        // file returns null.
        var textData = Resources.Load<TextAsset>("PaintShotData/" + paintDataName);
        if (textData == null || string.IsNullOrEmpty(textData.text))
        {
            Debug.LogError(paintDataName + " Cannot load paint data because PaintDataText file is null or empty.");
            return null;
        }
        // Splitting on all three line endings with RemoveEmptyEntries accepts LF or CRLF files and
        // drops blank lines, so no row comes out empty.
        var separator = new string[] { "\n", "\r", "\r\n" };
        var tempPaintDataYList = textData.text.Split(separator, System.StringSplitOptions.RemoveEmptyEntries); // 配置Y軸の文字列データを取得
        var tempDataX = new List<List<int>>(tempPaintDataYList.Length); // X軸の数字データを取得
        for (var i = 0; i < tempPaintDataYList.Length; i++) // 改行で分割した配置Y軸を改行文字で繰り返す
        {
            // Lines starting with '#' are skipped. Any other line, even one made only of spaces,
            // becomes a row of 0s and 1s as long as the line.
            if (!tempPaintDataYList[i].StartsWith("#")) // 文頭がコメント文ではなければ、数字データを「*」から「1」、「*」以外から「0」へと変換していく
            {
                tempDataX.Add(new List<int>(tempPaintDataYList[i].Length));
                for (var j = 0; j < tempPaintDataYList[i].Length; j++)
                {
                    tempDataX[tempDataX.Count - 1].Add(
                                                        tempPaintDataYList[i][j] == '*' ?
                                                        1 : // 「*」は「1」
                                                        0   // 「*」以外は「0」
                                                      );
                }
            }
        }
        // After reversing, row 0 is the last data line of the file. If every line was a comment,
        // the list is empty, and both paint shot methods treat that as a load error.
        tempDataX.Reverse(); // 上下の配置入れ替え（上と下が反対に配置されてしまっているため）
        return tempDataX;
    }
}
