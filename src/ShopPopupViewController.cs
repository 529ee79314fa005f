/*
 * Runs the shop popup. It shows coin and gem balances, sells coins for gems, grants gems or a
 * welcome bundle after a store purchase passes receipt validation, and pays 30 coins for a
 * finished video ad, followed by a 180-second cooldown. Each balance change updates the labels
 * straight away and goes through DBUserMgr.MutateServerBankBalance, whose callback reloads the
 * wallet. Total spend sets a hamster stage that only moves up, and setHamStatus shows the matching
 * hamster group. Start reads the ad cooldown, starts the TV timer and wires the buttons.
 * PassDownObject supplies the callback that runs on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;

using System.Collections.Generic; 
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class ShopPopupViewController : ViewController 
{
	//Top Area
	[Header("Top")]
	public Button ButtonX;
	public Text CoinText;
	public Text GemText;

	//Special Offer Area
	[Header("SpecialOffer")]
	public Button OfferButton;

	private bool boughtWelcome = false;

	//Gem Area
	[Header("GemItems")]
	public Button Gem1;
	public Button Gem2;
	public Button Gem3;
	public Button Gem4;

	private float userSpend;

	public GameObject GemSet1; 
	public GameObject GemSet2;
	public GameObject iosSet;

	[Header("Ad")]
	public Button WatchAd;
	public Text AdDesc;
	public AdManager adManager;

	//Coin Area
	[Header("CoinItems")]
	public Button Coin1;
	public Button Coin2;

	//Hamster Area
	[Header("HamArea")]
	private int hamStatus = 0;
	public Button HamsterButton1;
	public GameObject HamsterSpeech1;
	public Button HamsterButton2;
	public GameObject HamsterSpeech2;
	public Button HamsterButton3;
	public GameObject HamsterSpeech3;
	public Button HamsterGFButton3;
	public GameObject HamsterGFSpeech3;
	public Button HamsterButton4;
	public GameObject HamsterSpeech4;
	public Button HamsterGFButton4;
	public GameObject HamsterGFSpeech4;
	
	//hambaby
	public Button HamBaby1;
	public Button HamBaby2;
	public Button HamBaby3;

	private float totalSpend;

	//Error
	[Header("ErrorPopup")]
	public GameObject ErrorArea;
	public Button CloseErrorButton;

	//Success
	[Header("AdSuccessPopup")]
	public GameObject AdSuccessArea;
	public Button CloseAdSuccessButton;
	public Button CloseAdSuccessButtonX;

	//iap
	private const string gem1ProductID = "com.teltetra.pixelpetz.gem1";
	private const string gem5ProductID = "com.teltetra.pixelpetz.gem5";
	private const string gem12ProductID = "com.teltetra.pixelpetz.gem12";
	private const string gem25ProductID = "com.teltetra.pixelpetz.gem25";
	private const string welcomebundleProductID = "com.teltetra.pixelpetz.welcomebundle";

	//iad
	private bool AdWatched;
	private float startWatchingAd;

	//next video ad available time
	private int nextAdTime;

	/// <summary>
	/// Optional callback supplied through PassDownObject. closeShopPopup runs it before the scene
	/// unloads.
	/// </summary>
	private Action closeScene;

	void Start () 
	{
		hamStatus = 0;
		// The cooldown lives in PlayerPrefs, so it carries over when the shop is reopened.
		nextAdTime = PlayerPrefs.GetInt("NextAdTime", 0);

		StartCoroutine(switchOnAdTVAtTime());
		SetupUI();
	}

	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			closeShopPopup();
		}

		// The ad callback only sets AdWatched. The reward, the new cooldown, the timer and the
		// success popup all run here, from the frame loop.
		if(AdWatched == true)
		{
			AdWatched = false;
			// Example: if now is 1000 seconds after the epoch, NextAdTime becomes 1180. The TV
			// stays off until updateTVButton runs after that moment.
			PlayerPrefs.SetInt("NextAdTime", (int)DateTime.Now.Subtract(new DateTime(2010, 1, 1)).TotalSeconds+180); //180 sec wait time
			nextAdTime = PlayerPrefs.GetInt("NextAdTime", 0);
			// Pays 30 coins into the label and the server balance.
			onAdFinished(30);
			updateTVButton();
			StartCoroutine(switchOnAdTVAtTime());
			openCloseAdSuccessMenu();
		}
	}

   protected override void PassDownObject(object[] receiveObjects)
   {
      // An empty array leaves any earlier closeScene unchanged.
      if (receiveObjects.Length == 0)
      {
         return;
      }

      for (int i = 0; i < receiveObjects.Length; ++i)
      {
		if (receiveObjects[i] == null)
        {
        		continue;
        }
	    // When several Actions are passed, the last one wins.
	    if (receiveObjects[i] is Action)
        	{
				closeScene = (Action)receiveObjects[i];	
        	}
		
      }

   }
//UI---------------------------------------------------------------
	private void SetupUI()
	{
		ButtonX.onClick.AddListener(closeShopPopup);
		CloseErrorButton.onClick.AddListener(closeErrorMenu);
		// The second argument is the gem change, so it is negative. Coin1 trades 1 gem for 100
		// coins, and Coin2 trades 9 gems for 1000 coins.
		Coin1.onClick.AddListener(() => onBuyCoinWithGem(100, -1));
		Coin2.onClick.AddListener(() => onBuyCoinWithGem(1000, -9));
		HamsterButton1.onClick.AddListener(pokeHamster1);
		HamsterButton2.onClick.AddListener(pokeHamster2);
		HamsterButton3.onClick.AddListener(pokeHamster3);
		HamsterGFButton3.onClick.AddListener(pokeHamsterGF3);
		HamsterButton4.onClick.AddListener(pokeHamster4);
		HamsterGFButton4.onClick.AddListener(pokeHamsterGF4);
		HamBaby1.onClick.AddListener(pokehambaby1);
		HamBaby2.onClick.AddListener(pokehambaby2);
		HamBaby3.onClick.AddListener(pokehambaby3);
		CloseAdSuccessButton.onClick.AddListener(openCloseAdSuccessMenu);
		CloseAdSuccessButtonX.onClick.AddListener(openCloseAdSuccessMenu);
		updateTVButton();
		setWallet();

		Debug.Log("shop setup ui, status "+hamStatus);
	}
	//Ad Video
	IEnumerator switchOnAdTVAtTime()
	{
		// Seconds left until nextAdTime. Example: nextAdTime 1180 at 1100 seconds past the epoch
		// waits 80 seconds. A cooldown that has already passed gives zero or less, and then the
		// coroutine ends without refreshing the TV.
		float waitingTime = (float)(nextAdTime-DateTime.Now.Subtract(new DateTime(2010, 1, 1)).TotalSeconds);
		if(waitingTime > 0)
		{
			yield return new WaitForSeconds(waitingTime);
            updateTVButton();
		}
	}
	public void updateTVButton()
	{
		// The TV turns on only when a rewarded video is available and the cooldown is over.
		// Otherwise its OFF overlay shows and the button is disabled.
		if(Advertisements.Instance.IsRewardVideoAvailable() && nextAdTime < DateTime.Now.Subtract(new DateTime(2010, 1, 1)).TotalSeconds)
		{
			// Relies on the child path TV/OFF under WatchAd. Find returns null if that path is
			// missing.
			WatchAd.transform.Find("TV").transform.Find("OFF").gameObject.SetActive(false);
			AdDesc.text = LocalizationManager.GetTranslation("Watch a short clip for 30 coinz!");
			WatchAd.interactable = true;
		}
		else
		{
			WatchAd.transform.Find("TV").transform.Find("OFF").gameObject.SetActive(true);
			AdDesc.text = LocalizationManager.GetTranslation("Nothing to watch. Come back later!");
			WatchAd.interactable = false;
		}
	}

	public void playAdTV()
	{
		// Recorded so the catch block can measure how long ShowRewardedVideo ran before it threw.
		startWatchingAd = Time.time;
		Debug.Log(Time.time);
		try
		{
			Advertisements.Instance.ShowRewardedVideo(getRewardsFromVideo);
		}
		catch(Exception e)
		{
			Debug.Log(Time.time);
			Debug.Log(e.GetType());
			// An exception raised more than 28 seconds after the start still counts as a watched
			// ad.
			if(Time.time - startWatchingAd >28)
			{
				AdWatched = true;
			}
		}
	}

	private void getRewardsFromVideo(bool completed, string advertiser)
	{
		 try
		{
			// Only a completed video sets the flag that Update turns into a reward. An incomplete
			// one sets it to false.
			AdWatched = completed;
		}
		catch(Exception e)
		{
			Debug.Log(e.GetType());
			Debug.Log(Time.time);
		}
	}

	/*Error Menu*/
	private void closeErrorMenu()
	{
		ErrorArea.SetActive(false);
	}

	public void openErrorMenu()
	{
		ErrorArea.SetActive(true);
	}

	private void openCloseAdSuccessMenu()
	{
		// One handler both opens and closes the ad-success popup. Update opens it, and both close
		// buttons hide it again.
		if(AdSuccessArea.activeSelf == true)
		{
			AdSuccessArea.SetActive(false);
		}
		else
		{
			AdSuccessArea.SetActive(true);
		}
	}

	/*Shop Popup*/
	private void closeShopPopup()
	{
		if(closeScene != null)
		{
			closeScene();
		}
		UnloadSelfScene();
	}

	/*wallet*/
	private void setWallet()
	{
		// With no user id, the labels read 0 and the welcome offer is shown.
		if(DBUserMgr.Instance.SelfUserId != null)
		{
			CoinText.text = DBUserMgr.Instance.Coins.ToString();
			GemText.text = DBUserMgr.Instance.Gems.ToString();
			totalSpend= DBUserMgr.Instance.Spend;
			boughtWelcome = DBUserMgr.Instance.WelcomeBundle;
		}
		else
		{
			CoinText.text ="0";
			GemText.text ="0";
			totalSpend = 0f;
			boughtWelcome = false;
		}
		
		// Spend is re-applied on every wallet refresh, so the hamster shown matches the latest
		// total spend.
		OnFinishUpgradeSpend(totalSpend);

		// The parent of OfferButton, the whole offer panel, shows only while the welcome bundle
		// has not been bought.
		if(boughtWelcome == false)
		{
			OfferButton.gameObject.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			OfferButton.gameObject.transform.parent.gameObject.SetActive(false);
		}
	}

	/*Hamster*/
	private void setHamStatus()
	{
		// Each stage hides the other hamsters and shows one. Stages 2 and 3 toggle the parent of
		// the third or fourth hamster, so the girlfriend shares its group. A value outside 0 to 3
		// leaves the view as it is.
		if(hamStatus == 0)
		{
			HamsterButton2.gameObject.SetActive(false);
			HamsterButton3.gameObject.transform.parent.gameObject.SetActive(false);
			HamsterButton4.gameObject.transform.parent.gameObject.SetActive(false);
			HamsterButton1.gameObject.SetActive(true);
		}
		else if(hamStatus == 1)
		{
			HamsterButton1.gameObject.SetActive(false);
			HamsterButton3.gameObject.transform.parent.gameObject.SetActive(false);
			HamsterButton4.gameObject.transform.parent.gameObject.SetActive(false);
			HamsterButton2.gameObject.SetActive(true);
		}
		else if(hamStatus == 2)
		{
			HamsterButton1.gameObject.SetActive(false);
			HamsterButton2.gameObject.SetActive(false);
			
			HamsterButton4.gameObject.transform.parent.gameObject.SetActive(false);
			HamsterButton3.gameObject.transform.parent.gameObject.SetActive(true);
		}
		else if(hamStatus == 3)
		{
			HamsterButton1.gameObject.SetActive(false);
			HamsterButton2.gameObject.SetActive(false);
			
			HamsterButton3.gameObject.transform.parent.gameObject.SetActive(false);
			HamsterButton4.gameObject.transform.parent.gameObject.SetActive(true);
		}
	}

	/*Wallet*/
	public void onBuyCoinWithGem(int addcoinz, int addgemz)
	{
		// addgemz is a negative cost, so it is negated for the sufficiency check. Example: -9
		// checks for 9 gems.
		if(!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId) && DBUserMgr.Instance.IsGemsEnough(addgemz*-1))
		{
			// The coin buttons stay disabled until OnFinishDeduceBankBalance runs. That blocks a
			// second purchase while the server call is still pending.
			Coin1.interactable = false;
			Coin2.interactable = false;
			Debug.Log("addgemz "+addgemz*-1);
			DBUserMgr.Instance.MutateServerBankBalance(addcoinz, addgemz, OnFinishDeduceBankBalance);
			//update display
			CoinText.text = (int.Parse(CoinText.text)+addcoinz).ToString();
			GemText.text = (int.Parse(GemText.text)+addgemz).ToString();
		}
		else
		{
			Debug.Log("gems not enough, flash the num");
		}
		
	}

	private void OnFinishDeduceBankBalance(int coins, int gems, bool isEnough)
	{
		setWallet();
		Coin1.interactable = true;
		Coin2.interactable = true;
	}

	/*Spend updates*/
	private void OnFinishUpgradeSpend(float spend)
	{
		Debug.Log("spend upgrade totalspend "+spend);
		// The stage can only rise, and each spend band lifts it to one level. Example: stage 0
		// with spend 25 fails the first test, because 25 is not below 20, and reaches stage 2.
		// Spend under 0.99 keeps stage 0.
		if(hamStatus<1 && spend >= .99f && spend <20f)
		{
			hamStatus = 1;
		}
		else if(hamStatus<2 && spend >=20f && spend <50f)
		{
			hamStatus = 2;
		}
		else if(hamStatus<3 && spend >=50f)
		{
			hamStatus = 3;
		}
		setHamStatus();
	}

	/*iap complete*/
	public void onPurchaseComplete(Product product)
    {
        // A consumable product has been purchased by this user.
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), 
            AppleTangle.Data(), Application.identifier);

		// CrossPlatformValidator.Validate throws IAPSecurityException on an invalid receipt.
		// Control then jumps to the catch block, so no currency is granted.
		try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
			IPurchaseReceipt[] result = validator.Validate(product.receipt);

            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Counts:" + result.Length);
            Debug.Log("transactionID: " + result[0].transactionID);
            Debug.Log("productID: " + result[0].productID);
            Debug.Log("purchaseDate: " + result[0].purchaseDate);

			float price = 0f;
			int gemCount = 0;
			Debug.Log("DEBUG: Product ID Switch");
			// Maps the product id to a gem count and a price. The welcome bundle keeps gemCount at
			// 0, and the branch below uses that to tell it apart.
			switch(product.definition.id)
			{
				case gem1ProductID:
					gemCount = 1;
					price = .99F;
					break;

				case gem5ProductID:
					gemCount = 5;
					price = 4.99F;
					break;

				case gem12ProductID:
					gemCount = 12;
					price = 9.99F;
					break;
				
				case gem25ProductID:
					gemCount = 25;
					price = 19.99F;
					break;
				
				case welcomebundleProductID:
					price = 7.99F;
					break;

				// An unknown product id returns before any currency or spend is recorded.
				default:
					return; //escape out of code right now
			}

			if(gemCount > 0)
			{
				GemText.text = (int.Parse(GemText.text)+gemCount).ToString();
				DBUserMgr.Instance.MutateServerBankBalance(0, gemCount, OnFinishDeduceBankBalance);
			}
			else
			{
				// The welcome bundle gives 1000 coins and 5 gems, records the purchase, removes
				// ads and hides the offer panel.
				StartCoroutine(disableWelcomeButton());
				DBUserMgr.Instance.PurchaseWelcomeBundle();
				Advertisements.Instance.RemoveAds(true);

				CoinText.text = (int.Parse(CoinText.text)+1000).ToString();
				GemText.text = (int.Parse(GemText.text)+5).ToString();
				DBUserMgr.Instance.MutateServerBankBalance(1000, 5, OnFinishDeduceBankBalance);
			}

			// The spend goes to the server, and the callback re-checks the hamster stage. The
			// lines after it also add the price to the local total and apply it straight away.
			DBUserMgr.Instance.AddUserAmountSpend(price, OnFinishUpgradeSpend);
			totalSpend+= price;
			OnFinishUpgradeSpend(totalSpend);


        }
        catch (IAPSecurityException e)
        {
            Debug.Log("Invalid receipt, not unlocking content");
			Debug.Log(e);
        }
    }

	/// <summary>
	/// Waits one frame before hiding the offer panel.
	/// </summary>
	IEnumerator disableWelcomeButton()
	{
		yield return null;
		OfferButton.gameObject.transform.parent.gameObject.SetActive(false);
	}

	/*IAP functions complete*/
	void onAdFinished(int addcoinz)
	{
		//update display
		CoinText.text = (int.Parse(CoinText.text)+addcoinz).ToString();
		//update self value and server value

		DBUserMgr.Instance.MutateServerBankBalance(addcoinz, 0, OnFinishDeduceBankBalance);
	}

	/*poking--------*/
	void pokeHamster1()
	{
		Debug.Log("ham was poked");
		// Each poke toggles that hamster's speech bubble.
		if(HamsterSpeech1.activeSelf== true)
		{
			HamsterSpeech1.SetActive(false);
		}
		else
		{
			HamsterSpeech1.SetActive(true);
		}
	}
	void pokeHamster2()
	{
		Debug.Log("ham2 was poked");
		if(HamsterSpeech2.activeSelf== true)
		{
			HamsterSpeech2.SetActive(false);
		}
		else
		{
			HamsterSpeech2.SetActive(true);
		}
		
	}
	void pokeHamster3()
	{
		Debug.Log("ham3 was poked");
		if(HamsterSpeech3.activeSelf== true)
		{
			HamsterSpeech3.SetActive(false);
		}
		else
		{
			// Opening one speech bubble closes its partner's, so at most one bubble of the pair
			// shows.
			HamsterGFSpeech3.SetActive(false);
			HamsterSpeech3.SetActive(true);
		}
	}
	void pokeHamsterGF3()
	{
		Debug.Log("ham gf3 was poked");
		if(HamsterGFSpeech3.activeSelf== true)
		{
			HamsterGFSpeech3.SetActive(false);
		}
		else
		{
			// Closes the hamster's bubble before opening the girlfriend's, the mirror of
			// pokeHamster3.
			HamsterSpeech3.SetActive(false);
			HamsterGFSpeech3.SetActive(true);
		}
	}
	void pokeHamster4()
	{
		Debug.Log("ham4 was poked, active is "+HamsterSpeech4.activeSelf);
		if(HamsterSpeech4.activeSelf== true)
		{
			HamsterSpeech4.SetActive(false);
		}
		else
		{
			HamsterGFSpeech4.SetActive(false);
			HamsterSpeech4.SetActive(true);
		}
	}
	void pokeHamsterGF4()
	{
		Debug.Log("ham gf4 was poked, active is "+HamsterGFSpeech4.activeSelf);
		if(HamsterGFSpeech4.activeSelf== true)
		{
			HamsterGFSpeech4.SetActive(false);
		}
		else
		{
			HamsterSpeech4.SetActive(false);
			HamsterGFSpeech4.SetActive(true);
		}
	}
	void pokehambaby1()
	{
	}
	void pokehambaby2()
	{
	}
	void pokehambaby3()
	{
	}
}
