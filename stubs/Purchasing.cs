// Stands in for Unity IAP: a store that lists the builder's products with prices and answers every
// purchase unpaid (OnPurchaseFailed). Only a test's own call (AcceptNextPurchase) makes it accept one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The module argument is ignored here and every call gives a new, empty builder, unlike Unity
    /// IAP, which builds its configuration from the module it is given.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    // Never raised here: the stand-in store always initialises.
    public enum InitializationFailureReason
    {
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // Only the id is kept and the product type is dropped here, unlike Unity IAP, which
            // records the type in the product's definition.
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static bool acceptNext;

        internal static void Reset()
        {
            acceptNext = false;
        }

        // For tests only: the next purchase is paid and goes to ProcessPurchase.
        internal static void AcceptNextPurchase()
        {
            acceptNext = true;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.ids);
            Host.Later(() => listener.OnInitialized(store, store));
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        // Store price tiers: product n (from 0, in the order added) costs 0.99 + n dollars.
        internal Store(IStoreListener listener, List<string> ids)
        {
            this.listener = listener;
            products = new ProductCollection(ids.Select((id, n) => new Product
            {
                definition = new ProductDefinition { id = id, storeSpecificId = id },
                metadata = new ProductMetadata { localizedPrice = 0.99m + n, isoCurrencyCode = "USD" },
                availableToPurchase = true
            }).ToList());
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            bool paid = UnityPurchasing.acceptNext;
            UnityPurchasing.acceptNext = false;
            Host.Later(() =>
            {
                if (paid)
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        public T GetExtension<T>()
        {
            // Any requested type is cast from the store itself, so a type the store does not
            // implement throws InvalidCastException here, unlike Unity IAP, which returns the
            // extension registered for that type.
            return (T)(object)this;
        }

        // Nothing bought here lasts to be restored; the restore itself succeeds.
        public void RestoreTransactions(Action<bool> callback)
        {
            Host.Later(() => callback(true));
        }
    }
}
