using DG.Tweening;
using TMPro;
using UnityEngine;

public class TestShare : MonoBehaviour
{

    #region #####MONOBEHAVIOUR METHODS#####
    void Start()
    {
    }

    void Update()
    {
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
        {
            // A null camera captures the whole screen to check the upload and posting path; the
            // result is only logged.
            ShareTweet.Instance.UploadAndTweet(null, Define.IMGUR_CLIENT_ID, "テスト", new string[]{ "test" }, (result) =>
            {
                Debug.LogError(result);

            });
        }
    }
    #endregion
}
