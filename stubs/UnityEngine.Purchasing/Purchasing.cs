// Stand-in for the engine's in-app billing (UnityEngine.Purchasing): a store that answers unpaid.
// Purchases fail unless a test itself turns paying on with StandardPurchasingModule.PayForTests.
// The store knows the products of its own price catalogue, prices.json beside it (by store product id).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StubServices;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, Unknown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        internal static bool paying, signing;

        static StandardPurchasingModule()
        {
            Deferred.Reset += () => { paying = false; Store.pending.Clear(); };
        }

        public static StandardPurchasingModule Instance() { return instance; }

        /// <summary>Only tests call this: while on, purchases succeed, with a receipt the store signs unless signReceipts is false. Player.Reset turns it off.</summary>
        internal static void PayForTests(bool pay, bool signReceipts = true) { paying = pay; signing = signReceipts; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<(string id, ProductType type)> products = new List<(string, ProductType)>();

        /// <summary>
        /// The module argument is ignored here; each call just returns a new, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Any(p => p.id == id)) products.Add((id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }

        internal ProductMetadata(decimal? price)
        {
            localizedPrice = price ?? 0m;
            // The price string is always written here as a dollar sign and two decimals, or left
            // empty when prices.json has no price for the product. The currency code is fixed at
            // USD, whereas the engine takes both from the store.
            localizedPriceString = price.HasValue ? "$" + price.Value.ToString("0.00", CultureInfo.InvariantCulture) : "";
            isoCurrencyCode = "USD";
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>Only what the store sells (a product it has a price for) can be bought.</summary>
        public bool availableToPurchase { get { return metadata.localizedPrice > 0m; } }
        public string receipt { get; }
        public string transactionID { get; }

        internal Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null, string transactionID = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
            this.transactionID = transactionID;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> all) { this.all = all; }

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(p => new Product(new ProductDefinition(p.id),
                new ProductMetadata(Store.catalogue.TryGetValue(p.id, out decimal price) ? price : (decimal?)null))).ToList();
            Deferred.Run(2, () =>
            {
                // Initialization fails only when the builder holds no products. Products missing
                // from prices.json still initialize, merely unavailable. The engine instead
                // reports NoProductsAvailable when the store knows none of them.
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new Store(listener, products);
                listener.OnInitialized(store, store);
                // As a store does at start, purchases left pending are delivered again.
                foreach (Product p in Store.pending.ToArray())
                {
                    if (Store.pending.Contains(p) && listener.ProcessPurchase(new PurchaseEventArgs(p)) == PurchaseProcessingResult.Complete) Store.pending.Remove(p);
                }
            });
        }
    }

    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly List<Product> pending = new List<Product>();
        /// <summary>The store's prices by store product id, from prices.json.</summary>
        internal static readonly Dictionary<string, decimal> catalogue = JObject.Parse(File.ReadAllText(Path.Combine(
            Path.GetDirectoryName(typeof(Store).Assembly.Location), "UnityEngine.Purchasing", "prices.json"))).Properties().ToDictionary(p => p.Name, p => (decimal)p.Value);
        /// <summary>The key the store signs receipts with; the receipt check (Security.cs) knows it.</summary>
        private static readonly byte[] signingKey = RandomNumberGenerator.GetBytes(32);
        private readonly IStoreListener listener;
        private bool purchasing;

        public ProductCollection products { get; }

        internal Store(IStoreListener listener, List<Product> all)
        {
            this.listener = listener;
            products = new ProductCollection(all);
        }

        public void InitiatePurchase(Product product)
        {
            Product known = product == null ? null : products.WithID(product.definition.id);
            if (known == null || purchasing)
            {
                Deferred.Run(1, () => listener.OnPurchaseFailed(product, known == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            purchasing = true;
            bool pay = StandardPurchasingModule.paying, sign = StandardPurchasingModule.signing;
            Deferred.Run(1, () =>
            {
                purchasing = false;
                if (!pay)
                {
                    Debug.Log("Billing: purchase of " + known.definition.id + " failed, nothing is paid here");
                    listener.OnPurchaseFailed(known, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                string id = "test." + Guid.NewGuid().ToString("N");
                var inner = new JObject { ["productId"] = known.definition.id, ["transactionId"] = id, ["purchaseTime"] = DateTime.UtcNow.ToString("o") };
                string json = inner.ToString(Formatting.None);
                var payload = new JObject { ["json"] = json, ["signature"] = sign ? Sign(json) : "" };
                var receipt = new JObject { ["Store"] = "TestStore", ["TransactionID"] = id, ["Payload"] = payload.ToString(Formatting.None) };
                var paid = new Product(known.definition, known.metadata, receipt.ToString(Formatting.None), id);
                Debug.Log("Billing: test purchase of " + known.definition.id + ", transaction " + id);
                if (listener.ProcessPurchase(new PurchaseEventArgs(paid)) == PurchaseProcessingResult.Pending) pending.Add(paid);
            });
        }

        /// <summary>
        /// The signature is HMAC-SHA256 over the inner JSON text, Base64-encoded, rather than a
        /// real store's signature. The key is drawn at random once per process, so a receipt signed
        /// in one run fails CrossPlatformValidator in another.
        /// </summary>
        internal static string Sign(string json)
        {
            return Convert.ToBase64String(HMACSHA256.HashData(signingKey, Encoding.UTF8.GetBytes(json)));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            pending.RemoveAll(p => p.transactionID == product?.transactionID);
        }

        public T GetExtension<T>()
        {
            return this is T extension ? extension : default;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Only consumables are sold, so there is nothing to restore.
            Deferred.Run(1, () => callback?.Invoke(true));
        }
    }
}
