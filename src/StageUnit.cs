/*
 * One cell of the stage select grid. It holds its type and id, links to up to four neighbours, and
 * an optional unit that must be cleared before this one opens. Awake registers the unit with
 * StageSelectManager, and Start reads save data to draw the type-specific visuals and to set the
 * open state. Its public methods answer the movement checks, where a neighbour counts only when it
 * is opened, and the start check. They also play the enter, exit and heart-shortage animations.
 * The heart requirement is cached per difficulty in selfRequireHeartNum, and each method that
 * reads it first calls UpdateSelfRequireHeartNumIfNeeded.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class StageUnit : MonoBehaviour
{
    /// <summary>
    /// Unit kinds. TALK and STORY use hearts and the speech popup, while ROAD ignores mouse input
    /// and is placed on a half-size grid.
    /// </summary>
    public enum STAGE_UNIT_TYPE
    {
        NONE,
        TALK,
        STORY,
        TRANSIT,
        ROAD,
        CHAPTER_CHANGER,
        TUTORIAL,
        STATUS_UP,
        TREASURE,
    }

    /// <summary>
    /// For units in the same loaded scene, Awake runs before any Start. So a TALK unit's lock icons
    /// are hidden before another unit's Start can turn one on through ShowKeyLockIcon. The
    /// requirement label is also filled here for TALK and STORY.
    /// </summary>
    private void Awake()
    {
        switch (stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                keyLockIconObj.SetActive(false);
                keyLockIconOpenObj.SetActive(false);
                this.UpdateSelfRequireHeartNumIfNeeded();
                break;
            case STAGE_UNIT_TYPE.STORY:
                this.UpdateSelfRequireHeartNumIfNeeded();
                break;
        }

        // Every type registers, ROAD included.
        StageSelectManager.Instance.RegistStageUnitList(this);
    }

    private void Start()
    {
        ExecSetUpStage();

        // A unit without a MouseEventDetection gets no hover or click forwarding.
        if (mouseEventDetection != null)
        {
            mouseEventDetection.OnHoverEnter  += OnMouseEnter;
            mouseEventDetection.OnClicked     += OnMouseClicked;
        }
    }

    private void OnMouseEnter()
    {
        // Road cells can't be selected, so hovering over them is ignored.
        if (stageUnitType == STAGE_UNIT_TYPE.ROAD)
        {
            return;
        }        
        StageSelectManager.Instance.MouseMoveInput(this);
    }

    private void OnMouseClicked()
    {
        // Clicks on road cells are ignored for the same reason.
        if (stageUnitType == STAGE_UNIT_TYPE.ROAD)
        {
            return;
        }   
        StageSelectManager.Instance.MouseClickInput(this);
    }

    /// <summary>
    /// Draws the type-specific visuals from save data and then decides the open state. A unit with
    /// no openRequireClearStage is open from the start. Otherwise it opens once that unit reports
    /// cleared, and the key-lock state is checked instead of the clear flag when
    /// isOpenRequireKeyLockClear is set.
    /// </summary>
    private void ExecSetUpStage()
    {
        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                this.stageNoText.text = this.stageUnitTypeId.ToString();
                // All hearts are switched off first. UpdateHeartObjShowCount then switches on as
                // many as the saved count.
                foreach (var heartObj in this.hearObjList)
                {
                    heartObj.SetActive(false);
                }

                this.fukidashiRect.gameObject.SetActive(false);
                UpdateHeartObjShowCount();
                UpdateTalkStageUnitColor();
                break;
            case STAGE_UNIT_TYPE.STORY:
                this.fukidashiRect.gameObject.SetActive(false);
                UpdateStoryUnitStatus();
                break;
            case STAGE_UNIT_TYPE.STATUS_UP:
                UpdatePlayerStatusUpUnitStatus();
                break;
            case STAGE_UNIT_TYPE.TREASURE:
                UpdateTreasureUnitStatus();
                break;
        }

        if (this.openRequireClearStage == null)
        {
            this.isOpened = true;
        }else
        {
            this.isOpened = this.openRequireClearStage.IsStageCleared(this.isOpenRequireKeyLockClear);
        }
        
        UpdateOpenedVisual();
    }

    /// <summary>
    /// Toggles the opened and not-opened content roots, either of which may be unset.
    /// </summary>
    private void UpdateOpenedVisual()
    {
        if (this.openedContentParent != null)
        {
            this.openedContentParent.SetActive(this.isOpened);
        }
        if (this.notOpenedContentParent != null)
        {
            this.notOpenedContentParent.SetActive(!this.isOpened);
        }
        
        // With key-lock opening, the gating unit shows an open lock once this unit is opened and a
        // closed lock before that. This path expects openRequireClearStage to be set.
        if (this.isOpenRequireKeyLockClear)
        {
            this.openRequireClearStage.ShowKeyLockIcon(this.isOpened);
        }
    }

    /// <summary>
    /// Called on the gating unit. The closed lock shows while isOpen is false and the open lock
    /// while it is true, so at most one of the two is active.
    /// </summary>
    public void ShowKeyLockIcon(bool isOpen)
    {
        if (this.keyLockIconObj != null)
        {
            this.keyLockIconObj.SetActive(!isOpen);   
        }
        
        if (this.keyLockIconOpenObj != null)
        {
            this.keyLockIconOpenObj.SetActive(isOpen);   
        }
    }

    public bool IsOpened()
    {
        return this.isOpened;
    }

    /// <summary>
    /// Opens the unit whatever the save data says, and spawns the open effect when a prefab is set.
    /// </summary>
    public void ExecOpenWithAnimation()
    {
        this.isOpened = true;
        UpdateOpenedVisual();

        if (openEffectPrefab != null)
        {
            var effectObj  = UnityEngine.Object.Instantiate(this.openEffectPrefab, StageSelectManager.Instance.GetUIEffectRectTransform());
            // 位置を装飾位置にコピー
            var effectRect = effectObj.GetComponent<RectTransform>();
            // Copying localPosition lines the effect up only while the effect parent and this
            // unit's parent share one coordinate space.
            effectRect.localPosition = this.GetComponent<RectTransform>().localPosition;
        }
    }

    // Hearの表示数更新
    public void UpdateHeartObjShowCount()
    {
        if (this.stageUnitType != STAGE_UNIT_TYPE.TALK) return;
        
        // Example: a saved count of 2 with three heart objects shows the first two. A count at or
        // above the list size shows them all.
        int heartCount = SaveDataAccessor.GetTalkStageHeartCount(this.stageUnitTypeId);
        for (int i = 0; i < this.hearObjList.Count; i++)
        {
            this.hearObjList[i].SetActive(heartCount > i);
        }
    }

    /// <summary>
    /// ストーリーマスの状態を反映
    /// クリア済みフラグ：グレーアウト
    /// </summary>
    public void UpdateStoryUnitStatus()
    {
        // A cleared story cell is dimmed to grey, 150/255 on each channel. An uncleared one keeps
        // its current colour.
        bool isClear = SaveDataAccessor.GetStoryDoneFlag(this.stageUnitTypeId);
        if (isClear)
        {
            this.selfImage.color = new Color(150 / 255f, 150 / 255f, 150 / 255f);
        }
    }

    public void UpdatePlayerStatusUpUnitStatus()
    {
        // Same dimming rule, read from the status-up done flag.
        bool isClear = SaveDataAccessor.GetPlayerStatusUpUnitDoneFlag(this.stageUnitTypeId);
        if (isClear)
        {
            this.selfImage.color = new Color(150 / 255f, 150 / 255f, 150 / 255f);
        }
    }

    public void UpdateTreasureUnitStatus()
    {
        // Same dimming rule, read from the treasure done flag.
        bool isClear = SaveDataAccessor.GetTreasureUnitDoneFlag(this.stageUnitTypeId);
        if (isClear)
        {
            this.selfImage.color = new Color(150 / 255f, 150 / 255f, 150 / 255f);
        }
    }

    public void UpdateTalkStageUnitColor()
    {
        // Only battle talk stages are recoloured. Other talk stages keep the image colour.
        if (this.isBattleStage)
        {
            this.selfImage.color = this.battleStageColor;
        }        
    }

    /// <summary>
    /// Invokes the callback at once with no animation, so the callback must not be null.
    /// </summary>
    public void ExecStatusUpAnimation(Action callback)
    {
        callback.Invoke();
    }

    // stageのステージ遂行条件を満たしているかを返す
    public bool IsCanStartStage()
    {
        // TALK: a cleared stage can always be replayed, and otherwise the total hearts must reach
        // the requirement. STORY: hearts must suffice, and the story must be unplayed unless the
        // debug replay flag is on. TREASURE can be taken only while not done. STATUS_UP and
        // TUTORIAL always start, and every other type cannot.
        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                // クリア済みならハート判定を通過する
                bool talkIsCleared = SaveDataAccessor.IsTalkStageCleared(stageUnitTypeId);
                if (talkIsCleared) return true;
                
                // ハート所持数充足判定
                UpdateSelfRequireHeartNumIfNeeded();
                return SaveDataAccessor.GetTotalHeartNum() >= this.selfRequireHeartNum;
            case STAGE_UNIT_TYPE.STORY:
                // ハート所持数充足判定
                UpdateSelfRequireHeartNumIfNeeded();
                if (SaveDataAccessor.GetTotalHeartNum() < this.selfRequireHeartNum)
                {
                    return false;
                }
                
                // クリア済み判定
                if (Define.DEBUG_STORY_PLAY_ANY_TIMES_FLAG)
                {
                    return true;
                }
                
                return ! SaveDataAccessor.GetStoryDoneFlag(stageUnitTypeId);
            case STAGE_UNIT_TYPE.STATUS_UP:
                return true;
            case STAGE_UNIT_TYPE.TREASURE:
                return !SaveDataAccessor.GetTreasureUnitDoneFlag(stageUnitTypeId);
            case STAGE_UNIT_TYPE.TUTORIAL:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Shows the heart popup when the player steps onto an unfinished TALK or STORY unit whose
    /// requirement is above the total hearts.
    /// </summary>
    public void ShowPlayerEnterAnimationIfNeeded()
    {
        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                // クリア済みなら何もしない
                bool talkIsCleared = SaveDataAccessor.IsTalkStageCleared(stageUnitTypeId);
                if (talkIsCleared) return;
                ShowOrHidePopUpWindowIfNeeded();
                break;
            case STAGE_UNIT_TYPE.STORY:
                // クリア済みなら何もしない
                bool storyIsCleared = SaveDataAccessor.GetStoryDoneFlag(stageUnitTypeId);
                if (storyIsCleared) return;
                ShowOrHidePopUpWindowIfNeeded();
                break;
        }
    }

    private void ShowOrHidePopUpWindowIfNeeded()
    {
        UpdateSelfRequireHeartNumIfNeeded();
        // Example: a requirement of 5 with 3 hearts shows the popup. With 5 or more hearts, a
        // visible popup is hidden.
        if (this.selfRequireHeartNum > SaveDataAccessor.GetTotalHeartNum())
        {
            this.ShowPopUpWindow();
        }else if (this.fukidashiRect.gameObject.activeInHierarchy)
        {
            this.HidePopUpWindow();
        }
    }

    private void ShowPopUpWindow()
    {
        // The popup pops in from scale 0 to 1 with an overshoot. A hide still running is killed
        // first, so its end does not deactivate the popup shown now.
        this.fukidashiRect.DOKill();
        this.fukidashiRect.localScale = Vector3.zero;
        this.fukidashiRect.gameObject.SetActive(true);

        this.fukidashiRect.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack);
    }
    
    /// <summary>
    /// Shrinks over 0.2 s and deactivates only when the tween completes, which is why
    /// ShowPopUpWindow kills pending tweens first.
    /// </summary>
    private void HidePopUpWindow()
    {
        this.fukidashiRect.DOScale(0.0f, 0.2f).SetEase(Ease.InBack).
            OnComplete(() =>
            {
                this.fukidashiRect.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Starts at -1, so the first call with any non-negative difficulty computes the requirement.
    /// </summary>
    private int lastDifficultyWhenUpdateSelfRequireHeartNum = -1;
    
    /// <summary>
    /// 自身のハート数表示を更新、変化を無駄に演算しないよう、必要であれば呼ぶ
    /// </summary>
    private void UpdateSelfRequireHeartNumIfNeeded()
    {
        // Recomputes only when the configured difficulty has changed since the last call, so
        // repeated checks skip the master lookup.
        int configDifficulty = SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY);
        if (configDifficulty == this.lastDifficultyWhenUpdateSelfRequireHeartNum) return;
        this.lastDifficultyWhenUpdateSelfRequireHeartNum = configDifficulty;
        
        // Difficulties other than easy (0, as in DifficultySelectDialog) all use the non-easy requirement.
        bool isEasy = (configDifficulty == 0); 

        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                // The master is looked up by type name ("TALK" or "STORY"), unit id and easy flag,
                // and the label is refreshed together with the value.
                this.selfRequireHeartNum = StageRequireHeartMasterManager.Instance.GetRequireHeartNum(this.stageUnitType.ToString(), this.stageUnitTypeId, isEasy);
                this.requireHeartNumText.text = this.selfRequireHeartNum.ToString();
                break;
            case STAGE_UNIT_TYPE.STORY:
                this.selfRequireHeartNum = StageRequireHeartMasterManager.Instance.GetRequireHeartNum(this.stageUnitType.ToString(), this.stageUnitTypeId, isEasy);
                this.requireHeartNumText.text = this.selfRequireHeartNum.ToString();
                break;
        }

    }


    /// <summary>
    /// Hides a visible heart popup when the player leaves a TALK or STORY unit. Other types return
    /// before fukidashiRect is touched.
    /// </summary>
    public void ShowPlayerExitAnimationIfNeeded()
    {
        // 動作対象を選択
        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                break;
            case STAGE_UNIT_TYPE.STORY:
                break;            
            default:
                return;
        }

        if (this.fukidashiRect.gameObject.activeInHierarchy)
        {
            this.HidePopUpWindow();
        }
    }

    // 必要ハート数を満たしていない場合演出を挟む
    public void PlayHeartNotEnoughAnimationIfNeeded(Action callback)
    {
        // 動作対象を選択
        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                // クリア済み
                bool talkIsCleared = SaveDataAccessor.IsTalkStageCleared(stageUnitTypeId);
                if (talkIsCleared)
                {
                    callback();
                    return;
                }
                
                break;
            case STAGE_UNIT_TYPE.STORY:
                // クリア済み
                bool storyIsCleared = SaveDataAccessor.GetStoryDoneFlag(stageUnitTypeId);
                if (storyIsCleared)
                {
                    callback();
                    return;
                }
                
                break;            
            // Types without a heart requirement pass straight through to the callback.
            default:
                callback();
                return;
        }
    
        // ハートを満たしていれば完了
        UpdateSelfRequireHeartNumIfNeeded();
        // When hearts suffice, the callback runs at once. Otherwise it waits until the shake ends
        // and the shortage dialog is closed, so the caller is called back in either case.
        if (this.selfRequireHeartNum <= SaveDataAccessor.GetTotalHeartNum())
        {
            callback();
            return;
        }
        
        // 不足していれば音を鳴らしてUIを揺らす
        AudioManager.Instance.PlaySe("beap_cant");

        Sequence sequence = DOTween.Sequence();
        // The popup moves +10, then -20, then +10 units in 0.05 s steps, ending where it started
        // after 0.15 s.
        float    MOVE_LENGTH               = 10;
        float    MOVE_ANIMATION_PIECE_TIME = 0.05f;
        sequence.
            Append(this.fukidashiRect.DOLocalMoveX(MOVE_LENGTH, MOVE_ANIMATION_PIECE_TIME).SetRelative()).
            Append(this.fukidashiRect.DOLocalMoveX(-MOVE_LENGTH * 2, MOVE_ANIMATION_PIECE_TIME).SetRelative()).
            Append(this.fukidashiRect.DOLocalMoveX(MOVE_LENGTH, MOVE_ANIMATION_PIECE_TIME).SetRelative());
        
        sequence.OnComplete(() =>
        {
            // A tutorial cover sits under the two-sentence dialog and is removed when the dialog
            // closes, before the callback runs.
            StageSelectManager.Instance.ShowTutorialCoverObj(SaveDataAccessor.TUTORIAL_TYPE.STAGE_HEART_NOT_ENOUGH);
            List<string> infoSentences = new List<string>();
            infoSentences.Add(StringMasterManager.Instance.Get("TUTORIAL_STAGE_HEART_NOT_ENOUGH"));
            infoSentences.Add(StringMasterManager.Instance.Get("TUTORIAL_STAGE_HEART_NOT_ENOUGH_ADD"));
            DefaultDialog.SimpleShowMulti(infoSentences, () =>
            {
                StageSelectManager.Instance.HideTutorialCoverObj();
                callback();
            });
        });
    }

    public bool IsCanMoveUpConnect()
    {
        // A neighbour can be entered only if it exists and is opened. All four direction checks
        // share this rule.
        if (this.upConnectUnit == null) return false;

        return this.upConnectUnit.IsOpened();
    }

    public bool IsCanMoveRightConnect()
    {
        if (this.rightConnectUnit == null) return false;

        return this.rightConnectUnit.IsOpened();
    }

    public bool IsCanMoveDownConnect()
    {
        if (this.downConnectUnit == null) return false;
        
        return this.downConnectUnit.IsOpened();
    }

    public bool IsCanMoveLeftConnect()
    {
        if (this.leftConnectUnit == null) return false;

        return this.leftConnectUnit.IsOpened();
    }

    /// <summary>
    /// Answers on behalf of a unit gated by this one. Talk units read the key-lock flag when asked
    /// to. Types with no save flag count as cleared, so a unit gated by one of them opens at once.
    /// </summary>
    public bool IsStageCleared(bool isKeyLockClear)
    {
        switch (this.stageUnitType)
        {
            case STAGE_UNIT_TYPE.TALK:
                if (isKeyLockClear)
                {
                    return SaveDataAccessor.GetTalkStageKeyLockState(this.stageUnitTypeId);
                }else
                {
                    return SaveDataAccessor.IsTalkStageCleared(this.stageUnitTypeId);
                }
            case STAGE_UNIT_TYPE.STORY:
                return SaveDataAccessor.GetStoryDoneFlag(this.stageUnitTypeId);
            case STAGE_UNIT_TYPE.STATUS_UP:
                return SaveDataAccessor.GetPlayerStatusUpUnitDoneFlag(this.stageUnitTypeId);
            case STAGE_UNIT_TYPE.TREASURE:
                return SaveDataAccessor.GetTreasureUnitDoneFlag(this.stageUnitTypeId);
            default:
                return true;
        }
    }

    public StageUnit GetUpConnectUnit()
    {
        return this.upConnectUnit;
    }

    public StageUnit GetRightConnectUnit()
    {
        return this.rightConnectUnit;
    }

    public StageUnit GetDownConnectUnit()
    {
        return this.downConnectUnit;
    }

    public StageUnit GetLeftConnectUnit()
    {
        return this.leftConnectUnit;
    }

    public STAGE_UNIT_TYPE GetUnitType()
    {
        return this.stageUnitType;
    }

    /// <summary>
    /// Offset in grid cells, built up by Move from zero.
    /// </summary>
    private Vector2 gridPos = Vector2.zero;

    public void Move(Vector2 vec2)
    {
        this.gridPos = this.gridPos + vec2;

        // The rect's local position is replaced by the grid offset alone, so any earlier placement
        // is overwritten.
        this.GetComponent<RectTransform>().localPosition = this.GetGlobalPosition(this.gridPos);
    }

    /// <summary>
    /// Example: grid (2, 1) gives (200, 100, 0) for most units, and (100, 50, 0) for a ROAD, whose
    /// cell is GRID_SIZE / 2 = 50.
    /// </summary>
    private UnityEngine.Vector3 GetGlobalPosition(UnityEngine.Vector2 gridPos)
    {
        return new UnityEngine.Vector3(
            gridPos.x * (this.stageUnitType == STAGE_UNIT_TYPE.ROAD ? GRID_SIZE / 2 : GRID_SIZE),
            gridPos.y * (this.stageUnitType == STAGE_UNIT_TYPE.ROAD ? GRID_SIZE / 2 : GRID_SIZE),
            0);
    }

    public  StageUnit.STAGE_UNIT_TYPE stageUnitType;
    /// <summary>
    /// Save-data key for this unit within its type.
    /// </summary>
    public  int                    stageUnitTypeId;
    // この値が設定されてる場合、targetが開示された状態でないと、アンロックされず、ステージにこれない
    public  StageUnit              openRequireClearStage;
    // この値がtrueの場合、ステージの解放条件クリア状態は、鍵入手状態をみて判断するようになる、また、falseの場合こちらのステージのクリア直後に相手のステージは開かれるが、trueの場合、相手キーを入手した直後にでるようになる
    public  bool                   isOpenRequireKeyLockClear = false;
    
    public MouseEventDetection mouseEventDetection;
    
    [Header("-----------------------------")]
    [Header("【↑】")]
    public  StageUnit              upConnectUnit;
    [Header("【→】")]
    public  StageUnit              rightConnectUnit;
    [Header("【↓】")]
    public  StageUnit              downConnectUnit;
    [Header("【←】")]
    public  StageUnit              leftConnectUnit;
    [Header("-----------------------------")]
    public  GameObject             openedContentParent;
    public  GameObject             notOpenedContentParent;

    public Image           selfImage;
    public GameObject openEffectPrefab;
    public RectTransform   selfRect;

    // TalkStage専用
    #region Talk Unit専用
    [Header("--- Talk Unit専用 ---")]
    public Text              stageNoText;
    public List<GameObject>  hearObjList;
    public RectTransform     fukidashiRect;
    public Text              requireHeartNumText;
    public GameObject        keyLockIconObj;
    public GameObject        keyLockIconOpenObj;
    /// <summary>
    /// Cached heart requirement, valid only after UpdateSelfRequireHeartNumIfNeeded has run for the
    /// current difficulty.
    /// </summary>
    private int              selfRequireHeartNum;

    public Color battleStageColor;
    public bool  isBattleStage;
    #endregion

    // StoryStage専用
    #region Story Unit専用

    [Header("--- Story Unit専用 ---")] 
    public GameObject storyImageObj;

    #endregion
    
    // StatusUP専用
    #region playerStatus Unit
    [Header("--- StatusUp Unit専用 ---")]
    public GameObject statusUpffectPrefab;
    #endregion

    #region tutorial用
    [Header("--- チュートリアルUnit専用 ---")]
    public UnityEngine.UI.Image tutoImage;
    public UnityEngine.UI.Text tutoText;
    #endregion
    
    /// <summary>
    /// Set in Start from save data and by ExecOpenWithAnimation. Neighbours read it through
    /// IsOpened.
    /// </summary>
    private bool   isOpened;        // 解放されているか

    public const int    GRID_SIZE = 100;
}
