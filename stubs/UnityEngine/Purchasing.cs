// Stands in for Unity IAP (UnityEngine.Purchasing), i.e. the store's billing: it initialises on a later frame with
// the products the game added, at a fixed price; every purchase the game starts answers unpaid (OnPurchaseFailed)
// on a later frame. Only a test's own UnityPurchasing.DeliverPaid(productId) delivers a paid purchase, with a
// Google Play style receipt; a restore gives back only the non-consumables paid so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum FakeStoreUIMode { StandardUser = 1 }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PaymentDeclined = 5 }
    public enum PurchaseProcessingResult { Complete }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>(); }
    public interface IAppleExtensions
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        void RestoreTransactions(Action<bool> callback);
    }
    public interface IGooglePlayConfiguration { void SetPublicKey(string key); }
    public interface IMicrosoftConfiguration { bool useMockBillingSystem { get; set; } }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        internal readonly ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get { return "$0.99"; } }
        public decimal localizedPrice { get { return 0.99m; } }
        public string isoCurrencyCode { get { return "USD"; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// This stub reports every product as purchasable, while Unity IAP takes this flag from the
        /// store's answer for each product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        readonly StoreConfiguration configuration = new StoreConfiguration();

        /// <summary>
        /// The module argument is ignored here; in Unity IAP it chooses the store that the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        public T Configure<T>() { return (T)(object)configuration; }

        sealed class StoreConfiguration : IGooglePlayConfiguration, IMicrosoftConfiguration
        {
            public void SetPublicKey(string key) { }
            public bool useMockBillingSystem { get; set; }
        }
    }

    public static class UnityPurchasing
    {
        static Store store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var s = new Store(listener, builder.products);
            Console.Error.WriteLine("Billing: initialising with " + string.Join(", ", builder.products.Select(p => p.id)));
            Engine.Post(() => { store = s; listener.OnInitialized(s, s); });
        }

        /// <summary>A test's own call: the store delivers a paid purchase of that product to the game now.</summary>
        public static void DeliverPaid(string productId)
        {
            Engine.Do(() =>
            {
                var product = store?.products.all.FirstOrDefault(p => p.definition.id == productId);
                if (product == null) { Debug.LogError("Billing: no initialised product " + productId); return; }
                product.receipt = Receipt(product);
                Console.Error.WriteLine("Billing: paid " + productId);
                store.listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        // The receipt Unity IAP gives for Google Play: Store, TransactionID and a Payload holding the purchase's
        // json and its signature.
        static string Receipt(Product product)
        {
            string order = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20);
            string json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["orderId"] = order,
                ["packageName"] = "com.kitchen.game",
                ["productId"] = product.definition.id,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["purchaseToken"] = Guid.NewGuid().ToString("N"),
            });
            // The signature is the Base64 SHA-256 hash of the json and not a Google Play RSA
            // signature, so a check against the game's public key fails, unlike with receipts from
            // the real store.
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { ["json"] = json, ["signature"] = signature });
            return JsonSerializer.Serialize(new Dictionary<string, string> { ["Store"] = "GooglePlay", ["TransactionID"] = order, ["Payload"] = payload });
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public readonly IStoreListener listener;

            public Store(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions.Select(d => new Product(d)).ToArray());
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Console.Error.WriteLine("Billing: purchase of " + product.definition.id + " not paid");
                Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public T GetExtension<T>() { return (T)(object)this; }
            /// <summary>
            /// This stub keeps no callback, so it is never called, whereas Unity IAP calls it when
            /// an Apple purchase is deferred for approval.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

            // Gives back, on a later frame, the non-consumables paid before (those holding a receipt), then reports.
            public void RestoreTransactions(Action<bool> callback)
            {
                var paid = products.all.Where(p => p.hasReceipt && p.definition.type == ProductType.NonConsumable).ToList();
                Console.Error.WriteLine("Billing: restoring " + (paid.Count == 0 ? "nothing" : string.Join(", ", paid.Select(p => p.definition.id))));
                Engine.Post(() =>
                {
                    foreach (var product in paid) listener.ProcessPurchase(new PurchaseEventArgs(product));
                    // This stub always reports success, even when nothing was restored, while
                    // Unity IAP passes false when the store's restore fails.
                    callback(true);
                });
            }
        }
    }
}
