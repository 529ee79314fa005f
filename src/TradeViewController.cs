using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trade screen. A new trade (from a pet's page) asks for that pet; each side is filled from its owner's pets
/// (six at most) and sent: the trade goes to trade/master/{id}, each step to trade/record/{id}, and both users'
/// trade lists hear of it. A trade under review shows its last step: its receiver accepts it (the pets, coins and
/// gems change hands, once, while each pet still belongs to the side that offered it), counters it with an edited
/// copy, or either user cancels it.
/// </summary>
public class TradeViewController : ViewController, IClickTrade
{
    public enum eTradeSceneType
    {
        SendNewTrade,
        ReviewTrade,
    }

    const string Pending = "Pending";

    public Text TitleText;
    public Text StateText;
    public TradePetCollectionView MyPets;
    public TradePetCollectionView TheirPets;
    public SelectPetListView SelectPets;
    public Button AddMyPetButton;
    public Button AddTheirPetButton;
    public Button SendButton;
    public Button AcceptButton;
    public Button CounterButton;
    public Button CancelButton;
    public Button BackButton;

    Trade trade;
    SubTrade step;
    string partner;
    bool editing;

    static string Self
    {
        get { return DBUserMgr.Instance.SelfUserId; }
    }

    void Start()
    {
        SendButton.onClick.AddListener(() =>
        {
            // A trade of no pets is not sent: its other side could not open it.
            if (Mine.PetList.Count + Theirs.PetList.Count > 0)
            {
                Confirm(eOptionButton.TradeSend, Send);
            }
        });
        AcceptButton.onClick.AddListener(() => Confirm(eOptionButton.TradeAccept, Accept));
        CancelButton.onClick.AddListener(() => Confirm(eOptionButton.TradeCancel, Cancel));
        CounterButton.onClick.AddListener(Counter);
        AddMyPetButton.onClick.AddListener(() => ChoosePets(Self));
        AddTheirPetButton.onClick.AddListener(() => ChoosePets(partner));
        BackButton.onClick.AddListener(Back);
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        TradeScene scene = receiveObjects.OfType<TradeScene>().FirstOrDefault();
        if (scene == null)
        {
            return;
        }
        if (scene.TradeSceneType == eTradeSceneType.SendNewTrade)
        {
            trade = Trade.StartTrade(Self, scene.UserId);
            step = trade.SubTradeList[0];
            step.ContentReceiver.PetList.Add(scene.PetInfo);
            editing = true;
            Show();
            return;
        }
        // LoadTrade answers once every step and its pets are loaded.
        Trade.LoadTrade(scene.TradeId, loaded =>
        {
            if (loaded == null)
            {
                return;
            }
            trade = loaded;
            step = trade.SubTradeList[trade.SubTradeList.Count - 1];
            Show();
        });
    }

    SubTrade.TradeContent Mine
    {
        get { return step.ContentSender.UserId == Self ? step.ContentSender : step.ContentReceiver; }
    }

    SubTrade.TradeContent Theirs
    {
        get { return step.ContentSender.UserId == Self ? step.ContentReceiver : step.ContentSender; }
    }

    void Show()
    {
        if (partner != Theirs.UserId)
        {
            partner = Theirs.UserId;
            DBUserMgr.Instance.GetUserProfileWithUserId(partner, user => TitleText.text = "Trade with " + user.Username, false);
            ShowPartnerPets();
        }
        MyPets.SetPetList(Mine.PetList, Self, editing);
        TheirPets.SetPetList(Theirs.PetList, partner, editing);
        bool open = trade.State == Pending && !editing;
        StateText.text = editing ? "Choose the petz to trade" : trade.State;
        SendButton.gameObject.SetActive(editing);
        AddMyPetButton.gameObject.SetActive(editing);
        AddTheirPetButton.gameObject.SetActive(editing);
        AcceptButton.gameObject.SetActive(open && step.ContentReceiver.UserId == Self);
        CounterButton.gameObject.SetActive(open && step.ContentReceiver.UserId == Self);
        CancelButton.gameObject.SetActive(open);
    }

    /// <summary>The partner's pets, read again once a trade has ended, as an accepted one changes them.</summary>
    void ShowPartnerPets()
    {
        DBPetMgr.Instance.GetOwnedPet(partner, petIds => GetComponent<TradeAddPetTableViewController>().SetDataList(petIds.Select(id => new PetInfo_old()).ToList(), petIds), true);
    }

    void Confirm(eOptionButton action, System.Action onConfirm)
    {
        LoadPopUpScene(eScene.Option, new OptionScene(action).AddButton(action, message => onConfirm()));
    }

    /// <summary>A pet of a side being edited opens the list of its owner's pets to choose from.</summary>
    public void OnClickPet(PetInfo pet, string ownerId)
    {
        if (editing)
        {
            ChoosePets(ownerId);
        }
    }

    void ChoosePets(string ownerId)
    {
        SelectPets.gameObject.SetActive(true);
        SelectPets.SetData(this, ownerId == Self ? MyPets : TheirPets, ownerId == Self ? Mine.PetList : Theirs.PetList, ownerId);
    }

    public void OnClickPetRemove(PetInfo pet, string ownerId)
    {
        (ownerId == Self ? Mine : Theirs).PetList.RemoveAll(each => each.PetId == pet.PetId);
        Show();
    }

    public void AddedPet(TradePetCollectionView view)
    {
        Show();
    }

    void Counter()
    {
        trade.AddEditLastSubTrade();
        step = trade.SubTradeList[trade.SubTradeList.Count - 1];
        editing = true;
        Show();
    }

    /// <summary>Writes the step and the trade, and tells both users: the other to answer, this one to wait.</summary>
    void Send()
    {
        bool isNew = trade.Id == null;
        trade.Id = isNew ? DBRef.TradeReference.Child("master").Push().Key : trade.Id;
        step.Id = DBRef.TradeReference.Child("record").Push().Key;
        step.MasterTradeID = trade.Id;
        foreach (SubTrade.TradeContent side in new[] { step.ContentSender, step.ContentReceiver })
        {
            side.PetIdList = side.PetList.Select(pet => pet.PetId).ToList();
        }
        JObject record = JObject.FromObject(step);
        record["timeCreated"] = JToken.FromObject(ServerValue.Timestamp);
        var update = new Dictionary<string, object>
        {
            { "trade/record/" + step.Id, record },
            { "trade/master/" + trade.Id + "/id", trade.Id },
            { "trade/master/" + trade.Id + "/userIdStarter", trade.UserIdStarter },
            { "trade/master/" + trade.Id + "/userIdReceiver", trade.UserIdReceiver },
            { "trade/master/" + trade.Id + "/state", Pending },
            { "trade/master/" + trade.Id + "/timeUpdate", ServerValue.Timestamp },
            { "trade/master/" + trade.Id + "/record/" + step.Id, ServerValue.Timestamp },
        };
        if (isNew)
        {
            update["trade/master/" + trade.Id + "/timeStart"] = ServerValue.Timestamp;
        }
        Tell(update, partner, Self, TradeReplyStatus.Pending);
        Tell(update, Self, partner, TradeReplyStatus.Waiting);
        FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(update).ContinueWith(task =>
        {
            trade.State = Pending;
            editing = false;
            Show();
        });
    }

    void Tell(Dictionary<string, object> update, string userId, string otherUserId, TradeReplyStatus status)
    {
        update["user-data/tradeNotification/" + userId + "/" + trade.Id] = new Dictionary<string, object>
        {
            { "tradeId", trade.Id },
            { "fromUserId", otherUserId },
            { "replyStatus", status.ToString() },
            { "lastSeen", -1 },
            { "lastUpdate", ServerValue.Timestamp },
        };
    }

    /// <summary>Ends a pending trade as accepted or canceled; a trade that is no longer pending is left as it is.</summary>
    void End(string state, TradeReplyStatus status, System.Action<Dictionary<string, object>> onEnded)
    {
        DBRef.TradeReference.Child("master/" + trade.Id + "/state").RunTransaction(data =>
        {
            if ((data.Value as string) != Pending)
            {
                return TransactionResult.Abort();
            }
            data.Value = state;
            return TransactionResult.Success(data);
        }).ContinueWith(task =>
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                StateText.text = "This trade is already over.";
                return;
            }
            var update = new Dictionary<string, object> { { "trade/master/" + trade.Id + "/timeUpdate", ServerValue.Timestamp } };
            Tell(update, partner, Self, status);
            Tell(update, Self, partner, status);
            onEnded(update);
            FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(update).ContinueWith(done =>
            {
                trade.State = state;
                Show();
                ShowPartnerPets();
            });
        });
    }

    /// <summary>Refused when a pet of the trade no longer belongs to the side that offered it (traded away meanwhile).</summary>
    void Accept()
    {
        var sides = new[] { step.ContentSender, step.ContentReceiver };
        DBRef.PetReference.Child("publishedPet").GetValueAsync().ContinueWith(task =>
        {
            if (sides.Any(side => side.PetList.Any(pet => (task.Result.Child(pet.PetId + "/currentOwner").Value as string) != side.UserId)))
            {
                StateText.text = "A pet of this trade has another owner now.";
                return;
            }
            End("Accepted", TradeReplyStatus.Accepted, update =>
            {
                Give(step.ContentSender, step.ContentReceiver.UserId, update);
                Give(step.ContentReceiver, step.ContentSender.UserId, update);
            });
        });
    }

    void Cancel()
    {
        End("Canceled", TradeReplyStatus.Canceled, update => { });
    }

    /// <summary>One side's pets change owner and collection; its coins and gems go to the other user.</summary>
    void Give(SubTrade.TradeContent side, string receiverId, Dictionary<string, object> update)
    {
        foreach (PetInfo pet in side.PetList)
        {
            pet.CurrentOwner = receiverId;
            update["pet/publishedPet/" + pet.PetId + "/currentOwner"] = receiverId;
            update["user-data/petCollection/" + side.UserId + "/petIdList/" + pet.PetId] = null;
            update["user-data/petCollection/" + receiverId + "/petIdList/" + pet.PetId] = 0;
        }
        if (side.Coins != 0 || side.Gems != 0)
        {
            Pay(side.UserId, -side.Coins, -side.Gems);
            Pay(receiverId, side.Coins, side.Gems);
        }
    }

    static void Pay(string userId, int coins, int gems)
    {
        if (userId == Self)
        {
            DBUserMgr.Instance.MutateServerBankBalance(coins, gems, null);
            return;
        }
        DBUserMgr.ChangeBank(userId, coins, gems);
    }
}
