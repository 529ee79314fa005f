// Scene table: the shop popup (Shop_Popup): wallet, the welcome offer and gem packs as codeless purchase buttons,
// coins for gems, the ad TV, the hamster mascots, and the purchase managers.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Every pack's store product id is this prefix followed by the short product name given to
    /// PackButton. The IAP button and the gem button get the same full id.
    /// </summary>
    const string ProductPrefix = "com.teltetra.pixelpetz.";

    /// <summary>
    /// Builds one purchase button: a labelled Button with an IAPButton for the store flow, plus a
    /// ShopGemButton holding the same product id, the gem count and a price label. The listeners
    /// are persistent ones added by method name, so they point at shop's onPurchaseComplete and
    /// openErrorMenu the way a scene file's saved events would.
    /// </summary>
    static Button PackButton(GameObject parent, string name, string product, ShopPopupViewController shop, int gems)
    {
        // A gem count of zero marks the welcome bundle: gems 0 gives "WELCOME BUNDLE", gems 12
        // gives "12 GEMZ".
        var button = Add<Button>(parent, name, gems > 0 ? gems + " GEMZ" : "WELCOME BUNDLE");
        var iap = button.gameObject.AddComponent<IAPButton>();
        iap.productId = ProductPrefix + product;
        iap.onPurchaseComplete.AddPersistentListener(shop, "onPurchaseComplete");
        iap.onPurchaseFailed.AddPersistentListener(shop, "openErrorMenu");
        var gem = button.gameObject.AddComponent<ShopGemButton>();
        // This is copied after iap.productId has been set, so both components name the same
        // product.
        gem.productId = iap.productId;
        gem.gem = gems;
        // The price label is created with the control's default text; ShopGemButton keeps it in
        // priceText.
        gem.priceText = Add<Text>(button.gameObject, "Price");
        return button;
    }

    /// <summary>
    /// Builds the Shop_Popup scene on a single root that carries the controller. Every control and
    /// panel the controller uses is created under that root and stored in its fields, and the
    /// purchase managers are added last.
    /// </summary>
    static void ShopPopUp()
    {
        var shop = new GameObject("Shop").AddComponent<ShopPopupViewController>();
        var root = shop.gameObject;
        shop.ButtonX = Add<Button>(root, "ButtonX", "X");
        shop.CoinText = Add<Text>(root, "CoinText");
        shop.GemText = Add<Text>(root, "GemText");
        // The offer goes through PackButton with 0 gems, so it gets the bundle label and the
        // welcomebundle product.
        shop.OfferButton = PackButton(Child(root, "SpecialOffer"), "OfferButton", "welcomebundle", shop, 0);

        shop.GemSet1 = Child(root, "GemSet1");
        shop.GemSet2 = Child(root, "GemSet2");
        // iosSet is created inactive, while both gem sets start active.
        shop.iosSet = Child(root, "iosSet", false);
        // Gem1 and Gem2 go in GemSet1, Gem3 and Gem4 in GemSet2. The product names match the
        // counts: gem1 gives 1, gem5 gives 5, gem12 gives 12, gem25 gives 25.
        shop.Gem1 = PackButton(shop.GemSet1, "Gem1", "gem1", shop, 1);
        shop.Gem2 = PackButton(shop.GemSet1, "Gem2", "gem5", shop, 5);
        shop.Gem3 = PackButton(shop.GemSet2, "Gem3", "gem12", shop, 12);
        shop.Gem4 = PackButton(shop.GemSet2, "Gem4", "gem25", shop, 25);

        shop.WatchAd = Add<Button>(root, "WatchAd", "WATCH");
        // The nested calls create WatchAd/TV/OFF, an empty object kept only by its place in the
        // hierarchy.
        Child(Child(shop.WatchAd.gameObject, "TV"), "OFF");
        shop.WatchAd.onClick.AddPersistentListener(shop, "playAdTV");
        shop.AdDesc = Add<Text>(root, "AdDesc");
        shop.adManager = Child(root, "AdManager").AddComponent<UnityEngine.Advertisements.AdManager>();
        shop.Coin1 = Add<Button>(root, "Coin1", "100 COINZ");
        shop.Coin2 = Add<Button>(root, "Coin2", "1000 COINZ");

        var hamsters = Child(root, "Hamsters");
        shop.HamsterButton1 = Add<Button>(hamsters, "HamsterButton1");
        shop.HamsterSpeech1 = Add<Text>(hamsters, "HamsterSpeech1", "Hi! Looking for gemz?").gameObject;
        shop.HamsterButton2 = Add<Button>(hamsters, "HamsterButton2");
        shop.HamsterSpeech2 = Add<Text>(hamsters, "HamsterSpeech2", "Thanks for the support!").gameObject;
        var pair3 = Child(hamsters, "Hamsters3");
        shop.HamsterButton3 = Add<Button>(pair3, "HamsterButton3");
        shop.HamsterSpeech3 = Add<Text>(pair3, "HamsterSpeech3", "We're a team now!").gameObject;
        shop.HamsterGFButton3 = Add<Button>(pair3, "HamsterGFButton3");
        shop.HamsterGFSpeech3 = Add<Text>(pair3, "HamsterGFSpeech3", "Hello there!").gameObject;
        var pair4 = Child(hamsters, "Hamsters4");
        shop.HamsterButton4 = Add<Button>(pair4, "HamsterButton4");
        shop.HamsterSpeech4 = Add<Text>(pair4, "HamsterSpeech4", "A whole family thanks you!").gameObject;
        shop.HamsterGFButton4 = Add<Button>(pair4, "HamsterGFButton4");
        shop.HamsterGFSpeech4 = Add<Text>(pair4, "HamsterGFSpeech4", "The babies say hi!").gameObject;
        shop.HamBaby1 = Add<Button>(pair4, "HamBaby1");
        shop.HamBaby2 = Add<Button>(pair4, "HamBaby2");
        shop.HamBaby3 = Add<Button>(pair4, "HamBaby3");
        // Every speech bubble starts hidden, while the hamster buttons and baby buttons stay
        // active.
        foreach (var speech in new[] { shop.HamsterSpeech1, shop.HamsterSpeech2, shop.HamsterSpeech3, shop.HamsterGFSpeech3, shop.HamsterSpeech4, shop.HamsterGFSpeech4 })
            speech.SetActive(false);

        // The error panel and the ad-success panel start inactive; each holds its own message and
        // its close buttons.
        shop.ErrorArea = Child(root, "ErrorArea", false);
        Add<Text>(shop.ErrorArea, "Message", "Not enough gemz, or the purchase did not go through.");
        shop.CloseErrorButton = Add<Button>(shop.ErrorArea, "CloseErrorButton", "OK");
        shop.AdSuccessArea = Child(root, "AdSuccessArea", false);
        Add<Text>(shop.AdSuccessArea, "Message", "+30 coinz!");
        shop.CloseAdSuccessButton = Add<Button>(shop.AdSuccessArea, "CloseAdSuccessButton", "OK");
        shop.CloseAdSuccessButtonX = Add<Button>(shop.AdSuccessArea, "CloseAdSuccessButtonX", "X");

        // Only the four gem buttons are added to the purchaser's productButtons; the offer button
        // is not.
        Child(root, "IAPManager").AddComponent<IAPManager>();
        var purchaser = Child(root, "Purchaser");
        purchaser.AddComponent<PlayMakerFSM>();
        var gems = purchaser.AddComponent<Purchaser>();
        foreach (var button in new[] { shop.Gem1, shop.Gem2, shop.Gem3, shop.Gem4 }) gems.productButtons.Add(button.gameObject);
    }
}
