/*
 * Spawns falling text objects for a stage from its talk master rows. The manager creates one
 * prefab per row, passes the row to SetTalkData and keeps the component so HideAllObj can fade and
 * destroy them together. Each text object starts at once or after its delay, which Update counts
 * down with the skip-mode aware delta time. It then types its body one character at a time while
 * dropping from y=450 to its target, and afterwards moves back and forth between the target and
 * the from position. Hide raises a flag that stops the typing and destroys the object after a
 * one-second fade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class InnerWorldCodeTextObj : MonoBehaviour
{
    public Text text;

    // 移動させるようのRect
    public RectTransform selfRectTransform;

    // 自前Rect
    public RectTransform childRectTransform;

    // ディレイ時間
    private float _actionStartTimer = 0;

    // 初めに実行する処理用のマスターデータ
    private TalkMaster _talkMaster;

    private bool _startDisappearing = false;

    private void Update()
    {
        // The countdown runs only while the timer is positive, so the animation starts once, on
        // the frame it reaches zero or below. A negative delay is stored but never counted down,
        // so that text never starts.
        if (_actionStartTimer > 0)
        {
            _actionStartTimer -= TalkModeCommonManager.Instance.GetTimeDeltaTimeWithSkipMode();

            if (_actionStartTimer <= 0)
            {
                StartTextAnimation(_talkMaster);
            }
        }
    }

    // テキストのセット
    public void SetTalkData(TalkMaster talkMaster)
    {
        // 一旦テキストを空にする
        text.text = "";
        // A zero-length fade sets the alpha to zero at once, so nothing shows before the delay
        // ends.
        text.DOFade(0, 0);

        // ディレイ時間が0のときは表示する
        if (talkMaster.delay == 0)
        {
            StartTextAnimation(talkMaster);
        }
        else
        {
            // The row is kept so Update can start the animation with it when the delay runs out.
            _talkMaster = talkMaster;
            _actionStartTimer = talkMaster.delay;
        }
    }

    // テキストアニメーションの開始
    private void StartTextAnimation(TalkMaster talkMaster)
    {
        if (talkMaster.text_size != 0)
        {
            text.fontSize = talkMaster.text_size;
        }

        StartCoroutine(DispText(talkMaster.body));

        // 落下距離200で1秒かかる速さで移動させる
        float duration = (450 - talkMaster.pos_to_y) / 200;

        // rectを開始位置に配置する
        selfRectTransform.localPosition = new Vector3(talkMaster.pos_from_x, 450);

        // オーディオの再生
        AudioManager.Instance.PlaySe("word_drop");

        // Once the drop ends, an endless yoyo loop moves the text between the target and the from
        // position, taking talkMaster.duration for each leg.
        selfRectTransform.DOLocalMove(new Vector3(talkMaster.pos_to_x, talkMaster.pos_to_y), duration).SetEase(Ease.OutQuart).OnComplete(() =>
        {
            selfRectTransform.DOLocalMove(new Vector3(talkMaster.pos_from_x, talkMaster.pos_from_y), talkMaster.duration).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        });

        // 透過指定があれば透過する
        float targetAlpha = talkMaster.text_alpha != 0 ? talkMaster.text_alpha : 1.0f;
        text.DOFade(targetAlpha, duration);

        // 指定した角度回転させる
        childRectTransform.rotation = Quaternion.Euler(0.0f, 0.0f, talkMaster.angle);

        // 揺れに関するパラメータ指定があれば揺らす
        if (talkMaster.shake_strengs != 0)
        {
            // A single shake lasting talkMaster.duration, with vibrato 20 and randomness 1,
            // applied to the child rect so it does not fight the parent's move tween.
            childRectTransform.DOShakePosition(talkMaster.duration, talkMaster.shake_strengs, 20, 1, false, false);
        }
    }

    // 表示中のテキストを消す
    public void Hide()
    {
        _startDisappearing = true;

        // The object destroys itself when the fade completes, so the caller only has to drop its
        // reference.
        text.DOFade(0, 1.0f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    // 徐々にテキストを表示する
    private IEnumerator DispText(string body)
    {
        char[] charArray = body.ToCharArray();

        // Adds one character every 0.03 seconds, so a 10-character body takes about 0.3 seconds to
        // type out.
        for (int i = 0; i < charArray.Length; i++)
        {
            text.text += charArray[i];

            yield return new WaitForSeconds(0.03f);

            // すでに非表示モードに入っているお場合はもう何もしない
            if (_startDisappearing)
            {
                break;
            }
        }
    }
}

public class InnerWorldCodeTextObjAnimationManager : MonoBehaviour
{
    private static InnerWorldCodeTextObjAnimationManager _instance;
    public static InnerWorldCodeTextObjAnimationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // If the property is read before Awake runs, the instance is looked up by
                // GameObject name instead.
                _instance = GameObject.Find("InnerWorldCodeTextObjAnimationManager").GetComponent<InnerWorldCodeTextObjAnimationManager>();
            }
            return _instance;
        }
    }

    private List<InnerWorldCodeTextObj> codeTextObjList = new List<InnerWorldCodeTextObj>();

    public GameObject codeTextObjPrefab;
    public RectTransform textObjParentRect;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    // 指定したステージIDのデータを使用して出力する
    public void PlayAnimation(int stageId)
    {
        // One object is created per row, and the list keeps growing across calls until HideAllObj
        // clears it.
        List<TalkMaster> talkMasterList = TalkMasterManager.Instance.GetDataList(stageId);

        foreach (TalkMaster talkMaster in talkMasterList)
        {
            GameObject obj = Instantiate(codeTextObjPrefab, textObjParentRect);

            InnerWorldCodeTextObj innerWorldCodeTextObj = obj.GetComponent<InnerWorldCodeTextObj>();

            innerWorldCodeTextObj.SetTalkData(talkMaster);

            codeTextObjList.Add(innerWorldCodeTextObj);
        }
    }

    public void HideAllObj()
    {
        foreach (InnerWorldCodeTextObj codeTextObj in codeTextObjList)
        {
            codeTextObj.Hide();
        }

        // リストを初期化しておく
        codeTextObjList.Clear();
    }
}
