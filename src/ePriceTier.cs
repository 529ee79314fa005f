/// <summary>
/// The price tiers of pet bases.
/// </summary>
public enum ePriceTier
{
}
