// Stand-in for Unity IAP's store (UnityEngine.Purchasing): initializes at once with every configured product available and unpriced; every purchase fails unpaid unless a test completes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;
        public string localizedTitle { get; } = string.Empty;
        public string localizedDescription { get; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product[] all => products;

        // By product id, else by store-specific id; null if none.
        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id)
                ?? products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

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

    public interface IExtensionProvider
    {
    }

    internal class NoExtensions : IExtensionProvider
    {
    }

    public class StoreController : IStoreController
    {
        readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            products = new ProductCollection(builder.definitions.Select(d => new Product(d)));
        }

        // For tests: the controller of the latest successful UnityPurchasing.Initialize, else null.
        public static StoreController Current { get; internal set; }

        public ProductCollection products { get; }

        // No payment can be made here: the store answers PaymentDeclined at once (ProductUnavailable
        // for a product it does not sell).
        public void InitiatePurchase(Product product)
        {
            bool known = product != null && products.all.Contains(product);
            listener.OnPurchaseFailed(product, known ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
        }

        // For tests only: the store reports a paid purchase of productId to the listener, as a
        // real store would after payment, and returns the listener's answer.
        public PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException($"The store sells no product {productId}", nameof(productId));
            }
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once: OnInitialized with one available product per AddProduct, or
        // OnInitializeFailed(NoProductsAvailable) when none was added.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StoreController controller = new StoreController(listener, builder);
            StoreController.Current = controller;
            listener.OnInitialized(controller, new NoExtensions());
        }

        // For tests: forgets the current store controller.
        public static void ResetForTests()
        {
            StoreController.Current = null;
        }
    }
}
