namespace UI
{
    /// <summary>What the option popup is about: confirming a trade step, or a pet.</summary>
    public enum OptionSceneType
    {
        TradeConfirm,
        PetOption,
    }
}
