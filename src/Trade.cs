/*
 * Models a trade between two users as a master record with ordered steps (SubTrade), each listing
 * what its sender and its receiver put in. LoadTrade reads trade/master/{id}, then each step under
 * record/{key}, then every pet of each step through DBPetMgr, and calls back once all of it has
 * arrived. A failed read reports null instead. StartTrade and AddEditLastSubTrade build steps
 * locally and write nothing to the database.
 */
using Firebase.Database;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using UnityEngine;

public class Trade
{
    [JsonProperty(PropertyName = "userIdStarter")]
    public string UserIdStarter;
    [JsonProperty(PropertyName = "userIdReceiver")]
    public string UserIdReceiver;
    [JsonProperty(PropertyName = "id")]
    public string Id;
    [JsonProperty(PropertyName = "state")]
    public string State;
    [JsonProperty(PropertyName = "timeStart")]
    public long TimestampTradeStart = -1;
    [JsonProperty(PropertyName = "timeUpdate")]
    public long TimestampTradeUpdate = -1;
    /// <summary>
    /// The keys are step ids, which LoadTrade loads one by one. The long values are not read there.
    /// </summary>
    [JsonProperty(PropertyName = "record")]
    public Dictionary<string, long> SubTradeKey = new Dictionary<string, long>();

    /// <summary>
    /// Step ids in creation order, filled only once every step and pet has loaded. Staying empty
    /// until then is also what stops the finish callback from firing a second time.
    /// </summary>
    [JsonIgnore]
    public List<string> SubTradeKeyList = new List<string>();

    [JsonIgnore]
    public List<SubTrade> SubTradeList = new List<SubTrade>();

