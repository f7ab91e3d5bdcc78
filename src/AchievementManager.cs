/*
 * Records each achievement once per run. SetAchievement skips any value already in the static
 * in-memory list. Otherwise it unlocks the achievement through SteamWrapper, adds it to the list,
 * and sets its saved done flag if that flag is not yet set. SetAllEarnedAchievement goes over
 * every enum value and replays those whose saved flag is set, so earlier unlocks reach Steam again
 * and fill the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager {
	/// <summary>
	/// Each value's name is sent as text to the Steam unlock, so renaming a value changes the ID
	/// that is sent.
	/// </summary>
	public enum ACHIEVEMENT : int
	{
		START_CHAPTER_1,
		START_CHAPTER_2,
		START_CHAPTER_3,
		START_CHAPTER_4,
		START_CHAPTER_5,

		ENDING_1,
		ENDING_2,
		ENDING_3,
		ENDING_4,
		ENDING_5,

		FIRST_MOSAIC,

		FIRST_SHOT,
		FIRST_HEAD_SHOT,
		FIRST_DOUBLE_SHOT,
		FIRST_KEY_GOAL,

		MANY_COINS,
		ALL_STAGE_PERFECT,
		FIRST_TIME_STOP,
		ALL_ITEM,

		ALL_ENDING,
		SECRET_BATTLE_PERFECT,
	};

	static private List<ACHIEVEMENT> earnedAchievementCache = new List<ACHIEVEMENT>();

	static public void SetAchievement( ACHIEVEMENT achievement ){
		if( earnedAchievementCache.Contains(achievement) ){
			//実績解除済
			return;
		}

		Debug.Log(string.Format("SetAchievement: {0}",achievement));

		//Steam実績解除
		SteamWrapper.Instance.UnlockAchievement(achievement.ToString());
		earnedAchievementCache.Add(achievement);

		if( SaveDataAccessor.GetAchievementDoneFlag(achievement) == false ){
			SaveDataAccessor.SetAchievementDoneFlag(
				achievement,
				true
			);
		}
	}

	static public void SetAllEarnedAchievement(){
		foreach (ACHIEVEMENT achievement in System.Enum.GetValues(typeof(ACHIEVEMENT))) {
			if( SaveDataAccessor.GetAchievementDoneFlag(achievement) == true ){
				SetAchievement(achievement);
			}
		}
	}
}
