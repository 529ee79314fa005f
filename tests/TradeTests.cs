/*
 * Exercises pet trading end to end: sending offers, opening them from notifications, accepting,
 * counter-offering and cancelling, and the refusals when the trade or a pet changed meanwhile. The
 * helpers share the same flow. OfferFor opens another player's pet page and sends an offer. Choose
 * ticks pets in the selection list. Confirm clicks an action and then the one button of the option
 * dialog. TradeId reads the newest trade key from a user's trade notifications, and Open with a
 * TradeScene shows a trade by id. Ownership and collections are read from backend JSON, so stored
 * state is checked alongside the screen.
 */
using System.Linq;
using Firebase;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TradeTests : GameTest
{
    static string[] Names(string side)
    {
        // Only active children count: inactive slots in the grid are skipped, so the result lists
        // exactly the pets shown on that side.
        return GameHost.Find("Trade/" + side + "/Grid").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<TradePetView>().NamePet.text).ToArray();
    }

    /// <summary>The player opens another's pet, asks for it in a trade, offers the pets named, and sends.</summary>
    static void OfferFor(int petId, params string[] offered)
    {
        // Opening the trade from the pet page puts that pet on the other side of the trade
        // already.
        Open(eScene.PetInfo3D, new PetInfoScene(PublishedPet(petId)));
        GameHost.Click("PetInfo3D/Scroller/Content/PetPic(Clone)/Trade");
        Until(() => SceneLoaded("Trade"));
        GameHost.Frames(3);
        Choose("AddMyPetButton", offered);
        Confirm("SendButton");
        // "Pending" means the trade was stored and awaits the other player.
        Until(() => Text("Trade/StateText") == "Pending");
    }

    static void Choose(string addButton, params string[] pets)
    {
        GameHost.Click("Trade/" + addButton);
        // Waits until the list is filled and every requested pet is present. Clicking earlier
        // could miss rows still being built.
        Until(() => GameHost.Find("Trade/SelectPets/PetList").transform.childCount > 0 && pets.All(p => Active("Trade/SelectPets/PetList/" + p)));
        foreach (var pet in pets) GameHost.Click("Trade/SelectPets/PetList/" + pet + "/ButtonSelectPet");
        GameHost.Click("Trade/SelectPets/ButtonBack");
    }

    static void Confirm(string button)
    {
        GameHost.Click("Trade/" + button);
        // Each trade action asks for confirmation in an option dialog. Its single button carries
        // the action out.
        Until(() => Active("Option/Buttons/OptionButton(Clone)"));
        GameHost.Frames(1);
        GameHost.Click("Option/Buttons/OptionButton(Clone)");
        GameHost.Frames(3);
    }

    static string TradeId(string user)
    {
        string id = null;
        // The read is asynchronous, so the callback stores the key of the last child and Until
        // waits for it.
        Engine.Run(() => DBRef.UserDataReference.Child("tradeNotification/" + user).GetValueAsync().ContinueWith(t => id = t.Result.Children.Last().Key));
        Until(() => id != null);
        return id;
    }

    static void Review(string tradeId)
    {
        Open(eScene.Trade, new TradeScene(tradeId));
        Until(() => Names("TheirPets").Length > 0);
        GameHost.Frames(3);
    }

    /// <summary>
    /// Strips the JSON quotes from the stored owner id, so it can be compared with a plain user id.
    /// </summary>
    static string Owner(int pet) { return Backend.Json("pet/publishedPet/" + pet + "/currentOwner").Trim('"'); }

    [Fact]
    public void TradeIsSentReviewedAndAcceptedSwappingOwnersAndCollections()
    {
        var (pip, kit) = TwoPlayers();
        // Pip offers Biscuit (1001) and Mochi (1002) for Kit's Pickle (1003).
        OfferFor(1003, "Biscuit", "Mochi");
        Assert.Equal(new[] { "Biscuit", "Mochi" }, Names("MyPets"));
        Assert.Equal(new[] { "Pickle" }, Names("TheirPets"));
        var tradeId = TradeId(pip);
        // The sender's copy waits for an answer, while the receiver's copy is pending action.
        Assert.Contains("\"replyStatus\":\"Waiting\"", Backend.Json("user-data/tradeNotification/" + pip + "/" + tradeId));
        Assert.Contains("\"replyStatus\":\"Pending\"", Backend.Json("user-data/tradeNotification/" + kit + "/" + tradeId));
        Assert.Contains("\"petIdList\":[1001,1002]", Backend.Json("trade/record"));

        SignInAgain("kit@example.com");
        GameHost.Click("HomePage/NotificationButton");
        Until(() => SceneLoaded("Notification"));
        GameHost.Frames(2);
        // Typing "on" switches the toggle to the trade notifications.
        GameHost.Type("Notification/TradeToggle", "on");
        Until(() => Active("Notification/Scroller/Content/NotificationItem(Clone)/ItemButton"));
        GameHost.Frames(2);
        Assert.Equal("Pip offers you a trade", Text("Notification/Scroller/Content/NotificationItem(Clone)/MessageText"));
        GameHost.Click("Notification/Scroller/Content/NotificationItem(Clone)/ItemButton");
        Until(() => SceneLoaded("Trade") && Names("TheirPets").Length > 0);
        GameHost.Frames(2);
        // Seen from Kit's side, the two sides of the trade swap.
        Assert.Equal(new[] { "Pickle" }, Names("MyPets"));
        Assert.Equal(new[] { "Biscuit", "Mochi" }, Names("TheirPets"));
        // The row below the trade lists the other player's collection: Biscuit and Mochi before
        // the swap, only Pickle after it.
        Assert.Equal("Biscuit", Text("Trade/Scroller/Content/PetRow(Clone)/Child1/PetName"));
        Confirm("AcceptButton");
        Until(() => Text("Trade/StateText") == "Accepted");
        GameHost.Frames(2);
        Assert.Equal("Pickle", Text("Trade/Scroller/Content/PetRow(Clone)/Child1/PetName"));
        Assert.False(Active("Trade/Scroller/Content/PetRow(Clone)/Child2"));
        Assert.Equal(kit, Owner(1001));
        Assert.Equal(kit, Owner(1002));
        Assert.Equal(pip, Owner(1003));
        // Each pet moves from the old owner's petIdList to the new owner's, and the owner fields
        // swap to match.
        Assert.Equal("0", Backend.Json("user-data/petCollection/" + kit + "/petIdList/1001"));
        Assert.Null(Backend.Json("user-data/petCollection/" + kit + "/petIdList/1003"));
        Assert.Equal("0", Backend.Json("user-data/petCollection/" + pip + "/petIdList/1003"));
        Assert.Null(Backend.Json("user-data/petCollection/" + pip + "/petIdList/1001"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTradeListShowsNewThenPendingThenCompletedTrades()
    {
        var (pip, kit) = TwoPlayers();
        // Two offers for Pickle. Kit accepts the first, so the list then holds a completed trade
        // and a pending one.
        OfferFor(1003, "Biscuit");
        var accepted = TradeId(pip);
        OfferFor(1003, "Mochi");
        SignInAgain("kit@example.com");
        Review(accepted);
        Confirm("AcceptButton");
        Until(() => Text("Trade/StateText") == "Accepted");
        Open(eScene.Notification, new NotificationScene { IsTradeNotification = true });
        Until(() => Cells("Notification/Scroller/Content").Length == 3);
        // Kit now owns Biscuit and offers it for Mochi, adding a third trade.
        OfferFor(1002, "Biscuit");
        Open(eScene.Notification, new NotificationScene { IsTradeNotification = true });
        Until(() => Cells("Notification/Scroller/Content").Length == 6);
        GameHost.Frames(2);
        var rows = Cells("Notification/Scroller/Content");
        // The six rows alternate separator and item, grouped NEW, then PENDING, then COMPLETED.
        Assert.Equal(new[] { "NEW", null, "PENDING", null, "COMPLETED", null },
            rows.Select(r => r.GetComponent<SeparatorLineCellView>() == null ? null : r.GetComponent<SeparatorLineCellView>().SeparatorText.text));
        Assert.Equal("Your trade with Pip is done", rows[5].GetComponent<NotificationItemView>().MessageText.text);
    }

    [Fact]
    public void ATradeOfNoPetsIsNotSentAndMoreThanSixPetsAreRefused()
    {
        Boot();
        CreateAccount("kit@example.com", "secret1", "Kit");
        var kit = DBUserMgr.Instance.SelfUserId;
        // Kit publishes first, so Pickle receives id 1001 in this world.
        PublishPet("Pickle");
        GameHost.Restart(false);
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        var names = Enumerable.Range(1, 7).Select(i => "Pet" + i).ToArray();
        foreach (var name in names) PublishPet(name);
        Open(eScene.Trade, new TradeScene(kit, PublishedPet(1001)));
        GameHost.Click("Trade/TheirPets/Grid/Pickle/ButtonRemove");
        Assert.Empty(Names("TheirPets"));
        // A trade with no pets on either side must not reach the confirmation dialog.
        GameHost.Click("Trade/SendButton");
        GameHost.Frames(3);
        Assert.False(SceneLoaded("Option"));
        // With seven pets ticked, Back is refused: the selection stays open, Pet7 shows a warning
        // and nothing is added.
        Choose("AddMyPetButton", names);
        Assert.True(Active("Trade/SelectPets"));
        Assert.True(Active("Trade/SelectPets/PetList/Pet7/Warning"));
        Assert.Empty(Names("MyPets"));
        // Clicking Pet7 again unticks it, and the remaining six are accepted.
        GameHost.Click("Trade/SelectPets/PetList/Pet7/ButtonSelectPet");
        GameHost.Click("Trade/SelectPets/ButtonBack");
        Assert.False(Active("Trade/SelectPets"));
        Assert.Equal(6, Names("MyPets").Length);
    }

    [Fact]
    public void AnAcceptAfterTheOtherSideEndedTheTradeIsRefused()
    {
        var (pip, kit) = TwoPlayers();
        OfferFor(1003, "Biscuit");
        var tradeId = TradeId(pip);
        SignInAgain("kit@example.com");
        Review(tradeId);
        // Meanwhile Pip cancels on his own device.
        Engine.Run(() => Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("trade/master/" + tradeId + "/state").SetValueAsync("Canceled"));
        Confirm("AcceptButton");
        // The refused accept changes no owner.
        Assert.Equal("This trade is already over.", Text("Trade/StateText"));
        Assert.Equal(pip, Owner(1001));
        Assert.Equal(kit, Owner(1003));
    }

    [Fact]
    public void AnAcceptOfAPetTradedAwayMeanwhileIsRefused()
    {
        var (pip, kit) = TwoPlayers();
        OfferFor(1003, "Biscuit");
        var first = TradeId(pip);
        // Both offers give Biscuit. Once the first is accepted, Biscuit belongs to Kit and the
        // second can no longer be honoured.
        OfferFor(1003, "Biscuit");
        var second = TradeId(pip);
        SignInAgain("kit@example.com");
        Review(first);
        Confirm("AcceptButton");
        Until(() => Text("Trade/StateText") == "Accepted");
        Review(second);
        Confirm("AcceptButton");
        Until(() => Text("Trade/StateText") == "A pet of this trade has another owner now.");
        // A refused accept leaves the trade pending rather than ending it.
        Assert.Equal("\"Pending\"", Backend.Json("trade/master/" + second + "/state"));
        Assert.Equal(kit, Owner(1001));
        Assert.Equal(pip, Owner(1003));
    }

    [Fact]
    public void ACounterOfferCopiesTheLastStepAndCancelLeavesOwnersAsTheyWere()
    {
        var (pip, kit) = TwoPlayers();
        OfferFor(1003, "Biscuit");
        var tradeId = TradeId(pip);
        SignInAgain("kit@example.com");
        Review(tradeId);
        // Counter starts from the last step with the sides turned to Kit's view: Pickle as Kit's
        // pet, Biscuit as theirs.
        GameHost.Click("Trade/CounterButton");
        Assert.Equal(new[] { "Pickle" }, Names("MyPets"));
        Assert.Equal(new[] { "Biscuit" }, Names("TheirPets"));
        Choose("AddTheirPetButton", "Mochi");
        Assert.Equal(new[] { "Biscuit", "Mochi" }, Names("TheirPets"));
        Confirm("SendButton");
        Until(() => Text("Trade/StateText") == "Pending");
        // The record now holds two steps, the offer and the counter, each showing one colon in its
        // JSON.
        Assert.Equal(2, Backend.Json("trade/master/" + tradeId + "/record").Count(c => c == ':'));

        SignInAgain("pip@example.com");
        var answers = new System.Collections.Generic.List<Trade>();
        // Loads the trade without the UI, and the wait lets any callback arrive. It must arrive
        // exactly once.
        Engine.Run(() => Trade.LoadTrade(tradeId, answers.Add));
        GameHost.Wait(1f);
        Assert.Equal(2, Assert.Single(answers).SubTradeKeyList.Distinct().Count());
        // Five pets across the steps: the offer has 1 + 1 (Biscuit, Pickle), and the counter has 1
        // + 2 (Pickle, then Biscuit and Mochi).
        Assert.Equal(5, answers[0].SubTradeList.Sum(step => step.ContentSender.PetList.Count + step.ContentReceiver.PetList.Count));
        Review(tradeId);
        // From Pip's side the counter asks for Biscuit and Mochi, and he may still accept it.
        Assert.Equal(new[] { "Biscuit", "Mochi" }, Names("MyPets"));
        Assert.True(Active("Trade/AcceptButton"));
        // Cancelling leaves every owner as before and marks Kit's copy of the notification as
        // canceled.
        Confirm("CancelButton");
        Until(() => Text("Trade/StateText") == "Canceled");
        Assert.Equal(pip, Owner(1001));
        Assert.Equal(pip, Owner(1002));
        Assert.Equal(kit, Owner(1003));
        Assert.Contains("\"replyStatus\":\"Canceled\"", Backend.Json("user-data/tradeNotification/" + kit + "/" + tradeId));
    }
}
