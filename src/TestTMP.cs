/*
 * Finds which character of this object's TextMeshPro text was clicked. If that character falls
 * inside the first occurrence of a listed word, the word's characters turn red at once. Start must
 * run before any click, since recoloring goes through the animator it creates.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class TestTMP : MonoBehaviour, IPointerClickHandler
{
    public Canvas           canvas;
    string[]                findingWords = new string[]{ "おかき", "かきく" };
    private DOTweenTMPAnimator tmpAnimator;

    // Use this for initialization
    void Start()
    {
        var tmp = GetComponent<TextMeshProUGUI>();
        tmpAnimator = new DOTweenTMPAnimator(tmp);
    }

    public void OnPointerClick(PointerEventData e)
    {
        var tmp = GetComponent<TextMeshProUGUI>();
        Vector3 pos = Input.mousePosition;
        // A Screen Space Overlay canvas needs a null camera for hit testing, while other render
        // modes use the canvas camera.
        Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        var index = TMP_TextUtilities.FindIntersectingCharacter(tmp, pos, cam, true);
        // A negative index means the click hit no character.
        if (index < 0) return;
        Debug.LogError(tmp.text[index]);

        foreach (var str in findingWords)
        {
            // IndexOf finds only the first occurrence, so later repeats of a word never match; an
            // absent word (-1) matches no click.
            var i = tmp.text.IndexOf(str);
            var length = str.Length;
            if (i >= 0 && index >= i && index < i + length)
            {
                Debug.LogError(str + "にヒット");
                ExecTextColorChange(i, length);
            }
        }
    }

    /// <summary>
    /// Recolors only characters index through index + length - 1 with a zero-duration tween. For
    /// example, a word at 3 with length 3 colors characters 3, 4 and 5.
    /// </summary>
    private void ExecTextColorChange(int index, int length)
    {
        Debug.LogError($"ExecTextColorChange{index}_{length}");
        for (int i = 0; i < tmpAnimator.textInfo.characterCount; i++)
        {
            if (i >= index && i < index + length)
            {
                tmpAnimator.DOColorChar(i, ColorGetter.GetColorFromHTMLColorCode(Define.COLOR_NORMAL_HIT_RED), 0);
            }
        }
    }
}
