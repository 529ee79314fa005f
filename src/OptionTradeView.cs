/*
 * Holds scene references for a trade option panel, including a message input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionTradeView : MonoBehaviour 
{
    public Text Title;
    public Text Description;
    public Image TradeTypeImage;
    public InputField TradeMessage;
}
