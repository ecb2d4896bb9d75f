// Stand-in for Unity IAP's store: initialises at once with the configured products; a purchase is declined unless StandardPurchasingModule.SetPaidForTests(true) was called.
using System;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum LoginResultState
    {
        Ok
    }

    public enum FastRegisterError
    {
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls the listener back within this call and fails only when no product was added,
        /// unlike Unity IAP, which initialises asynchronously with the store.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new Store(listener, new ProductCollection(builder.products.ToArray()));
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public Store(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public T GetExtension<T>() where T : class
        {
            return this as T;
        }

        // No purchase is ever deferred by this store.
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }

        /// <summary>
        /// The outcome rests only on the test switch, and the transaction ID and receipt are made
        /// up here, whereas Unity IAP gets them from the store.
        /// </summary>
        public void InitiatePurchase(Product product, string payload)
        {
            if (!StandardPurchasingModule.paid)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " declined (unpaid)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload + "\"}";
            Debug.Log("Store: purchase of " + product.definition.id + " paid");
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
