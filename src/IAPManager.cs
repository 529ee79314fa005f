using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

// Deriving the IAPManager class from IStoreListener enables it to receive messages from Unity Purchasing.
public class IAPManager : MonoBehaviour, IStoreListener
{
    private IStoreController controller;
    private IExtensionProvider extensions;
    /// <summary>
    /// Prefix joined to the short product names; it ends with a dot so "gem1" becomes a full store
    /// identifier.
    /// </summary>
    private const string gameID = "com.teltetra.pixelpetz."; 

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        // Skips rebuilding when both store references are already set, so repeated calls do not
        // reinitialize.
        if (IsInitialized()) { return; }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(gameID + "gem1", ProductType.Consumable);
        // Every product is consumable, so each one can be bought again.
        builder.AddProduct(gameID + "gem5", ProductType.Consumable);
        builder.AddProduct(gameID + "gem12", ProductType.Consumable);
        builder.AddProduct(gameID + "gem25", ProductType.Consumable);
        builder.AddProduct(gameID + "welcomebundle", ProductType.Consumable);

        // Results arrive asynchronously through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Purchases and restores are refused until this returns true.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return controller != null && extensions != null;
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("IAP: Initialized successfully");

        // Overall Purchasing system, configured with products for this application.
        this.controller = controller;
        // Store specific subsystem, for accessing device-specific store features.
        this.extensions = extensions;
    }


    /// <summary>
    /// Controller and extensions stay null on failure, so later buy and restore calls log "Not
    /// initialized".
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    // Call this function to start a purchase
    // productId are the gem IDs, e.g. "gem1","gem5","gem12","gem25", "welcomebundle"
    public void BuyProductID(string productId)
    {
        // Callers pass only the short name; the prefix is added here to form the full store ID.
        productId = gameID + productId;
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = controller.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                controller.InitiatePurchase(product);
            }
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Validates the receipt locally against the Google Play and Apple data before granting
    /// anything.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = true;

        // The bundle identifier is passed so receipts issued for another app fail validation.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(e.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            // Any receipt entry whose product ID differs from the purchased product marks the
            // whole purchase invalid.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (productReceipt.productID != e.purchasedProduct.definition.id)
                {
                    Debug.Log("Invalid receipt data");
                    validPurchase = false;
                }
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }
        if (validPurchase)
        {
            // Product IDs are compared as full literals here, so they must stay in step with the
            // prefix and names registered above.
            switch (e.purchasedProduct.definition.id)
            {
                case "com.teltetra.pixelpetz.gem1":
                    {
                        break;
                    }
                case "com.teltetra.pixelpetz.gem5":
                    {
                        break;
                    }
                case "com.teltetra.pixelpetz.gem12":
                    {
                        break;
                    }
                case "com.teltetra.pixelpetz.gem25":
                    {
                        break;
                    }
            }
        }

        // Returned whether or not validation passed, so the store records the transaction as
        // finished either way.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product p, PurchaseFailureReason r)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", p.definition.storeSpecificId, r));
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = extensions.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // OnTransactionsRestored, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions(OnTransactionsRestored);
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // This is called when Restore is complete
    // Do not use it as CallBack per individual product
    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored " + success.ToString());
    }
}
