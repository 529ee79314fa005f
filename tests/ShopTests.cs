/*
 * Tests the shop popup opened from the pet editor: how the wallet is shown and refreshed,
 * gem-to-coin conversion, rewarded ads with a cooldown that survives a restart, and in-app
 * purchases. Every test signs in a new account, sets the wallet through Bank, loads the editor
 * scene and clicks its coin button to open the shop. Purchases succeed only for products approved
 * in advance with ApproveNextPurchase, so unapproved clicks exercise the failure paths. Results
 * are checked in the local wallet, in the backend JSON and in the shop and editor labels.
 */
using System;
using System.Linq;
using Firebase;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>Signs in with the wallet given, opens the editor and its shop through the coin button.</summary>
    void OpenShop(int coins, int gems)
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        Bank(coins, gems);
        ShowShop();
    }

    void ShowShop()
    {
        // The scene is loaded inside Engine.Run, and the coin button is polled for because it only
        // becomes active once the load has finished.
        Engine.Run(() => SceneManager.LoadScene("1CreatePetzScene"));
        Until(() => Active("Editor/MainPage/MainToolTopHolder/ButtonCoin"));
        GameHost.Frames(1);
        GameHost.Click("Editor/MainPage/MainToolTopHolder/ButtonCoin");
        Until(() => Active("Shop/CoinText"));
        // Two frames after the shop appears let its labels fill in before tests read them.
        GameHost.Frames(2);
    }

    [Fact]
    public void ShopShowsTheWalletAndClosingCallsBackSoTheEditorRefreshes()
    {
        OpenShop(150, 3);
        Assert.Equal("150", Text("Shop/CoinText"));
        Assert.Equal("3", Text("Shop/GemText"));
        // While the shop is open the editor's coin label still reads 0.
        Assert.Equal("0", Text("Editor/MainPage/MainToolTopHolder/ButtonCoin/Text"));
        GameHost.Click("Shop/ButtonX");
        GameHost.Frames(1);
        Assert.False(SceneLoaded("Shop_Popup"));
        // After the shop scene unloads, the editor labels show the wallet set by Bank.
        Assert.Equal("150", Text("Editor/MainPage/MainToolTopHolder/ButtonCoin/Text"));
        Assert.Equal("3", Text("Editor/MainPage/MainToolTopHolder/ButtonGem/Text"));
    }

    [Fact]
    public void CoinsForGemsConvertsAndIsRefusedWhenGemsAreShort()
    {
        OpenShop(0, 9);
        GameHost.Click("Shop/Coin2");
        // Coin2 trades all 9 gems for 1000 coins, written locally and to the backend.
        Until(() => DBUserMgr.Instance.Gems == 0);
        GameHost.Frames(1);
        Assert.Equal(1000, DBUserMgr.Instance.Coins);
        Assert.Equal("{\"coins\":1000,\"gems\":0}", Backend.Json("user-data/bank/" + DBUserMgr.Instance.SelfUserId));
        Assert.Equal("1000", Text("Shop/CoinText"));
        GameHost.Click("Shop/Coin1");
        // With no gems left, Coin1 changes nothing.
        GameHost.Frames(2);
        Assert.Equal(1000, DBUserMgr.Instance.Coins);
        Assert.Equal("1000", Text("Shop/CoinText"));
    }

    [Fact]
    public void RewardedAdGivesThirtyCoinsAndSwitchesTheTvOffForThreeMinutesAlsoAfterARestart()
    {
        // A fresh data directory is reused after the restart, so stored preferences carry over.
        var data = System.IO.Directory.CreateTempSubdirectory().FullName;
        GameHost.Start(data, false);
        OpenShop(0, 0);
        Assert.True(Find<Button>("Shop/WatchAd").interactable);
        GameHost.Click("Shop/WatchAd");
        Until(() => DBUserMgr.Instance.Coins == 30);
        GameHost.Frames(1);
        Assert.True(Active("Shop/AdSuccessArea"));
        Assert.False(Find<Button>("Shop/WatchAd").interactable);
        Assert.True(Active("Shop/WatchAd/TV/OFF"));
        Assert.Equal("Nothing to watch. Come back later!", Text("Shop/AdDesc"));
        var secondsNow = DateTime.Now.Subtract(new DateTime(2010, 1, 1)).TotalSeconds;
        // NextAdTime is stored as whole seconds from the same reference the test subtracts, and
        // must fall about three minutes ahead; the 178 to 181 range allows for rounding and
        // elapsed time.
        Assert.InRange(PlayerPrefs.GetInt("NextAdTime") - secondsNow, 178, 181);
        GameHost.Quit();
        GameHost.Start(data, false);
        Boot();
        // After the restart the existing account logs in instead of being created; Item1 is the
        // success flag.
        Assert.True(Answer(done => DBUserMgr.Authentication.Login("pip@example.com", "secret1", done)).Item1);
        ShowShop();
        // The ad button is still disabled after the restart, so the cooldown persisted.
        Assert.False(Find<Button>("Shop/WatchAd").interactable);
        System.IO.Directory.Delete(data, true);
    }

    [Fact]
    public void UnpaidPurchasesGrantNothingAndAPaidOneGrantsAndCountsTowardTheMascots()
    {
        OpenShop(0, 0);
        GameHost.Click("Shop/GemSet1/Gem2");
        GameHost.Frames(2);
        // An unapproved click still records one store attempt, under the full product identifier.
        Assert.Equal(new[] { "com.teltetra.pixelpetz.gem5" }, StandInStore.Attempts);
        Assert.True(Active("Shop/ErrorArea"));
        Assert.Equal(0, DBUserMgr.Instance.Gems);
        Assert.True(Active("Shop/Hamsters/HamsterButton1"));

        StandInStore.ApproveNextPurchase("com.teltetra.pixelpetz.gem5");
        GameHost.Click("Shop/GemSet1/Gem2");
        // The test waits for both the gems and a recorded spend, since the two are updated
        // separately.
        Until(() => DBUserMgr.Instance.Gems == 5 && DBUserMgr.Instance.Spend > 0f);
        Assert.Equal("4.99", Backend.Json("user-data/spend/" + DBUserMgr.Instance.SelfUserId));
        // The paid purchase moves the mascot display from the first hamster button to the second.
        Assert.True(Active("Shop/Hamsters/HamsterButton2") && !Active("Shop/Hamsters/HamsterButton1"));

        StandInStore.ApproveNextPurchase("com.teltetra.pixelpetz.welcomebundle");
        GameHost.Click("Shop/SpecialOffer/OfferButton");
        Until(() => DBUserMgr.Instance.Coins == 1000);
        GameHost.Frames(2);
        // The bundle adds 5 gems to the earlier 5, plus 1000 coins, and removes ads.
        Assert.Equal(10, DBUserMgr.Instance.Gems);
        Assert.Equal("true", Backend.Json("user-data/welcomeBundle/" + DBUserMgr.Instance.SelfUserId));
        Assert.True(UnityEngine.Advertisements.Advertisements.Instance.AdsRemoved);
        Assert.False(Active("Shop/SpecialOffer"));
        // Total spend accumulates: 4.99 + 7.99 = 12.98.
        Assert.Equal("12.98", Backend.Json("user-data/spend/" + DBUserMgr.Instance.SelfUserId));
    }

    [Fact]
    public void PurchaseManagersInitialiseAndOnlyAPaidReceiptValidates()
    {
        OpenShop(0, 0);
        var manager = Find<IAPManager>("Shop/IAPManager");
        Engine.Run(() => manager.BuyProductID("gem12"));
        // BuyProductID takes a short ID and expands it; the failure log shows the full identifier.
        Assert.Contains(Engine.Log, l => l.StartsWith("OnPurchaseFailed: FAIL. Product: 'com.teltetra.pixelpetz.gem12'"));
        StandInStore.ApproveNextPurchase("com.teltetra.pixelpetz.gem12");
        Engine.Run(() => manager.BuyProductID("gem12"));
        Assert.Contains("Receipt is valid. Contents:", Engine.Log);
        // purchaseProduct is called with a null first argument and an unapproved product, so the
        // Purchaser state machine's last event is the gem failure, and no gems are granted.
        Engine.Run(() => Find<Purchaser>("Shop/Purchaser").purchaseProduct(null, "com.teltetra.pixelpetz.gem1"));
        Assert.Equal("PURCHASE_GEM_FAILED", Find<PlayMakerFSM>("Shop/Purchaser").Fsm.Events.Last());
        Assert.Equal(0, DBUserMgr.Instance.Gems);
    }
}
