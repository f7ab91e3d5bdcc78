/*
 * Fills one ending-list row: a numbered heading, the title or a placeholder, check mark and
 * availability toggles, and one of two tints for the frame and both texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingListContainer : MonoBehaviour
{
    public Text                 endingNoText;
    public Text                 endingTitleText;
    public GameObject           checkMarkObj;
    public GameObject           endingAvailableObj;
    public Image                frameImage;
    public Color                checkedTextColor;
    public Color                notCheckedTextColor;

    // Use this for initialization
    void Awake()
    {
    }

    /// <summary>
    /// An unchecked ending shows "?????" instead of its localized title and takes
    /// notCheckedTextColor. isAvailable drives only its own object, so an ending can be available
    /// yet unchecked.
    /// </summary>
    public void SetData(int endingNo, string endingTitleKey, bool isCheck, bool isAvailable)
    {
        endingNoText.text = StringMasterManager.Instance.Get("ENDING_PRE_TITLE", endingNo);
        endingTitleText.text = isCheck ? StringMasterManager.Instance.Get(endingTitleKey) : "?????";
        checkMarkObj.SetActive(isCheck);
        endingAvailableObj.SetActive(isAvailable);
        frameImage.color = isCheck ? checkedTextColor : notCheckedTextColor;
        endingNoText.color = isCheck ? checkedTextColor : notCheckedTextColor;
        endingTitleText.color = isCheck ? checkedTextColor : notCheckedTextColor;
    }
}