    public static void LoadTrade(string masterTradeId, Action<Trade> onLoadTradeFinish)
    {
        // Shared failure check for the master read and the step reads. It logs the error, passes
        // null to the caller and returns true, so each failed read sends its own null.
        Func<Task<DataSnapshot>, bool> isErrorExist = (task) =>
        {
            if (task.IsFaulted || task.IsCanceled || task.Result == null || task.Result.Value == null)
            {
                if (task.Exception != null)
                {
                    Debug.LogError(task.Exception.InnerExceptions[0].ToString());
                }
                else if (task.Result != null && task.Result.Value != null)
                {
                    Debug.LogError(task.Result.GetRawJsonValue());
                }
                else
                {
                    Debug.LogError("No Result");
                }
                onLoadTradeFinish(null);
                return true;
            }
            return false;
        };
        DBRef.TradeReference.Child("master/" + masterTradeId).GetValueAsync().ContinueWith(taskMasterTrade =>
        {
            if (isErrorExist(taskMasterTrade))
                return;
            else if (taskMasterTrade.IsCompleted)
            {
                Trade thisTrade = JsonConvert.DeserializeObject<Trade>(taskMasterTrade.Result.GetRawJsonValue());
                foreach (var kvp in thisTrade.SubTradeKey)
                {
                    string subTradeId = kvp.Key;
                    // The step reads are all started together and can finish in any order, which
                    // is why the list is sorted later by TimestampCreated.
                    DBRef.TradeReference.Child("record/" + subTradeId).GetValueAsync().ContinueWith(taskSubTrade =>
                    {
                        if (isErrorExist(taskSubTrade))
                            return;
                        else if (taskSubTrade.IsCompleted)
                        {
                            SubTrade thisSubTrade = JsonConvert.DeserializeObject<SubTrade>(taskSubTrade.Result.GetRawJsonValue());
                            thisSubTrade.MasterTrade = thisTrade;
                            thisSubTrade.MasterTradeID = thisTrade.Id;

                            // Completes once all steps are present and every step's pet lists match
                            // their id lists; SubTradeKeyList is filled and the callback fired once.
                            Action checkIsLoadFinish = () =>
                            {
                                if (thisTrade.SubTradeList.All(each => each.ContentReceiver.PetIdList.Count == each.ContentReceiver.PetList.Count
                                && each.ContentSender.PetIdList.Count == each.ContentSender.PetList.Count)
                                && thisTrade.SubTradeKey.Count == thisTrade.SubTradeList.Count
                                && thisTrade.SubTradeKeyList.Count == 0)
                                {
                                    // Sorts by ascending creation time; for example, steps created
                                    // at 300, 100 and 200 end up in the order 100, 200, 300.
                                    thisTrade.SubTradeList.Sort((x, y) => x.TimestampCreated.CompareTo(y.TimestampCreated));
                                    thisTrade.SubTradeList.ForEach(each =>
                                    {
                                        thisTrade.SubTradeKeyList.Add(each.Id);
                                    });
                                    onLoadTradeFinish(thisTrade);
                                }
                            };
                            // Fetches each id's pet and appends it when it arrives, then reruns
                            // the finish check. Because pets are appended in the order they
                            // arrive, PetList order need not match PetIdList order.
                            Action<List<int>, List<PetInfo>> LoadPetWithId2PetInfo = 
                            (idList, PetList) =>
                            {
                                for (int each = 0; each < idList.Count; each++)
                                {
                                    int eachId = idList[each];
                                    DBPetMgr.Instance.GetOnePet(eachId, petInfo => {
                                        PetList.Add(petInfo);
                                        checkIsLoadFinish();
                                    }, false);
                                }
                            };
                            // Added before pets load so the count check can see it; the check runs
                            // here too for a step with no pets on either side.
                            thisTrade.SubTradeList.Add(thisSubTrade);
                            LoadPetWithId2PetInfo(thisSubTrade.ContentSender.PetIdList, thisSubTrade.ContentSender.PetList);
                            LoadPetWithId2PetInfo(thisSubTrade.ContentReceiver.PetIdList, thisSubTrade.ContentReceiver.PetList);
                            checkIsLoadFinish();
                        }
                    });
                }
            }
        });
    }
    /// <summary>
    /// Builds a local trade holding one step made by SubTrade's constructor, from the current user
    /// to the receiver. Id, State and the timestamps keep their defaults, and nothing is saved
    /// here.
    /// </summary>
    public static Trade StartTrade(string selfUserID, string receiverUserID)
    {
        Trade newTrade = new Trade();
        newTrade.UserIdStarter = selfUserID;
        newTrade.UserIdReceiver = receiverUserID;
        newTrade.SubTradeList.Add(new SubTrade(selfUserID, receiverUserID, newTrade));
        return newTrade;
    }
    /// <summary>
    /// Appends a counter-offer step from the current user to the partner that starts from the last
    /// step's contents, with the sides swapped. Returns without any change when there are no steps.
    /// </summary>
    public void AddEditLastSubTrade()
    {
        if (this.SubTradeList.Count == 0)
            return;
        SubTrade currentSubTrade = this.SubTradeList[this.SubTradeList.Count - 1];
        // currentSender is the side whose user is not the current user, and currentReceiver is the
        // side whose user is. For example, if A sent the last step to B and B calls this,
        // currentSender is A's side.
        SubTrade.TradeContent currentSender = currentSubTrade.ContentSender.UserId != DBUserMgr.Instance.SelfUserId ?
            currentSubTrade.ContentSender : currentSubTrade.ContentReceiver;
        SubTrade.TradeContent currentReceiver = currentSubTrade.ContentReceiver.UserId == DBUserMgr.Instance.SelfUserId ?
            currentSubTrade.ContentReceiver : currentSubTrade.ContentSender;
        string tradePartnerId = currentSender.UserId;
        SubTrade subTrade2Add = new SubTrade(DBUserMgr.Instance.SelfUserId, tradePartnerId, this);
        // To Add sender of a new SubTrade
        currentReceiver.PetList.ForEach(each => //Swap validation side back
        {
            // The current user's previous pets go on the new sender side and the partner's pets on
            // the new receiver side. Only PetList, Coins and Gems are copied here; PetIdList is
            // not.
            subTrade2Add.ContentSender.PetList.Add(each);
        });
        currentSender.PetList.ForEach(each => //Swap validation side back
        {
            subTrade2Add.ContentReceiver.PetList.Add(each);
        });
        subTrade2Add.ContentSender.Coins = currentReceiver.Coins;
        subTrade2Add.ContentSender.Gems = currentReceiver.Gems;

        subTrade2Add.ContentReceiver.Coins = currentSender.Coins;
        subTrade2Add.ContentReceiver.Gems = currentSender.Gems;
        // The new step becomes the last one, so a further call builds its counter-offer from this
        // step.
        this.SubTradeList.Add(subTrade2Add);
    }
}
