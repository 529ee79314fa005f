/*
 * Holds one shop button's product id, gem amount and price label.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopGemButton : MonoBehaviour
{
    public string productId;
    public int gem;
    public Text priceText;
    // Use this for initialization
    void Start()
    {

    }
}
