// The scene table: what each scene the scripts load holds, as the engine's scene files would. The engine stand-in
// fills every serialized reference left empty here with a new child named after the field.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Each key is a scene name the scripts load, mapped to the builder that creates that scene's
    /// objects.
    /// </summary>
    public static void Register()
    {
        Engine.SceneBuilders["0SplashScene"] = Splash;
        Engine.SceneBuilders["Loading"] = Loading;
        Engine.SceneBuilders["StartGame"] = StartGame;
        Engine.SceneBuilders["1MyHomeScene3D"] = MyHome;
        Engine.SceneBuilders["CreateAccount_PopUp"] = CreateAccountPopUp;
        Engine.SceneBuilders["1CreatePetzScene"] = Editor;
        Engine.SceneBuilders["SelectPet"] = SelectPet;
        Engine.SceneBuilders["PetClothing_Popup"] = PetClothingPopUp;
        Engine.SceneBuilders["PurchasePetz"] = PurchasePetz;
        Engine.SceneBuilders["Shop_Popup"] = ShopPopUp;
        Engine.SceneBuilders["LoadPet"] = LoadPet;
        Engine.SceneBuilders["PetBrowser"] = PetBrowser;
        Engine.SceneBuilders["PetInfo3D"] = PetInfo3D;
        Engine.SceneBuilders["UserProfile"] = UserProfile;
        Engine.SceneBuilders["Notification"] = Notifications;
        Engine.SceneBuilders["Trade"] = Trade;
        Engine.SceneBuilders["Option"] = Option;
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the child's local defaults. The active flag
    /// lets panels start hidden, as in Child(root, "ErrorArea", false).
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A control as the engine's menu makes it, with its label when one is given.</summary>
    static T Add<T>(GameObject parent, string name, string label = null) where T : Component
    {
        // The label goes to the first Text found, inactive children included. A null label keeps
        // the control's default text, and a control without any Text ignores the label.
        var go = DefaultControls.Create(typeof(T), name);
        go.transform.SetParent(parent.transform, false);
        var text = go.GetComponentInChildren<Text>(true);
        if (label != null && text != null) text.text = label;
        // T is looked up on the created root object only, so a component that exists only on a
        // child gives null.
        return go.GetComponent<T>();
    }

    static void Splash()
    {
        var splash = new GameObject("Splash").AddComponent<SplashViewController>();
        // The special-task controller is a separate root object, linked from the splash
        // controller.
        splash.SpecialTask = new GameObject("SpecialTask").AddComponent<SpecialTaskViewController>();
        new GameObject("FirebaseUnityEditorHelper").AddComponent<FirebaseUnityEditorHelper>();
    }

    static void Loading()
    {
        var loading = new GameObject("Loading").AddComponent<LoadingViewController>();
        loading.ProgressBar = Add<Image>(loading.gameObject, "ProgressBar");
        // The bar starts empty.
        loading.ProgressBar.fillAmount = 0f;
    }

    static void StartGame()
    {
        var title = new GameObject("StartGame").AddComponent<StartGameViewController>();
        // The start panel is created active, while the rules, login and success panels start
        // inactive, so only the start panel shows at first.
        var start = title.StartOrLoginPanel = Child(title.gameObject, "StartOrLoginPanel");
        title.StartButton = Add<Button>(start, "StartButton", "START GAME");
        title.ShowLoginButton = Add<Button>(start, "ShowLoginButton", "LOGIN");
        title.FakeStartButton = Add<Button>(start, "FakeStartButton", "RULES");

        title.RulesPanel = Child(title.gameObject, "RulesPanel", false);
        title.CloseRulesButton = Add<Button>(title.RulesPanel, "CloseRulesButton", "OK");

        var login = title.LoginPanel = Child(title.gameObject, "LoginPanel", false);
        title.Input1 = Add<InputField>(login, "Input1");
        // The placeholder is cast to Text, which throws if the input's placeholder is another kind
        // of graphic.
        title.PlaceHolder1 = (Text)title.Input1.placeholder;
        title.Password = Add<InputField>(login, "Password");
        title.LoginErrorMessage = Add<Text>(login, "LoginErrorMessage");
        // The login button gets no label here; its Text is stored in LoginButtonText.
        title.LoginButton = Add<Button>(login, "LoginButton");
        title.LoginButtonText = title.LoginButton.GetComponentInChildren<Text>(true);
        title.ForgetPWButton = Add<Button>(login, "ForgetPWButton", "FORGOT PASSWORD?");
        title.BackButton = Add<Button>(login, "BackButton", "BACK");

        title.SuccessPanel = Child(title.gameObject, "SuccessPanel", false);
        title.SuccessText = Add<Text>(title.SuccessPanel, "SuccessText");
        // The same builder makes both dogs; only the second call passes true, under the name
        // Dog2DMirror.
        TitleDog(title.gameObject, "Dog2D", false);
        TitleDog(title.gameObject, "Dog2DMirror", true);
    }

}
