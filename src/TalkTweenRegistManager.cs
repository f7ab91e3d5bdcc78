/*
 * Groups DOTween tweens into four lists by the time scale they follow. Callers register each tween
 * into one list with the matching Regist method. UpdateActiveTweenListTimeScale then writes the
 * given scales into every still-active tween and drops inactive ones. Normal tweens get
 * defaultTimeScale. Hit-animation and damage tweens get throughHitAnimationAndSlowTimeScale. Coin
 * tweens get throughHitAnimationTimeScale.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TalkTweenRegistManager : MonoBehaviour
{
	//==========================
	//	インスタンス
	//==========================
	private static TalkTweenRegistManager _instance;
	public static TalkTweenRegistManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Unlike the tutorial manager, this creates a new GameObject carrying the
				// component when none has been cached yet.
				_instance = new GameObject("TalkTweenRegistManager").AddComponent<TalkTweenRegistManager>();
			}
			return _instance;
		}
	}
	//--------------------------------------------------------------------
	//	初期化
	//--------------------------------------------------------------------
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	//==========================
	//	通常タイムスケール
	//==========================
	private List<Tween> activeTweenListNormal = new List<Tween>();
	//----------------
	//	登録
	//----------------
	public void RegistActiveTweenNormal(Tween tween)
	{
		activeTweenListNormal.Add(tween);
	}

	//==========================
	//	ヒットアニメーションタイムスケール
	//==========================
	private List<Tween> activeTweenListHitAnimation = new List<Tween>();
	//----------------
	//	登録
	//----------------
	public void RegistActiveTweenHitAnimation(Tween tween)
	{
		activeTweenListHitAnimation.Add(tween);
	}

	//==========================
	//	ダメージタイムスケール
	//==========================
	private List<Tween> activeTweenListDamage = new List<Tween>();
	//----------------
	//	登録
	//----------------
	public void RegistActiveTweenDamage(Tween tween)
	{
		activeTweenListDamage.Add(tween);
	}

	//==========================
	//	コインタイムスケール
	//==========================
	private List<Tween> activeTweenListCoin = new List<Tween>();
	//----------------
	//	登録
	//----------------
	public void RegistActiveTweenCoin(Tween tween)
	{
		activeTweenListCoin.Add(tween);
	}

	//==========================
	//	一括更新処理
	//==========================
	public void UpdateActiveTweenListTimeScale(float defaultTimeScale, float throughHitAnimationTimeScale, float throughHitAnimationAndSlowTimeScale)
	{
		//----------------
		//	通常
		//----------------
		for (int i = 0; i < activeTweenListNormal.Count; i++)
		{
			Tween tween = activeTweenListNormal[i];
			// Tweens that are no longer active are removed while iterating. Stepping i back keeps
			// the next element from being skipped. Example: with [dead, live], the dead tween at
			// i=0 is removed, i becomes -1, and the loop increment brings it back to 0 for the
			// live tween.
			if (false == tween.IsActive())
			{
				activeTweenListNormal.RemoveAt(i);
				--i;
				continue;
			}
			// Only tweens that are still active get their timeScale overwritten on each call.
			tween.timeScale = defaultTimeScale;
		}

		//----------------
		//	ヒットアニメーション
		//----------------
		for (int i = 0; i < activeTweenListHitAnimation.Count; i++)
		{
			Tween tween = activeTweenListHitAnimation[i];
			if (false == tween.IsActive())
			{
				activeTweenListHitAnimation.RemoveAt(i);
				--i;
				continue;
			}
			// Hit-animation tweens take the third argument, the same scale applied to damage
			// tweens below.
			tween.timeScale = throughHitAnimationAndSlowTimeScale;
		}

		//----------------
		//	ダメージ
		//----------------
		for (int i = 0; i < activeTweenListDamage.Count; i++)
		{
			Tween tween = activeTweenListDamage[i];
			if (false == tween.IsActive())
			{
				activeTweenListDamage.RemoveAt(i);
				--i;
				continue;
			}
			tween.timeScale = throughHitAnimationAndSlowTimeScale;
		}

		//----------------
		//	コイン
		//----------------
		for (int i = 0; i < activeTweenListCoin.Count; i++)
		{
			Tween tween = activeTweenListCoin[i];
			if (false == tween.IsActive())
			{
				activeTweenListCoin.RemoveAt(i);
				--i;
				continue;
			}
			// Coin tweens are the only group given throughHitAnimationTimeScale.
			tween.timeScale = throughHitAnimationTimeScale;
		}
	}
	
}
