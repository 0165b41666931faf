// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialize reports the configured
// products on a later frame; a purchase fails (PaymentDeclined) unless a test's own call to
// StoreHost.ApproveNextPurchase() lets the next one through to ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;
using UnityEngine.Purchasing.Hosting;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string receipt { get; internal set; }
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }
        internal ProductCollection(Product[] all) { this.all = all; }
        internal Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    // Unity IAP's JSON helper: JSON text to Dictionary<string, object> / List<object> / values (null if malformed).
    public static class MiniJson
    {
        public static object JsonDecode(string json) { return ANMiniJSON.Json.Deserialize(json); }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored, and the builder is the same whichever are passed. Unity IAP
        /// configures its store from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.m_Products.Select(d => new Product(d)).ToArray();
            Later.Run(() =>
            {
                if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else { var store = new LocalStore(listener, products); listener.OnInitialized(store, store); }
            });
        }
    }

    // The store behind the controller and its extensions.
    sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_Listener;
        public ProductCollection products { get; private set; }
        internal LocalStore(IStoreListener listener, Product[] all) { m_Listener = listener; products = new ProductCollection(all); }

        public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
        /// <summary>
        /// The callback is dropped, so no deferred purchase is ever reported. Unity IAP calls it
        /// when an Apple purchase is deferred for approval.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
        // Nothing was ever bought, so there is nothing to restore; the restore itself succeeds.
        public void RestoreTransactions(Action<bool> callback) { Later.Run(() => callback(true)); }

        public void InitiatePurchase(string productId)
        {
            StoreHost.Requested.Add(productId);
            var product = products.WithID(productId);
            bool approved = StoreHost.TakeApproval();
            Later.Run(() =>
            {
                if (product == null) { m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                if (!approved) { m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                var id = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"LocalStore\",\"TransactionID\":\"" + id + "\",\"Payload\":\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(productId + ":" + id)) + "\"}";
                // The PurchaseProcessingResult from ProcessPurchase is ignored here. In Unity IAP,
                // Pending keeps the transaction open until ConfirmPendingPurchase is called.
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }
}

namespace UnityEngine.Purchasing.Hosting
{
    // The only way a purchase goes through: a test calls ApproveNextPurchase() before it.
    public static class StoreHost
    {
        static int s_Approvals;
        public static readonly List<string> Requested = new List<string>();

        public static void ApproveNextPurchase() { s_Approvals++; }
        internal static bool TakeApproval() { if (s_Approvals == 0) return false; s_Approvals--; return true; }

        public static void Reset() { s_Approvals = 0; Requested.Clear(); }
    }
}
