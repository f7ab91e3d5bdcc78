using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ストーリーシーンの進行管理。StoryMasterの行を上から順に再生する。
/// 行は2種類だけ:
///  - 会話行: bg, bgm, 各立ち絵を反映し、speaker_name と body を表示して決定キーかクリックを待つ
///    (Rキー押しっぱなしで送る)
///  - 命令行: speaker_side が "command" の行。speaker_name が命令名、body が引数(空白区切り)。
///    pc before|ready 前回の最大ステージ数 最大ステージ数 / pc exec / pc min|max|wait 進捗% / pc warning / pc hide,
///    letter show|hide, mail show|hide, think init|show キャラ番号|hide, cutin 単語|hide,
///    input name|ngword, flag ready_normal_end|ready_together_end|inner_world|sp 名前|after_stay_end_progress|after_stay_end_done,
///    battle ステージID, ending エンディング番号,
///    (異世界) inner_talk ステージID, npc_shot ステージID, chara_text ステージID 文言|hide, code_rain ステージID|hide,
///    prompt 文言|hide|reset|warning on/off, bg special|exit|exit_center|exit_together,
///    select ボタン文言,表示語@単語,飛び先ラベル,ボタン文言,表示語@単語,飛び先ラベル,破壊時の飛び先ラベル
///    (飛び先は label 列にその名前を持つ行)
/// 最後の行まで進むと、ステージセレクトに再生したストーリーとして戻る(異世界フラグが立っていれば異世界へ)
/// </summary>
public class StoryManager : MonoBehaviour
{
    private static StoryManager _instance;
    public static StoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("StoryManager").GetComponent<StoryManager>();
            }
            return _instance;
        }
    }

    // 再生するストーリーID
    public static int playStoryId;

    // 特殊会話バトル後のストーリーかどうか
    public static bool isAfterSpecialTalkBattleStory;

    // デバッグ用: ストーリーの解放条件をすべて満たしたことにする
    public static bool debugClearAllConditions;

    // playStoryIdが0のときに再生するストーリーID(デバッグ用)
    public int debugPlayStoryId;

    public Image bgImage;
    public Image leftImage;
    public Image centerImage;
    public Image rightImage;
    public Text speakerNameText;
    public Text bodyText;
    public GameObject nextCursorObj;

    // 演出用のオブジェクト
    public RectTransform pieceParentRect;
    public GameObject storyPcObjPrefab;
    public GameObject storyLetterObjPrefab;
    public GameObject storyMailObjPrefab;
    public GameObject storyCharacterThinkObjPrefab;
    public StoryCutInText storyCutInText;
    public Volume glitchVolume;

    private int _storyId;
    private List<StoryMaster> _rows = new List<StoryMaster>();
    private int _rowIndex = -1;
    private bool _isWaitingKey;
    private bool _isEnd;

    private StoryPcObj _pcObj;
    private StoryLetterObj _letterObj;
    private StoryMailObj _mailObj;
    private StoryCharacterThinkObj _thinkObj;

    private void Awake()
    {
        _instance = this;
        FadeCover.ReadyCover();
    }

    private void Start()
    {
        _storyId = playStoryId != 0 ? playStoryId : debugPlayStoryId;

        // 異世界では保存された進行度のストーリーを再生する(特殊会話バトル後は指定のストーリー)
        if (IsInnerWorldScene() && !isAfterSpecialTalkBattleStory)
        {
            _storyId = 1001 + SaveDataAccessor.GetInnerWorldStoryProgress();
        }
        _rows = StoryMasterManager.Instance.GetDataList(_storyId);

        nextCursorObj.SetActive(false);
        speakerNameText.text = "";
        bodyText.text = "";

        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_IN, () =>
        {
            PlayNextRow();
        });
    }

    private void Update()
    {
        if (!_isWaitingKey)
        {
            return;
        }

        // 送りキーを押している間は1フレームに1行ずつ進める
        if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick() || InputWrapper.Instance.GetStorySkipKeyPressing())
        {
            _isWaitingKey = false;
            nextCursorObj.SetActive(false);
            PlayNextRow();
        }
    }

    /// <summary>
    /// デバッグ用: ストーリーをすぐに終える
    /// </summary>
    public void DebugSkipStory()
    {
        _isWaitingKey = false;
        EndStory();
    }

    /// <summary>
    /// 異世界の会話ステージが終わったときに呼ばれる
    /// </summary>
    public void OnInnerWorldTalkStageEnd()
    {
        PlayNextRow();
    }

    private void PlayNextRow()
    {
        if (_isEnd)
        {
            return;
        }

        _rowIndex++;
        if (_rowIndex >= _rows.Count)
        {
            EndStory();
            return;
        }

        var row = _rows[_rowIndex];
        if (row.speaker_side == "command")
        {
            ExecCommand(row.speaker_name, row.body.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            return;
        }

        ShowTalk(row);
    }

    private void ShowTalk(StoryMaster row)
    {
        if (row.bg != "")
        {
            bgImage.sprite = Resources.Load<Sprite>("Sprites/Bg/" + row.bg);
        }

        if (row.bgm != "")
        {
            AudioManager.Instance.PlayBgmCrossFade(row.bgm);
        }

        SetCharacterImage(leftImage, row.left_image, row.speaker_side == "left");
        SetCharacterImage(centerImage, row.center_image, row.speaker_side == "center");
        SetCharacterImage(rightImage, row.right_image, row.speaker_side == "right");

        speakerNameText.text = row.speaker_name;
        bodyText.text = row.body;

        nextCursorObj.SetActive(true);
        _isWaitingKey = true;
    }

    // 立ち絵は空なら隠す。話している側は明るく、それ以外は暗くする
    private void SetCharacterImage(Image image, string imageName, bool isSpeaker)
    {
        image.gameObject.SetActive(imageName != "");
        if (imageName == "")
        {
            return;
        }

        image.sprite = Resources.Load<Sprite>("Sprites/Character/" + imageName);
        image.color = isSpeaker ? Color.white : new Color(0.5f, 0.5f, 0.5f);
    }

    private void ExecCommand(string command, string[] args)
    {
        Action next = PlayNextRow;
        string arg0 = args.Length > 0 ? args[0] : "";

        switch (command)
        {
            case "pc":
                ExecPcCommand(args, next);
                break;

            case "letter":
                if (_letterObj == null)
                {
                    _letterObj = Instantiate(storyLetterObjPrefab, pieceParentRect).GetComponent<StoryLetterObj>();
                }
                if (arg0 == "show")
                {
                    _letterObj.Show(next);
                }
                else
                {
                    _letterObj.Hide(next);
                }
                break;

            case "mail":
                if (_mailObj == null)
                {
                    _mailObj = Instantiate(storyMailObjPrefab, pieceParentRect).GetComponent<StoryMailObj>();
                }
                if (arg0 == "show")
                {
                    _mailObj.Show(next);
                }
                else
                {
                    _mailObj.HideContents(next);
                }
                break;

            case "think":
                if (_thinkObj == null)
                {
                    _thinkObj = Instantiate(storyCharacterThinkObjPrefab, pieceParentRect).GetComponent<StoryCharacterThinkObj>();
                }
                switch (arg0)
                {
                    case "init":
                        _thinkObj.Init(next);
                        break;
                    case "show":
                        _thinkObj.Show(int.Parse(args[1]));
                        next();
                        break;
                    default:
                        var thinkObj = _thinkObj;
                        _thinkObj = null;
                        thinkObj.Hide(next);
                        break;
                }
                break;

            case "cutin":
                if (arg0 == "hide")
                {
                    storyCutInText.Hide();
                }
                else
                {
                    storyCutInText.Show(arg0);
                }
                next();
                break;

            case "input":
                ShowLetterInput(arg0, next);
                break;

            case "flag":
                ExecFlagCommand(args);
                next();
                break;

            case "battle":
                _isEnd = true;
                TalkModeCommonManager._isInnerWorldSpecialTalkBattle = true;
                TalkManager.playStageId = int.Parse(arg0);
                FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, () =>
                {
                    SceneManager.LoadScene("TalkScene");
                });
                break;

            case "ending":
                _isEnd = true;
                EndingSceneManager.endingNo = int.Parse(arg0);
                FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, () =>
                {
                    SceneManager.LoadScene("EndingScene");
                });
                break;

            case "inner_talk":
                InnerWorldTalkManager.Instance.StartStage(int.Parse(arg0));
                break;

            case "npc_shot":
                InnerWorldNpcTalkAnimationManager.Instance.PlayAnimation(int.Parse(arg0), next);
                break;

            case "chara_text":
                if (arg0 == "hide")
                {
                    InnerWorldCharacterTextObjManager.Instance.HideCurrentTextObj();
                }
                else
                {
                    InnerWorldCharacterTextObjManager.Instance.AddText(int.Parse(arg0), string.Join(" ", args.Skip(1)));
                }
                next();
                break;

            case "code_rain":
                if (arg0 == "hide")
                {
                    InnerWorldCodeTextObjAnimationManager.Instance.HideAllObj();
                }
                else
                {
                    InnerWorldCodeTextObjAnimationManager.Instance.PlayAnimation(int.Parse(arg0));
                }
                next();
                break;

            case "prompt":
                ExecPromptCommand(args, next);
                break;

            case "bg":
                switch (arg0)
                {
                    case "special":
                        InnerWorldTalkBgTextManager.Instance.PlaySpecialAnimation(next);
                        break;
                    case "exit_center":
                        // この演出は終わりを通知しないので、始めたらすぐ次へ進む
                        InnerWorldTalkBgTextManager.Instance.PlayCenterCharaExitAnimation();
                        next();
                        break;
                    case "exit_together":
                        InnerWorldTalkBgTextManager.Instance.PlayExitAnimationTogether(next);
                        break;
                    default:
                        InnerWorldTalkBgTextManager.Instance.PlayExitAnimation(next);
                        break;
                }
                break;

            case "select":
                InnerWorldSpecialStorySelectManager.Instance.ShowSpecialStorySelectWindow(string.Join(" ", args), JumpToLabel);
                break;

            default:
                Debug.LogError(string.Format("story_id:{0} 不明な命令 {1}", _storyId, command));
                next();
                break;
        }
    }

    private void ExecPromptCommand(string[] args, Action next)
    {
        var window = InnerWorldPromptWindowObj.Instance;
        switch (args.Length > 0 ? args[0] : "")
        {
            case "hide":
                window.Hide();
                next();
                break;
            case "reset":
                window.Reset();
                next();
                break;
            case "warning":
                window.SetWarningCover(args[1] == "on");
                next();
                break;
            default:
                window.AddText(string.Join(" ", args), next);
                break;
        }
    }

    // label 列が一致する行から再生を続ける
    private void JumpToLabel(string label)
    {
        int index = _rows.FindIndex(x => x.label == label);
        if (index < 0)
        {
            Debug.LogError(string.Format("story_id:{0} ラベル {1} がありません", _storyId, label));
            PlayNextRow();
            return;
        }

        _rowIndex = index - 1;
        PlayNextRow();
    }

    private void ExecPcCommand(string[] args, Action next)
    {
        if (_pcObj == null)
        {
            _pcObj = Instantiate(storyPcObjPrefab, pieceParentRect).GetComponent<StoryPcObj>();
        }

        switch (args[0])
        {
            case "before":
            case "ready":
                int preMaxStages = int.Parse(args[1]);
                int maxStages = int.Parse(args[2]);
                _pcObj.Show(args[0], preMaxStages, maxStages, GetClearedTalkStageNum(maxStages));
                nextCursorObj.SetActive(true);
                _isWaitingKey = true;
                break;
            case "exec":
                _pcObj.Show("exec", 0, 0, 0, next);
                break;
            case "min":
                _pcObj.SetProgressAllowMinPer(ParseFloat(args[1]));
                next();
                break;
            case "max":
                _pcObj.SetProgressAllowMaxPer(ParseFloat(args[1]));
                next();
                break;
            case "wait":
                _pcObj.WaitPcProgress(ParseFloat(args[1]), next);
                break;
            case "warning":
                _pcObj.StartWarningMode(next);
                break;
            default:
                var pcObj = _pcObj;
                _pcObj = null;
                pcObj.Hide(next);
                break;
        }
    }

    // 会話ステージのうち一度でもスコアを残したものの数
    private int GetClearedTalkStageNum(int maxStages)
    {
        if (debugClearAllConditions)
        {
            return maxStages;
        }

        return TalkStageMasterManager.Instance.GetAll().Count(x => SaveDataAccessor.GetTalkStageMaxScore(x.stage_id) > 0);
    }

    private static float ParseFloat(string value)
    {
        return float.Parse(value, CultureInfo.InvariantCulture);
    }

    private void ExecFlagCommand(string[] args)
    {
        switch (args[0])
        {
            case "ready_normal_end":
                SaveDataAccessor.SetReadyNormalEndFlag(true);
                break;
            case "ready_together_end":
                SaveDataAccessor.SetReadyTogetherEndFlag(true);
                break;
            case "inner_world":
                SaveDataAccessor.SetInnerSystemWorld(true);
                break;
            case "sp":
                SaveDataAccessor.SetStorySpFlag(args[1]);
                break;
            case "after_stay_end_progress":
                SaveDataAccessor.IncrementAfterStayEndStoryProgress();
                break;
            case "after_stay_end_done":
                SaveDataAccessor.SetAfterStayEndContentsAllDoneFlag(true);
                break;
            default:
                Debug.LogError(string.Format("story_id:{0} 不明なフラグ {1}", _storyId, args[0]));
                break;
        }
    }

    // 名前(name)またはNGワード(ngword)を入力させ、確認してから保存する
    private void ShowLetterInput(string target, Action next)
    {
        var dialog = LetterInputDialog.CreateInstance();
        dialog.Show(LetterInputDialog.LETTER_TYPE.JA_HIRAGANA, (inputText) =>
        {
            // NGワードは単語リストにある読みのものだけ受け付ける
            if (target == "ngword" && NgWordMasterManager.Instance.GetFromWord(inputText) == null)
            {
                dialog.ShowAlertDialog(StringMasterManager.Instance.Get("STORY_INPUT_NG_WORD_NOT_FOUND"), () =>
                {
                    dialog.SetState(LetterInputDialog.STATE.LETTER_SELECT);
                });
                return;
            }

            dialog.ShowConfirmDialog(StringMasterManager.Instance.Get("STORY_INPUT_CONFIRM", inputText), (isYes) =>
            {
                if (!isYes)
                {
                    dialog.SetState(LetterInputDialog.STATE.LETTER_SELECT);
                    return;
                }

                if (target == "ngword")
                {
                    SaveDataAccessor.SetPlayerInputNgWord(inputText);
                }
                else
                {
                    SaveDataAccessor.SetPlayerName(inputText);
                }

                dialog.Hide();
                next();
            });
        });
    }

    private static bool IsInnerWorldScene()
    {
        return SceneManager.GetActiveScene().name == "InnerWorldScene";
    }

    private void EndStory()
    {
        if (_isEnd)
        {
            return;
        }
        _isEnd = true;

        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, () =>
        {
            // 異世界のストーリーは進行度を進めて次のストーリーへ
            if (IsInnerWorldScene())
            {
                if (isAfterSpecialTalkBattleStory)
                {
                    isAfterSpecialTalkBattleStory = false;
                }
                else
                {
                    SaveDataAccessor.IncrementInnerWorldStoryProgress();
                }
                SceneManager.LoadScene("InnerWorldScene");
                return;
            }

            // 異世界に切り替わったストーリーは読んだことにして異世界へ
            if (SaveDataAccessor.IsInnerSystemWorld())
            {
                SaveDataAccessor.SetStoryDoneFlag(_storyId);
                SceneManager.LoadScene("InnerWorldScene");
                return;
            }

            StageSelectManager.playedStageType = StageUnit.STAGE_UNIT_TYPE.STORY;
            StageSelectManager.playedStageTypeId = _storyId;
            SceneManager.LoadScene("StageSelectScene");
        });
    }
}
