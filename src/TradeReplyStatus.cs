/// <summary>
/// Where a trade stands for one of its users: their answer is awaited (Pending), they await the other's (Waiting),
/// or it has ended.
/// </summary>
public enum TradeReplyStatus
{
    Pending,
    Waiting,
    Accepted,
    Canceled,
}
