/*
 * Readies FadeCover with the cursor hidden, fades in, then shows the cursor and waits for the
 * decide key or a left click. isReceiveKey is true only from the end of the fade-in until the
 * first press, so the 0.5-second fade-out to TitleScene starts once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitSceneManager : MonoBehaviour
{
    public GameObject cursorObj;

    bool isReceiveKey;
    
    private void Awake()
    {
        FadeCover.ReadyCover();

        cursorObj.SetActive(false);
    }

    void Start()
    {
        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_IN, () =>
        {
            isReceiveKey = true;

            cursorObj.SetActive(true);
        });
    }

    private void Update()
    {
        if (isReceiveKey && InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
        {
            isReceiveKey = false;

            cursorObj.SetActive(false);

            ExecSceneChange();
        }
    }

    private void ExecSceneChange()
    {
        FadeCover.ShowFadeCover(FadeCover.FADE_TYPE.FADE_OUT, 0.5f, () =>
        {
            SceneManager.LoadScene("TitleScene");
        });
    }
}
