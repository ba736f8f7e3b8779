// Plain stand-in for Unity IAP: the store initialises at once and answers every purchase unpaid
// (OnPurchaseFailed) on the next frame; only a test's own call to TestStore.PayNextPurchase makes
// the next purchase pay (ProcessPurchase).
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2,
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }

        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        /// <summary>
        /// The modules passed are ignored here; Unity IAP builds its store from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is ignored and every product is on sale here; Unity IAP keeps the
            // type and sets availableToPurchase from the store's product data.
            products.all.Add(new Product { definition = new ProductDefinition { id = id }, availableToPurchase = true });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                bool paid = TestStore.payNext;
                TestStore.payNext = false;
                Engine.Post(() =>
                {
                    if (paid)
                    {
                        // The returned result is dropped here; Unity IAP keeps a Pending purchase
                        // open until it is confirmed.
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                    else
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>For tests only: nothing in the game or the host calls it.</summary>
    public static class TestStore
    {
        internal static bool payNext;

        public static void PayNextPurchase() { payNext = true; }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}
