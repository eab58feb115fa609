/*
 * Wraps Unity IAP for a store of consumable products whose catalogue comes from subclasses. Start
 * asks the subclass to fetch products. Once they arrive, each is registered under its name and, if
 * set, its foreignId, and UnityPurchasing is initialized with this object as listener.
 * PurchaseProduct starts a purchase, and ProcessPurchase keeps it pending while the receipt is
 * checked on the device and then by the subclass's server check. The server's answer either
 * confirms the purchase or raises a retry count kept in PlayerPrefs per transaction id. Outcomes
 * reach callers through the public Action fields, chiefly OnPurchaseResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Fenlera {
    public abstract class IAPManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Raised once OnInitialized has stored the controller and extensions; PurchaseProduct can
        /// be used from then on.
        /// </summary>
        public Action OnInitilizeSuccess;
        /// <summary>
        /// Raised with NoProductsAvailable when the fetched catalogue is null or empty, and with
        /// Unity's reason when store initialization fails.
        /// </summary>
        public Action<InitializationFailureReason> OnInitilizeFailed;
        /// <summary>
        /// Receives purchase outcomes. PurchaseProduct, OnPurchaseFailed and the server callback
        /// invoke it without a null test, so it must be assigned before purchasing; ValidateReceipt
        /// defers its work while it is null.
        /// </summary>
        public Action<PurchaseResult> OnPurchaseResult;
        /// <summary>
        /// Gets the exception thrown by local receipt validation; server validation still runs
        /// afterwards.
        /// </summary>
        public Action<Exception> OnLocalReceiptValidationFailed;

        /// <summary>
        /// Set only in OnInitialized. Lookups such as IsProductAvailableInStore dereference it, so
        /// they need initialization first.
        /// </summary>
        protected IStoreController StoreController;
        protected IExtensionProvider StoreExtensionProvider;

        /// <summary>
        /// Seconds ReattemptReceiptValidation waits before running ProcessPurchase again while no
        /// OnPurchaseResult listener is set.
        /// </summary>
        private const float ReceiptValidationRetryTime = 20f;
        /// <summary>
        /// ProcessPurchase validates while a transaction's stored failure count is below this; at 3
        /// it completes the purchase and clears the count.
        /// </summary>
        private const int ReceiptValidationMaxRetries = 3;

        /// <summary>
        /// Must invoke the callback once products are ready; Start passes
        /// OnReceivedCommerceProducts.
        /// </summary>
        protected abstract void FetchCommerceProducts(Action onRecievedCommerceProducts);
        protected abstract IList<TorroVel.CommerceProduct> GetAllCommerceProducts();
        /// <summary>
        /// Receives the base64 string from GetVerificationString, the store transaction id, the
        /// price in hundredths of the local currency and its ISO code. The callback's bool chooses
        /// between ConfirmPendingPurchase and a retry count increment.
        /// </summary>
        protected abstract void ServerVerifyPurchase(TorroVel.CommerceProduct product, string receipt, string receiptTransactionId, int price, string currency, Action<bool> onServerVerificationSuccess);
        protected abstract bool IsAmazon();

        void Start()
        {
            FetchCommerceProducts(OnReceivedCommerceProducts);
        }

        /// <summary>
        /// Runs after the fetch. Initialization is skipped when a controller already exists, so a
        /// second fetch does not initialize again.
        /// </summary>
        protected virtual void OnReceivedCommerceProducts()
        {
            IList<TorroVel.CommerceProduct> commerceProducts = GetAllCommerceProducts();
            if (commerceProducts == null || commerceProducts.Count == 0)
            {
                LogError("No CommerceProducts. Will not initilize IAP.");
                // Goes through the listener's failure method, so the same log and
                // OnInitilizeFailed event fire as for store-side failures.
                OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            if (StoreController == null)
            {
                InitializePurchasing();
            }
        }

        public virtual void InitializePurchasing()
        {
            Log("Initializing...");
            if (IsInitialized())
            {
                LogWarning("Already initialized.");
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Registering both ids lets either one match later in WithID and GetCommerceProduct;
            // every product is added as Consumable.
            IList<TorroVel.CommerceProduct> commerceProducts = GetAllCommerceProducts();
            foreach (var commerceProduct in commerceProducts)
            {
                if (!string.IsNullOrEmpty(commerceProduct.foreignId))
                {
                    builder.AddProduct(commerceProduct.foreignId, ProductType.Consumable);
                }
                builder.AddProduct(commerceProduct.name, ProductType.Consumable);
            }
            // Asynchronous: Unity later calls OnInitialized or OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
        }

        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Log("Initialized successfully!");
            StoreController = controller;
            StoreExtensionProvider = extensions;
            if (OnInitilizeSuccess != null)
            {
                OnInitilizeSuccess();
            }
        }

        public virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            LogError(string.Format("Failed to initialize. Reason: {0}", error));
            if (OnInitilizeFailed != null)
            {
                OnInitilizeFailed(error);
            }
        }

        public virtual bool IsInitialized()
        {
            return (StoreController != null) && (StoreExtensionProvider != null);
        }

        /// <summary>
        /// The store id comes from GetCommerceProductIdAvailableInStore, which prefers name over
        /// foreignId. Early failures go to OnPurchaseResult; otherwise the outcome arrives later in
        /// ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public virtual void PurchaseProduct(TorroVel.CommerceProduct commerceProduct)
        {
            if (!IsInitialized())
            {
                LogError("PurchaseProduct failed. IAP is not initialized.");
                OnPurchaseResult(PurchaseResult.PurchasingUnavailable());
                return;
            }

            string storeSpecificId = GetCommerceProductIdAvailableInStore(commerceProduct);
            Product product = StoreController.products.WithID(storeSpecificId);
            if (product == null || !product.availableToPurchase)
            {
                LogError(string.Format("PurchaseProduct failed. Product {0} is null or not available for purchase.", storeSpecificId));
                OnPurchaseResult(PurchaseResult.ProductUnavailable(commerceProduct));
                return;
            }

            Log(string.Format("Initiating purchase for {0}", storeSpecificId));
            StoreController.InitiatePurchase(product);
        }

        /// <summary>
        /// Returning Pending leaves the transaction open until ServerReceiptValidation confirms it.
        /// For example, after three server rejections the PlayerPrefs count is 3, so the next call
        /// for that transaction id skips validation, clears the count and completes the purchase
        /// without raising a success result.
        /// </summary>
        public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Log(string.Format("PURCHASE PROCESSING: {0}", e.purchasedProduct.definition.id));

            int receiptRetryCount = GetRetryCount(e.purchasedProduct);
            if (receiptRetryCount < ReceiptValidationMaxRetries)
            {
                ValidateReceipt(e);
                return PurchaseProcessingResult.Pending;
            }

            ClearRetryCount(e.purchasedProduct);
            return PurchaseProcessingResult.Complete;
        }

        private void ValidateReceipt(PurchaseEventArgs e)
        {
            // With no listener yet, validation is postponed through a coroutine that calls
            // ProcessPurchase again after 20 seconds; this path leaves the retry count unchanged.
            if (OnPurchaseResult == null)
            {
                StartCoroutine(ReattemptReceiptValidation(e));
                return;
            }

            try
            {
                // IsWebGL returns false, so only IsAmazon decides whether local validation is
                // skipped.
                if (!IsAmazon() && !IsWebGL()) // iOS/Android receipt processing. Crashes on Amazon and web.
                {
                    LocalReceiptValidation(e);
                }
            }
            catch (Exception exception)
            {
                LogError("IAPSecurityException! Invalid local receipt. Will still attempt server validation");
                if (OnLocalReceiptValidationFailed != null)
                {
                    OnLocalReceiptValidationFailed(exception);
                }
            }

            // Runs whether local validation passed, threw or was skipped.
            ServerReceiptValidation(e.purchasedProduct);
        }

        private void LocalReceiptValidation(PurchaseEventArgs e)
        {
            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
            // Validate throws for a receipt it rejects, and ValidateReceipt catches that; a normal
            // return counts as passing.
            IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
        }

        /// <summary>
        /// Maps the store product back to its catalogue entry; the result carries the store's
        /// failure reason.
        /// </summary>
        public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            LogError(string.Format("OnPurchaseFailed: FAIL. Product: {0}, PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            OnPurchaseResult(new PurchaseResult(false, GetCommerceProduct(product), failureReason));
        }

        protected virtual void ServerReceiptValidation(Product product)
        {
            Log("TransactionId: " + product.transactionID);

            // The receipt is parsed before the server call, so a receipt GetVerificationString
            // cannot parse throws here and no OnPurchaseResult is raised.
            string verificationString = GetVerificationString(product.receipt);

            var commerceProduct = GetCommerceProduct(product);

            // The price sent is GetPriceCents of the current store metadata, not a value read from
            // the receipt.
            ServerVerifyPurchase(commerceProduct, verificationString, product.transactionID, GetPriceCents(commerceProduct),
                product.metadata.isoCurrencyCode,
                success => 
            {
                if (success)
                {
                    Log("Purchase verified by server.");
                    // Confirming completes the transaction that ProcessPurchase left pending. On
                    // rejection it stays pending and its count rises toward
                    // ReceiptValidationMaxRetries.
                    StoreController.ConfirmPendingPurchase(product);
                    OnPurchaseResult(new PurchaseResult(true, commerceProduct));
                }
                else
                {
                    LogError("Purchase failed server verification.");
                    IncrementRetryCount(product);
                    OnPurchaseResult(PurchaseResult.InvalidReceipt(commerceProduct));
                }
            });
        }

        /// <summary>
        /// Counts live in PlayerPrefs under the bare transaction id, so they persist across
        /// sessions until ClearRetryCount deletes the key.
        /// </summary>
        private void IncrementRetryCount(Product product)
        {
            int receiptRetryCount = GetRetryCount(product) + 1;
            PlayerPrefs.SetInt(product.transactionID, receiptRetryCount);
        }

        private int GetRetryCount(Product product)
        {
            // A missing key reads as 0, so a new transaction starts with no failures.
            return PlayerPrefs.GetInt(product.transactionID, 0);
        }

        private void ClearRetryCount(Product product)
        {
            PlayerPrefs.DeleteKey(product.transactionID);
        }

        /// <summary>
        /// Expects Unity's receipt JSON whose Payload string is itself JSON with json and signature
        /// fields; JObject.Parse throws if either layer is not JSON. The two values are wrapped
        /// again under new key names, serialized and base64-encoded from UTF-8 bytes.
        /// </summary>
        protected virtual string GetVerificationString(string receipt)
        {
            JObject receiptAsJson = JObject.Parse(receipt);

            string store = (string)receiptAsJson["Store"];
            string payload = (string)receiptAsJson["Payload"];

            JObject payloadAsJson = JObject.Parse(payload);
            string json = (string)payloadAsJson["json"];
            string signature = (string)payloadAsJson["signature"];

            JObject obj = new JObject();
            obj["SKPaymentTransactionReceiptSignedData"] = json;
            obj["SKPaymentTransactionReceiptSignature"] = signature;

            byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(obj.ToString());
            var verificationString = Convert.ToBase64String(bytesToEncode);
            return verificationString;
        }

        /// <summary>
        /// Works only on iPhone and macOS players and logs a warning elsewhere. Restored
        /// transactions arrive through ProcessPurchase; the callback here only logs its bool
        /// result.
        /// </summary>
        public virtual void RestorePurchases()
        {
            if (!IsInitialized())
            {
                LogError("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Log("RestorePurchases started ...");
                var apple = StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) => {
                    Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                LogWarning("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// The int cast truncates localizedPrice times 100: 0.99 gives 99 and 4.995 gives 499.
        /// Returns 0 when the product is not purchasable in the store.
        /// </summary>
        public virtual int GetPriceCents(TorroVel.CommerceProduct commerceProduct)
        {
            Product product = GetProduct(commerceProduct);
            if (product != null)
            {
                return (int)(product.metadata.localizedPrice * 100);
            }

            return 0;
        }

        public virtual string GetPriceString(TorroVel.CommerceProduct commerceProduct)
        {
            Product product = GetProduct(commerceProduct);
            // Shows na when the product is not purchasable in the store.
            return (product != null) ? product.metadata.localizedPriceString : "na";
        }

        public List<TorroVel.CommerceProduct> GetCommerceProductsAvailableInStore()
        {
            IList<TorroVel.CommerceProduct> commerceProducts = GetAllCommerceProducts();
            // Keeps catalogue entries that are purchasable under either id; requires
            // initialization.
            return commerceProducts.Where(commerceProduct => IsProductAvailableInStore(commerceProduct.name) || IsProductAvailableInStore(commerceProduct.foreignId)).ToList();
        }

        protected TorroVel.CommerceProduct GetCommerceProduct(Product product)
        {
            // Returns the first catalogue entry whose name or foreignId equals the store product
            // id, or null.
            return GetAllCommerceProducts().FirstOrDefault(commerceProduct => commerceProduct.name == product.definition.id || commerceProduct.foreignId == product.definition.id);
        }

        public TorroVel.CommerceProduct GetCommerceProduct(string id)
        {
            return GetAllCommerceProducts().FirstOrDefault(commerceProduct => commerceProduct.name == id || commerceProduct.foreignId == id);
        }

        /// <summary>
        /// Returns null when neither id is purchasable, instead of querying the store with a null
        /// id.
        /// </summary>
        protected virtual Product GetProduct(TorroVel.CommerceProduct commerceProduct)
        {
            string sku = GetCommerceProductIdAvailableInStore(commerceProduct);
            if (sku == null)
            {
                return null;
            }

            Product product = StoreController.products.WithID(sku);
            return product;
        }

        public virtual bool IsProductAvailableInStore(string id)
        {
            // Empty ids, such as an unset foreignId, count as unavailable without querying the
            // store.
            if (String.IsNullOrEmpty(id))
            {
                return false;
            }

            Product product = StoreController.products.WithID(id);
            return (product != null && product.availableToPurchase);
        }

        public virtual bool IsCommerceProductAvailableInStore(TorroVel.CommerceProduct commerceProduct)
        {
            return IsProductAvailableInStore(commerceProduct.name) || IsProductAvailableInStore(commerceProduct.foreignId);
        }

        // Get available id, either the store-specific foreignId or cross-platform name-id 
        public virtual string GetCommerceProductIdAvailableInStore(TorroVel.CommerceProduct commerceProduct)
        {
            // Name is checked first, so a product purchasable under both ids resolves to its name.
            if (IsProductAvailableInStore(commerceProduct.name))
            {
                return commerceProduct.name;
            }
            else if (IsProductAvailableInStore(commerceProduct.foreignId))
            {
                return commerceProduct.foreignId;
            }

            return null;
        }

        public virtual int GetWalletAmountForCommerceProduct(TorroVel.CommerceProduct commerceProduct)
        {
            // Returns 0 and logs when the product or its wallet amount is missing.
            if (commerceProduct == null)
            {
                LogError("Failed to get wallet amount for commerce product, product is null.");
                return 0;
            }

            if (commerceProduct.walletAmount == null)
            {
                LogWarning("Failed to get wallet amount for commerce product, walletAmount is null.");
                return 0;
            }

            // The cast narrows the amount to int.
            return (int)commerceProduct.walletAmount.amount;
        }

        /// <summary>
        /// Enters ProcessPurchase again, which rechecks the retry count and schedules another wait
        /// if a listener is still absent. Its return value is discarded, so the purchase stays
        /// pending.
        /// </summary>
        private IEnumerator ReattemptReceiptValidation(PurchaseEventArgs purchaseEventArgs)
        {
            Log(String.Format("PurchaseProcessing occurred too quickly. Retrying in {0}s", ReceiptValidationRetryTime));
            yield return new WaitForSeconds(ReceiptValidationRetryTime);
            ProcessPurchase(purchaseEventArgs);
            yield break;
        }

        private bool IsWebGL()
        {
            return false;
        }

        /// <summary>
        /// All three log helpers prefix messages with [IAPManager].
        /// </summary>
        private void Log(string message)
        {
            UnityEngine.Debug.Log(String.Format("[IAPManager] {0}", message));
        }

        private void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning(String.Format("[IAPManager] {0}", message));
        }

        private void LogError(string message)
        {
            UnityEngine.Debug.LogError(String.Format("[IAPManager] {0}", message));
        }
    }

    /// <summary>
    /// Immutable outcome passed to OnPurchaseResult; each factory sets Success false with a
    /// matching failure reason.
    /// </summary>
    public class PurchaseResult
    {
        private readonly bool _success;
        private readonly TorroVel.CommerceProduct _commerceProduct;
        private readonly PurchaseFailureReason? _failureReason;
        private readonly bool _isAsynchronous;

        public PurchaseResult(bool success, TorroVel.CommerceProduct commerceProduct, PurchaseFailureReason? failureReason = null, bool isAsynchronous = false)
        {
            _success = success;
            _commerceProduct = commerceProduct;
            _failureReason = failureReason;
            _isAsynchronous = isAsynchronous;
        }

        public bool Success
        {
            get { return _success; }
        }

        /// <summary>
        /// False for PurchasingUnavailable, whose product is null. ProductAmount and Sku
        /// dereference the product and its wallet amount, so this should be checked first.
        /// </summary>
        public bool HasProduct
        {
            get { return !(_commerceProduct == null); }
        }

        public long ProductAmount
        {
            get { return _commerceProduct.walletAmount.amount; }
        }

        public PurchaseFailureReason? FailureReason
        {
            get { return _failureReason; }
        }

        public bool IsAsynchronous
        {
            get { return _isAsynchronous; }
        }

        public string Sku
        {
            get { return _commerceProduct.name; }
        }

        public static PurchaseResult PurchasingUnavailable()
        {
            // No product is attached because the store is not ready.
            return new PurchaseResult(false, null, PurchaseFailureReason.PurchasingUnavailable, false);
        }

        public static PurchaseResult ProductUnavailable(TorroVel.CommerceProduct commerceProduct)
        {
            return new PurchaseResult(false, commerceProduct, PurchaseFailureReason.ProductUnavailable, false);
        }

        public static PurchaseResult InvalidReceipt(TorroVel.CommerceProduct commerceProduct)
        {
            // A server rejection is reported under Unity's SignatureInvalid reason.
            return new PurchaseResult(false, commerceProduct, PurchaseFailureReason.SignatureInvalid, false);
        }
    }
}
