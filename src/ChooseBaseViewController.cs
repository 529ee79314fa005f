/*
 * Declares a view controller's state with no methods of its own: coin, gem and loading labels, a
 * next-navigation button, and a purchase panel with show and hide transforms, gem and coin price
 * images and a UI blocker image.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ChooseBaseViewController : ViewController {   
   
	public Text			UserCoins;
	public Text			UserGems;
	public Text			LoadingText;
	private PetRectangleCellView lastClickPetCell = null;

	
	public Button		NavigateNext;
	public Text 		NavigationText;
	private RectTransform navigationTextRect;
	
	public GameObject 	PurchasePanel;
	public Transform 	PurchasePanelShowPosition;
	public Transform 	PurchasePanelHidePostion;
	public Button 		PurchaseButton;
	public Button 		CancelPurchase;
	public PetRectangleCellView PurchaseCellView;
	public Text 		PurchaseDiscription;
	public Image 		PurchaseImgGem;
	public Image 		PurchaseImgCoin;
	public Text 		PurchasePrice;
	public Image 		UIBlocker;
	
	/// <summary>
	/// Static, so one value is shared by every instance and outlives any single screen.
	/// </summary>
	public static UserDraftDict lastClickDraft = null;
	
	
	Dictionary<string, int> SelfOwnedPetBaseCount;
	Dictionary<ePriceTier, int> PriceTier;
	BottomPageBarView BottomPageBar;
	ChooseBaseTableViewController TableView;
}
