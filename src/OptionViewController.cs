using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The option popup: what it is about (a trade step to confirm, or a pet), and a button for each choice in the
/// record's order; a choice calls its callback with the message typed, then the popup closes.
/// </summary>
public class OptionViewController : ViewController
{
    public OptionTradeView TradeView;
    public OptionPetView PetView;
    public GameObject ButtonPrefab;
    public Transform ButtonHolder;
    public Button CloseButton;

    void Start()
    {
        CloseButton.onClick.AddListener(UnloadSelfScene);
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        OptionScene scene = receiveObjects.OfType<OptionScene>().FirstOrDefault();
        if (scene == null)
        {
            return;
        }
        TradeView.gameObject.SetActive(scene.SceneType == OptionSceneType.TradeConfirm);
        PetView.gameObject.SetActive(scene.SceneType == OptionSceneType.PetOption);
        if (scene.SceneType == OptionSceneType.TradeConfirm)
        {
            TradeView.Title.text = scene.ReresponseTradeType == eOptionButton.TradeAccept ? "ACCEPT THIS TRADE?"
                : scene.ReresponseTradeType == eOptionButton.TradeCancel ? "CANCEL THIS TRADE?" : "SEND THIS TRADE?";
        }
        foreach (eOptionButton key in scene.KeyOrder)
        {
            GameObject go = Instantiate(ButtonPrefab, ButtonHolder);
            go.SetActive(true);
            var button = go.GetComponent<OptionButtonView>();
            button.SetButton(key);
            var callback = scene.ButtonPair[key];
            button.SetListener(() =>
            {
                callback(TradeView.TradeMessage.text);
                UnloadSelfScene();
            });
        }
    }
}
