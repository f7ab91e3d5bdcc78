/*
 * Loops a graph image's fill toward a random level between 0 and 0.8, over 0.1 to 0.5 s each time,
 * starting the next tween as each one completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryPcObjGraphAnimation : MonoBehaviour
{
    public Image graphImage = null;

    private void Start()
    {
        ExecGaugeAnimation(); 
    }

    private void ExecGaugeAnimation()
    {
        graphImage.DOFillAmount(UnityEngine.Random.Range(0f, 0.8f), UnityEngine.Random.Range(0.1f, 0.5f)).OnComplete(()=>
        {
            ExecGaugeAnimation();
        });
    }
}
