// Stands in for the app store behind Unity IAP (UnityEngine.Purchasing): a fixed catalogue with prices; every purchase answers unpaid, restore finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata { public string localizedPriceString; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> defs = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string sid = id;
            foreach (var p in storeIDs) if (p.Key == (Application.platform == RuntimePlatform.Android ? GooglePlay.Name : AppleAppStore.Name)) sid = p.Value;
            defs.Add(new ProductDefinition { id = id, storeSpecificId = sid, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Unity IAP initializes asynchronously and calls the listener later. This stub calls
        /// OnInitialized or OnInitializeFailed before Initialize returns, and keeps only products
        /// whose id is in its price table.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => StoreStandIn.Start(listener, builder);
    }

    /// <summary>The store itself. Answers at once. Only a test may make the next purchase pay.</summary>
    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // The catalogue: product id -> price.
        static readonly Dictionary<string, string> prices = new Dictionary<string, string> { { "0", "$1.99" }, { "1", "$0.99" }, { "2", "$4.99" }, { "3", "$0.99" } };
        static bool payNext;
        IStoreListener listener;
        readonly ProductCollection mProducts = new ProductCollection();
        public ProductCollection products => mProducts;

        /// <summary>Test hook: the next purchase is paid. No game or player code calls it.</summary>
        public static void PayNextPurchaseForTest() { payNext = true; }

        internal static void Start(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn { listener = listener };
            foreach (var d in builder.defs)
                if (prices.TryGetValue(d.id, out var price))
                    store.mProducts.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = price } });
            if (store.mProducts.all.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else listener.OnInitialized(store, store);
        }

        /// <summary>
        /// Unity IAP passes a purchase to the platform store and answers later. Here the listener
        /// is called before this returns, and a purchase fails as PaymentDeclined unless
        /// PayNextPurchaseForTest was called, or as ProductUnavailable for an id not in the
        /// catalogue.
        /// </summary>
        public void InitiatePurchase(string productId)
        {
            var p = mProducts.WithID(productId);
            bool paid = payNext && p != null;
            payNext = false;
            Console.WriteLine("[store] purchase of product " + productId + (paid ? ": paid" : ": not paid"));
            if (paid) listener.ProcessPurchase(new PurchaseEventArgs(p));
            else listener.OnPurchaseFailed(p ?? new Product { definition = new ProductDefinition { id = productId }, metadata = new ProductMetadata() },
                p == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

        /// <summary>
        /// Unity's Apple extension asks the App Store to replay earlier purchases. This stub
        /// replays none and always reports success.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[store] restore: nothing to restore");
            callback(true);
        }
    }
}
