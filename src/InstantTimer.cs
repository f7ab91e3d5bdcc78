/*
 * Lazily created singleton that is kept across scene loads; its Wait runs a callback after a delay
 * through a DOTween delayed call and returns that tween so it can be killed.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class InstantTimer : MonoBehaviour
{
    private static InstantTimer _instance;

    public static InstantTimer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("InstantTimer").AddComponent<InstantTimer>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public Tween Wait(float sec,Action callback){
        return DOVirtual.DelayedCall(sec, ()=>{
            callback();
        });
    }
}
