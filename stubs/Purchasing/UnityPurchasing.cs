// Stand-in for Unity IAP (UnityEngine.Purchasing): no store can be reached here. It offers the products
// the builder added that its own catalog (store-catalog.json) prices, answers every purchase unpaid, and
// restores nothing. Only a test's own call to StandInStore.CompletePurchase makes it pay.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing {
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }
    public enum PurchaseFailureReason { PaymentDeclined, Unknown }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// This stub ignores the modules passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing {
        /// <summary>
        /// Calls the listener back before returning, whereas Unity IAP initializes asynchronously
        /// and calls back later. This stub also reads store-catalog.json, so a missing or malformed
        /// catalog throws here instead of reaching the listener.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            var store = new StandInStore(listener, builder.products);
            if (store.products.all.Length == 0) {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            } else {
                StandInStore.Current = store;
                listener.OnInitialized(store, store);
            }
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions {
        private readonly IStoreListener listener;
        public static StandInStore Current { get; internal set; }
        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions) {
            this.listener = listener;
            using (var catalog = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store-catalog.json")))) {
                var currency = catalog.RootElement.GetProperty("currency").GetString();
                var prices = catalog.RootElement.GetProperty("products");
                // Products the catalog does not price are dropped from products.all. Unity IAP
                // instead keeps unretrieved products in the collection with availableToPurchase
                // false.
                products = new ProductCollection {
                    all = definitions.Where(d => prices.TryGetProperty(d.id, out _)).Select(d => {
                        decimal price = prices.GetProperty(d.id).GetDecimal();
                        // The price string is always "$" plus two decimals whatever the currency,
                        // e.g. 1.5 gives "$1.50". Unity IAP uses the store's localized string.
                        return new Product {
                            definition = d, availableToPurchase = true,
                            metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = currency, localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) }
                        };
                    }).ToArray()
                };
            }
        }

        /// <summary>No payment can be made here: every purchase comes back unpaid.</summary>
        public void InitiatePurchase(Product product) {
            Debug.Log("Store: purchase of '" + product.definition.id + "' was not paid");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>For tests only: the store reports the product as paid.</summary>
        public PurchaseProcessingResult CompletePurchase(string productId) {
            return listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = products.WithID(productId) ?? new Product { definition = new ProductDefinition { id = productId, storeSpecificId = productId } } });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback) { callback(true); }
    }
}
