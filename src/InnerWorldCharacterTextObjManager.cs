/*
 * Scene singleton that keeps at most one character line on screen. AddText hides the current line,
 * then instantiates a new text object set up from the first TalkMaster of the given stage, with
 * that entry's body replaced by textString.
 */
using UnityEngine;

public class InnerWorldCharacterTextObjManager : MonoBehaviour
{
    private static InnerWorldCharacterTextObjManager _instance;
    public static InnerWorldCharacterTextObjManager Instance
    {
        get
        {
            // Searches the scene when the property is read before Awake has run or after the
            // instance is gone.
            if (_instance == null)
            {
                _instance = FindObjectOfType<InnerWorldCharacterTextObjManager>();
            }
            return _instance;
        }
    }
    
    public GameObject textObjPrefab;
    public RectTransform textObjParentRect;

    /// <summary>
    /// 現在表示しているテキストオブジェクト
    /// </summary>
    private InnerWorldCharacterTextObj _currentTextObj;
    
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    public void AddText(int stageId, string textString)
    {
        //既に出ているのがあるならそれを消す
        HideCurrentTextObj();
        
        // The stage needs at least one TalkMaster entry. Only the body is replaced, so timing,
        // position and effects come from that entry.
        var tempTalkMaster = TalkMasterManager.Instance.GetDataList(stageId)[0];
        tempTalkMaster.body = textString;
        //下記基本パターンでセットする（アニメーションは後で変えたかったらそういう処理を行う）
        var textObj = Instantiate(textObjPrefab, textObjParentRect);
        _currentTextObj = textObj.GetComponent<InnerWorldCharacterTextObj>();
        _currentTextObj.SetTalkData(tempTalkMaster);
    }

    /// <summary>
    /// 現在のテキストオブジェクトを消す
    /// </summary>
    public void HideCurrentTextObj()
    {
        if (_currentTextObj != null)
        {
            _currentTextObj.Hide();
            // Cleared at once while the old object finishes its fade, so a later call does not
            // hide it a second time.
            _currentTextObj = null;
        }
    }
}
