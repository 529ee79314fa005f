namespace UI
{
    /// <summary>A screen that trades: a pet clicked, or removed from a trade, with its owner.</summary>
    public interface IClickTrade
    {
        void OnClickPet(PetInfo pet, string ownerId);
        void OnClickPetRemove(PetInfo pet, string ownerId);
    }
}
