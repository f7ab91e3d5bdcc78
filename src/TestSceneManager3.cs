/*
 * At start, opens a hiragana letter input dialog. Once a name is entered, it swaps the glitch
 * volume's profile and has the dialog play its special animation on that volume.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>シーン管理マネージャー</summary>
public class TestSceneManager3 : MonoBehaviour
{
    public Volume glitchVolume;
    public VolumeProfile letterSpecialEffectVolumeProfile;

    private void Start()
    {
        glitchVolume.weight = 0;

        var letterInputDialog = LetterInputDialog.CreateInstance();
        letterInputDialog.Show(LetterInputDialog.LETTER_TYPE.JA_HIRAGANA, (name) =>
        {
            glitchVolume.profile = letterSpecialEffectVolumeProfile;
            letterInputDialog.ShowSpecialAnimation(glitchVolume, () =>
            {
            });
        });
    }
}
