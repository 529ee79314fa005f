/*
 * Connects the product buttons to Unity IAP. Each ShopGemButton's productId is registered as a
 * consumable. Its price label is filled in when initialization succeeds. A purchase started
 * through purchaseProduct is matched back to those buttons when it completes. Success and failure
 * are reported to the PlayMakerFSM on this object through broadcast events. The store references
 * are static, so only the first Purchaser starts initialization. Later instances reuse those
 * references and only refresh their own price labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set together in OnInitialized and shared by all instances; IsInitialized needs both to be
    /// non-null.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Each entry must carry a ShopGemButton component, since every loop here reads it without a
    /// null check.
    /// </summary>
    public List<GameObject> productButtons = new List<GameObject>();

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
        else
        {
            // Purchasing is already connected from an earlier instance, so this instance's labels
            // are filled from the stored products instead of waiting for OnInitialized.
            foreach (var buttonAsGameObject in productButtons)
            {
                var button = buttonAsGameObject.GetComponent<ShopGemButton>();
                var product = m_StoreController.products.WithStoreSpecificID(button.productId);
                button.priceText.text = product.metadata.localizedPriceString;
            }
        }
    }

    /// <summary>
    /// Called from Start only while the static controller is null; any call after initialization
    /// returns at once.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.

        foreach (var buttonAsGameObject in productButtons)
        {
            var button = buttonAsGameObject.GetComponent<ShopGemButton>();
            // No separate store IDs are given, so productId is also the store-specific ID that
            // later lookups with WithStoreSpecificID use.
            builder.AddProduct(button.productId, ProductType.Consumable);
            Debug.Log("Purchaser::InitializePurchasing adding product: " + button.productId);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyConsumable()
    {
    }


    public void BuyNonConsumable()
    {
    }


    public void BuySubscription()
    {
    }

    /// <summary>
    /// Entry point for the purchase buttons; param is taken as the product id and obj is not read.
    /// </summary>
    public void purchaseProduct(GameObject obj, string param)
    {
        BuyProductID(param);

    }

    /// <summary>
    /// Does nothing if purchasing is not ready or the product is unknown or unavailable, so the
    /// caller gets no callback in those cases.
    /// </summary>
    void BuyProductID(string productId)
    {

        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithStoreSpecificID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // The result arrives asynchronously in ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... stop restoring. Consider either waiting longer, or retrying initialization.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions(result => {
            });
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {

        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        // These references must be stored before the loop below, because the loop reads products
        // through m_StoreController.
        m_StoreExtensionProvider = extensions;

        // Only the buttons of the instance that started initialization are updated here.
        foreach (var buttonAsGameObject in productButtons)
        {
            var button = buttonAsGameObject.GetComponent<ShopGemButton>();
            var product = m_StoreController.products.WithStoreSpecificID(button.productId);
            // Uses the store's localized price string so the label matches the user's currency.
            button.priceText.text = product.metadata.localizedPriceString;
            Debug.Log("Purchaser::OnInitialized updating product: " + product.ToString());
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {

        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Every button whose id matches sends the success event, so duplicate ids in productButtons
    /// would broadcast it more than once.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.

        foreach (var buttonAsGameObject in productButtons)
        {
            var button = buttonAsGameObject.GetComponent<ShopGemButton>();

            // Ordinal comparison, so the ids must match exactly, including case.
            if (string.Equals(args.purchasedProduct.definition.id, button.productId, StringComparison.Ordinal))
            {
                // The PlayMakerFSM is expected on the same GameObject as this Purchaser.
                PlayMakerFSM fsm = gameObject.GetComponent<PlayMakerFSM>();
                fsm.Fsm.BroadcastEvent("PURCHASE_GEM_SUCCEED");
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {

        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.

        PlayMakerFSM fsm = gameObject.GetComponent<PlayMakerFSM>();
        // Sent for every failure reason alike; failureReason is not passed along.
        fsm.Fsm.BroadcastEvent("PURCHASE_GEM_FAILED");
    }
}
