// Stand-in for Unity IAP (UnityEngine.Purchasing): the store knows the declared products at one price and
// declines every payment, unless a test approves one purchase (UnityStub.StubStore).
using System;
using System.Collections.Generic;
using UnityStub;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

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

    public interface IPurchasingModule
    {
    }

    /// <summary>
    /// Unity's IExtensionProvider offers GetExtension to reach store extensions; this stub has no
    /// members.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// The product type is ignored in this stub, and ProductDefinition keeps no type, unlike
        /// Unity's, which exposes it.
        /// </summary>
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            // The store-specific ID always equals the product id here, while Unity can map a
            // product to other IDs for each store.
            this.storeSpecificId = id;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Every product reports 0.99 USD in this stub; in Unity the price and currency come
            // from the store.
            metadata = new ProductMetadata { localizedPrice = 0.99m, isoCurrencyCode = "USD" };
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> _all = new List<Product>();

        public Product WithID(string id)
        {
            return _all.Find(p => p.definition.id == id);
        }

        public Product WithStoreSpecificID(string id)
        {
            return _all.Find(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; Unity uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!_products.Exists(p => p.id == id))
            {
                _products.Add(new ProductDefinition(id, type));
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The store answers on the next frame with every declared product.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StubStore.Controller controller = new StubStore.Controller(listener);
            foreach (ProductDefinition definition in builder._products)
            {
                controller.products._all.Add(new Product(definition));
            }
            Debug.Log("[UnityPurchasing] Initialize with " + builder._products.Count + " products");
            NextFrame.Run(() =>
            {
                if (controller.products._all.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(controller, new StubStore.Extensions());
                }
            });
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
    }
}

namespace UnityStub
{
    using UnityEngine;
    using UnityEngine.Purchasing;

    // The store's side: payments are declined unless a test approves the next one; approved purchases get
    // a receipt that the game server stand-in can check.
    public static class StubStore
    {
        private static bool _approveNext;
        private static int _transactions;
        private static readonly HashSet<string> _issuedReceipts = new HashSet<string>();

        public static void ApproveNextPurchase()
        {
            _approveNext = true;
        }

        // True once for a receipt this store issued: a receipt is redeemed at most once.
        public static bool RedeemReceipt(string receipt)
        {
            return receipt != null && _issuedReceipts.Remove(receipt);
        }

        public static void ResetStub()
        {
            _approveNext = false;
            _transactions = 0;
            _issuedReceipts.Clear();
        }

        internal class Extensions : IExtensionProvider
        {
        }

        internal class Controller : IStoreController
        {
            private readonly IStoreListener _listener;
            private readonly ProductCollection _products = new ProductCollection();

            public Controller(IStoreListener listener)
            {
                _listener = listener;
            }

            public ProductCollection products
            {
                get { return _products; }
            }

            public void InitiatePurchase(string productId)
            {
                Product product = _products.WithID(productId);
                if (product == null)
                {
                    Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
                    return;
                }
                bool approved = _approveNext;
                _approveNext = false;
                Debug.Log("[UnityPurchasing] InitiatePurchase " + productId + (approved ? ": paid" : ": payment declined"));
                NextFrame.Run(() =>
                {
                    if (!approved)
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    _transactions++;
                    product.transactionID = "STUB-TXN-" + _transactions;
                    product.receipt = "{\"Store\":\"StubStore\",\"TransactionID\":\"" + product.transactionID
                        + "\",\"Payload\":\"" + productId + "\"}";
                    _issuedReceipts.Add(product.receipt);
                    // The returned result is ignored in this stub; in Unity, Pending keeps the
                    // transaction open until the game confirms it.
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
