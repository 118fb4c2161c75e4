// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing): declines every purchase unless a test approved it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    // No billing here: a purchase fails with PaymentDeclined unless StandardPurchasingModule.TestApproveNextPurchase
    // approved it beforehand; an approved purchase gets a receipt in Unity IAP's format and goes to ProcessPurchase.
    internal class LocalStore : IStoreController, IExtensionProvider
    {
        /// <summary>
        /// Every receipt names Google Play, whatever platform the game runs on.
        /// </summary>
        public const string StoreName = "GooglePlay";
        public const string PriceString = "$0.99";
        public const string CurrencyCode = "USD";
        public const decimal Price = 0.99m;

        private static readonly object _lock = new object();
        /// <summary>
        /// Approvals are static and shared by every LocalStore, and a purchase of a product uses up
        /// one approval that matches its id or its store-specific id.
        /// </summary>
        private static readonly HashSet<string> _approvedProducts = new HashSet<string>();
        private static readonly Dictionary<string, string> _issuedReceipts = new Dictionary<string, string>();

        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;
        private readonly HashSet<Product> _pendingProducts = new HashSet<Product>();
        private bool _purchasing;

        public LocalStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;

            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in definitions)
            {
                // Every product gets one fixed price and currency, its id as title and an empty
                // description, not the listing a real store sends.
                products.Add(new Product(definition, new ProductMetadata(PriceString, definition.id, string.Empty, CurrencyCode, Price)));
            }
            _products = new ProductCollection(products);
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        public static void ApproveNextPurchase(string productId)
        {
            lock (_lock)
            {
                _approvedProducts.Add(productId);
            }
        }

        // The receipt this store issued under that transaction id, or null.
        public static string GetIssuedReceipt(string transactionId)
        {
            lock (_lock)
            {
                string receipt;
                return transactionId != null && _issuedReceipts.TryGetValue(transactionId, out receipt) ? receipt : null;
            }
        }

        // The store answers like a real one: on the next frame, not inside the caller's call.
        public static void Defer(Action action)
        {
            EngineLoop.QueueOnMainThread(action);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = _products.WithID(productId) ?? _products.WithStoreSpecificID(productId);
            if (product == null)
            {
                Defer(() => _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
                return;
            }

            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || Array.IndexOf(_products.all, product) < 0)
            {
                Defer(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }

            if (_purchasing || _pendingProducts.Contains(product))
            {
                Defer(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }

            _purchasing = true;
            Defer(() =>
            {
                _purchasing = false;

                if (!TakeApproval(product))
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                IssueReceipt(product);
                _pendingProducts.Add(product);
                if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    _pendingProducts.Remove(product);
                }
            });
        }

        /// <summary>
        /// This only clears the pending mark, and no store is told of the finished transaction.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null)
            {
                _pendingProducts.Remove(product);
            }
        }

        private static bool TakeApproval(Product product)
        {
            lock (_lock)
            {
                return _approvedProducts.Remove(product.definition.id) || _approvedProducts.Remove(product.definition.storeSpecificId);
            }
        }

        // Unity IAP's unified receipt: {"Store", "TransactionID", "Payload"}; for Google Play the payload holds the
        // purchase data ("json") and its "signature".
        private static void IssueReceipt(Product product)
        {
            string transactionId = "GPA." + Guid.NewGuid().ToString("D").ToUpperInvariant();

            JObject purchaseData = new JObject
            {
                { "orderId", transactionId },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") }
            };
            string json = purchaseData.ToString(Newtonsoft.Json.Formatting.None);

            string signature;
            using (SHA256 sha = SHA256.Create())
            {
                // This is a Base64 SHA-256 hash of the purchase json, not a signature made with
                // Google's private key as a real Google Play receipt carries.
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }

            JObject payload = new JObject { { "json", json }, { "signature", signature } };
            JObject receipt = new JObject
            {
                { "Store", StoreName },
                { "TransactionID", transactionId },
                { "Payload", payload.ToString(Newtonsoft.Json.Formatting.None) }
            };

            product.transactionID = transactionId;
            product.receipt = receipt.ToString(Newtonsoft.Json.Formatting.None);

            lock (_lock)
            {
                _issuedReceipts[transactionId] = product.receipt;
            }
        }
    }
}
