// Stands in for Unity IAP (UnityEngine.Purchasing and .Security): a store that answers "unpaid".
// Initialize offers the configured products at $0.99 (next frame, as the real store answers later); a purchase is declined.
// Only the host (a test) can complete a purchase (UnityPurchasing.HostCompletePurchase). No receipt can be validated.
// A restore of transactions (Apple's) prints and finds nothing bought.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PaymentDeclined = 5 }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored and an empty builder is returned, whereas Unity's builder is
        /// configured from the modules it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is dropped: this definition keeps only the id, while Unity's
            // ProductDefinition also records the type.
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString => "$0.99";
        public decimal localizedPrice => 0.99m;
        public string isoCurrencyCode => "USD";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true in this stub; in Unity the value comes from what the store reported for the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        private static IStoreListener _listener;
        private static Store _store;

        private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public ProductCollection products { get; } = new ProductCollection();
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// The callback is called at once with false, whereas Unity calls it when the store
            /// answers, with true when the restore itself succeeded.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Console.WriteLine("[Store] RestoreTransactions: nothing bought");
                callback(false);
            }

            public void InitiatePurchase(Product product)
            {
                Later(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }

        // Runs the store's answers on the next frame.
        private sealed class Runner : MonoBehaviour
        {
            internal readonly List<Action> pending = new List<Action>();

            private void Update()
            {
                Action[] now = pending.ToArray();
                pending.Clear();
                foreach (Action a in now) a();
            }
        }

        private static Runner _runner;

        private static void Later(Action action)
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("UnityPurchasing");
                go.hideFlags = HideFlags.HideInHierarchy;
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            _runner.pending.Add(action);
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            _store = new Store();
            _store.products.all = builder.products.Select(d => new Product { definition = d }).ToArray();
            Store store = _store;
            Later(() => listener.OnInitialized(store, store));
        }

        /// <summary>Host API (not Unity's), for tests only: the store reports a completed purchase of the product
        /// (with a receipt from the stand-in's "fake" store) to the listener, and returns the listener's answer.</summary>
        public static PurchaseProcessingResult HostCompletePurchase(string productId)
        {
            Product p = _store.products.WithID(productId);
            p.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"\"}";
            return _listener.ProcessPurchase(new PurchaseEventArgs(p));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt { }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>The stand-in holds no key, so no receipt validates.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("No key to validate the receipt.");
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
