using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays a story's StoryMaster rows from top to bottom. A row is one of two kinds:
///  - a talk row: applies bg, bgm and the character images, shows speaker_name and body, and waits
///    for decide or a click (holding R skips);
///  - a command row (speaker_side "command"): speaker_name is the command, body its arguments:
///    pc before|ready previousMaxStages maxStages / pc exec / pc min|max|wait percent / pc warning / pc hide,
///    letter show|hide, mail show|hide, think init|show characterIndex|hide, cutin word|hide,
///    input name|ngword (asks for it) or input special|ending1|smile (the input dialog's animations),
///    flag ready_normal_end|ready_together_end|inner_world|sp name|after_stay_end_done,
///    battle stageId, ending endingNo,
///    (inner world) inner_talk stageId [ready]|hide, npc_shot stageId, chara_text stageId words|hide, code_rain stageId|hide,
///    prompt words|hide|reset|warning on/off, bg special|exit|exit_center|exit_together,
///    select button,shown@word,label,button,shown@word,label,labelWhenBroken
///    (a label is the row whose label column holds that name).
/// After the last row the story returns to stage select as played (or to the inner world once it is set).
/// The inner world plays its own stories by saved progress: 1001 + inner-world progress, or, while the
/// content after the stay ending is started and not all done, 1101 + after-stay-end progress.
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

    // The story to play
    public static int playStoryId;

    // Set by the special talk battle: the next story is its result story, not the inner world's own
    public static bool isAfterSpecialTalkBattleStory;

    // Debug: the story conditions count as all met
    public static bool debugClearAllConditions;

    // Debug: the story played when playStoryId is 0
    public int debugPlayStoryId;

    public Image bgImage;
    public Image leftImage;
    public Image centerImage;
    public Image rightImage;
    public Text speakerNameText;
    public Text bodyText;
    public GameObject nextCursorObj;

    // The story pieces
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
    private bool _isAfterSpecialTalkBattleStory;
    private bool _isAfterStayEndContents;

    private StoryPcObj _pcObj;
    private StoryLetterObj _letterObj;
    private StoryMailObj _mailObj;
    private StoryCharacterThinkObj _thinkObj;
    private LetterInputDialog _letterInputAnimationDialog;

    private void Awake()
    {
        _instance = this;
        FadeCover.ReadyCover();
    }

    private void Start()
    {
        _storyId = playStoryId != 0 ? playStoryId : debugPlayStoryId;

        // The battle's flag is used up by the story it leads to, so no later story takes it for its own
        _isAfterSpecialTalkBattleStory = isAfterSpecialTalkBattleStory;
        isAfterSpecialTalkBattleStory = false;

        // The inner world plays the story of its saved progress (after the special battle, the one given)
        if (IsInnerWorldScene() && !_isAfterSpecialTalkBattleStory)
        {
            _isAfterStayEndContents = SaveDataAccessor.GetAfterStayEndContentsStartFlag() && !SaveDataAccessor.GetAfterStayEndContentsAllDoneFlag();
            _storyId = _isAfterStayEndContents ? 1101 + SaveDataAccessor.GetAfterStayEndStoryProgress() : 1001 + SaveDataAccessor.GetInnerWorldStoryProgress();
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

        // While the skip key is held, one row a frame
        if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick() || InputWrapper.Instance.GetStorySkipKeyPressing())
        {
            _isWaitingKey = false;
            nextCursorObj.SetActive(false);
            PlayNextRow();
        }
    }

    /// <summary>
    /// Debug: ends the story at once
    /// </summary>
    public void DebugSkipStory()
    {
        _isWaitingKey = false;
        EndStory();
    }

    /// <summary>
    /// Called when an inner-world talk stage ends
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

    // An empty image is hidden; the speaker is lit, the others dimmed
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
                CreatePieceOnce(ref _letterObj, storyLetterObjPrefab);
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
                CreatePieceOnce(ref _mailObj, storyMailObjPrefab);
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
                CreatePieceOnce(ref _thinkObj, storyCharacterThinkObjPrefab);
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
                if (arg0 == "name" || arg0 == "ngword")
                {
                    ShowLetterInput(arg0, next);
                }
                else
                {
                    StartCoroutine(PlayLetterInputAnimation(arg0, next));
                }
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
                // "ready" only readies the lines (no cursor) and goes on; the stage's next start shows the cursor
                if (arg0 == "hide")
                {
                    InnerWorldTalkManager.Instance.HideAllActiveTextObj();
                    next();
                }
                else if (args.Length > 1 && args[1] == "ready")
                {
                    InnerWorldTalkManager.Instance.StartStage(int.Parse(arg0), true);
                    next();
                }
                else
                {
                    InnerWorldTalkManager.Instance.StartStage(int.Parse(arg0));
                }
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
                        // This animation never calls back, so the story goes on at once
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
                Debug.LogError(string.Format("story_id:{0} unknown command {1}", _storyId, command));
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

    // Goes on from the row whose label column matches
    private void JumpToLabel(string label)
    {
        int index = _rows.FindIndex(x => x.label == label);
        if (index < 0)
        {
            Debug.LogError(string.Format("story_id:{0} no label {1}", _storyId, label));
            PlayNextRow();
            return;
        }

        _rowIndex = index - 1;
        PlayNextRow();
    }

    /// <summary>
    /// A story piece is made from its prefab under the piece parent the first time a row needs it.
    /// </summary>
    private void CreatePieceOnce<T>(ref T piece, GameObject prefab) where T : Component
    {
        if (piece == null)
        {
            piece = Instantiate(prefab, pieceParentRect).GetComponent<T>();
        }
    }

    private void ExecPcCommand(string[] args, Action next)
    {
        CreatePieceOnce(ref _pcObj, storyPcObjPrefab);

        switch (args[0])
        {
            case "before":
            case "ready":
                int preMaxStages = int.Parse(args[1]);
                int maxStages = int.Parse(args[2]);
                _pcObj.Show(args[0], preMaxStages, maxStages, debugClearAllConditions ? maxStages : SaveDataAccessor.GetClearedStageNum());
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
            case "after_stay_end_done":
                SaveDataAccessor.SetAfterStayEndContentsAllDoneFlag(true);
                break;
            default:
                Debug.LogError(string.Format("story_id:{0} unknown flag {1}", _storyId, args[0]));
                break;
        }
    }

    // Asks for the name (name) or an NG word (ngword), confirms it, then saves it
    private void ShowLetterInput(string target, Action next)
    {
        var dialog = LetterInputDialog.CreateInstance();
        dialog.Show(LetterInputDialog.LETTER_TYPE.JA_HIRAGANA, (inputText) =>
        {
            // An NG word is taken only when the word list has its reading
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

    // The input dialog's animations: special (with the glitch volume; the dialog closes after it),
    // ending1 and smile (for ending 1, one after the other on the same dialog)
    private IEnumerator PlayLetterInputAnimation(string type, Action next)
    {
        if (_letterInputAnimationDialog == null)
        {
            // The animation readies its texts in Start, so a new dialog plays from the next frame
            _letterInputAnimationDialog = LetterInputDialog.CreateInstance();
            yield return null;
        }
        var dialog = _letterInputAnimationDialog;

        switch (type)
        {
            case "special":
                dialog.ShowSpecialAnimation(glitchVolume, () =>
                {
                    _letterInputAnimationDialog = null;
                    dialog.Hide();
                    next();
                });
                break;
            case "ending1":
                dialog.ShowSpecialAnimationForEnding1(next);
                break;
            default:
                dialog.ShowSmileAnimationForEnding1(next);
                break;
        }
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
            // An inner-world story moves its progress on to the next story
            if (IsInnerWorldScene())
            {
                if (_isAfterStayEndContents)
                {
                    SaveDataAccessor.IncrementAfterStayEndStoryProgress();
                }
                else if (!_isAfterSpecialTalkBattleStory)
                {
                    SaveDataAccessor.IncrementInnerWorldStoryProgress();
                }
                SceneManager.LoadScene("InnerWorldScene");
                return;
            }

            // The story that switched to the inner world counts as read, and the inner world follows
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
