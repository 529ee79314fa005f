namespace UI
{
    /// <summary>A screen that opens a pet when one of its pet views is clicked.</summary>
    public interface IClickPetInfo
    {
        void OnClickPet(PetInfo pet);
    }
}
