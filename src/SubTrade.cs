using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One step of a trade (trade/record/{id}): what its sender offers and what it asks of its receiver.
/// </summary>
public class SubTrade
{
    /// <summary>One side of a step: a user's pets, coins and gems.</summary>
    public class TradeContent
    {
        [JsonProperty(PropertyName = "userId")]
        public string UserId;
        [JsonProperty(PropertyName = "petIdList")]
        public List<int> PetIdList = new List<int>();
        [JsonIgnore]
        public List<PetInfo> PetList = new List<PetInfo>();
        [JsonProperty(PropertyName = "coins")]
        public int Coins;
        [JsonProperty(PropertyName = "gems")]
        public int Gems;
    }

    [JsonProperty(PropertyName = "id")]
    public string Id;
    [JsonProperty(PropertyName = "masterId")]
    public string MasterTradeID;
    [JsonProperty(PropertyName = "timeCreated")]
    public long TimestampCreated;
    [JsonProperty(PropertyName = "sender")]
    public TradeContent ContentSender = new TradeContent();
    [JsonProperty(PropertyName = "receiver")]
    public TradeContent ContentReceiver = new TradeContent();
    [JsonIgnore]
    public Trade MasterTrade;

    public SubTrade()
    {
    }

    public SubTrade(string senderUserId, string receiverUserId, Trade masterTrade)
    {
        ContentSender.UserId = senderUserId;
        ContentReceiver.UserId = receiverUserId;
        MasterTrade = masterTrade;
        MasterTradeID = masterTrade.Id;
    }
}
