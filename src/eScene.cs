/// <summary>
/// The screens ViewController can load.
/// </summary>
public enum eScene
{
    Home,
    PetBrowser,
    UserProfile,
    PetInfo3D,
    Settings,
    Avatar,
    Notification,
    Trade,
    PetList,
    SelectPet,
    Option,
    CreateAccount_PopUp,
    PetClothing_Popup,
    Shop_Popup,
}
