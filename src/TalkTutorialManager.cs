/*
 * Picks at most one one-time tutorial for the talk scene on each call and runs it; if none is due,
 * it calls the caller's callback at once. The choice follows a fixed priority, using save-data
 * done flags and acquired status levels. A chosen tutorial starts from the callback of a heart
 * fade-in. It then chains dialogs, per-frame coroutine waits, timers and hit-animation callbacks.
 * Shorter tutorials set their done flag and then call the caller's callback. The initial talk and
 * slow tutorials set their flag and reload the active scene instead, without calling it. Every
 * stage passes one shared key list to ShowDialogFromKeys, which empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TalkTutorialManager : MonoBehaviour
{
	//====================================================================
	//	その他
	//====================================================================
	private static TalkTutorialManager _instance;
	/// <summary>
	/// Lazily finds an existing component with FindObjectOfType and caches it; it never creates
	/// one, so it stays null when the scene has no TalkTutorialManager.
	/// </summary>
	public static TalkTutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TalkTutorialManager>();
			}
			return _instance;
		}
	}

	//--------------------------------------------------------------------
	//--------------------------------------------------------------------
	private void Awake()
	{
		// Only the first component to wake becomes the cached instance; a later duplicate leaves
		// _instance unchanged and is not destroyed.
		if (_instance == null)
		{
			_instance = this;
		}

		// The cover starts hidden and is only shown near the end of the slow tutorial; the null
		// check lets the field be left unassigned.
		if (slowTutoCoverObj != null)
		{
			slowTutoCoverObj.SetActive(false);
		}
	}

	/// <summary>
	/// Optional inspector-assigned cover, shown just before the last slow-tutorial dialogs; the
	/// scene reload that follows brings it back to its hidden start state.
	/// </summary>
	public GameObject slowTutoCoverObj;

	//====================================================================
	//	チュートリアル
	//====================================================================
	//--------------------------------------------------------------------
	public void ExecTutorialIfNeeded(bool isDamageObjExist, Action callback)
	{
		//----------------
		//	初回チュートリアル
		//----------------
		if (SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL) == false)
		{
			//================
			//	フェードイン前の処理
			//================
			Action actionCallback = () =>
			{
				//================
				//	チュートリアルの表示
				//================
				ShowTalkInitialTutorial(callback);
			};

			//================
			//	フェードインの開始
			//================
			ExecFadeInBeforeTutorial(actionCallback);

			// Returning here keeps each call to a single tutorial. The caller's callback is now
			// owned by the chosen tutorial and is not called directly.
			return;
		}

		//----------------
		//	初回激昂表示チュートリアル
		//----------------
		if (isDamageObjExist == true && SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_BATTLE) == false)
		{
			//================
			//	フェードイン前の処理
			//================
			Action actionCallback = () =>
			{
				//================
				//	チュートリアルの表示
				//================
				ShowBattleTutorial(callback);
			};

			//================
			//	フェードインの開始
			//================
			ExecFadeInBeforeTutorial(actionCallback);

			// Skipped whenever isDamageObjExist is false, even if the battle tutorial is not done,
			// so the check falls through to the status-based tutorials below.
			return;
		}

		//----------------
		//	初回スロー効果取得時チュートリアル
		//----------------
		if (SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.SLOW) != 0 && SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_SLOW) == false)
		{
			//================
			//	フェードイン前の処理
			//================
			Action actionCallback = () =>
			{
				//================
				//	チュートリアルの表示
				//================
				ShowSlowTutorial(callback);
			};

			//================
			//	フェードインの開始
			//================
			ExecFadeInBeforeTutorial(actionCallback);

			// A status level other than 0 counts as acquired; with level 0 the slow tutorial is
			// skipped even when its done flag is false.
			return;
		}

		//----------------
		//	初回コイン効果取得時チュートリアル
		//----------------
		if ((SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.COIN_S) != 0 || SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.COIN_M) != 0 || SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.COIN_L) != 0) &&
			SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_COIN) == false)
		{
			//================
			//	フェードイン前の処理
			//================
			Action actionCallback = () =>
			{
				//================
				//	チュートリアルの表示
				//================
				ShowCoinTutorial(callback);
			};

			//================
			//	フェードインの開始
			//================
			ExecFadeInBeforeTutorial(actionCallback);

			// Any one of the three coin status levels being non-zero is enough; for example,
			// levels S=0, M=2, L=0 still qualify.
			return;
		}

		//----------------
		//	初回ヘッドショット効果取得時チュートリアル
		//----------------
		if (SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.HEAD_SHOT) != 0 && SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_HEAD_SHOT) == false)
		{
			//================
			//	フェードイン前の処理
			//================
			Action actionCallback = () =>
			{
				//================
				//	チュートリアルの表示
				//================
				ShowHeadShotTutorial(callback);
			};

			//================
			//	フェードインの開始
			//================
			ExecFadeInBeforeTutorial(actionCallback);

			// Reached only when the initial, battle, slow and coin checks all failed, so at most
			// one of these tutorials runs per entry.
			return;
		}

		//----------------
		//	初回スキップ効果取得時チュートリアル
		//----------------
		if (SaveDataAccessor.GetStatusLv(PlayerStatusManager.STATUS_TYPE.FAST_FORWARD) != 0 && SaveDataAccessor.GetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_SKIP) == false)
		{
			//================
			//	フェードイン前の処理
			//================
			Action actionCallback = () =>
			{
				//================
				//	チュートリアルの表示
				//================
				ShowFastForwardTutorial(callback);
			};

			//================
			//	フェードインの開始
			//================
			ExecFadeInBeforeTutorial(actionCallback);

			// Lowest priority; if several flags are pending, later calls show the rest one at a
			// time.
			return;
		}

		//----------------
		//	表示対象のチュートリアルが無ければコールバックを実行
		//----------------
		callback();
	}
	//--------------------------------------------------------------------
	//	実行するチュートリアルの開始直前に入る演出
	//--------------------------------------------------------------------
	private void ExecFadeInBeforeTutorial(Action callback)
	{
		// Passes the tutorial start to ImageScaleCover.Show as its callback, so nothing of the
		// tutorial runs within this call.
		ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_IN, callback);
	}

	//====================================================================
	//	チュートリアル内容
	//====================================================================
	//--------------------------------------------------------------------
	//	通常会話チュートリアル
	//--------------------------------------------------------------------
	private void ShowTalkInitialTutorial(Action callback)
	{
		//----------------
		//	無言字幕カーソルの表示
		//----------------
		TalkCursorObj.Instance.SetShowStatus(true);

		//----------------
		//	説明文の表示
		//----------------
		List<string> dialogDispKeys = new List<string>();

		//================
		//	チュートリアル：会話
		//================
		dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_TITLE");
		// dialogDispKeys is captured by every nested stage below. ShowDialogFromKeys removes
		// entries as it shows them, so each stage clears the list and refills it before reuse.
		dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_MOVE_1");
		// Keys are shown in the order they are added, one dialog per key.
		dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_MOVE_2");
		// The last key is also reused below as the pop-up text that stays up during the movement
		// practice.
		dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_MOVE_3");

		//================
		//	コールバック置き場
		//================
		Action callbackAfterWaitCursorMove = () =>
		{
			//--------------------------------
			//	移動の説明を表示する
			//--------------------------------
			PopUpDialog popUpDialog = PopUpDialog.CreateInstance();
			// This pop-up stays open until WaitCursorMoveEnough finishes; it is hidden in that
			// coroutine's callback.
			popUpDialog.SetData(StringMasterManager.Instance.Get("TUTORIAL_TALK_INITIAL_MOVE_3"));

			//--------------------------------
			//	無言字幕カーソルを移動できるようにする
			//--------------------------------
			TalkCursorObj.Instance.SetIsCanMoveStatus(true);

			//--------------------------------
			//	総移動距離の計測を開始する
			//--------------------------------
			TalkCursorObj.Instance.SetIsCalcTotalMoveSecSum(true);

			//--------------------------------
			//	総移動距離が……を超えたか判定
			//--------------------------------
			StartCoroutine(
				WaitCursorMoveEnough(
					() =>
					{
						//================
						//	移動の説明を非表示にする
						//================
						popUpDialog.Hide();

						//================
						//	総移動距離の計測を終了する
						//================
						TalkCursorObj.Instance.SetIsCalcTotalMoveSecSum(false);

						//================
						//	音を鳴らす
						//================
						AudioManager.Instance.PlaySe("stage_clear_heart_1", 1.0f);

						//================
						//	無言字幕カーソルの移動を出来ないようにする
						//================
						TalkCursorObj.Instance.SetIsCanMoveStatus(false);

						//================
						//	説明文の表示
						//================
						dialogDispKeys.Clear();

						//================
						//	チュートリアル：會話
						//================
						dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_ACTION_1");
						// Second batch of keys; the list is empty again at this point because the
						// first batch was consumed.
						dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_ACTION_2");
						// ACTION_3 doubles as the text of the shot pop-up that follows.
						dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_ACTION_3");

						//================
						//	コールバック置き場
						//================
						Action callbackAfterActionDialog = () =>
						{
							//--------------------------------
							//	ショットの説明を表示する
							//--------------------------------
							PopUpDialog shotPopUpDialog = PopUpDialog.CreateInstance();
							// Stays visible until WaitShot sees three shots.
							shotPopUpDialog.SetData(StringMasterManager.Instance.Get("TUTORIAL_TALK_INITIAL_ACTION_3"));

							//--------------------------------
							//	無言字幕カーソルの移動とショットを出来るようにする
							//--------------------------------
							TalkCursorObj.Instance.SetIsCanMoveStatus(true);
							// Movement and arrow shots are both enabled so the shot count can rise
							// for WaitShot.
							TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(true);

							//--------------------------------
							//	ショット数が規定数に達するまで待つ
							//--------------------------------
							StartCoroutine(
								WaitShot(
									() =>
									{
										//--------------------------------
										//	動作の説明を非表示にする
										//--------------------------------
										shotPopUpDialog.Hide();

										//--------------------------------
										//	音を鳴らす
										//--------------------------------
										AudioManager.Instance.PlaySe("stage_clear_heart_1", 1.0f);

										//--------------------------------
										//	無言字幕カーソルの移動を出来ないようにする
										//--------------------------------
										TalkCursorObj.Instance.SetIsCanMoveStatus(false);
										// Both inputs are turned off while the next dialogs show;
										// they are enabled again for the live talk demonstration.
										TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);

										//--------------------------------
										//	実績の発火
										//--------------------------------
										AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_SHOT);

										//--------------------------------
										//	少し待ってから説明文を表示する
										//--------------------------------
										InstantTimer.Instance.Wait(0.5f,
											() =>
											{
												//----------------
												//	説明文の表示
												//----------------
												dialogDispKeys.Clear();

												//================
												//	チュートリアル：會話
												//================
												dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_WORD_1");
												// This batch runs 0.5 seconds after the shot stage
												// ends, because of the InstantTimer wait above.
												dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_WORD_2");
												dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_WORD_3");

												//================
												//	コールバック置き場
												//================
												Action callbackAfterAllDialogEnd = () =>
												{
													//--------------------------------
													//	会話ダメージを与える演出と共に表示する
													//--------------------------------

													//================
													//	実演データを取得
													//================
													TalkMaster talkMaster = TalkMasterManager.Instance.GetDataList(10004)[0];   //	10004 はチュートリアル会話ループ

													//================
													//	会話テキストを実演する
													//================
													GameObject talkObj = GameObject.Instantiate(TalkManager.Instance.talkTextPrefab, TalkManager.Instance.talkTextObjParentRectTransform, false);
													// The demo talk object is built from the first entry
													// of talk ID 10004 and parented under TalkManager's
													// text parent.
													TalkTextObj talkTextObj = talkObj.GetComponent<TalkTextObj>();
													// Stay mode is set before SetTalkData; the slow
													// tutorial uses loop mode instead.
													talkTextObj.SetTutorialStayMode();
													// The start index is 0 and the last argument is
													// null.
													talkTextObj.SetTalkData(talkMaster, 0, null);
													// Forces the character image and camera for this
													// talk data, since the text object is spawned
													// outside TalkManager's normal talk flow.
													TalkManager.Instance.ForceExecCharaImageAndCamera(talkMaster);

													//================
													//	無言字幕カーソルの移動を出来るようにする
													//================
													TalkCursorObj.Instance.SetIsCanMoveStatus(true);
													// Input is re-enabled, and the hit-animation-end
													// callback registered next is the only thing that
													// moves the tutorial on from here.
													TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(true);

													//================
													//	会話の実行が終了したらコールバックを動かすように登録
													//================
													TalkCursorClickManager.Instance.RegistHitAnimationEndCallback(
														() =>
														{
															//================
															//	音を鳴らす
															//================
															AudioManager.Instance.PlaySe("stage_clear_heart_2", 1.0f);

															//================
															//	会話テキストを削除する
															//================
															talkTextObj.ForceDestroy();    //	会話終了扱い

															//================
															//	無言字幕カーソルの移動を出来ないようにする
															//================
															TalkCursorObj.Instance.SetIsCanMoveStatus(false);
															// Inputs are disabled again before the closing
															// dialogs, after the demo text has been destroyed.
															TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);

															//================
															//	説明文の表示
															//================
															dialogDispKeys.Clear();

															//================
															//	チュートリアル：会話
															//================
															dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_END_1");
															// Five closing keys, shown in order.
															dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_END_2");
															dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_END_3");
															dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_END_4");
															// Once the fifth dialog closes, the list is empty
															// and callbackAfterAllDialogEndAfterHitAnimationEnd
															// runs.
															dialogDispKeys.Add("TUTORIAL_TALK_INITIAL_END_5");

															//================
															//	コールバック置き場
															//================
															Action callbackAfterAllDialogEndAfterHitAnimationEnd = () =>
															{
																//--------------------------------
																//	チュートリアルを完了としてセットする
																//--------------------------------
																SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_INITIAL_TUTORIAL, true);

																//--------------------------------
																//	BGMをフェードアウトする
																//--------------------------------
																AudioManager.Instance.StopBgm(0.0f);							//「タイトルのBGMを停止」演出

																//--------------------------------
																//	一定時間経過後にフェードアウトさせてタイトルへ
																//--------------------------------
																ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_OUT, 
																	() =>
																	{
																		// Waits 0.5 seconds after the fade-out completes,
																		// then reloads the active scene by name. This ends
																		// the tutorial without calling the callback given to
																		// ExecTutorialIfNeeded.
																		InstantTimer.Instance.Wait(0.5f, 
																			() =>
																			{
																				//================
																				//	セーブデータをロードする為に現在のシーンを読み込み直す
																				//================
																				UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
																			}
																		);
																	}
																);
															};

															//================
															//	セリフたちを表示する
															//================
															ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEndAfterHitAnimationEnd);
														}
													);
												};

												//================
												//	セリフたちを表示する
												//================
												ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEnd);

											}
										);
									}
								)
							);
						};

						//================
						//	セリフたちを表示する
						//================
						ShowDialogFromKeys(dialogDispKeys, callbackAfterActionDialog);
					}
				)
			);

		};

		//================
		//	セリフたちを表示する
		//================
		ShowDialogFromKeys(dialogDispKeys, callbackAfterWaitCursorMove);
	}
	//--------------------------------------------------------------------
	//	カーソルの総移動時間が規定値に達するまで待ち、
	//	その後コールバックを実行する
	//--------------------------------------------------------------------
	private IEnumerator WaitCursorMoveEnough(Action callback)
	{
		// Polls once per frame. The caller enables the sum with SetIsCalcTotalMoveSecSum(true)
		// before starting this coroutine. It exits once GetTotalMoveSecSum() reaches 2.0; for
		// example, a sum of 1.99 keeps it waiting and 2.0 ends the loop.
		while(TalkCursorObj.Instance.GetTotalMoveSecSum() < 2.0f)
		{
			yield return null;
		}

		// Runs once, then the coroutine ends. It is started on this component, so it stops with it
		// if the object is deactivated or destroyed first.
		callback();
	}
	
	//--------------------------------------------------------------------
	//	ショット数が規定数に達するまで待ち、
	//	その後コールバックを実行する
	//--------------------------------------------------------------------
	private IEnumerator WaitShot(Action callback)
	{
		// Polls each frame until GetTotalShotCount() is at least 3; the count is only read here,
		// never reset.
		while(TalkCursorClickManager.Instance.GetTotalShotCount() < 3)
		{
			yield return null;
		}

		// Invoked once after the threshold; the shot stage's cleanup lives in this callback.
		callback();
	}
	//--------------------------------------------------------------------
	//	スキップチュートリアル
	//--------------------------------------------------------------------
	private void ShowFastForwardTutorial(Action callback)
	{
		//----------------
		//	説明文の表示
		//----------------
		List<string> dialogDispKeys = new List<string>();

		//================
		//	チュートリアル：会話
		//================
		dialogDispKeys.Add("TUTORIAL_TALK_SKIP_1");
		// Three dialogs with no interaction. The done flag is set only after the last one closes,
		// and then the caller's callback continues.
		dialogDispKeys.Add("TUTORIAL_TALK_SKIP_2");
		dialogDispKeys.Add("TUTORIAL_TALK_SKIP_3");

		//================
		//	コールバック置き場
		//================
		Action callbackAfterAllDialogEnd = () =>
		{
			//--------------------------------
			//	チュートリアルを完了としてセットする
			//--------------------------------
			SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_SKIP, true);

			//--------------------------------
			//	コールバックを実行
			//--------------------------------
			callback();
		};

		//========
		//	セリフたちを表示する
		//========
		ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEnd);
	}

	//--------------------------------------------------------------------
	//	スローチュートリアル
	//--------------------------------------------------------------------
	private void ShowSlowTutorial(Action callback)
	{
		//----------------
		//	無言字幕カーソルの表示
		//----------------
		TalkCursorObj.Instance.SetShowStatus(true);

		//----------------
		//	時間減速効果を有効化
		//----------------
		TalkSlowModeManager.Instance.SetIsSlowModeAvailable(true);    //	常にボタン表示
		
		//================
		//	説明文の表示
		//================
		List<string> dialogDispKeys = new List<string>();

		//================
		//	チュートリアル：会話
		//================
		dialogDispKeys.Add("TUTORIAL_TALK_SLOW_1_1");
		// Same shared-list pattern as the initial tutorial: these keys are consumed before
		// callbackAfterWaitCursorMove runs.
		dialogDispKeys.Add("TUTORIAL_TALK_SLOW_1_2");
		dialogDispKeys.Add("TUTORIAL_TALK_SLOW_1_3");

		//================
		//	コールバック置き場
		//================
		Action callbackAfterWaitCursorMove = () =>
		{
			//--------------------------------
			//	スローの説明を表示する
			//--------------------------------
			PopUpDialog popUpDialog = PopUpDialog.CreateInstance();
			// This pop-up stays until WaitTimeSlowEnough completes.
			popUpDialog.SetData(StringMasterManager.Instance.Get("TUTORIAL_TALK_SLOW_1_3"));

			//--------------------------------
			//	会話ループへ移行
			//--------------------------------

			//================
			//	実演データを取得
			//================
			TalkMaster talkMaster = TalkMasterManager.Instance.GetDataList(10005)[0];   //	10005 はチュートリアルスローループ

			//================
			//	会話テキストを実演する
			//================
			GameObject talkObj = GameObject.Instantiate(TalkManager.Instance.talkTextPrefab, TalkManager.Instance.talkTextObjParentRectTransform, false);
			// The demo object for talk ID 10005 is created the same way as in the initial
			// tutorial.
			TalkTextObj talkTextObj = talkObj.GetComponent<TalkTextObj>();
			// Loop mode is used here, unlike the stay mode of the initial tutorial, and the object
			// is later only deactivated, not destroyed.
			talkTextObj.SetTutorialLoopMode();
			talkTextObj.SetTalkData(talkMaster, 0, null);
			// Forces character image and camera for this talk data.
			TalkManager.Instance.ForceExecCharaImageAndCamera(talkMaster);

			//================
			//	無言字幕カーソルの移動を出来るようにする
			//================
			TalkCursorObj.Instance.SetIsCanMoveStatus(true);

			//================
			//	スローチュートリアル中の状態にする
			//================
			TalkManager.Instance.SetIsDuringSlowTutorial(true);

			//--------------------------------
			//	経過時間の計測を開始する
			//--------------------------------
			TalkSlowModeManager.Instance.SetIsCalcTotalSlowSecSum(true);

			//--------------------------------
			//	経過時間が……を超えたか判定
			//--------------------------------
			StartCoroutine(
				WaitTimeSlowEnough(
					() =>
					{
						//================
						//	スローの説明を非表示にする
						//================
						popUpDialog.Hide();

						//----------------
						//	実演会話オブジェクトを非表示にする
						//----------------
						talkTextObj.gameObject.SetActive(false);

						//================
						//	経過時間の計測を終了する
						//================
						TalkSlowModeManager.Instance.SetIsCalcTotalSlowSecSum(false);

						//================
						//	音を鳴らす
						//================
						AudioManager.Instance.PlaySe("stage_clear_heart_1", 1.0f);

						//================
						//	無言字幕カーソルの移動を出来ないようにする
						//================
						TalkCursorObj.Instance.SetIsCanMoveStatus(false);

						//================
						//	チュートリアル会話ループからチュートリアル激昂会話ループへ移行する
						//================
						TalkManager.Instance.EndSlowMode();						//	時間減速を解消させる
						// EndSlowMode runs before the slow-tutorial flag is cleared; both calls
						// are repeated at the end of the battle stage.
						TalkManager.Instance.SetIsDuringSlowTutorial(false);

						//================
						//	実績の発火
						//================
						AchievementManager.SetAchievement(AchievementManager.ACHIEVEMENT.FIRST_TIME_STOP);

						//================
						//	説明文の表示
						//================
						dialogDispKeys.Clear();

						//================
						//	チュートリアル：会話
						//================
						dialogDispKeys.Add("TUTORIAL_TALK_SLOW_2_1");
						// Second slow batch; the list was emptied by the first batch's dialogs.
						dialogDispKeys.Add("TUTORIAL_TALK_SLOW_2_2");
						dialogDispKeys.Add("TUTORIAL_TALK_SLOW_2_3");
						// Once the fourth dialog closes, callbackAfterAllDialogEnd starts the
						// battle-loop stage.
						dialogDispKeys.Add("TUTORIAL_TALK_SLOW_2_4");

						//================
						//	コールバック置き場
						//================
						Action callbackAfterAllDialogEnd = () =>
						{
							//--------------------------------
							//	スローの説明を表示する
							//--------------------------------
							PopUpDialog battlePopUpDialog = PopUpDialog.CreateInstance();
							// The battle-stage pop-up reuses the SLOW_1_3 text shown in the first
							// stage.
							battlePopUpDialog.SetData(StringMasterManager.Instance.Get("TUTORIAL_TALK_SLOW_1_3"));

							//--------------------------------
							//	会話ダメージを与える演出と共に表示する
							//--------------------------------

							//================
							//	実演データを取得
							//================
							TalkMaster battleTalkMaster = TalkMasterManager.Instance.GetDataList(10006)[0];   //	10006 はチュートリアル激昂会話ループ

							//================
							//	会話テキストを実演する
							//================
							GameObject battleTalkObj = GameObject.Instantiate(TalkManager.Instance.talkTextPrefab, TalkManager.Instance.talkTextObjParentRectTransform, false);
							// A second demo object built from talk ID 10006; the first one (10005)
							// was only deactivated.
							TalkTextObj battleTalkTextObj = battleTalkObj.GetComponent<TalkTextObj>();
							battleTalkTextObj.SetTutorialLoopMode();
							battleTalkTextObj.SetTalkData(battleTalkMaster, 0, null);
							// Forces character image and camera for the battle talk data.
							TalkManager.Instance.ForceExecCharaImageAndCamera(battleTalkMaster);

							//================
							//	無言字幕カーソルの移動を出来るようにする
							//================
							TalkCursorObj.Instance.SetIsCanMoveStatus(true);
							// This stage enables arrow shots too, so a hit animation can occur and
							// trigger the registered callback.
							TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(true);

							//================
							//	スローチュートリアル中の状態にする
							//================
							TalkManager.Instance.SetIsDuringSlowTutorial(true);

							//================
							//	会話の実行が終了したらコールバックを動かすように登録
							//================
							TalkCursorClickManager.Instance.RegistHitAnimationEndCallback(
								() =>
								{
									//================
									//	スローの説明を非表示にする
									//================
									battlePopUpDialog.Hide();

									//================
									//	音を鳴らす
									//================
									AudioManager.Instance.PlaySe("stage_clear_heart_2", 1.0f);

									//================
									//	会話テキストを削除する
									//================
									battleTalkTextObj.ForceDestroy();    //	会話終了扱い

									//================
									//	無言字幕カーソルの移動を出来ないようにする
									//================
									TalkCursorObj.Instance.SetIsCanMoveStatus(false);
									// Inputs are disabled before slow mode is ended and the
									// tutorial flag is reset below.
									TalkCursorClickManager.Instance.SetArrowShotAvailableStatus(false);

									//================
									//	時間減速効果を解消させる
									//================
									TalkManager.Instance.EndSlowMode();

									//================
									//	スローチュートリアル中の状態を元に戻す
									//================
									TalkManager.Instance.SetIsDuringSlowTutorial(false);

									//================
									//	説明文の表示
									//================
									dialogDispKeys.Clear();

									//================
									//	チュートリアル：会話
									//================
									dialogDispKeys.Add("TUTORIAL_TALK_SLOW_3_1");

									//================
									//	コールバック置き場
									//================
									Action callbackAfterAllDialogEndAfterHitAnimationEnd = () =>
									{
										//--------------------------------
										//	カバーオブジェクトを表示する
										//--------------------------------
										if (slowTutoCoverObj != null)
										{
											// The cover is shown before the final three dialogs
											// and is not hidden again before the scene reload.
											slowTutoCoverObj.SetActive(true);
										}

										//--------------------------------
										//	説明文の表示
										//--------------------------------
										dialogDispKeys.Clear();

										//================
										//	チュートリアル：会話
										//================
										dialogDispKeys.Add("TUTORIAL_TALK_SLOW_3_2");
										// Final batch, run after the single SLOW_3_1 dialog closes
										// and the cover is shown.
										dialogDispKeys.Add("TUTORIAL_TALK_SLOW_3_3");
										// Once this key's dialog closes, the done flag is set and
										// the scene reloads.
										dialogDispKeys.Add("TUTORIAL_TALK_SLOW_3_4");

										//================
										//	コールバック置き場
										//================
										Action callbackAfterAllDialogEndAfterCover = () =>
										{
											//--------------------------------
											//	チュートリアルを完了としてセットする
											//--------------------------------
											SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_SLOW, true);

											//----------------
											//	フェードアウトしてシーンを読み込み直す
											//----------------
											AudioManager.Instance.StopBgm(0.0f);							//「タイトルのBGMを停止」演出

											// Same ending as the initial tutorial: fade out, wait
											// 0.5 seconds, reload the active scene; the caller's
											// callback is not called.
											ImageScaleCover.Show("heart", ImageScaleCover.FADE_TYPE.FADE_OUT, 
												() =>
												{
													//--------------------------------
													//	少し待つ
													//--------------------------------
													InstantTimer.Instance.Wait(0.5f, 
														() =>
														{
															//================
															//	セーブデータをロードする為に現在のシーンを読み込み直す
															//================
															UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
														}
													);
												}
											);
										};

										//================
										//	セリフたちを表示する
										//================
										ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEndAfterCover);
									};

									//================
									//	セリフたちを表示する
									//================
									ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEndAfterHitAnimationEnd);
								}
							);
						};

						//================
						//	セリフたちを表示する
						//================
						ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEnd);
					}
				)
			);

		};

		//================
		//	セリフたちを表示する
		//================
		ShowDialogFromKeys(dialogDispKeys, callbackAfterWaitCursorMove);
	}
	//--------------------------------------------------------------------
	//	スロー中の経過時間が規定値に達するまで待ち、
	//	その後コールバックを実行する
	//--------------------------------------------------------------------
	private IEnumerator WaitTimeSlowEnough(Action callback)
	{
		// Polls each frame until GetTotalSlowSecSum() reaches 2.0. Measurement is switched on with
		// SetIsCalcTotalSlowSecSum(true) just before this coroutine starts and switched off in its
		// callback.
		while(TalkSlowModeManager.Instance.GetTotalSlowSecSum() < 2.0f)
		{
			yield return null;
		}

		// Called once; the callback hides the pop-up and moves on to the second slow dialog batch.
		callback();
	}

	//--------------------------------------------------------------------
	//	ヘッドショットチュートリアル
	//--------------------------------------------------------------------
	private void ShowHeadShotTutorial(Action callback)
	{
		//----------------
		//	説明文の表示
		//----------------
		List<string> dialogDispKeys = new List<string>();

		//================
		//	チュートリアル：会話
		//================
		dialogDispKeys.Add("TUTORIAL_TALK_HEAD_SHOT_1");
		// Two dialogs only; completing them marks HEAD_SHOT done and continues through the
		// caller's callback.
		dialogDispKeys.Add("TUTORIAL_TALK_HEAD_SHOT_2");

		//================
		//	コールバック置き場
		//================
		Action callbackAfterAllDialogEnd = () =>
		{
			//--------------------------------
			//	チュートリアルを完了としてセットする
			//--------------------------------
			SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_HEAD_SHOT, true);

			//--------------------------------
			//	コールバックを実行
			//--------------------------------
			callback();
		};

		//========
		//	セリフたちを表示する
		//========
		ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEnd);
	}

	//--------------------------------------------------------------------
	//	金チュートリアル
	//--------------------------------------------------------------------
	private void ShowCoinTutorial(Action callback)
	{
		//----------------
		//	説明文の表示
		//----------------
		List<string> dialogDispKeys = new List<string>();

		//================
		//	チュートリアル：会話
		//================
		dialogDispKeys.Add("TUTORIAL_TALK_COIN_1");
		// Two dialogs only; the COIN flag is set once the second one closes.
		dialogDispKeys.Add("TUTORIAL_TALK_COIN_2");

		//================
		//	コールバック置き場
		//================
		Action callbackAfterAllDialogEnd = () =>
		{
			//--------------------------------
			//	チュートリアルを完了としてセットする
			//--------------------------------
			SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_COIN, true);

			//--------------------------------
			//	コールバックを実行
			//--------------------------------
			callback();
		};

		//========
		//	セリフたちを表示する
		//========
		ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEnd);
	}

	//--------------------------------------------------------------------
	//	ダメージ表示チュートリアル
	//--------------------------------------------------------------------
	private void ShowBattleTutorial(Action callback)
	{
		//----------------
		//	説明文の表示
		//----------------
		List<string> dialogDispKeys = new List<string>();

		//================
		//	チュートリアル：激昂会話
		//================
		dialogDispKeys.Add("TUTORIAL_TALK_BATTLE_1");
		// Two dialogs only; the BATTLE flag is set once the second one closes, then the caller's
		// callback runs.
		dialogDispKeys.Add("TUTORIAL_TALK_BATTLE_2");

		//================
		//	コールバック置き場
		//================
		Action callbackAfterAllDialogEnd = () =>
		{
			//--------------------------------
			//	チュートリアルを完了としてセットする
			//--------------------------------
			SaveDataAccessor.SetTutorialDoneFlag(SaveDataAccessor.TUTORIAL_TYPE.TALK_BATTLE, true);

			//--------------------------------
			//	コールバックを実行
			//--------------------------------
			callback();
		};

		//========
		//	セリフたちを表示する
		//========
		ShowDialogFromKeys(dialogDispKeys, callbackAfterAllDialogEnd);
	}
	//--------------------------------------------------------------------
	//	キーを使ってダイアログのテキストを作成
	//--------------------------------------------------------------------
	private void ShowDialogFromKeys(List<string> dispKeys, Action callback)
	{
		//================
		//	終了時にはコールバックを実行する
		//================
		if (0 == dispKeys.Count)
		{
			// An empty list is both the end of the recursion and the case where no keys were
			// given; the callback then runs synchronously within this call.
			callback();
			// Return here so the callback is not followed by an index into an empty list.
			return;
		}

		//================
		//	先頭のキーを取り出してダイアログを表示し、閉じたら次のキーへ進む
		//================
		string dispKey = dispKeys[0];
		// Removes the key from the caller's own list. Trace for ["A","B"]: A is shown and the list
		// becomes ["B"]; on close, B is shown and the list becomes []; on close, the callback
		// runs.
		dispKeys.RemoveAt(0);
		// Each key is resolved through StringMasterManager and shown in a DefaultDialog; the next
		// key waits for this dialog's close callback.
		DefaultDialog.SimpleShow(StringMasterManager.Instance.Get(dispKey),
			() =>
			{
				// Recursion happens from the dialog's close callback, so the dialogs show one
				// after another rather than all at once.
				ShowDialogFromKeys(dispKeys, callback);
			}
		);
	}
}
