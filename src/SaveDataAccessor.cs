/*
 * Persists game progress and settings as key/value entries in two EasySaveAccessor stores, one for
 * game data and one for config data. Each public getter or setter builds a string key from a KEY
 * member name, usually joined to a stage, unit or story id or to an enum or word name, and passes
 * it to the matching store call. Ending-done flags, language, config values, word mosaic,
 * achievements and the story-skip tutorial flag live in the config store, so deleting game data
 * leaves them in place. The total heart count is rebuilt from per-stage max scores once per
 * session, on the first GetTotalHeartNum call. The Debug-prefixed helpers do nothing unless
 * Define.DEBUG_MODE is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;
using DG.Tweening;

public static class SaveDataAccessor
{
    /// <summary>
    /// Members are turned into key text with ToString, so each stored key contains the member name
    /// itself. Renaming a member means existing saves are no longer found under the new key.
    /// Reordering or adding members does not change any key.
    /// </summary>
    private enum KEY
    {
        LANG_NAME,
        PLAYER_NAME,
        TALK_STAGE_MAX_SCORE,
        TALK_STAGE_KEY_LOCK_STATE,
        TALK_STAGE_HIT_WORD_ID_LIST,
        TOTAL_HEART_NUM,
        PLAYER_STATUS_UP_UNIT_DONE_FLAG,
        STORY_DONE_FLAG,
        TREASURE_UNIT_DONE_FLAG,
        LAST_PLAYER_STAGE_TYPE,
        LAST_PLAYER_STAGE_TYPE_ID,
        PLAYER_STATUAS,
        STORY_SP_FLAG,
        IS_INNER_WORLD,
        INNER_WORLD_STORY_PROGRESS,
        INNER_WORLD_TALK_PROGRESS,
        AFTER_STAY_END_STORY_PROGRESS,
        AFTER_STAY_END_TALK_PROGRESS,
        PLAYER_INPUT_NG_WORD,
        COIN_NUM,
        TUTORIAL_DONE_FLAG,
        COIN_FORCE_DROP_FLAG,
        ENDING_DONE,
        READY_NORMAL_END_FLAG,
        READY_TOGETHER_END_FLAG,
        AFTER_STAY_END_CONTENTS_START,
        AFTER_STAY_END_CONTENTS_ALL_DONE,
        CONFIG,
        CONFIG_INIT_FLAG,
        WORD_MOSAIC,
        ACHIEVEMENT_DONE_FLAG,
        TALK_WORD_HIT_COUNT,
        PLAY_TIME,
        STORY_SKIP_TUTORIAL_FLAG
    }

    /// <summary>
    /// Member names become part of tutorial flag keys, for example "TUTORIAL_DONE_FLAG_TALK_SKIP".
    /// The debug helpers iterate every member, so a new member is covered by them automatically,
    /// while renaming one loses its saved flag.
    /// </summary>
    public enum TUTORIAL_TYPE
    {
        TALK_INITIAL_TUTORIAL,
        TALK_SLOW,
        TALK_SKIP,
        TALK_HEAD_SHOT,
        TALK_COIN,
        TALK_BATTLE,
        STAGE_HEART_NOT_ENOUGH,
        COIN_NOT_ENOUGH,
        STAGE_COIN_FIRST_GET,
    }

    // ゲームデータのアクセッサ
    private static EasySaveAccessor _gameDataAccessor = new EasySaveAccessor(EasySaveAccessor.FILE.GAME_DATA);

    // 設定データのアクセッサ
    private static EasySaveAccessor _configDataAccessor = new EasySaveAccessor(EasySaveAccessor.FILE.CONFIG_DATA);

    // トータルハート数を再計算済みかどうか
    private static bool _isCalcTotalHeartNum = false;

    // ------------------------------ ゲームデータ全体 ------------------------------
    /// <summary>
    /// ゲームデータ全体を削除する
    /// </summary>
    public static void DeleteAllGameData()
    {
        // Only the game-data store is cleared; config-store entries such as ending-done flags,
        // language, config values and achievements survive. _isCalcTotalHeartNum is left as it is,
        // so if the total was already rebuilt this session it is not rebuilt again.
        _gameDataAccessor.DeleteAll();
    }

    /// <summary>
    /// 設定データ全体を削除する
    /// </summary>
    public static void DeleteAllConfigData()
    {
        // Clears the config store only, including ending-done flags, achievements and word mosaic
        // settings; game progress is untouched.
        _configDataAccessor.DeleteAll();
    }

    // ------------------------------ プレイヤー関連 ------------------------------
    /// <summary>
    /// プレイヤー名 
    /// </summary>
    public static string GetPlayerName()
    {
        // The empty default makes a missing key and a saved empty name follow the same path below.
        string name = _gameDataAccessor.GetString(KEY.PLAYER_NAME.ToString(), "");

        // デフォルト名の取得（セーブされていない場合はデフォルト名)
        if (name == "")
        {
            // So saving "" as the name makes later reads return the localized default name from
            // the string master.
            name = StringMasterManager.Instance.Get("DEFAULT_PLAYER_NAME");
        }

        return name;
    }

    public static void SetPlayerName(string name)
    {
        _gameDataAccessor.SetString(KEY.PLAYER_NAME.ToString(), name);
    }


    // ------------------------------ 会話ステージ関連 ------------------------------

    /// <summary>
    ///★取得ロック状態のaction
    /// </summary>
    public static bool GetTalkStageKeyLockState(int stageId)
    {
        // The key is the prefix followed directly by the id with no separator, e.g. stage 12 gives
        // "TALK_STAGE_KEY_LOCK_STATE12".
        return _gameDataAccessor.GetBool(GetTalkStageKeyLockStateSaveKey(stageId));
    }

    public static void SetTalkStageKeyLockState(int stageId,bool state)
    {
        _gameDataAccessor.SetBool(GetTalkStageKeyLockStateSaveKey(stageId), state);
    }

    private static string GetTalkStageKeyLockStateSaveKey(int stageId)
    {
        return KEY.TALK_STAGE_KEY_LOCK_STATE.ToString() + stageId;
    }

    /// <summary>
    /// 会話ステージの最高スコアのaction
    /// </summary>
    public static int GetTalkStageMaxScore(int stageId)
    {
        // The explicit default makes a stage that was never scored read as 0.
        return _gameDataAccessor.GetInt(GetTalkStageMaxScoreSaveKey(stageId), 0);
    }

    public static void UpdateTalkStageMaxScoreIfNeeded(int stageId,int score)
    {
        // Only a strictly higher score is written: with 120 stored, 120 changes nothing and 150
        // replaces it. The stored total heart count is not touched here; it is rebuilt from max
        // scores only on the first GetTotalHeartNum call of a session.
        if (score > GetTalkStageMaxScore(stageId))
        {
            _gameDataAccessor.SetInt(GetTalkStageMaxScoreSaveKey(stageId), score);
        }
    }

    private static string GetTalkStageMaxScoreSaveKey(int stageId)
    {
        return KEY.TALK_STAGE_MAX_SCORE.ToString() + stageId;

    }

    /// <summary>
    /// 指定したステージがクリア済みかどうかをaction
    /// </summary>
    public static bool IsTalkStageCleared(int stageId)
    {
        // Clearing is derived from the score, not stored as a flag: a stage counts as cleared once
        // its saved max score meets at least one of its three heart thresholds.
        return GetTalkStageHeartCount(stageId) > 0;
    }

    /// <summary>
    /// クリアした会話ステージ数を取得する
    /// </summary>
    public static int GetClearedStageNum()
    {
        var num = 0;
        // Iterates the talk stage master rather than saved data, so only stages listed in the
        // master are counted.
        var list = TalkStageMasterManager.Instance.GetAll();

        for (int i = 0; i < list.Count; i++)
        {
            if (IsTalkStageCleared(list[i].stage_id))
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// 会話ステージにヒットしたNGワードID配列リストaction
    /// </summary>
    public static void SetTalkStageHitWordIdList(int stageId, List<int> ids)
    {
        // Replaces the whole stored list for the stage; to append, read the list, modify it and
        // write it back.
        _gameDataAccessor.SetIntList(GetTalkStageHitWordIdListSaveKey(stageId), ids);
    }

    public static List<int> GetTalkStageHitWordIdList(int stageId)
    {
        return _gameDataAccessor.GetIntList(GetTalkStageHitWordIdListSaveKey(stageId));
    }

    private static string GetTalkStageHitWordIdListSaveKey(int stageId)
    {
        return KEY.TALK_STAGE_HIT_WORD_ID_LIST.ToString() + stageId;
    }

    /// <summary>
    /// ★デバッグ：すべての会話ステージ中にヒットしたNGワードIDリストを削除する
    /// </summary>
    public static void DebugClearAllTalkStageHitWordIdList()
    {
        // Writes an empty list for each stage in the talk stage master instead of deleting the
        // keys.
        if (Define.DEBUG_MODE)
        {
            var list = TalkStageMasterManager.Instance.GetAll();

            for (int i = 0; i < list.Count; i++)
            {
                SaveDataAccessor.SetTalkStageHitWordIdList(list[i].stage_id, new List<int>());
            }
        }
    }

    /// <summary>
    /// 会話ステージ中実際に出た全NGワードのヒット回数一覧を取得する(降順ソート済み)
    /// </summary>
    public static List<KeyValuePair<string, int>> GetTalkWordHitCountListOrderByCount()
    {
        // 実データで出たNGワード一覧を取得
        var wordList = NgWordMasterManager.Instance.GetDispWordList(StringMasterManager.Instance.GetCurrentLangName());

        // ヒットしたNGワードの回数を取得
        var dic = new Dictionary<string, int>();
        // The display word list may repeat a word; the ContainsKey check keeps one entry per word.
        // Counts are keyed by word text alone, so the same word in two languages shares one
        // counter.
        for (int i = 0; i < wordList.Count; i++)
        {
            var word = wordList[i];
            if (!dic.ContainsKey(word))
            {
                // Each word's count is read once. The dictionary is then sorted by a stable
                // descending sort, so ties keep word-list order: a=2, b=5, c=2 returns b, a, c.
                dic.Add(word, GetTalkWordHitCount(word));
            }
        }

        // 回数降順でソートして返す
        return dic.OrderByDescending(x => x.Value).ToList();
    }

    /// <summary>
    /// NGワードヒット回数取得
    /// </summary>
    public static int GetTalkWordHitCount(string word)
    {
        // Unlike GetTalkStageMaxScore, no default is passed. DebugCheckTalkWordHitCount treats a
        // returned 0 as a word that was never hit.
        return _gameDataAccessor.GetInt(GetTalkWordHitCountSaveKey(word));
    }

    /// <summary>
    /// NGワードヒット回数加算
    /// </summary>
    public static void AddTalkWordHitCount(string word, int addCount)
    {
        // addCount is applied to the stored counter through AttachInt, the same call that
        // AddTotalHeartNum and AddCoinNum use.
        _gameDataAccessor.AttachInt(GetTalkWordHitCountSaveKey(word), addCount);
    }

    private static string GetTalkWordHitCountSaveKey(string word)
    {
        // Uses an underscore separator followed by the word text exactly as given, e.g.
        // "TALK_WORD_HIT_COUNT_" plus the word.
        return KEY.TALK_WORD_HIT_COUNT.ToString() + "_" + word;
    }

    /// <summary>
    /// NGワードヒット回数チェック
    /// </summary>
    public static void DebugCheckTalkWordHitCount()
    {
        // Only logs and changes nothing. Each display word of the current language whose count is
        // exactly 0 is reported as an error, so words that never came up stand out in the console.
        if (Define.DEBUG_MODE)
        {
            var list = GetTalkWordHitCountListOrderByCount();

            for (int i = 0; i < list.Count; i++)
            {
                var word = list[i].Key;
                var count = list[i].Value;

                // 出現数0回はレアワードとしてエラー
                if (count == 0)
                {
                    Debug.LogError("NGワード:" + word + " ヒット回数:" + count);
                }
            }
        }
    }

    // ------------------------------ ハート ------------------------------
    /// <summary>
    /// ゲーム内のトータルハート個数を取得する
    /// </summary>
    public static int GetTotalHeartNum()
    {
        // 再計算を行っていない場合は再計算
        if (!_isCalcTotalHeartNum)
        {
            // The first call in a session overwrites the stored total with a sum rebuilt from max
            // scores, discarding earlier Add or Set adjustments. Later calls return the stored
            // value as changed by AddTotalHeartNum or SetTotalHeartNum.
            CheckAndUpdateTotalHeartNum();
            // The flag is static and nothing in this class resets it, so the rebuild runs at most
            // once per session.
            _isCalcTotalHeartNum = true;
        }

        return _gameDataAccessor.GetInt(KEY.TOTAL_HEART_NUM.ToString());
    }

    /// <summary>
    /// ゲーム内のトータルハート個数を増減させる
    /// </summary>
    public static void AddTotalHeartNum(int addCount)
    {
        // Adjusts the stored total without consulting stage scores. The first GetTotalHeartNum of
        // the next session replaces it with the rebuilt sum.
        _gameDataAccessor.AttachInt(KEY.TOTAL_HEART_NUM.ToString(), addCount);
    }

    /// <summary>
    /// ハート個数をセットする
    /// </summary>
    public static void SetTotalHeartNum(int count)
    {
        // Called by CheckAndUpdateTotalHeartNum and by the debug clear helpers to write the total
        // directly.
        _gameDataAccessor.SetInt(KEY.TOTAL_HEART_NUM.ToString(), count);
    }


    /// <summary>
    /// stageIdをキーに保存されているスコアを見てもらえるハート数を返す(0～3)
    /// </summary>
    public static int GetTalkStageHeartCount(int stageId)
    {
        // Combines the saved max score, which is 0 when none is saved, with the stage's
        // thresholds.
        return GetTalkStageHeartCountFromScore(stageId, GetTalkStageMaxScore(stageId));
    }

    /// <summary>
    /// 指定したスコアを見てもらえるハート数を返す(0～3)
    /// </summary>
    public static int GetTalkStageHeartCountFromScore(int stage, int score)
    {
        var num = 0;
        // The three threshold fields are read from this stage's master row.
        var talkStageMaster = TalkStageMasterManager.Instance.Get(stage);

        // Each threshold is tested on its own, and reaching it exactly counts. With thresholds
        // 100, 200 and 300, a score of 250 gives 2 and a score of 300 gives 3, so the result stays
        // within 0 to 3.
        if (score >= talkStageMaster.heart_require_score_1)
        {
            num++;
        }

        if (score >= talkStageMaster.heart_require_score_2)
        {
            num++;
        }

        if (score >= talkStageMaster.heart_require_score_3)
        {
            num++;
        }

        return num;
    }

    /// <summary>
    /// 全Talkの最高スコアをもとにトータルハート所持数を算出し、更新するアクション
    /// </summary>
    private static void CheckAndUpdateTotalHeartNum()
    {
        // Sums hearts over every stage in the talk stage master; stages earning 3, 1 and 0 hearts
        // give a total of 4.
        var sum = 0;
        var list = TalkStageMasterManager.Instance.GetAll();

        for (int i = 0; i < list.Count; i++)
        {
            sum += GetTalkStageHeartCount(list[i].stage_id);
        }

        // Overwrites whatever total was stored before.
        SaveDataAccessor.SetTotalHeartNum(sum);
    }


    // ------------------------------ コイン ------------------------------
    /// <summary>
    /// 所持コイン数を取得する
    /// </summary>
    public static int GetCoinNum()
    {
        return _gameDataAccessor.GetInt(KEY.COIN_NUM.ToString());
    }

    /// <summary>
    /// コイン数を加算
    /// </summary>
    public static void AddCoinNum(int addCount)
    {
        _gameDataAccessor.AttachInt(KEY.COIN_NUM.ToString(), addCount);
    }

    /// <summary>
    /// 指定したコイン数を所持しているかどうか
    /// </summary>
    public static bool HasCoinNum(int count)
    {
        // Equality counts as enough: with 5 coins, a count of 5 returns true.
        return GetCoinNum() >= count;
    }

    /// <summary>
    /// コイン消費
    /// </summary>
    public static void ConsumeCoinNum(int count)
    {
        // When coins are short, nothing is deducted and an error is logged; with 5 coins,
        // consuming 8 leaves 5. There is no return value, so call HasCoinNum first if the outcome
        // matters.
        if (!HasCoinNum(count))
        {
            Debug.LogError("コインが足りません");
            return;
        }

        // DetachInt receives the count being spent.
        _gameDataAccessor.DetachInt(KEY.COIN_NUM.ToString(), count);
    }


    // ------------------------------ ステータス強化 ------------------------------

    //  アイテムを使ってステータス強化ミニゲームプレイ済みフラグaction
    public static bool GetPlayerStatusUpUnitDoneFlag(int unitId)
    {
        return _gameDataAccessor.GetBool(GetPlayerStatusUpUnitDoneFlagSaveKey(unitId));
    }

    public static void SetPlayerStatusUpUnitDoneFlag(int unitId)
    {
        // Only ever writes true; nothing in this class sets it back to false except deleting all
        // game data.
        _gameDataAccessor.SetBool(GetPlayerStatusUpUnitDoneFlagSaveKey(unitId), true);
    }

    private static string GetPlayerStatusUpUnitDoneFlagSaveKey(int unitId)
    {
        // No separator: unit 7 gives "PLAYER_STATUS_UP_UNIT_DONE_FLAG7".
        return KEY.PLAYER_STATUS_UP_UNIT_DONE_FLAG.ToString() + unitId;
    }

    // ------------------------------ 宝箱 ------------------------------

    // アイテムとして入手済みの宝箱フラグのaction
    public static bool GetTreasureUnitDoneFlag(int unitId)
    {
        return _gameDataAccessor.GetBool(GetTreasureUnitDoneFlagSaveKey(unitId));
    }

    public static void SetTreasureUnitDoneFlag(int unitId)
    {
        // Write-once flag like the status-up flag: only true is written.
        _gameDataAccessor.SetBool(GetTreasureUnitDoneFlagSaveKey(unitId), true);
    }

    private static string GetTreasureUnitDoneFlagSaveKey(int unitId)
    {
        return KEY.TREASURE_UNIT_DONE_FLAG.ToString() + unitId;
    }

    // ------------------------------ ストーリー ------------------------------

    //　ストーリー読破済みフラグのaction
    public static bool GetStoryDoneFlag(int storyId)
    {
        // The debug clear helpers set these flags for whole ranges of story ids.
        return _gameDataAccessor.GetBool(GetStoryDoneFlagSaveKey(storyId));
    }

    public static void SetStoryDoneFlag(int storyId)
    {
        // Only true is written; clearing it requires deleting game data.
        _gameDataAccessor.SetBool(GetStoryDoneFlagSaveKey(storyId), true);
    }

    private static string GetStoryDoneFlagSaveKey(int storyId)
    {
        return KEY.STORY_DONE_FLAG.ToString() + storyId;
    }

    // ストーリー特殊フラグのaction
    public static bool GetStorySpFlag(string flagName)
    {
        return _gameDataAccessor.GetBool(GetStorySpFlagSaveKey(flagName));
    }

    public static void SetStorySpFlag(string flagName)
    {
        // Only true is written.
        _gameDataAccessor.SetBool(GetStorySpFlagSaveKey(flagName), true);
    }

    private static string GetStorySpFlagSaveKey(string flagName)
    {
        // The flag name follows an underscore, so any string forms its own independent flag.
        return KEY.STORY_SP_FLAG.ToString() + "_" + flagName;
    }

    // 最後にプレイしたプレイヤーステージのaction
    public static StageUnit.STAGE_UNIT_TYPE GetLastPlayerStageType()
    {
        // NONE is the result whenever the stored text cannot be parsed, for example when the key
        // is missing or a member was renamed.
        var type = StageUnit.STAGE_UNIT_TYPE.NONE;

        try
        {
            // SetLastPlayerStageType stores the member name, which is parsed back here; Enum.Parse
            // also accepts numeric text.
            type = (StageUnit.STAGE_UNIT_TYPE)Enum.Parse(typeof(StageUnit.STAGE_UNIT_TYPE), _gameDataAccessor.GetString(KEY.LAST_PLAYER_STAGE_TYPE.ToString()));
        }
        catch (Exception e)
        {
            // Failure is only written to the console, and the caller receives NONE.
            Console.WriteLine(e);
        }

        return type;
    }

    public static void SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE stageUnitType)
    {
        // Writes the name rather than the numeric value, to match the parse in
        // GetLastPlayerStageType.
        _gameDataAccessor.SetString(KEY.LAST_PLAYER_STAGE_TYPE.ToString(), stageUnitType.ToString());
    }

    // 最後にプレイしたプレイヤーステージ種類のIDのaction
    public static int GetLastPlayerStageTypeId()
    {
        // Stored under its own key; nothing here writes it together with the stage type.
        return _gameDataAccessor.GetInt(KEY.LAST_PLAYER_STAGE_TYPE_ID.ToString());
    }

    public static void SetLastPlayerStageTypeId(int typeId)
    {
        _gameDataAccessor.SetInt(KEY.LAST_PLAYER_STAGE_TYPE_ID.ToString(), typeId);
    }

    // プレイヤーステータスのaction
    public static int GetStatusLv(PlayerStatusManager.STATUS_TYPE statusType)
    {
        // One level per status type, keyed as "PLAYER_STATUAS_" plus the type name.
        return _gameDataAccessor.GetInt(GetStatusSaveKey(statusType));
    }

    public static void AddStatusLv(PlayerStatusManager.STATUS_TYPE statusType)
    {
        // Raises the level by one per call; this class has no way to lower it.
        _gameDataAccessor.IncrementInt(GetStatusSaveKey(statusType));
    }

    private static string GetStatusSaveKey(PlayerStatusManager.STATUS_TYPE statusType)
    {
        return KEY.PLAYER_STATUAS.ToString() + "_" + statusType.ToString();
    }

    // 個人間ストーリー中フラグ
    public static bool IsInnerSystemWorld()
    {
        // A single flag in the game-data store, toggled by SetInnerSystemWorld.
        return _gameDataAccessor.GetBool(KEY.IS_INNER_WORLD.ToString());
    }

    public static void SetInnerSystemWorld(bool isInner)
    {
        _gameDataAccessor.SetBool(KEY.IS_INNER_WORLD.ToString(), isInner);
    }

    // 個人間ストーリー進捗のaction
    public static int GetInnerWorldStoryProgress()
    {
        return _gameDataAccessor.GetInt(KEY.INNER_WORLD_STORY_PROGRESS.ToString());
    }

    public static void IncrementInnerWorldStoryProgress()
    {
        // Advances by one step per call, while SetInnerWorldStoryProgress can write any value,
        // such as 0.
        _gameDataAccessor.IncrementInt(KEY.INNER_WORLD_STORY_PROGRESS.ToString());
    }

    public static void SetInnerWorldStoryProgress(int progress)
    {
        _gameDataAccessor.SetInt(KEY.INNER_WORLD_STORY_PROGRESS.ToString(), progress);
    }

    // 個人間ストーリーTalk進捗のaction
    public static int GetInnerWorldTalkProgress()
    {
        return _gameDataAccessor.GetInt(KEY.INNER_WORLD_TALK_PROGRESS.ToString());
    }

    public static void IncrementInnerWorldTalkProgress()
    {
        // One step per call; SetInnerWorldTalkProgress overwrites freely.
        _gameDataAccessor.IncrementInt(KEY.INNER_WORLD_TALK_PROGRESS.ToString());
    }

    public static void SetInnerWorldTalkProgress(int progress)
    {
        _gameDataAccessor.SetInt(KEY.INNER_WORLD_TALK_PROGRESS.ToString(), progress);
    }

    // しばらくストーリー進捗のaction
    public static int GetAfterStayEndStoryProgress()
    {
        return _gameDataAccessor.GetInt(KEY.AFTER_STAY_END_STORY_PROGRESS.ToString());
    }

    public static void IncrementAfterStayEndStoryProgress()
    {
        // One step per call; SetAfterStayEndStoryProgress overwrites freely.
        _gameDataAccessor.IncrementInt(KEY.AFTER_STAY_END_STORY_PROGRESS.ToString());
    }

    public static void SetAfterStayEndStoryProgress(int progress)
    {
        _gameDataAccessor.SetInt(KEY.AFTER_STAY_END_STORY_PROGRESS.ToString(), progress);
    }

    // しばらくストーリーTalk進捗のaction
    public static int GetAfterStayEndTalkProgress()
    {
        return _gameDataAccessor.GetInt(KEY.AFTER_STAY_END_TALK_PROGRESS.ToString());
    }

    public static void IncrementAfterStayEndTalkProgress()
    {
        // One step per call; SetAfterStayEndTalkProgress overwrites freely.
        _gameDataAccessor.IncrementInt(KEY.AFTER_STAY_END_TALK_PROGRESS.ToString());
    }

    public static void SetAfterStayEndTalkProgress(int progress)
    {
        _gameDataAccessor.SetInt(KEY.AFTER_STAY_END_TALK_PROGRESS.ToString(), progress);
    }

    // プレイヤー入出力NGワード
    public static string GetPlayerInputNgWord()
    {
        // Holds a single string; each Set replaces the previous word.
        return _gameDataAccessor.GetString(KEY.PLAYER_INPUT_NG_WORD.ToString());
    }

    public static void SetPlayerInputNgWord(string word)
    {
        _gameDataAccessor.SetString(KEY.PLAYER_INPUT_NG_WORD.ToString(), word);
    }

    // チュートリアル表示済みフラグ

    public static bool GetTutorialDoneFlag(TUTORIAL_TYPE tutorialType)
    {
        // One flag per tutorial type, keyed as "TUTORIAL_DONE_FLAG_" plus the member name.
        return _gameDataAccessor.GetBool(GetTutorialDoneFlagSaveKey(tutorialType));
    }

    public static void SetTutorialDoneFlag(TUTORIAL_TYPE tutorialType, bool status)
    {
        // Unlike the unit and story flags, this setter takes the value, so a tutorial flag can be
        // cleared again.
        _gameDataAccessor.SetBool(GetTutorialDoneFlagSaveKey(tutorialType), status);
    }

    private static string GetTutorialDoneFlagSaveKey(TUTORIAL_TYPE tutorialType)
    {
        return KEY.TUTORIAL_DONE_FLAG.ToString() + "_" + tutorialType.ToString();
    }

    // 強制コイン排出完了フラグ
    public static bool GetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE coinSize)
    {
        // One flag per STATUS_TYPE name, used here as the coin size.
        return _gameDataAccessor.GetBool(GetCoinForceDropFlagSaveKey(coinSize));
    }

    public static void SetCoinForceDropFlag(PlayerStatusManager.STATUS_TYPE coinSize, bool status)
    {
        _gameDataAccessor.SetBool(GetCoinForceDropFlagSaveKey(coinSize), status);
    }

    private static string GetCoinForceDropFlagSaveKey(PlayerStatusManager.STATUS_TYPE coinSize)
    {
        return KEY.COIN_FORCE_DROP_FLAG.ToString() + "_" + coinSize.ToString();
    }

    // 特別エンディングフラグ

    public static bool GetReadyNormalEndFlag()
    {
        // Both ending-ready flags live in the game-data store, so deleting game data resets them.
        // The ending-done flags below are kept in the config store instead.
        return _gameDataAccessor.GetBool(KEY.READY_NORMAL_END_FLAG.ToString());
    }

    public static void SetReadyNormalEndFlag(bool status)
    {
        _gameDataAccessor.SetBool(KEY.READY_NORMAL_END_FLAG.ToString(), status);
    }

    public static bool GetReadyTogetherEndFlag()
    {
        return _gameDataAccessor.GetBool(KEY.READY_TOGETHER_END_FLAG.ToString());
    }

    public static void SetReadyTogetherEndFlag(bool status)
    {
        _gameDataAccessor.SetBool(KEY.READY_TOGETHER_END_FLAG.ToString(), status);
    }

    // エンディング済みフラグ

    public static bool GetEndingDoneFlag(int endingNo)
    {
        // Kept in the config store, so it survives DeleteAllGameData.
        return _configDataAccessor.GetBool(GetEndingDoneFlagSaveKey(endingNo));
    }

    public static void SetEndingDoneFlag(int endingNo, bool status)
    {
        _configDataAccessor.SetBool(GetEndingDoneFlagSaveKey(endingNo), status);
    }

    private static string GetEndingDoneFlagSaveKey(int endingNo)
    {
        // Ending 2 gives "ENDING_DONE_2".
        return KEY.ENDING_DONE.ToString() + "_" + endingNo.ToString();
    }

    // 特別エンディング開始フラグ

    public static bool GetAfterStayEndContentsStartFlag()
    {
        // Kept in the game-data store and reset along with game data.
        return _gameDataAccessor.GetBool(KEY.AFTER_STAY_END_CONTENTS_START.ToString());
    }

    public static void SetAfterStayEndContentsStartFlag(bool status)
    {
        _gameDataAccessor.SetBool(KEY.AFTER_STAY_END_CONTENTS_START.ToString(), status);
    }

    // 特別エンディング全完了フラグ

    public static bool GetAfterStayEndContentsAllDoneFlag()
    {
        return _gameDataAccessor.GetBool(KEY.AFTER_STAY_END_CONTENTS_ALL_DONE.ToString());
    }

    public static void SetAfterStayEndContentsAllDoneFlag(bool status)
    {
        _gameDataAccessor.SetBool(KEY.AFTER_STAY_END_CONTENTS_ALL_DONE.ToString(), status);
    }

    // プレイ時間

    /// <summary>
    /// プレイ時間（秒）
    /// </summary>
    public static int GetPlayTimeSec()
    {
        // Play time is stored as whole seconds.
        return _gameDataAccessor.GetInt(KEY.PLAY_TIME.ToString());
    }

    /// <summary>
    /// プレイ時間（秒）
    /// </summary>
    public static void SetPlayTimeSec(int timeSec)
    {
        _gameDataAccessor.SetInt(KEY.PLAY_TIME.ToString(), timeSec);
    }

    /// <summary>
    /// プレイ時間（秒）
    /// </summary>
    public static void ResetPlayTimeSec()
    {
        // The integer literal 0 binds to the int overload.
        SetPlayTimeSec(0);
    }

    /// <summary>
    /// プレイ時間（秒）
    /// </summary>
    public static void SetPlayTimeSec(float timeSec)
    {
        // The cast truncates toward zero: 59.9 seconds is stored as 59, so the fraction is lost on
        // every save.
        SetPlayTimeSec((int)timeSec);
    }

    // ------------------------------ 設定ゲーム ------------------------------
    public static void SetLangName(string lang)
    {
        // The language lives in the config store, so it survives DeleteAllGameData.
        _configDataAccessor.SetString(KEY.LANG_NAME.ToString(), lang);
    }

    public static string GetLangName()
    {
        // "" means no language has been saved yet.
        return _configDataAccessor.GetString(KEY.LANG_NAME.ToString(), "");
    }

    public static int GetConfigValue(ConfigCanvas.CONFIG_TYPE configType)
    {
        return _configDataAccessor.GetInt(GetConfigSaveKey(configType));
    }

    public static void SetConfigValue(ConfigCanvas.CONFIG_TYPE configType, int value)
    {
        _configDataAccessor.SetInt(GetConfigSaveKey(configType), value);
    }

    private static string GetConfigSaveKey(ConfigCanvas.CONFIG_TYPE configType)
    {
        // The concatenation calls ToString on KEY.CONFIG implicitly, so the key takes the same
        // form as the others: "CONFIG_" plus the config type name.
        return KEY.CONFIG + "_" + configType.ToString();
    }

    // 初期化フラグ

    public static bool GetConfigInitFlag()
    {
        // Kept in the config store and read without a default.
        return _configDataAccessor.GetBool(KEY.CONFIG_INIT_FLAG.ToString());
    }

    public static void SetConfigInitFlag(bool status)
    {
        _configDataAccessor.SetBool(KEY.CONFIG_INIT_FLAG.ToString(), status);
    }

    // モザイク有無

    public static bool GetWordMosaic(string word)
    {
        // Keyed by word text in the config store, so the setting is kept when game data is
        // deleted.
        return _configDataAccessor.GetBool(GetWordMosaicSaveKey(word));
    }

    public static void SetWordMosaic(string word, bool status)
    {
        _configDataAccessor.SetBool(GetWordMosaicSaveKey(word), status);
    }

    private static string GetWordMosaicSaveKey(string word)
    {
        return KEY.WORD_MOSAIC.ToString() + "_" + word;
    }

    // アチーブメント

    public static bool GetAchievementDoneFlag(AchievementManager.ACHIEVEMENT achievement)
    {
        // Kept in the config store, so achievements persist across DeleteAllGameData.
        return _configDataAccessor.GetBool(GetAchievementDoneFlagSaveKey(achievement));
    }

    public static void SetAchievementDoneFlag(AchievementManager.ACHIEVEMENT achievement, bool status)
    {
        _configDataAccessor.SetBool(GetAchievementDoneFlagSaveKey(achievement), status);
    }

    private static string GetAchievementDoneFlagSaveKey(AchievementManager.ACHIEVEMENT achievement)
    {
        return KEY.ACHIEVEMENT_DONE_FLAG.ToString() + "_" + achievement.ToString();
    }

    // ストーリー時に操作説明読んだ

    public static bool GetStorySkipTutorialFlag()
    {
        // Kept in the config store, so it survives DeleteAllGameData.
        return _configDataAccessor.GetBool(KEY.STORY_SKIP_TUTORIAL_FLAG.ToString());
    }

    public static void SetStorySkipTutorialFlag(bool status)
    {
        _configDataAccessor.SetBool(KEY.STORY_SKIP_TUTORIAL_FLAG.ToString(), status);
    }


    // -----------------------------------------------------------
    // デバッグ
    // -----------------------------------------------------------

    /// <summary>
    /// 個人トーク、ストーリー全クリア
    /// </summary>
    public static void DebugClearAllTalkAndStory()
    {
        if (!Define.DEBUG_MODE)
        {
            return;
        }

        // TALKクリア
        var talkStages = TalkStageMasterManager.Instance.GetAll();
        // Each stage's max score is raised to threshold 1 only when lower, so stages already
        // scored higher keep their score.
        for (int i = 0; i < talkStages.Count; ++i)
        {
            // 最低値をセットしてクリア済み状態に
            UpdateTalkStageMaxScoreIfNeeded(talkStages[i].stage_id, talkStages[i].heart_require_score_1);

            // Talkキー取得状態に
            SetTalkStageKeyLockState(talkStages[i].stage_id, true);
        }
        // Writes one heart per master stage directly instead of summing from scores. The value
        // holds until the next session's first GetTotalHeartNum rebuilds it.
        SetTotalHeartNum(talkStages.Count);

        // ストーリークリア
        var storyIds = new List<int>();
        // storyIds makes each id repeated in the story master be marked only once.
        var stories = StoryMasterManager.Instance.GetAll();
        for (int i = 0; i < stories.Count; ++i)
        {
            // 通常ストーリーのみ（IDが26未満）
            if (stories[i].story_id < 26 && !storyIds.Contains(stories[i].story_id))
            {
                storyIds.Add(stories[i].story_id);
                SetStoryDoneFlag(stories[i].story_id);
            }
        }
    }

    /// <summary>
    /// 個人トーク、ストーリー全クリア、パーフェクト
    /// </summary>
    public static void DebugClearAllTalkAndStoryPerfect()
    {
        if (!Define.DEBUG_MODE)
        {
            return;
        }

        // TALKクリア
        var talkStages = TalkStageMasterManager.Instance.GetAll();
        // heart_require_score_3 is passed, so each stage's max score reaches at least its third
        // threshold.
        for (int i = 0; i < talkStages.Count; ++i)
        {
            // 最大値をセットしてパーフェクト状態に
            UpdateTalkStageMaxScoreIfNeeded(talkStages[i].stage_id, talkStages[i].heart_require_score_3);

            // Talkキー取得状態に
            SetTalkStageKeyLockState(talkStages[i].stage_id, true);
        }
        // Written directly as three per stage: 10 stages give 30.
        SetTotalHeartNum(talkStages.Count * 3);

        // ストーリークリア
        var storyIds = new List<int>();
        // Marks stories the same way as DebugClearAllTalkAndStory.
        var stories = StoryMasterManager.Instance.GetAll();
        for (int i = 0; i < stories.Count; ++i)
        {
            // 通常ストーリーのみ（IDが26未満）
            if (stories[i].story_id < 26 && !storyIds.Contains(stories[i].story_id))
            {
                storyIds.Add(stories[i].story_id);
                SetStoryDoneFlag(stories[i].story_id);
            }
        }
    }

    /// <summary>
    /// 個人トーク、ストーリー指定、全クリア
    /// </summary>

    public static void DebugClearTalkAndStoryPerfect(int maxId)
    {
        if (!Define.DEBUG_MODE)
        {
            return;
        }

        // TALKクリア
        var talkStages = TalkStageMasterManager.Instance.GetAll();
        for (int i = 0; i < talkStages.Count; ++i)
        {
            // Inclusive: a stage whose id equals maxId is included. Its score is raised only to
            // heart_require_score_1.
            if (talkStages[i].stage_id <= maxId)
            {
                // 最低値をセットしてクリア済み状態に
                UpdateTalkStageMaxScoreIfNeeded(talkStages[i].stage_id, talkStages[i].heart_require_score_1);

                // Talkキー取得状態に
                SetTalkStageKeyLockState(talkStages[i].stage_id, true);
            }
        }

        // ストーリークリア
        var storyIds = new List<int>();
        // Stories are filtered only by story_id <= maxId, without the below-26 rule or a duplicate
        // check. This helper does not write the total heart count.
        var stories = StoryMasterManager.Instance.GetAll();
        for (int i = 0; i < stories.Count; ++i)
        {
            if (stories[i].story_id <= maxId)
            {
                storyIds.Add(stories[i].story_id);
                SetStoryDoneFlag(stories[i].story_id);
            }
        }
    }

    /// <summary>
    /// 個人トークのキー状態をリセット
    /// </summary>
    public static void DebugDeleteAllTalkKeyLockClear()
    {
        if (!Define.DEBUG_MODE)
        {
            return;
        }

        // TALK全削除
        var list = TalkStageMasterManager.Instance.GetAll();
        for (int i = 0; i < list.Count; ++i)
        {
            // Only lock states are reset; max scores and hearts stay.
            SetTalkStageKeyLockState(list[i].stage_id, false);
        }
    }

    /// <summary>
    /// 個人アイテム、金アイテム獲得
    /// </summary>
    public static void DebugGetAllStatusUp()
    {
        if (!Define.DEBUG_MODE)
        {
            return;
        }

        var list = PlayerStatusUpMasterManager.Instance.GetAll();
        for (int i = 0; i < list.Count; ++i)
        {
            // Each master entry's status_type text is parsed to the enum, and text that is not a
            // member name makes Enum.Parse throw and stops the loop. Every entry adds one level,
            // so a type with three entries gains three, and running the helper twice doubles the
            // gain.
            AddStatusLv((PlayerStatusManager.STATUS_TYPE)Enum.Parse(typeof(PlayerStatusManager.STATUS_TYPE), list[i].status_type));
            SetPlayerStatusUpUnitDoneFlag(list[i].unit_id);
        }
    }

    /// <summary>
    /// デバッグ：すべてのチュートリアルフラグをクリア
    /// </summary>
    public static void DebugClearAllTutorialDoneFlag()
    {
        if (Define.DEBUG_MODE)
        {
            // Covers every TUTORIAL_TYPE member.
            var values = Enum.GetValues(typeof(SaveDataAccessor.TUTORIAL_TYPE));
            foreach (SaveDataAccessor.TUTORIAL_TYPE value in values)
            {
                SetTutorialDoneFlag(value, false);
            }
        }
    }

    /// <summary>
    /// デバッグ：すべてのチュートリアルフラグを表示済みにする
    /// </summary>
    public static void DebugSetAllTutorialDoneFlag()
    {
        if (Define.DEBUG_MODE)
        {
            var values = Enum.GetValues(typeof(SaveDataAccessor.TUTORIAL_TYPE));
            foreach (SaveDataAccessor.TUTORIAL_TYPE value in values)
            {
                SetTutorialDoneFlag(value, true);
            }
        }
    }

    /// <summary>
    /// ゲームデータ、コンフィグデータをすべて削除する
    /// </summary>
    public static void DebugDeleteAllData()
    {
        if (Define.DEBUG_MODE)
        {
            // Clears both stores, which DeleteAllGameData or DeleteAllConfigData each do only in
            // part.
            _gameDataAccessor.DeleteAll();
            _configDataAccessor.DeleteAll();
        }
    }
}
