/*
 * Runs a chapter-clear result scene in two phases: a timed "before" intro, then an "after" screen
 * of chapter-specific results and two menu buttons. Awake hides every panel, and Start plays the
 * intro as a chain of timers and tweens. Only when that chain finishes does input open, through
 * the shared _isReceiveKey flag. The intro also collects NG words from cleared talk stages that
 * the player has hit. The after view picks random words from that list, fills in the result panel
 * for dispChapter, and builds _shareTextDetail. The first after button posts share text built from
 * _shareTextDetail; the second loads ChapterScene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using InControl;
using System;
using System.Linq;
using TMPro;

public class ChapterResultSceneManager : MonoBehaviour
{
    /// <summary>
    /// Update reads this to choose between the intro's single decide key and the after view's
    /// cursor keys; it changes only from BEFORE to AFTER.
    /// </summary>
    public enum STATE
    {
        BEFORE,
        AFTER,
    }

    [Header("-- before --")]
    public GameObject beforeContentObj;
    /// <summary>
    /// Being static, its value outlives scene loads and can be set before this scene starts; it
    /// picks the chapter master record, the intro text and which result panel is shown.
    /// </summary>
    public static int dispChapter = 1;
    public Text clearChapterPreTitleText;
    public Text clearChapterTitleText;
    public Text clearText;
    public RectTransform lineImageRect;
    public Text clearChapterDescText;
    public GameObject loadingObj;
    public RectTransform loadingDoneObjRect;
    public RectTransform seeResultButtonParentRect;
    public ConfigMenu beforeProgressButtonConfigMenu;


    private STATE _state;
    /// <summary>
    /// Gates both keyboard and mouse handling; it is cleared while tweens or dialogs run and set
    /// again in their completion callbacks.
    /// </summary>
    private bool _isReceiveKey;

    [Header("-- after --")]
    public GameObject afterContentNode;
    public RectTransform afterCommonButtonsParentRect;
    /// <summary>
    /// Index into afterCommonButtonsConfigMenus; 0 is the share action and 1 is the next-chapter
    /// action in ExecAfterDecide.
    /// </summary>
    private int _selectedIndex;
    public List<ConfigMenu> afterCommonButtonsConfigMenus = new List<ConfigMenu>();
    public RectTransform afterCommonButtonsCursorRect;
    public GameObject afterEffectPrefab;
    public RectTransform effectParentRect;
    public GameObject afterCommonButtonsBgObj;


    [Header("-- after harenchi judge --")]
    public GameObject harenchiJudgeContentObj;
    public Text harenchiJudgeTitleText;
    public Text harenchiJudgeScoreText;
    public Text harenchiJudgeTypeDescText;
    public TMP_Text harenchiJudgeLuckyWordTextForMosaic;

    [Header("-- after brain maker --")]
    public GameObject brainMakerContentObj;
    public Text brainMakerTitleText;
    public TMP_Text brainCenterText;
    public List<TMP_Text> brainLeftTexts;
    public List<TMP_Text> brainRightTexts;
    public List<TMP_Text> brainOutLineTexts;
    public List<TMP_Text> brainMiddleLineTexts;
    /// <summary>
    /// Indexed by the WORD_MOSAIC config value, so it needs one entry for every value that setting
    /// can take.
    /// </summary>
    public List<Material> mosaicFontMaterials = new List<Material>();
    /// <summary>
    /// Shuffled in place on each brain result; the brain patterns read up to three entries, so at
    /// least three colors are expected.
    /// </summary>
    public List<Color> brainTextColors = new List<Color>();

    [Header("-- after predict --")]
    public GameObject predictContentObj;
    public Text predictTitleText;
    public TMP_Text predictWordText;

    [Header("-- after 8 answer --")]
    public GameObject eightAnswerContentObj;
    public TMP_Text eightAnswerTitleText;
    public List<TMP_Text> eightAnswerBodyTexts;

    /// <summary>
    /// De-duplicated NG words the player hit in cleared stages; the BG word effect and every random
    /// result word draw from it.
    /// </summary>
    private List<string> _candidateHitDoneNgWordList = new List<string>();
    /// <summary>
    /// Filled by whichever Show* method ran and read only when sharing, so it must be set before
    /// the share button can run.
    /// </summary>
    private string _shareTextDetail = "";

    private void Awake()
    {
        // Every intro element starts invisible (alpha 0, line at zero width, empty description) so
        // the tweens in ShowResultBeforeView can fade and scale them in from nothing.
        clearChapterPreTitleText.color = ColorGetter.GetAlphaChangedColor(clearChapterPreTitleText.color, 0.0f);
        clearChapterTitleText.color = ColorGetter.GetAlphaChangedColor(clearChapterTitleText.color, 0.0f);
        clearText.color = ColorGetter.GetAlphaChangedColor(clearText.color, 0.0f);
        lineImageRect.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        clearChapterDescText.text = "";
        loadingObj.gameObject.SetActive(false);
        loadingDoneObjRect.gameObject.SetActive(false);
        seeResultButtonParentRect.gameObject.SetActive(false);
        afterContentNode.SetActive(false);
        afterCommonButtonsParentRect.gameObject.SetActive(false);

        harenchiJudgeContentObj.SetActive(false);
        brainMakerContentObj.SetActive(false);
        predictContentObj.SetActive(false);
        eightAnswerContentObj.SetActive(false);

        // Only the before panel starts active; the after panels stay off until ShowResultAfterView
        // turns on the one for this chapter.
        beforeContentObj.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        // The mouse handler is attached and input opened only after the whole intro finishes, so
        // neither a key nor a click can skip it midway.
        ShowResultBeforeView(() => 
        {
            beforeProgressButtonConfigMenu.OnClickedByMouse += OnBeforeConfigMenuClickedByMouse;
            _isReceiveKey = true;
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is handled while an intro tween, dialog or scene change is running.
        if (_isReceiveKey == false) { return; }

        switch (_state)
        {
            case STATE.BEFORE:
                if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
                {
                    ProgressBeforeToAfterView();
                }
                break;

            case STATE.AFTER:
                if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
                {
                    ExecAfterDecide();
                }
                else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
                {
                    // The cursor wraps around: with two buttons, UP from 0 goes to 1 and DOWN from
                    // 1 goes back to 0.
                    _selectedIndex--;
                    if (_selectedIndex < 0)
                    {
                        _selectedIndex = afterCommonButtonsConfigMenus.Count - 1;
                    }
                    AudioManager.Instance.PlaySe("cursor8");
                    UpdateSelectedCursorObj();
                }
                else if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DOWN))
                {
                    _selectedIndex++;
                    if (_selectedIndex >= afterCommonButtonsConfigMenus.Count)
                    {
                        _selectedIndex = 0;
                    }
                    AudioManager.Instance.PlaySe("cursor8");
                    UpdateSelectedCursorObj();
                }
                break;
        }
    }

    /// <summary>
    /// Each step starts in the callback of the one before it. The timeline is: wait 1 s, fade in
    /// the pre-title over 1 s, then the title after a further 1 s delay, wait 0.5 s, fade in the
    /// clear text over 1 s, grow the line after a 1 s delay over 0.7 s, run the loading phase for 7
    /// s, then grow the done bar over 0.5 s.
    /// </summary>
    private void ShowResultBeforeView(Action callback)
    {
        InstantTimer.Instance.Wait(1.0f, () =>
        {
            var chapterMaster = ChapterMasterManager.Instance.Get(dispChapter);

            clearChapterPreTitleText.text = StringMasterManager.Instance.Get(chapterMaster.chapter_pre_title_string_key);
            clearChapterTitleText.text = StringMasterManager.Instance.Get(chapterMaster.chapter_title_string_key);

            var duration = 1.0f;
            clearChapterPreTitleText.DOFade(1.0f, duration);
            clearChapterTitleText.DOFade(1.0f, duration).SetDelay(duration).OnComplete(() =>
            {
                InstantTimer.Instance.Wait(0.5f, () =>
                {
                    AudioManager.Instance.PlaySe("chapter_clear");
                    clearText.DOFade(1.0f, duration).OnComplete(() =>
                    {
                        // Filled here, before the BG words spawn from it; GetRandomHitDoneNgWord
                        // rebuilds the list only if it is still empty.
                        ReadyRandomHitDoneNgWordCandidateList();

                        lineImageRect.DOScaleX(1.0f, 0.7f).SetDelay(1.0f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            // NGワードから引いた単語をBGで流す
                            AudioManager.Instance.PlayLoopSe("heart_beat");
                            loadingObj.SetActive(true);
                            ChapterResultSceneBgWordManager.Instance.SpawnBgTextObj(_candidateHitDoneNgWordList);

                            // Chapter 4 uses its own description key; the other chapters put their
                            // result title into a shared key.
                            if (dispChapter == 4)
                            {
                                clearChapterDescText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_BEFORE_DESC_EIGHT_ANSWER");
                            }
                            else
                            {
                                clearChapterDescText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_BEFORE_DESC", GetResultTitle(dispChapter));
                            }
                            
                            // The heartbeat loop, the loading object and the floating words last
                            // exactly this long before they are all stopped together.
                            InstantTimer.Instance.Wait(7.0f, () => {
                                AudioManager.Instance.StopLoopSe();
                                AudioManager.Instance.PlaySe("accent");
                                loadingObj.SetActive(false);
                                ChapterResultSceneBgWordManager.Instance.HideAllBgTextObj();

                                loadingDoneObjRect.gameObject.SetActive(true);
                                loadingDoneObjRect.localScale = new Vector3(0.0f, 1.0f, 1.0f);
                                loadingDoneObjRect.DOScaleX(1.0f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => 
                                {
                                    seeResultButtonParentRect.gameObject.SetActive(true);
                                    // Runs only after the done bar finishes growing, which is what
                                    // opens input for the before phase.
                                    callback();
                                });
                            });

                        });
                    });
                });
            });
        });
    }

    private void OnBeforeConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        // Ignores clicks that arrive after input has been closed, for example while the after view
        // is being set up.
        if (_isReceiveKey == false) { return; }
        ProgressBeforeToAfterView();
    }

    /// <summary>
    /// Closes input, swaps the panels, switches the state and then reopens input. The after
    /// buttons' mouse handlers are attached here, and only here, because the state never returns to
    /// BEFORE.
    /// </summary>
    private void ProgressBeforeToAfterView()
    {
        _isReceiveKey = false;

        beforeContentObj.SetActive(false);
        ShowResultAfterView(dispChapter);

        _state = STATE.AFTER;

        afterCommonButtonsParentRect.gameObject.SetActive(true);
        _selectedIndex = 0;
        foreach (var c in afterCommonButtonsConfigMenus)
        {
            c.OnSelectedByMouse += OnAfterConfigMenuSelectedByMouse;
            c.OnClickedByMouse += OnAfterConfigMenuClickedByMouse;
        }
        UpdateSelectedCursorObj();

        _isReceiveKey = true;
    }

    private void ShowResultAfterView(int chapter)
    {
        AudioManager.Instance.PlaySe("result_disp");
        AudioManager.Instance.PlaySe("ahn");
        GameObject.Instantiate(afterEffectPrefab, effectParentRect);
        AudioManager.Instance.PlayBgm("rag");

        afterContentNode.SetActive(true);

        // Chapter numbers outside 1 to 4 show no result panel and leave _shareTextDetail empty.
        switch (chapter)
        {
            case 1:
                ShowHarenchiJudge(chapter);
                break;

            case 2:
                ShowBrainMaker(chapter);
                break;

            case 3:
                ShowPredict(chapter);
                break;
            case 4:
                ShowEightAnswer(chapter);
                break;
        }
    }


    private void OnAfterConfigMenuSelectedByMouse(ConfigMenu configMenu)
    {
        if (_isReceiveKey == false) { return; }
        // Hovering the button that is already selected does nothing, so the cursor sound does not
        // repeat.
        if (_selectedIndex == afterCommonButtonsConfigMenus.IndexOf(configMenu)) { return; }
        
        _selectedIndex = afterCommonButtonsConfigMenus.IndexOf(configMenu);
        AudioManager.Instance.PlaySe("cursor8");
        UpdateSelectedCursorObj();
    }

    private void OnAfterConfigMenuClickedByMouse(ConfigMenu configMenu)
    {
        if (_isReceiveKey == false) { return; }

        // Clicking a button that is not selected only selects it; a second click on the same
        // button runs its action.
        if (_selectedIndex != afterCommonButtonsConfigMenus.IndexOf(configMenu))
        {
            OnAfterConfigMenuSelectedByMouse(configMenu);
            return;
        }
        ExecAfterDecide();
    }
    

    private void ShowHarenchiJudge(int chapter)
    {
        harenchiJudgeTitleText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_PLAYER_COMMON_COLOR_1", SaveDataAccessor.GetPlayerName(), GetResultTitle(chapter));

        // Total hearts are offset by 8 and clamped into the five-entry table: 10 hearts gives
        // index 2, 5 hearts gives 0, and 20 hearts gives 4.
        int checkPattern = SaveDataAccessor.GetTotalHeartNum() - 8;
        checkPattern = Mathf.Clamp(checkPattern, 0, 4);
        string[] perWords = new string[5] { "69", "1919", "4545", "9999", "∞" };
        harenchiJudgeScoreText.text = StringMasterManager.Instance.Get("UI_PER", perWords[checkPattern]);

        string luckyWord = GetRandomHitDoneNgWord();
        harenchiJudgeLuckyWordTextForMosaic.text = luckyWord;
        // On screen, a mosaic word keeps its full text and gets the mosaic font material; the
        // share text instead has its middle character replaced.
        if (TalkTempMosaicWordList.GetTempMosaicWordList().Contains(luckyWord))
        {
            // モザイク文言だった場合はモザイク用マテリアルに差し替え
            harenchiJudgeLuckyWordTextForMosaic.fontSharedMaterial = GetMosaicFontMaterial();
        }

        harenchiJudgeContentObj.SetActive(true);
        _shareTextDetail = StringMasterManager.Instance.Get("SHARE_TEXT_HARENCHI_JUDGE", perWords[checkPattern], GetMosaicCenterReplacedTextIfNeeded(luckyWord));
    }

    private void ShowBrainMaker(int chapter)
    {
        brainMakerTitleText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_PLAYER_COMMON_COLOR_2", SaveDataAccessor.GetPlayerName(), GetResultTitle(chapter));

        // Three distinct words are always returned, because GetRandomHitDoneNgWord fills any
        // shortfall from the NG word master.
        var luckyWords = GetRandomHitDoneNgWord(3);
        // Ordering by fresh GUIDs shuffles the colors, so each brain role gets a random color from
        // the list.
        brainTextColors = brainTextColors.OrderBy(i => Guid.NewGuid()).ToList();
        
        // Picks one of four layouts with equal chance, since the int overload of Random.Range
        // excludes the upper bound (0 to 3).
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 3:
                // 99%
                SetBrainTexts(brainCenterText, luckyWords[0], brainTextColors[0]);
                SetBrainTexts(brainMiddleLineTexts, luckyWords[1], brainTextColors[1]);
                SetBrainTexts(brainOutLineTexts, luckyWords[1], brainTextColors[1]);
                _shareTextDetail = StringMasterManager.Instance.Get("SHARE_TEXT_BRAIN_MAKER_99_1", GetMosaicCenterReplacedTextIfNeeded(luckyWords[1]), GetMosaicCenterReplacedTextIfNeeded(luckyWords[0]));
                break;
            case 2:
                // 55:44:1
                SetBrainTexts(brainCenterText, luckyWords[0], brainTextColors[0]);
                SetBrainTexts(brainMiddleLineTexts, luckyWords[1], brainTextColors[1]);
                SetBrainTexts(brainOutLineTexts, luckyWords[2], brainTextColors[2]);
                _shareTextDetail = StringMasterManager.Instance.Get(
                    "SHARE_TEXT_BRAIN_MAKER_55_44_1",
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[2]),
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[1]),
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[0]));
                break;

            case 1:
                // 80:20
                SetBrainTexts(brainCenterText, luckyWords[0], brainTextColors[0]);
                // The middle ring gets an empty string and a default (all-zero, so transparent)
                // color, which leaves it blank in the two-word layout.
                SetBrainTexts(brainMiddleLineTexts, "", new Color()); // ダミーで入れる様に変更
                SetBrainTexts(brainOutLineTexts, luckyWords[1], brainTextColors[1]);
                // A zero-duration DOScale makes the center text twice its size at once, enlarging
                // the main word in this layout.
                brainCenterText.rectTransform.DOScale(2.0f, 0.0f);
                _shareTextDetail = StringMasterManager.Instance.Get(
                    "SHARE_TEXT_BRAIN_MAKER_80_20",
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[1]),
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[0]));
                break;

            case 0:
            default:
                // 50:50
                SetBrainTexts(brainCenterText, "", new Color()); // ダミーで入れる様に変更
                SetBrainTexts(brainLeftTexts, luckyWords[0], brainTextColors[0]);
                SetBrainTexts(brainRightTexts, luckyWords[1], brainTextColors[1]);
                _shareTextDetail = StringMasterManager.Instance.Get(
                    "SHARE_TEXT_BRAIN_MAKER_50_50", 
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[0]), 
                    GetMosaicCenterReplacedTextIfNeeded(luckyWords[1]));
                break;
        }

        brainMakerContentObj.SetActive(true);
    }

    private void ShowPredict(int chapter)
    {
        predictTitleText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_PREDICT_COLOR", SaveDataAccessor.GetPlayerName());

        string luckyWord = GetRandomHitDoneNgWord();
        predictWordText.text = luckyWord;

        // Uses the same mosaic check as the judge panel: the material is swapped on screen, and
        // the middle character is replaced in the share text.
        if (TalkTempMosaicWordList.GetTempMosaicWordList().Contains(luckyWord))
        {
            // モザイク文言だった場合はモザイク用マテリアルに差し替え
            predictWordText.fontSharedMaterial = GetMosaicFontMaterial();
        }

        predictContentObj.SetActive(true);
        _shareTextDetail = StringMasterManager.Instance.Get("SHARE_TEXT_AKINATOR", SaveDataAccessor.GetPlayerName(), GetMosaicCenterReplacedTextIfNeeded(luckyWord));
    }

    private void ShowEightAnswer(int chapter)
    {
        eightAnswerTitleText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_EIGHT_ANSWER_TITLE", SaveDataAccessor.GetPlayerName());

        List<string> stringKeyList = new List<string>();
        // Builds the 24 keys "..._01" to "..._24"; the "00" format pads single digits, so 5
        // becomes "05".
        for (int i = 1; i <= 24; i++)
        {
            stringKeyList.Add("CHAPTER_RESULT_EIGHT_ANSWER_" + i.ToString("00"));
        }
        // A GUID shuffle, so each body text takes a different template at random and no template
        // is used twice.
        stringKeyList = stringKeyList.OrderBy(i => Guid.NewGuid()).ToList();

        // Asks for eight words; this assumes eightAnswerBodyTexts has no more than eight entries,
        // since word i goes with body text i.
        var wordList = GetRandomHitDoneNgWord(8);
        var mosaicMat = GetMosaicFontMaterial();
        List<string> resultTextList = new List<string>();

        // Range(0, 100) gives 0 to 99, so values 0 to 4 (a 5% chance) choose the rare layout,
        // where every line uses template 01 with the same first word.
        if (UnityEngine.Random.Range(0, 100) < 5)
        {
            // レア演出
            // モザイク適用
            string lastWord = wordList[0];
            if (TalkTempMosaicWordList.GetTempMosaicWordList().Contains(lastWord))
            {
                // Replaces the middle character: for a 5-letter word halfIndex is 2, so characters
                // 0 and 1 are kept, character 2 becomes the mosaic letter, and 3 and 4 follow.
                int halfIndex = (lastWord.Length / 2);
                lastWord = lastWord.Substring(0, halfIndex) + Define.MOSAIC_REPLACE_LETTER + lastWord.Substring(halfIndex + 1);
            }

            foreach (var eightAnswerBodyText in eightAnswerBodyTexts)
            {
                eightAnswerBodyText.text = StringMasterManager.Instance.Get("CHAPTER_RESULT_EIGHT_ANSWER_01", lastWord);
                resultTextList.Add(eightAnswerBodyText.text); //共有用
            }
        }
        else
        {
            // 通常パターン
            for (int i = 0; i < eightAnswerBodyTexts.Count; i++)
            {
                string word = wordList[i];
                // モザイク適用
                if (TalkTempMosaicWordList.GetTempMosaicWordList().Contains(word))
                {
                    int halfIndex = (word.Length / 2);
                    word = word.Substring(0, halfIndex) + Define.MOSAIC_REPLACE_LETTER + word.Substring(halfIndex + 1);
                }
                eightAnswerBodyTexts[i].text = StringMasterManager.Instance.Get(stringKeyList[i], word);
                resultTextList.Add(eightAnswerBodyTexts[i].text); //共有用
            }
        }

        eightAnswerContentObj.SetActive(true);
        _shareTextDetail = "";
        // Shares at most four lines, numbering each by replacing "# " with "1. ", "2. " and so on.
        // With eight results, the output is four numbered lines followed by a line holding "...".
        for (int i = 0; i < resultTextList.Count; i++)
        {
            if (i > 0) { _shareTextDetail += "\n"; }
            if (i >= 4) {
                _shareTextDetail += "...";
                break;
            }
            _shareTextDetail += resultTextList[i].Replace("# ", (i + 1).ToString() + ". ");
        }
    }

    /// <summary>
    /// Wraps a single text in a list so the layout code can treat a lone text and a group of texts
    /// the same way.
    /// </summary>
    private void SetBrainTexts(TMP_Text text, string word, Color textColor)
    {
        List<TMP_Text> list = new List<TMP_Text>();
        list.Add(text);
        SetBrainTexts(list, word, textColor);
    }
    private void SetBrainTexts(List<TMP_Text> texts, string word, Color textColor)
    {
        // Checked once per call, since every text in the group shows the same word.
        bool isMosaic = TalkTempMosaicWordList.GetTempMosaicWordList().Contains(word);
        var mosaicFontMat = GetMosaicFontMaterial();

        foreach (var brainText in texts)
        {
            brainText.text = word;
            brainText.color = textColor;

            if (isMosaic)
            {
                // モザイク文言だった場合は内部置換
                int halfIndex = (word.Length / 2);
                // Brain texts hide a mosaic word by replacing its middle character instead of
                // swapping the font material, so the replaced text is what appears on screen.
                brainText.text = word.Substring(0, halfIndex) + Define.MOSAIC_REPLACE_LETTER + word.Substring(halfIndex + 1);
            }
        }
    }

    /// <summary>
    /// Returns an empty string for chapters outside 1 to 4, so the format calls that use it still
    /// get a value.
    /// </summary>
    private string GetResultTitle(int chapter)
    {
        switch (chapter)
        {
            case 1:
                return StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_SEXUALNESS");
            case 2:
                return StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_BRAIN");
            case 3:
                return StringMasterManager.Instance.Get("CHAPTER_RESULT_TITLE_PREDICT");
            case 4:
                return StringMasterManager.Instance.Get("TODO");
        }
        return ""; // 不正値
    }

    /// <summary>
    /// Goes through every cleared talk stage and each of its talks that has a target list. A hit NG
    /// word is added once, even if it was hit in several stages.
    /// </summary>
    private void ReadyRandomHitDoneNgWordCandidateList()
    {
        foreach (var talkStageMaster in TalkStageMasterManager.Instance.GetAll())
        {
            if (SaveDataAccessor.IsTalkStageCleared(talkStageMaster.stage_id) == false) { continue; }
            
            var hitWordIdList = SaveDataAccessor.GetTalkStageHitWordIdList(talkStageMaster.stage_id);

            List<TalkMaster> dataList = TalkMasterManager.Instance.GetDataList(talkStageMaster.stage_id);
            for (int talkIndex = 0; talkIndex < dataList.Count; talkIndex++)
            {
                TalkMaster dispData = dataList[talkIndex];

                // target_word_listが存在していればノルマがある
                if (dispData.target_word_list == "") { continue; }

                // Each comma-separated entry is expected to be "target@ng"; the part after '@' is
                // the NG word that is collected.
                string[] targetWordNgWordInfoList = StringUtility.RemoveNewLines(dispData.target_word_list).Split(',');
                int dataIndex = 0;
                foreach (string targetWordNgWord in targetWordNgWordInfoList)
                {
                    string[] targetWordNgWordInfo = targetWordNgWord.Split('@');
                    if (targetWordNgWordInfo.Length != 2)
                    {
                        Debug.LogError("TalkMasterのtarget_word_list[" + dispData.target_word_list + "]の構造がおかしい");
                        continue;
                    }

                    // A hit id packs the talk index and the entry position: the third well-formed
                    // entry of talk 2 gives 2 * 10 + 2 = 22. Malformed entries skip the increment,
                    // so they use no position.
                    int hitWordId = talkIndex * 10 + dataIndex++;
                    if (hitWordIdList.Contains(hitWordId))
                    {
                        var ngWord = targetWordNgWordInfo[1];
                        if (_candidateHitDoneNgWordList.Contains(ngWord) == false)
                        {
                            _candidateHitDoneNgWordList.Add(ngWord);
                        }
                    }
                }
            }
        }
    }

    private string GetRandomHitDoneNgWord()
    {
        // Always gets one word, because the count overload fills up to the count requested.
        return GetRandomHitDoneNgWord(1)[0];
    }

    private List<string> GetRandomHitDoneNgWord(int count)
    {
        if (_candidateHitDoneNgWordList.Count == 0)
        {
            ReadyRandomHitDoneNgWordCandidateList();
        }

        // The draws work on a copy, so removing drawn words never shrinks the cached candidate
        // list.
        List<string> candidateList = new List<string>(_candidateHitDoneNgWordList);

        List<string> resultList = new List<string>();
        while (resultList.Count < count)
        {
            if (candidateList.Count == 0)
            {
                // 候補が尽きた時
                break;
            }

            // Draws without replacement, so words from the candidate list never repeat within one
            // result.
            int randomIndex = UnityEngine.Random.Range(0, candidateList.Count);
            resultList.Add(candidateList[randomIndex]);
            candidateList.RemoveAt(randomIndex);
        }
        // Fills any shortfall with random master words that are not already in the result. For
        // example, with two candidates and a count of 3, both candidates come first, then one
        // master word.
        while (resultList.Count < count)
        {
            // 取れないときはランダム
            var randomWord = NgWordMasterManager.Instance.GetRandom().disp_word;
            if (resultList.Contains(randomWord) == false)
            {
                resultList.Add(randomWord);
            }
        }

        return resultList;
    }

    private Material GetMosaicFontMaterial()
    {
        // The config value is used directly as a list index.
        return mosaicFontMaterials[SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC)];
    }

    private void UpdateSelectedCursorObj()
    {
        for (int i = 0; i < afterCommonButtonsConfigMenus.Count; i++)
        {
            var isSelected = i == _selectedIndex;
            afterCommonButtonsConfigMenus[i].SetSelectedStatus(isSelected);
            if (isSelected)
            {
                // The cursor is re-parented under the selected button's rect with
                // worldPositionStays false, so it keeps its local offset and follows that button.
                afterCommonButtonsCursorRect.SetParent(afterCommonButtonsConfigMenus[i].selfRect, false);
            }
        }
    }

    private void ExecAfterDecide()
    {
        _isReceiveKey = false; // SelectDialogを開いた時はここで弾いておかないとすり抜けちゃうので

        AudioManager.Instance.PlaySe("decide42");
        switch (_selectedIndex)
        {
            case 0:
                {
                    // Index 0 is the share action: after the player confirms, it hides the
                    // buttons, builds the share text and starts the upload.
                    SelectDialog.SimpleShow(StringMasterManager.Instance.Get("CHAPTER_RESULT_SHARE_WAIT"), (isOk) =>
                    {
                        if (isOk == false)
                        {
                            _isReceiveKey = true;
                            return;
                        }
                        // Captured by both the upload callback and the 2 s timer below, so the
                        // timer does not reopen input while the error dialog is showing.
                        var isDuringErrorDialog = false;
                        afterCommonButtonsParentRect.gameObject.SetActive(false);

                        // The background is restored later only if it was active at this point and
                        // this code hid it.
                        var isHideBgObj = false;
                        if (afterCommonButtonsBgObj.activeInHierarchy)
                        {
                            afterCommonButtonsBgObj.gameObject.SetActive(false);
                            isHideBgObj = true;
                        }

                        string shareText = "";
                        if (dispChapter == 4)
                        {
                            shareText = StringMasterManager.Instance.Get("CHAPTER_RESULT_SHARE_TEXT_EIGHT_ANSWER", SaveDataAccessor.GetPlayerName());
                        }
                        else
                        {
                            shareText = StringMasterManager.Instance.Get("CHAPTER_RESULT_SHARE_TEXT", SaveDataAccessor.GetPlayerName(), GetResultTitle(dispChapter));
                        }
                        // The share text has this layout: the header line, a blank line, "----",
                        // the chapter detail, "----", a blank line, and then the game info line.
                        shareText += "\n\n----\n" + _shareTextDetail + "\n----\n\n" + StringMasterManager.Instance.Get("CHAPTER_RESULT_SHARE_GAME_URL", Define.URL_GAME_INFO);

                        // Failure is handled only in the callback; on success, the buttons come
                        // back through the timer below.
                        ShareTweet.Instance.UploadAndTweet(null, Define.IMGUR_CLIENT_ID, shareText, null, (result) =>
                        {
                            if (result == false)
                            {
                                isDuringErrorDialog = true;
                                _isReceiveKey = false;

                                DefaultDialog.SimpleShow(StringMasterManager.Instance.Get("CHAPTER_RESULT_SHARE_ERROR"), () =>
                                {
                                    isDuringErrorDialog = false;

                                    afterCommonButtonsParentRect.gameObject.SetActive(true);
                                    if (isHideBgObj)
                                    {
                                        afterCommonButtonsBgObj.gameObject.SetActive(true);
                                    }


                                    _isReceiveKey = true;
                                });
                            }
                        });

                        // After 2 s, the buttons and input come back no matter whether the upload
                        // has finished, unless the error dialog is open; in that case, closing the
                        // dialog restores them.
                        InstantTimer.Instance.Wait(2.0f, () =>
                        {
                            if (isDuringErrorDialog == false)
                            {
                                afterCommonButtonsParentRect.gameObject.SetActive(true);
                                if (isHideBgObj)
                                {
                                    afterCommonButtonsBgObj.gameObject.SetActive(true);
                                }

                                _isReceiveKey = true;
                            }
                        });
                    });
                }
                break;
            case 1:
                {
                    // Index 1 moves on: it fades out the BGM over 1.5 s and fades the screen to
                    // black, then waits 1 s before loading ChapterScene. Input stays closed, so
                    // nothing can run during the change.
                    SelectDialog.SimpleShow(StringMasterManager.Instance.Get("CHAPTER_RESULT_PROGRESS_NEXT_CONFIRM"), (isYes) =>
                    {
                        if (isYes == false)
                        {
                            _isReceiveKey = true;
                            return;
                        }

                        AudioManager.Instance.StopBgm(1.5f);
                        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, FadeCover.FADE_COLOR.BLACK, () =>
                        {
                            InstantTimer.Instance.Wait(1.0f, () =>
                            {
                                SceneManager.LoadScene("ChapterScene");
                            });
                        });
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Gives the share-text form of a word: a mosaic word has its middle character replaced, as in
    /// the brain texts, and any other word is returned unchanged.
    /// </summary>
    private string GetMosaicCenterReplacedTextIfNeeded(string word)
    {
        if (TalkTempMosaicWordList.GetTempMosaicWordList().Contains(word))
        {
            int halfIndex = (word.Length / 2);
            word = word.Substring(0, halfIndex) + Define.MOSAIC_REPLACE_LETTER + word.Substring(halfIndex + 1);
        }
        return word;
    }
}
