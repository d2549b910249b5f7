// Stand-in for the store (UnityEngine.Purchasing): billing is not here. The store initialises with
// the products it is given and refuses every purchase; nothing is ever owned.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public sealed class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) => this.id = id;

        public string id { get; }
    }

    public sealed class Product
    {
        public Product(ProductDefinition definition) => this.definition = definition;

        public ProductDefinition definition { get; }
    }

    public sealed class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;

        public Product purchasedProduct { get; }
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<string> products = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Host.Print("[store] initialised with " + string.Join(", ", builder.products));
            // The listener is initialised at once, inside this call, and OnInitializeFailed is
            // never called, whereas Unity IAP reports the outcome later, asynchronously.
            listener.OnInitialized(new Store(listener), new Extensions());
        }

        private sealed class Extensions : IExtensionProvider
        {
        }

        private sealed class Store : IStoreController
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener) => _listener = listener;

            /// <summary>
            /// Billing is not here: every purchase is declined.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                Host.Print("[store] purchase of " + productId + " refused: payment declined");
                // Every purchase fails synchronously with PaymentDeclined and ProcessPurchase is
                // never reached, unlike the real store, which goes through the platform's billing
                // and answers later.
                _listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.NonConsumable)), PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
