/*
 * Wires two buttons that each replace the current scene with another one in single mode. The home
 * button loads the 3D home scene, and the purchase button loads the pet creation scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePetzViewController : MonoBehaviour
{
    public Button ButtonPurchase;
    public Button ButtonHome;
    private bool isPurchased;
    public Text TimerText;
    // Use this for initialization
    void Start()
    {
        ButtonPurchase.onClick.AddListener(onClickPurchaseButton);
        ButtonHome.onClick.AddListener(onClickHomeButton);
        isPurchased = false;
    }

    // Update is called once per frame
    void Update()
    {
        string time = "3:23:12";
        TimerText.text = "Next present in: " + time;
    }

    private void onClickHomeButton()
    {
        // Single mode unloads every open scene before loading the home scene.
        UnityEngine.SceneManagement.SceneManager.LoadScene("1MyHomeScene3D", UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    private void onClickPurchaseButton()
    {
        isPurchased = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("1CreatePetzScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
    }
}
