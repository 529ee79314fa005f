/*
 * Sets up one option button from an eOptionButton value and wraps its click handler so that a
 * Delete button needs two clicks. SetButton records the type and runs SwitchButton, which hides
 * the coin, gem and suffix parts, writes the label and colour, and raises NeedComfirm only for
 * Delete; a type without a case hides the whole button. SetListener's wrapper reads NeedComfirm on
 * every click, and that shared flag links the two steps: the first Delete click only switches to
 * the confirm look, and the listener runs on the next click.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class OptionButtonView : MonoBehaviour
{
    public eOptionButton ButtonType;
    public Text PrefixText;
    public Image CoinIcon;
    public Image GemIcon;
    public Text SuffixText;
    public Button OptionButton;
    public ColorScriptableObj AllColor;
    /// <summary>
    /// True while the next click should only show the confirm state instead of running the
    /// listener; that click clears it, so Delete's listener runs on the second click.
    /// </summary>
    bool NeedComfirm = false;

    public void SetButton(eOptionButton buttonType)
    {
        ButtonType = buttonType;
        SwitchButton(buttonType);

    }

    /// <summary>
    /// Each call adds another wrapper to the same button. Example for Delete: click one finds
    /// NeedComfirm true, clears it and shows the confirm label; click two finds it false and calls
    /// listener.
    /// </summary>
    public void SetListener(System.Action listener)
    {
        OptionButton.onClick.AddListener(() => {
            if (NeedComfirm)
            {
                NeedComfirm = false;
                SetComfirmedUI(ButtonType);
            }
            else
            {
                listener();
            }
        });
    }

    /// <summary>
    /// Restyles the button for its second, confirming step; only Delete has a layout here, and any
    /// other type hides the object.
    /// </summary>
    void SetComfirmedUI(eOptionButton buttonType)
    {
        switch (buttonType)
        {
            default:
                gameObject.SetActive(false);
                break;
            case eOptionButton.Delete:
                {
                    CoinIcon.gameObject.SetActive(false);
                    GemIcon.gameObject.SetActive(false);
                    SuffixText.gameObject.SetActive(false);
                    PrefixText.text = "REALLY DELETE";
                    PrefixText.color = Color.white;
                    // ColorBlock is a struct, so the edited copy must be assigned back to colors
                    // for the red normal and highlight tints to take effect.
                    ColorBlock _colorBlock = OptionButton.colors;
                    _colorBlock.normalColor = Color.red;
                    _colorBlock.highlightedColor = Color.red;
                    OptionButton.colors = _colorBlock;
                    break;
                }
        }
    }

    /// <summary>
    /// Rebuilds the label for a type; it sets PrefixText's colour for Delete and the trade types
    /// but leaves it as it was for EditPet.
    /// </summary>
    void SwitchButton(eOptionButton buttonType)
    {
        switch (buttonType)
        {
            default:
                gameObject.SetActive(false);
                break;
            case eOptionButton.Delete:
                {
                    CoinIcon.gameObject.SetActive(false);
                    GemIcon.gameObject.SetActive(false);
                    SuffixText.gameObject.SetActive(false);
                    PrefixText.text = "DELETE";
                    PrefixText.color = Color.red;
                    // Only Delete arms the confirm step; the trade cases clear the flag
                    // explicitly.
                    NeedComfirm = true;
                    ColorBlock _colorBlock = OptionButton.colors;
                    OptionButton.colors = _colorBlock;
                    break;
                }
            case eOptionButton.EditPet:
                {
                    CoinIcon.gameObject.SetActive(false);
                    GemIcon.gameObject.SetActive(false);
                    SuffixText.gameObject.SetActive(false);
                    PrefixText.text = "EDIT INFO";
                    ColorBlock _colorBlock = OptionButton.colors;
                    OptionButton.colors = _colorBlock;
                    break;
                }
            case eOptionButton.TradeAccept:
                {
                    CoinIcon.gameObject.SetActive(false);
                    GemIcon.gameObject.SetActive(false);
                    SuffixText.gameObject.SetActive(false);
                    PrefixText.text = "ACCEPT TRADE";
                    PrefixText.color = Color.white;

                    NeedComfirm = false;
                    ColorBlock _colorBlock = OptionButton.colors;
                    OptionButton.colors = _colorBlock;
                    break;
                }
            case eOptionButton.TradeSend:
                {
                    CoinIcon.gameObject.SetActive(false);
                    GemIcon.gameObject.SetActive(false);
                    SuffixText.gameObject.SetActive(false);
                    PrefixText.text = "SEND TRADE";
                    PrefixText.color = Color.white;
                    NeedComfirm = false;
                    ColorBlock _colorBlock = OptionButton.colors;
                    OptionButton.colors = _colorBlock;
                    break;
                }
            case eOptionButton.TradeCancel:
                {
                    CoinIcon.gameObject.SetActive(false);
                    GemIcon.gameObject.SetActive(false);
                    SuffixText.gameObject.SetActive(false);
                    PrefixText.text = "CANCEL TRADE";
                    PrefixText.color = Color.red;
                    NeedComfirm = false;
                    ColorBlock _colorBlock = OptionButton.colors;
                    OptionButton.colors = _colorBlock;
                    break;
                }
        }
    }
}
