namespace UI
{
    /// <summary>The buttons the option popup can show.</summary>
    public enum eOptionButton
    {
        Delete,
        EditPet,
        TradeAccept,
        TradeSend,
        TradeCancel,
    }
}
