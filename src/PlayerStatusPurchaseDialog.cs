/*
 * Shows a player status upgrade offer loaded from a prefab. A purchase prompt gets a two-button
 * container; purchase-done and info displays get a single confirm. SetData fills the title, body,
 * image and purchase text from a PlayerStatusUpMaster record and picks the mode, and SimpleShow
 * creates, fills and shows the dialog in one call. In single-button mode Update handles decide
 * input itself and reports true; otherwise the base SelectDialog's Update handles input.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusPurchaseDialog : SelectDialog
{
    /// <summary>
    /// Loaded with Resources.Load, so the prefab must sit under a Resources folder at this path.
    /// </summary>
    private static string prefabPath = "Prefab/ui/PlayerStatusPurchaseDialog";

    public enum DISP_TYPE
    {
        BUY, // 「￥XXXで強くなりますが、強くなりますか？」
        BUY_DONE, // 「強くなりました」
        NONE // 購入に関する情報は表示しない（運営広告情報用)
    }

    public Text titleText;
    public Image image;
    public GameObject buttonContainer;
    public TMP_Text purchaseText;
    public GameObject singleButtonModeCursor;
    public GameObject recommendObj;


    private Action<bool> _callback;
    protected bool _isSingleButtonMode;

    public static PlayerStatusPurchaseDialog CreateInstance()
    {
        return Instantiate(Resources.Load(prefabPath) as GameObject).GetComponent<PlayerStatusPurchaseDialog>();
    }

    public static void SimpleShow(PlayerStatusUpMaster master, DISP_TYPE dispType, Action<bool> callback = null)
    {
        var dialog = CreateInstance();
        dialog.SetData(master, dispType, callback);
        // The callback goes both to SetData, which stores it for single-button mode, and to the
        // base Show.
        dialog.Show(callback);
    }

    void Awake()
    {
        base.Awake();
    }
    
    void Update()
    {
        if (_isSingleButtonMode)
        {
            // _isButtonAvailable is cleared before the callback, so a second press before Hide
            // completes does nothing.
            if (_isButtonAvailable && InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
            {
                // ボタンは１つしかないので強制で選択
                _isButtonAvailable = false;
                _callback?.Invoke(true);
                Hide();
            }
        }
        else
        {
            // Two-button mode uses the base dialog's input handling.
            base.Update();
        }
    }

    public void SetData(PlayerStatusUpMaster master, DISP_TYPE dispType, Action<bool> callback)
    {
        _callback = callback;
        // Item1 becomes the title and Item2 the body text.
        var text = PlayerStatusManager.GetStatusUpText(master);
        titleText.text = text.Item1;
        bodyText.text = text.Item2;
        // The sprite path is built from the master's image name under Sprites/PlayerStatus.
        image.sprite = Resources.Load<Sprite>("Sprites/PlayerStatus/" + master.image);

        switch (dispType)
        {
            case DISP_TYPE.BUY:
            {
                // 「￥XXXで強くなりますが、強くなりますか？」
                _isSingleButtonMode = false;
                buttonContainer.SetActive(true);
                singleButtonModeCursor.SetActive(false);
                // The price is passed to the string master lookup along with the key.
                purchaseText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_UP_PURCHASE_CONFIRM", master.price);
            
                // おすすめならおすすめ
                recommendObj.SetActive(master.is_recommend);
                break;
            }

            case DISP_TYPE.BUY_DONE:
            {
                // 「強くなりました」
                _isSingleButtonMode = true;
                buttonContainer.SetActive(false);
                singleButtonModeCursor.SetActive(true);
                purchaseText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_UP_PURCHASE_DONE");
                recommendObj.SetActive(false);
                break;
            }

            // Any other value falls back to the single-confirm layout with no purchase text.
            case DISP_TYPE.NONE:
            default:
            {
                _isSingleButtonMode = true;
                buttonContainer.SetActive(false);
                singleButtonModeCursor.SetActive(true);
                purchaseText.text = "";
                recommendObj.SetActive(false);
                break;
            }
        }
    }
}
