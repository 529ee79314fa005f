/*
 * Drives the title screen from one state field: Start wires most buttons, and each click calls
 * SwitchPanel, which records the new PanelType and shows or hides the start, rules, login and
 * success panels. The single LoginButton is rebound on each switch to Login or ForgetPW, so it
 * either sends the typed credentials to Authentication.Login or asks Authentication.ResetPassword
 * for a reset mail. Escape and the back button step back from the recorded state.
 */
using System;
using System.Collections;
using UnityEngine;
using static DBUserMgr;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartGameViewController : ViewController
{
    /// <summary>
    /// Screen states kept in currentPanelType; None is the field's default before Start runs, and
    /// no shown call switches to it.
    /// </summary>
    private enum PanelType
    {
        None,
        Start,
        Rules,
        Login,
        ForgetPW,
        Response,
    }
    [Header("Start Button Panel")] public GameObject StartOrLoginPanel;
    public Button FakeStartButton;
    public Button StartButton;
    public Button ShowLoginButton;
    public Button CloseRulesButton;
    public GameObject RulesPanel;

    [Header("Login Panel")] public GameObject LoginPanel;
    public Button LoginButton;
    public Button ForgetPWButton;
    public Button BackButton;
    public Text LoginErrorMessage;
    public Text LoginButtonText;
    public Text PlaceHolder1;
    public InputField Input1; //使用者信箱或暱稱
    public InputField Password;
	
	[Header("Success Panel")] public GameObject SuccessPanel;
    public Text SuccessText;

    /// <summary>
    /// Read by Update, the back button and AutoClose to choose where to go next; only SwitchPanel
    /// writes it.
    /// </summary>
    private PanelType currentPanelType;
    /// <summary>
    /// LoginButton gets no listener here because SwitchPanel binds it per panel; the closing call
    /// opens on the start panel.
    /// </summary>
    private void Start()
    {

        FakeStartButton.onClick.AddListener(OnClickRules);
        CloseRulesButton.onClick.AddListener(OnCloseRules);
        StartButton.onClick.AddListener(OnClickStart);
        ShowLoginButton.onClick.AddListener(OnClickShowLogin);
        ForgetPWButton.onClick.AddListener(OnClickShowForgetPassword);
        BackButton.onClick.AddListener(OnClickBackButton);
        SwitchPanel(PanelType.Start);
    }

    void Update()
    {
        // Escape steps back to Start from any other panel, None included, and quits only from
        // Start; Application.Quit has no effect in the editor.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentPanelType != PanelType.Start)
            {
                SwitchPanel(PanelType.Start);
            }
            else
            {
                Application.Quit();
            }
        }
    }

    private void OnClickRules()
    {
        SwitchPanel(PanelType.Rules);
    }

    private void OnCloseRules()
    {
        SwitchPanel(PanelType.Start);
    }

    /// <summary>
    /// LoadSceneMode.Single unloads every open scene, this one included, before the creation scene
    /// shows.
    /// </summary>
    private void OnClickStart()
    {
        //遊戲開始，轉場至創生系統場景
        SceneManager.LoadScene("1CreatePetzScene", LoadSceneMode.Single);
        
    }


    private void OnClickShowLogin()
    {
        SwitchPanel(PanelType.Login);
    }

    private void OnClickShowForgetPassword()
    {
        SwitchPanel(PanelType.ForgetPW);
    }

    /// <summary>
    /// From Rules or Response this does nothing; those panels are left by their close button,
    /// Escape or AutoClose.
    /// </summary>
    private void OnClickBackButton()
    {
        if (currentPanelType == PanelType.ForgetPW)
        {
            SwitchPanel(PanelType.Login);
        }
        else if (currentPanelType == PanelType.Login)
        {
            SwitchPanel(PanelType.Start);
        }
    }

    /// <summary>
    /// The button stays disabled while the request is pending, so repeated clicks send no second
    /// login; OnGetLoginFeedBack turns it back on only after a failure, since success unloads the
    /// scene.
    /// </summary>
    private void OnClickLogin()
    {
        Authentication.Login(Input1.text, Password.text, OnGetLoginFeedBack);
        LoginButtonText.text = I2.Loc.LocalizationManager.GetTranslation("WAKING PETZ...");
        LoginButton.interactable = false;
    }
    /// <summary>
    /// The feedback text is shown whatever isSuccess says; an address failing
    /// Utility.MailAddressValidation sends no request and only sets the error line.
    /// </summary>
    private void OnClickResetPassword()
    {
        if (Utility.MailAddressValidation(Input1.text))
        {
            Authentication.ResetPassword(Input1.text, (isSuccess, feedback) =>
            {
                SuccessText.text = feedback;
                SwitchPanel(PanelType.Response);

                StartCoroutine(AutoClose());
            });
        }
        else
        {
            LoginErrorMessage.text = I2.Loc.LocalizationManager.GetTranslation("Email invalid");
        }
        
    }

    /// <summary>
    /// WaitForSecondsRealtime counts unscaled time, so the second passes even with Time.timeScale
    /// at zero.
    /// </summary>
    private IEnumerator AutoClose()
    {
        yield return new WaitForSecondsRealtime(1);
        SuccessText.text = String.Empty;
        // Only while the answer still shows: Escape may have gone back to Start meanwhile.
        if (currentPanelType == PanelType.Response)
        {
            SwitchPanel(PanelType.ForgetPW);
        }
    }

    /// <summary>
    /// Each case sets only the objects it lists; anything a case leaves out keeps its previous
    /// active state.
    /// </summary>
    private void SwitchPanel(PanelType panelType)
    {
        currentPanelType = panelType;
        switch (panelType)
        {
            case PanelType.Start:
                StartOrLoginPanel.SetActive(true);
                LoginPanel.SetActive(false);
                RulesPanel.SetActive(false);
                SuccessPanel.SetActive(false);
                break;
            case PanelType.Rules:
                RulesPanel.SetActive(true);
                StartOrLoginPanel.SetActive(false);
                LoginPanel.SetActive(false);

                break;

            case PanelType.Login:
                StartOrLoginPanel.SetActive(false);
                LoginPanel.SetActive(true);
                LoginErrorMessage.text = String.Empty;
                Input1.text = String.Empty;
                Password.text = String.Empty;
                LoginButtonText.text = I2.Loc.LocalizationManager.GetTranslation("ENTER MY HOME");
				PlaceHolder1.text = I2.Loc.LocalizationManager.GetTranslation("Email or Username") + "...";
                Password.gameObject.SetActive(true);
                // The forgot-password link stays hidden until a failed login turns it on in
                // OnGetLoginFeedBack.
                ForgetPWButton.gameObject.SetActive(false);
                // Clearing first leaves exactly one handler on the shared button; without it,
                // going Login to ForgetPW and back would fire both login and reset on one click.
                LoginButton.onClick.RemoveAllListeners();
                LoginButton.onClick.AddListener(OnClickLogin);
                break;

            case PanelType.ForgetPW:
                // ForgetPW reuses the login panel with the password field hidden; it leaves
                // StartOrLoginPanel unchanged and hides the reset answer.
                LoginPanel.SetActive(true);
                SuccessPanel.SetActive(false);
                LoginButtonText.text = I2.Loc.LocalizationManager.GetTranslation("Reset Password");
				PlaceHolder1.text = I2.Loc.LocalizationManager.GetTranslation("Email") + "...";
                Input1.text = String.Empty;
                LoginErrorMessage.text = String.Empty;
                Password.gameObject.SetActive(false);
                ForgetPWButton.gameObject.SetActive(false);
                LoginButton.onClick.RemoveAllListeners();
                LoginButton.onClick.AddListener(OnClickResetPassword);
                break;
            // SuccessPanel is turned on here; Start and ForgetPW turn it off.
            case PanelType.Response:
                StartOrLoginPanel.SetActive(false);
                LoginPanel.SetActive(false);
                SuccessPanel.SetActive(true);
                break;

        }
    }

    /// <summary>
    /// Error is shown as given; on success the scene is unloaded, so the form needs no reset.
    /// </summary>
    private void OnGetLoginFeedBack(bool isSuccess, string Error)
    {
        if (!isSuccess)
        {
            //登入失敗
            LoginErrorMessage.text = Error;
            LoginButtonText.text = I2.Loc.LocalizationManager.GetTranslation("ENTER MY HOME");
			LoginButton.interactable = true;
            ForgetPWButton.gameObject.SetActive(true);
        }
        else
        {
            //登入成功
            //因為我的家場景是在意識層
            var myhomeController =
                (MyHomeViewController) LoadedPopUpScene.Find(viewController =>
                {
                    return viewController is MyHomeViewController;
                });
            // When no loaded view is a MyHomeViewController the search yields null and only the
            // unload runs.
            if (myhomeController != null)
            {
                myhomeController.LoginSuccess();
            }

            UnloadSelfScene();
        }
    }

    /// <summary>
    /// Repeats the success branch of OnGetLoginFeedBack: notify a loaded MyHomeViewController if
    /// one is found, then unload this scene.
    /// </summary>
    private void loginSuccessAdsCallback(string advertiser)
    {
        var myHomeViewController =
            (MyHomeViewController) LoadedPopUpScene.Find(viewController =>
            {
                return viewController is MyHomeViewController;
            });
        if (myHomeViewController != null)
        {
            myHomeViewController.LoginSuccess();
        }

        UnloadSelfScene();
    }
	
}
