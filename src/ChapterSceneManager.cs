/*
 * Shows the title of chapter dispChapter and grants its chapter-start achievement. After an
 * InstantTimer wait of 1 the two texts fade in, and the decide key or a left click then fades them
 * out and loads the next scene. The static fields dispChapter and playStoryId must be set before
 * this scene starts. Input is only read once the fade-in has finished. isReceiveKey is cleared on
 * the first press, so a second press cannot start another fade-out.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChapterSceneManager : MonoBehaviour {

	/// <summary>
	/// Chapter looked up in ChapterMasterManager; values 1 to 5 also pick the chapter-start
	/// achievement, and any other value grants none.
	/// </summary>
	static public int dispChapter;
	/// <summary>
	/// Above zero, the story to play after this scene; zero or less leads to stage select instead.
	/// </summary>
	static public int playStoryId;

	public Text chapterNumText;
	public Text chapterTitleText;
	public GameObject cursorObj;

	bool isReceiveKey;

	void Start(){
		ShowChapterTitle(() => {
			isReceiveKey = true;
			cursorObj.SetActive(true);
		});
	}

	void ShowChapterTitle( Action callback ){
		cursorObj.SetActive(false);

		ChapterMaster chapterMaster = ChapterMasterManager.Instance.Get(dispChapter);
		chapterNumText.text = StringMasterManager.Instance.Get(chapterMaster.chapter_pre_title_string_key);
		chapterTitleText.text = StringMasterManager.Instance.Get(chapterMaster.chapter_title_string_key);
		// Both texts start fully transparent so the tweens below fade them in from alpha 0.
		chapterNumText.color = ColorGetter.GetAlphaChangedColor(chapterNumText.color,0);
		chapterTitleText.color = ColorGetter.GetAlphaChangedColor(chapterTitleText.color,0);

		InstantTimer.Instance.Wait(1,() => {
			AudioManager.Instance.PlaySe("chapter_logo",0.5f);

			float duration = 1f;
			DOTween.ToAlpha(
				() => chapterNumText.color,
				color => chapterNumText.color = color,
				1,
				duration
			);
			DOTween.ToAlpha(
				() => chapterTitleText.color,
				color => chapterTitleText.color = color,
				1,
				duration
			).OnComplete(() => {
				callback();
			});

			// The achievement is granted as the fade-in starts, not when it ends.
			switch( dispChapter ){
				case 1:
					AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.START_CHAPTER_1);
					break;
				case 2:
					AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.START_CHAPTER_2);
					break;
				case 3:
					AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.START_CHAPTER_3);
					break;
				case 4:
					AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.START_CHAPTER_4);
					break;
				case 5:
					AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.START_CHAPTER_5);
					break;
			}
		});
	}

	void Update(){
		if( isReceiveKey ){
			if( InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick() ){
				isReceiveKey = false;
				cursorObj.SetActive(false);
				ExecSceneChange();
			}
		}
	}

	void ExecSceneChange(){
		float duration = 1f;
		DOTween.ToAlpha(
			() => chapterNumText.color,
			color => chapterNumText.color = color,
			0,
			duration
		);
		DOTween.ToAlpha(
			() => chapterTitleText.color,
			color => chapterTitleText.color = color,
			0,
			duration
		).OnComplete(() => {
			// The story type and id are saved as the last played stage before StoryManager
			// receives the id and the scene loads.
			if( ChapterSceneManager.playStoryId > 0 ){
				SaveDataAccessor.SetLastPlayerStageType(StageUnit.STAGE_UNIT_TYPE.STORY);
				SaveDataAccessor.SetLastPlayerStageTypeId(ChapterSceneManager.playStoryId);

				StoryManager.playStoryId = ChapterSceneManager.playStoryId;
				SceneManager.LoadScene("StoryScene");
			}
			else{
				//ステージセレクト
				SceneManager.LoadScene("StageSelectScene");
			}
		});
	}
}
