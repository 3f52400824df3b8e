// Stand-in for Unity IAP (UnityEngine.Purchasing): products, store listener and a local fake store that answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public interface IPurchasingModule { }
    public abstract class AbstractPurchasingModule : IPurchasingModule { }
    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static StandardPurchasingModule instance;
        public static StandardPurchasingModule Instance() { return instance ??= new StandardPurchasingModule(); }
    }

    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(List<Product> products) { list = products; }
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { foreach (var p in list) if (p.definition.id == id) return p; return null; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        internal readonly FakeGooglePlayConfiguration googlePlay = new FakeGooglePlayConfiguration();
        ConfigurationBuilder() { }
        /// <summary>
        /// The modules are ignored, and every builder acts as a Google Play store. Unity IAP picks
        /// the store from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = id;
            // Only a GooglePlay entry changes the store-specific ID; entries for other stores are
            // dropped. Unity IAP uses the entry of whichever store is running.
            if (storeIDs != null) foreach (var kv in storeIDs) if (kv.Key == GooglePlay.Name) storeId = kv.Value;
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
        public T Configure<T>() where T : IStoreConfiguration { return googlePlay is T t ? t : default; }
    }

    internal class FakeGooglePlayConfiguration : IGooglePlayConfiguration
    {
        public void SetPublicKey(string key) { FakeStore.PublicKey = key; }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// The listener is called before Initialize returns, where Unity IAP answers later, after
        /// the store replies. Every added product is marked available to purchase.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStore.InitializeCount++;
            if (builder.definitions.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var products = new List<Product>();
            foreach (var d in builder.definitions) products.Add(new Product(d) { availableToPurchase = true });
            var controller = new FakeStoreController(listener, new ProductCollection(products));
            listener.OnInitialized(controller, new FakeExtensionProvider(controller));
        }
        /// <summary>
        /// Only counted; nothing is cleared. Unity IAP empties its record of already-processed
        /// transactions here.
        /// </summary>
        public static void ClearTransactionLog() { FakeStore.ClearTransactionLogCount++; }
    }

    // The test switch: every purchase is declined unless a test sets NextPurchaseSucceeds (used once).
    public static class FakeStore
    {
        public static bool NextPurchaseSucceeds;
        public static string NextReceipt;
        public static List<string> RestorableProductIds = new List<string>();
        public static List<string> PurchaseRequests = new List<string>();
        public static List<string> PendingProductIds = new List<string>();
        public static string PublicKey;
        public static int InitializeCount, ClearTransactionLogCount, RestoreCount;
        static int transactions;

        static FakeStore() { EngineLoop.OnReset += Reset; }
        public static void Reset()
        {
            NextPurchaseSucceeds = false; NextReceipt = null; PublicKey = null;
            RestorableProductIds.Clear(); PurchaseRequests.Clear(); PendingProductIds.Clear();
            InitializeCount = ClearTransactionLogCount = RestoreCount = 0; transactions = 0;
        }

        // Unity-style Google Play receipt; the Payload's inner json is escaped once more so that a parser that
        // unescapes strings, followed by IapManager's own backslash stripping, still reaches "purchaseToken".
        public static string MakeReceipt(Product product, string transactionId)
        {
            string inner = "{\"orderId\":" + Quote(transactionId) + ",\"productId\":" + Quote(product.definition.storeSpecificId) + ",\"purchaseToken\":" + Quote("fake-token-" + transactionId) + "}";
            string payload = ("{\"json\":" + Quote(inner) + ",\"signature\":\"\"}").Replace("\\", "\\\\");
            return "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":" + Quote(transactionId) + ",\"Payload\":" + Quote(payload) + "}";
        }
        static string Quote(string s) { return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }

        internal static void Deliver(IStoreListener listener, Product product)
        {
            // Transaction IDs run FAKE.1, FAKE.2 and so on from the last Reset, where a real store
            // supplies its own order ID.
            string tx = "FAKE." + (++transactions);
            product.transactionID = tx;
            product.receipt = NextReceipt ?? MakeReceipt(product, tx);
            NextReceipt = null;
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                PendingProductIds.Add(product.definition.id);
        }
    }

    internal class FakeStoreController : IStoreController
    {
        internal readonly IStoreListener listener;
        public ProductCollection products { get; private set; }
        internal FakeStoreController(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
        public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }
        /// <summary>
        /// The outcome comes within this call, where Unity IAP reports it later. The purchase is
        /// declined with PaymentDeclined unless NextPurchaseSucceeds was set, and one success
        /// clears it again.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            FakeStore.PurchaseRequests.Add(product?.definition.id);
            if (product == null || !product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
            if (!FakeStore.NextPurchaseSucceeds) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
            FakeStore.NextPurchaseSucceeds = false;
            FakeStore.Deliver(listener, product);
        }
        public void ConfirmPendingPurchase(Product product) { if (product != null) FakeStore.PendingProductIds.Remove(product.definition.id); }
    }

    internal class FakeExtensionProvider : IExtensionProvider, IAppleExtensions
    {
        readonly FakeStoreController controller;
        internal FakeExtensionProvider(FakeStoreController controller) { this.controller = controller; }
        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default; }
        public void RestoreTransactions(Action<bool> callback)
        {
            FakeStore.RestoreCount++;
            foreach (var id in FakeStore.RestorableProductIds.ToArray())
            {
                var p = controller.products.WithID(id);
                if (p != null) FakeStore.Deliver(controller.listener, p);
            }
            callback?.Invoke(true);
        }
    }
}
