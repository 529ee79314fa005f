// Stand-in for the billing plug-in (UnityEngine.Purchasing, its receipt validator and codeless IAP button): the store
// initialises and answers unpaid, so every purchase fails. Only a test's own call, ApproveNextPurchase, makes the next
// purchase of a product go through; its receipt then validates once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get { return id; } }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// A fixed placeholder, where Unity IAP gives the price the store reports for the product.
        /// </summary>
        public string localizedPriceString { get { return "--"; } }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP it depends on what the store reports for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public override string ToString() { return definition.id; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> items = new List<Product>();
        public Product WithID(string id) { return items.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return WithID(id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed are ignored; in Unity IAP they decide which stores the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandInStore(listener);
            foreach (var definition in builder.products)
                controller.products.items.Add(new Product { definition = definition, metadata = new ProductMetadata() });
            // Calls OnInitialized before Initialize returns, while Unity IAP reports
            // initialisation later, once the store answers.
            listener.OnInitialized(controller, controller);
        }
    }

    /// <summary>The store: unpaid unless a test approved the next purchase of that product.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly List<string> approved = new List<string>();
        internal static readonly HashSet<string> issuedReceipts = new HashSet<string>();
        public static readonly List<string> Attempts = new List<string>();
        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();
        internal StandInStore(IStoreListener listener) { this.listener = listener; }

        /// <summary>For tests only: the next purchase of this product is paid.</summary>
        public static void ApproveNextPurchase(string productId) { approved.Add(productId); }
        public static void Reset() { approved.Clear(); issuedReceipts.Clear(); Attempts.Clear(); }

        public ProductCollection products { get { return collection; } }
        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
        /// <summary>
        /// Reports success at once without restoring anything, unlike Unity IAP, which asks the App
        /// Store to replay past purchases.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback(true); }

        public void InitiatePurchase(Product product)
        {
            Purchase(product, p => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p }), (p, reason) => listener.OnPurchaseFailed(p, reason));
        }

        internal static void Purchase(Product product, Action<Product> onPaid, Action<Product, PurchaseFailureReason> onFailed)
        {
            Attempts.Add(product.definition.id);
            Debug.Log("[Billing] purchase of " + product.definition.id);
            if (!approved.Remove(product.definition.id))
            {
                onFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "receipt:" + product.definition.id + ":" + product.transactionID;
            issuedReceipts.Add(product.receipt);
            onPaid(product);
        }
    }

    /// <summary>The codeless purchase button: a click on its Button buys productId and raises the matching event.</summary>
    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product> { }
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            var button = GetComponent<UI.Button>();
            if (button != null) button.onClick.AddListener(PurchaseProduct);
        }

        void PurchaseProduct()
        {
            var product = new Product { definition = new ProductDefinition { id = productId }, metadata = new ProductMetadata() };
            StandInStore.Purchase(product, onPurchaseComplete.Invoke, (p, reason) => onPurchaseFailed.Invoke(p));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    class StoreReceipt : IPurchaseReceipt
    {
        public string transactionID { get; set; }
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
    }

    /// <summary>Validates only a receipt the stand-in store issued for a paid purchase, and each one only once.</summary>
    public class CrossPlatformValidator
    {
        /// <summary>
        /// Both keys and the bundle id are ignored, while Unity's validator uses them to check
        /// receipt signatures.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt == null || !StandInStore.issuedReceipts.Remove(unityIAPReceipt))
                throw new IAPSecurityException("Receipt is not valid.");
            var parts = unityIAPReceipt.Split(':');
            return new IPurchaseReceipt[] { new StoreReceipt { productID = parts[1], transactionID = parts[2], purchaseDate = DateTime.UtcNow } };
        }
    }

    /// <summary>Generated key holders of the plug-in: no key is held here.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
