/*
 * Wraps Unity IAP for the game: products listed in DataManager's purchase configuration are
 * registered, and the store is initialized when a connection exists, otherwise retried every 30
 * seconds without limit. A purchase starts through PurchaseProductByName or PurchaseProductByID,
 * which allow one purchase at a time, show an activity dialog and then call InitiatePurchase.
 * Unity IAP answers through ProcessPurchase or OnPurchaseFailed. ProcessPurchase leaves the
 * transaction pending while a coroutine has the backend verify the receipt, confirming it only
 * when the backend reports it verified. Every outcome ends in OnAllTransactionsComplete, which
 * closes the dialog and clears the in-flight state.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Implements IStoreListener so that, once Initialize hands this instance to
/// UnityPurchasing.Initialize, Unity IAP calls back into it.
/// </summary>
public class StoreService : ServiceBase, IStoreListener
{
    public const string ALREADY_PURCHASING_ERROR = "Another product is currently being purchased";
    public const string INVALID_PRODUCT_ID_ERROR = "No product with that ID exists";
    public const string VERIFY_RECEIPT_ERROR = "Unable to verify transaction receipt";
    public const string USER_CANCELLED_ERROR = "User cancelled";
    public const string NOT_INITIALIZED_ERROR = "The store is currently unavailable.\nPlease try again later.";

    /// <summary>
    /// Becomes true only in OnInitialized; until then every lookup returns null or empty and
    /// purchases fail with NOT_INITIALIZED_ERROR.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Allows one purchase at a time: set when a purchase starts, cleared only by
    /// OnAllTransactionsComplete.
    /// </summary>
    private bool _purchasing;

    /// <summary>
    /// A non-empty value here is what makes VerifyReceipt log the purchase to Facebook; it is
    /// cleared whenever in-flight state resets.
    /// </summary>
    private string _pendingPurchaseProductID;
    /// <summary>
    /// Read later by GetPurchasePayload as itemAmount; it keeps the last requested amount because
    /// nothing resets it.
    /// </summary>
    private int _pendingPurchaseAmount;

    private IStoreController _storeController;
    private IExtensionProvider _extensionProvider;

    private ConfigurationBuilder _configBuilder;

    private ActivityIndicatorDialog _activityDialog;

    /// <summary>
    /// Zero means no delayed retry has run yet, which decides whether init failures send an error
    /// event and whether a successful init starts the promo check.
    /// </summary>
    private int _retryCount;

    public event Action<Product> onPurchaseComplete;
    public event Action<Product, string, PurchaseFailureReason> onPurchaseFailed;

    /// <summary>
    /// Maps a product's referenceName to its productId, filled once per Initialize from the
    /// configuration.
    /// </summary>
    private Dictionary<string, string> _nameDictionary;

    private static StoreService _instance;
    public static StoreService instance { get { return _instance; } }
    public bool initialized { get { return _initialized; } }

    void Awake()
    {
        _instance = this;
    }

    public override void Initialize()
    {
        SoltaVex.Services.Debugging.Debug.LogFormat("StoreService.Initialize()");

        base.Initialize();

        // Resets the flags so that calling Initialize again blocks purchases until the store
        // reports in.
        _initialized = false;
        _purchasing = false;

        _nameDictionary = new Dictionary<string, string>();
        // Kept in a field so that delayed retries can reuse the same product list.
        _configBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        if (DataManager.instance.purchaseConfigurationData != null)
        {
            foreach (ProductData product in DataManager.instance.purchaseConfigurationData.products)
            {
                _configBuilder.AddProduct(product.productId, product.productType);
                // Dictionary.Add throws on a duplicate referenceName, which would stop the loop
                // before the store is initialized.
                _nameDictionary.Add(product.referenceName, product.productId);
            }
        }
        else
        {
            SoltaVex.Services.Debugging.Debug.LogErrorFormat("DataManager.purchaseConfigurationData is null!");
        }

        // When offline, no first attempt is made and the code goes straight to the 30-second retry
        // loop.
        if (SoltaVex.Core.ConnectionTester.isConnected)
        {
            SoltaVex.Services.Debugging.Debug.Log("StoreService - ConnectionTester.isConnected");
            UnityPurchasing.Initialize(this, _configBuilder);
        }
        else
        {
            SoltaVex.Services.Debugging.Debug.Log("StoreService - ConnectionTester.isConnected == false");
            StartCoroutine(DelayedRetryInitialize());
        }
    }

    private IEnumerator DelayedRetryInitialize()
    {

        yield return new WaitForSeconds(30.0f);

        // Incremented before the attempt, so a later OnInitialized sees a count above zero and
        // starts the promo check, and a later OnInitializeFailed skips the error event.
        ++_retryCount;
        if (SoltaVex.Core.ConnectionTester.isConnected)
        {
            UnityPurchasing.Initialize(this, _configBuilder);
        }
        else
        {
            // The count is already at least 1 here, so this just schedules another 30-second wait;
            // retries repeat until a connection is found.
            RetryInitialization();
        }
    }

    public void PurchaseProductByName(string productName, int purchaseAmount)
    {
        // Handled here because GetProductByName passes the name to Dictionary.TryGetValue, which
        // throws on a null key once the store is initialized.
        if (productName == null)
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(null, "productName was null", PurchaseFailureReason.ProductUnavailable);
            }
            return;
        }

        Product product = GetProductByName(productName);

        if (product != null)
        {
            // Resolves the reference name to its storeSpecificId, then takes the ID path, which
            // repeats the initialized and in-flight checks.
            PurchaseProductByID(product.definition.storeSpecificId, purchaseAmount);
        }
        else
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(null, "Could not find product with name: " + productName, PurchaseFailureReason.ProductUnavailable);
            }
        }
    }

    public void PurchaseProductByID(string productId, int purchaseAmount)
    {
        SoltaVex.Services.Debugging.Debug.LogFormat("Trying to purchase product: {0}", productId);
        // Checks run in this order: store not ready, another purchase in flight, unknown ID. Only
        // the last case starts a purchase.
        if (!_initialized)
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(null, NOT_INITIALIZED_ERROR, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
        else if (_purchasing)
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(null, ALREADY_PURCHASING_ERROR, PurchaseFailureReason.ExistingPurchasePending);
            }
            // This clears the ID of the purchase already in flight, so when that purchase
            // verifies, VerifyReceipt finds the ID empty and skips FB.LogPurchase.
            _pendingPurchaseProductID = null;
        }
        else
        {
            Product product = GetProductByID(productId);
            if (product != null)
            {
                _pendingPurchaseProductID = productId;
                _pendingPurchaseAmount = purchaseAmount;
                // Set before the dialog loads asynchronously, so a second request made while it
                // loads takes the ALREADY_PURCHASING branch.
                _purchasing = true;

                ScreenManager.instance.ShowDialogAsync<ActivityIndicatorDialog>("ActivityIndicatorDialog", true, false, (ActivityIndicatorDialog dialog) =>
                {
                    _activityDialog = dialog;
                    // The purchase starts only once the dialog exists, so _activityDialog is
                    // usually set when OnAllTransactionsComplete tries to close it.
                    _storeController.InitiatePurchase(productId);
                });
            }
            else
            {
                if (onPurchaseFailed != null)
                {
                    onPurchaseFailed(null, INVALID_PRODUCT_ID_ERROR, PurchaseFailureReason.ProductUnavailable);
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty string, not null, when the name is unknown or the store is not initialized
    /// yet.
    /// </summary>
    public string GetLocalizedPrice(string productName)
    {
        Product product = GetProductByName(productName);

        if (product != null)
        {
            return product.metadata.localizedPriceString;
        }

        return string.Empty;
    }

    /// <summary>
    /// Reads configuration rather than the store controller, so it answers even before the store
    /// initializes.
    /// </summary>
    public string GetProductDataID(string productName)
    {
        ProductData product = GetProductDataByName(productName);

        if (product != null)
        {
            return product.productId;
        }

        return null;
    }

    public string GetProductDataReferenceName(string productID)
    {
        ProductData product = GetProductDataByID(productID);

        if (product != null)
        {
            return product.referenceName;
        }

        return null;
    }

    public string GetProductID(string productName)
    {
        Product product = GetProductByName(productName);

        if (product != null)
        {
            return product.definition.storeSpecificId;
        }

        return null;
    }

    /// <summary>
    /// Returns the store's localized title, not the configured referenceName.
    /// </summary>
    public string GetProductName(string productID)
    {
        Product product = GetProductByID(productID);

        if (product != null)
        {
            return product.metadata.localizedTitle;
        }

        return null;
    }

    public ProductData GetProductDataByName(string productName)
    {
        // Linear scan over the configured products that returns the first match, or null when
        // nothing matches.
        var products = DataManager.instance.purchaseConfigurationData.products;

        foreach (ProductData productData in products)
        {
            if (productData.referenceName == productName)
            {
                return productData;
            }
        }

        return null;
    }

    public ProductData GetProductDataByID(string productId)
    {
        var products = DataManager.instance.purchaseConfigurationData.products;

        foreach (ProductData productData in products)
        {
            if (productData.productId == productId)
            {
                return productData;
            }
        }

        return null;
    }

    public Product GetProductByName(string productName) {
        string productID;
        // Needs an initialized store, then resolves name to ID through the dictionary and scans
        // the controller's products like GetProductByID.
        if (_initialized && _storeController != null && _nameDictionary.TryGetValue(productName, out productID))
		{
			return GetProductByID(productID);
		}
         return null;

    }

    public Product GetProductByID(string productId)
    {
        if (_initialized && _storeController != null)
        {
            // Compares storeSpecificId, the same ID that purchases and receipts use, and returns
            // the first match.
            foreach (Product product in _storeController.products.all)
            {
                if (product.definition.storeSpecificId == productId)
                {
                    return product;
                }
            }
        }

        return null;
    }

    // Store listener specific -----------------------------------------

    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Builds one log line per product the store returned and logs only when there was at least
        // one.
        string products = string.Empty;

        foreach (Product prod in controller.products.all)
        {
            products += string.Format("Received product: {0}\n", prod.definition.storeSpecificId);
        }

        if (!string.IsNullOrEmpty(products))
        {
            SoltaVex.Services.Debugging.Debug.Log(products);
        }

        // From here on, lookups and purchases can reach the controller.
        _initialized = true;
        _storeController = controller;
        _extensionProvider = extensions;

        // The promo check starts only when init succeeds after at least one delayed retry, not on
        // a first-try success.
        if (_retryCount > 0)
        {
            SeasonService.instance.StartDelayedPromoCheck();
        }
    }



    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        // Only the first failure sends an error event; later failures just schedule another
        // 30-second retry.
        if (_retryCount <= 0)
        {
            var initFailErrorEvent = new SoltaVex.Services.Mentor.ErrorEvent("StoreService.OnInitializeFailed",
                                                "StoreService", error.ToString());
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(initFailErrorEvent);
            OnAllTransactionsComplete();
        }

        StartCoroutine(DelayedRetryInitialize());
    }

    private void RetryInitialization()
    {
        if (_retryCount <= 0)
        {
            var initFailErrorEvent = new SoltaVex.Services.Mentor.ErrorEvent("StoreService.OnInitializeFailed",
                                                "StoreService", "No connection at start");
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(initFailErrorEvent);
            OnAllTransactionsComplete();
        }

        StartCoroutine(DelayedRetryInitialize());
    }

    void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        
        // A user cancel is passed on without an error event; every other reason is logged, sent to
        // Mentor and passed on with its name as the message.
        if (reason == PurchaseFailureReason.UserCancelled)
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(product, USER_CANCELLED_ERROR, PurchaseFailureReason.UserCancelled);
            }
        }
        else
        {
            SoltaVex.Services.Debugging.Debug.LogFormat("Purchase failed: {0}", reason);
            var purchaseErrorEvent = new SoltaVex.Services.Mentor.ErrorEvent("StoreService.OnProductPruchased",
                                                "StoreService", reason.ToString());
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(purchaseErrorEvent);

            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(product, reason.ToString(), reason);
            }
        }
        // Runs after either branch so that a new purchase can start.
        OnAllTransactionsComplete();
                                           
    }

    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs args)
    {
        // Returning Pending keeps the transaction unconfirmed until VerifyReceipt calls
        // ConfirmPendingPurchase; OnAllTransactionsComplete runs afterwards whether or not the
        // receipt was valid.
        StartCoroutine(VerifyReceipt(args.purchasedProduct, OnAllTransactionsComplete));

        return PurchaseProcessingResult.Pending;
    }

    private IEnumerator VerifyReceipt(Product purchasedProduct, Action onFinished)
    {
        // ProcessPurchase can arrive before these managers are ready, and verification needs both.
        yield return new WaitUntil(() => DataManager.instance.isInitialized);
        yield return new WaitUntil(() => ScreenManager.instance != null && ScreenManager.instance.isInitialized);

        // Both flags are written by the backend callbacks; validReceipt stays false on error or
        // when the response has no "verified" key.
        bool validReceipt = false;
        bool hasValidatedReceipt = false;

        string payload = GetPurchasePayload(purchasedProduct);

        SoltaVex.Services.Debugging.Debug.LogFormat("Verifying receipt {0} with payload {1}",
            purchasedProduct.definition.storeSpecificId, payload);

        BackendServiceCallManager.instance.VerifyReceipt(PlayerIDHelper.GetPlayerID(), purchasedProduct.transactionID, purchasedProduct.definition.storeSpecificId,
            purchasedProduct.receipt, payload,
            (data) =>
        {
            hasValidatedReceipt = true;
            if (data.Keys.Contains("verified")) {
                // The cast assumes the backend returns a boolean for "verified".
                validReceipt = (bool)data["verified"];
            }
        },
            (error) =>
        {
            SoltaVex.Services.Debugging.Debug.LogError(error.errorDescription);
            hasValidatedReceipt = true;
        });

        // Polls once per frame until either callback fires, with no timeout.
        while (!hasValidatedReceipt)
        {
            yield return null;
        }

        SoltaVex.Services.Debugging.Debug.LogFormat("Receipt verification complete, valid: {0}", validReceipt);

        if (validReceipt)
        {
            // Empty when this transaction was not started through PurchaseProductByID in this
            // session, or its ID was cleared, so the Facebook event is skipped.
            if (!string.IsNullOrEmpty(_pendingPurchaseProductID))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    {"productID", _pendingPurchaseProductID}
                };

                // localizedPrice is a decimal and is cast to float for FB.LogPurchase.
                FB.LogPurchase((float)purchasedProduct.metadata.localizedPrice, purchasedProduct.metadata.isoCurrencyCode, parameters);
            }

            // passed validation
            _storeController.ConfirmPendingPurchase(purchasedProduct);

            if (onPurchaseComplete != null)
            {
     
                onPurchaseComplete(purchasedProduct);
            }
        }
        else
        {
            if (onPurchaseFailed != null)
            {

                // A failed or inconclusive check is reported as SignatureInvalid, and the
                // transaction is left pending instead of confirmed.
                onPurchaseFailed(purchasedProduct, VERIFY_RECEIPT_ERROR, PurchaseFailureReason.SignatureInvalid);
            }
        }

        if (onFinished != null)
        {

            // In practice this is OnAllTransactionsComplete, passed in by ProcessPurchase.
            onFinished();
        }
        yield break;
    }

    private string GetPurchasePayload(Product purchasedProduct)
    {
        SoltaVex.ThirdParty.LitJson.JsonData payload = new SoltaVex.ThirdParty.LitJson.JsonData();
        payload["currencyCode"] = purchasedProduct.metadata.isoCurrencyCode;
        // Goes from decimal to float to double, so the price keeps float precision: 0.99 becomes
        // about 0.9900000095.
        payload["price"] = (double)(float)purchasedProduct.metadata.localizedPrice;
        // Cast to long because the JSON writer takes long rather than int; the value comes from
        // the most recent purchase request.
        payload["itemAmount"] = (long)_pendingPurchaseAmount;
        payload["itemName"] = purchasedProduct.metadata.localizedTitle;

        return payload.ToJson();
    }

    private void OnAllTransactionsComplete()
    {
        // Can be null if the flow ends before the dialog's async load callback ran.
        if (_activityDialog != null)
        {
            _activityDialog.Close();
        }

        _activityDialog = null;
        _pendingPurchaseProductID = null;
        _purchasing = false;
    }

    /// <summary>
    /// Builds a Mentor PurchaseEvent from the product's metadata, passing a literal 1, the caller's
    /// itemAmount and two empty strings along with the product fields.
    /// </summary>
    private void SendPurchaseEvent(Product product, int itemAmount)
    {
        string isoCurrencyCode = product.metadata.isoCurrencyCode;
        float localizedPrice = (float)product.metadata.localizedPrice;
        string transId = product.transactionID;
        string productId = product.definition.storeSpecificId;
        string productName = product.metadata.localizedTitle;

        SoltaVex.Services.Mentor.PurchaseEvent purchaseEvent = new
                            SoltaVex.Services.Mentor.PurchaseEvent(isoCurrencyCode, localizedPrice, transId, string.Empty, string.Empty,
                                                                        productId, 1, itemAmount, productName);
        SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(purchaseEvent);
    }
}
