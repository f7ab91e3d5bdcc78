/*
 * Each decide-key press shakes the camera transform along z only, with a fade-out. It uses the
 * inspector's duration, strength, vibrato, randomness and snapping values as they are at that
 * moment.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TestShake : MonoBehaviour
{
    public bool snapping;
    public Transform cameraTransform;
    public float duration = 0.5f;
    public float strength = 7;
    public int vibrato = 20;
    public float randomness = 90;
    public AnimationCurve curve;

    #region #####MONOBEHAVIOUR METHODS#####
    void Start()
    {

    }

    void DoShake()
    {
        cameraTransform.DOShakePosition(duration, new Vector3(0, 0, strength), vibrato, randomness, snapping, true, ShakeRandomnessMode.Full);
    }

    void Update()
    {
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            DoShake();
        }
    }
    #endregion

}
