using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using TorroVel;
using Newtonsoft.Json.Linq;
using System.Text;


/// <summary>
/// Note this code requires a physical device and therefore cannot be run in the Editor.
/// 
/// Online docs:
/// https://docs.unity3d.com/Manual/UnityIAP.html
/// 
/// Prerequisites:
/// Setup the CommerceProducts on the Velrono backend and make the appropriate server API calls.
/// 
/// Task components need to implement:
/// 1) FetchCommerceProducts
/// 2) ServerVerifyPurchase
/// </summary>
public abstract class IAPManager : MonoBehaviour, IStoreListener
{
    public Action OnInitilizeSuccess;

    public Action<InitializationFailureReason> OnInitilizeFailed;

    protected Action<bool, string, PurchaseFailureReason?> OnPurchaseResult;
   
    /// <summary>
    /// Static, so the controller is shared by every IAPManager instance and survives a new instance
    /// being created.
    /// </summary>
    protected static IStoreController m_StoreController;          // The Unity Purchasing system.
    protected static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    #region Fetch and Server Verfication Methods

    protected abstract void FetchCommerceProducts(Action OnRecievedCommerceProducts);

    protected abstract void ServerVerifyPurchase(CommerceProduct product, string receipt, string receiptTransactionId, int price, string currency, Action<bool> OnServerVerificationSuccess);
   
    protected abstract bool IsAmazon();

    #endregion

    #region Initilization, Purchasing

    private void Start()
    {
        FetchCommerceProducts(OnReceivedCommerceProducts);
    }

    /// <summary>
    /// Should be called after FetchCommerceProducts is called
    /// </summary>
    protected virtual void OnReceivedCommerceProducts()
    {
        var products = GetAllCommerceProducts();

        if (products == null || products.Count == 0)
        {
            Debug.LogError("IAPManager: No CommerceProducts. Will not initilize IAP.");
            return;
        }

        // If another instance has already initialized Unity IAP, this one reuses the shared
        // controller instead of initializing again.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Initialize Unity's IAP Provider
    /// </summary>
    public virtual void InitializePurchasing()
    {
        Debug.Log("IAPManager: ...");

        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            Debug.LogWarning("IAPManager: Already initialized.");
            return;
        }

        // Create a builder, first passing in a suitable Purchasing module
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Fetch the IAP products
        var products = GetAllCommerceProducts();

        // Each product is registered under its foreignId (when set) and under its name, both as
        // consumables. The store may therefore know it by either ID, and the lookups below check
        // both.
        foreach (CommerceProduct product in products)
        {
            if (!string.IsNullOrEmpty(product.foreignId))
            {
                builder.AddProduct(product.foreignId, ProductType.Consumable);
            }

            // The name is always registered, even when a foreignId was added above.
            builder.AddProduct(product.name, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAPManager: Initialized!");
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        OnInitilizeSuccess?.Invoke();
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    /// </summary>
    public virtual void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("IAPManager: Failed to initialize. Reason:" + error);

        OnInitilizeFailed?.Invoke(error);
    }

    /// <summary>
    /// Check if IAP is initialized
    /// </summary>
    public virtual bool IsInitialized()
    {
        return (m_StoreController != null && m_StoreExtensionProvider != null);
    }

    /// <summary>
    /// Purchase a commerce product from IAP store
    /// </summary>
    public virtual void PurchaseProduct(CommerceProduct commerceProduct, Action<bool, string, PurchaseFailureReason?> OnPurchaseResult)
    {
        if (!IsInitialized())
        {
            Debug.LogError("IAPManager: PurchaseProduct failed. IAP is not initialized.");
            // This path uses the callback parameter directly, because the field has not been
            // assigned yet. The product id is reported as null.
            OnPurchaseResult(false, null, PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

        // Only one callback is held at a time. A second purchase started before the first finishes
        // replaces it, and later results from ProcessPurchase or OnPurchaseFailed go to the newer
        // callback.
        this.OnPurchaseResult = OnPurchaseResult;

        // Get product from the IAP store
        var storeId = GetCommerceProductIdAvailableInStore(commerceProduct);
        // storeId is null when neither the name nor the foreignId is purchasable, and that case
        // falls through to ProductUnavailable below.
        var product = m_StoreController.products.WithID(storeId);

        // If known to the store and available for purchase ...
        if (product != null && product.availableToPurchase)
        {
            Debug.Log("IAPManager: Initiating purchase for " + storeId);
            m_StoreController.InitiatePurchase(product);
        }
        else
        {
            Debug.LogError("IAPManager: PurchaseProduct failed. Product " + storeId + " is null or not available for purchase.");
            OnPurchaseResult(false, storeId, PurchaseFailureReason.ProductUnavailable);
        }
    }

    /// <summary>
    /// Process purchase result
    /// </summary>
    public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Validate throws IAPSecurityException for a receipt that fails the local signature check.
        // In that case neither the Amazon branch nor server verification runs.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

        try
        {
            var result = validator.Validate(e.purchasedProduct.receipt);

            // On Amazon the local validation is treated as final and success is reported at once
            // with the storeSpecificId, without a server round trip.
            if (IsAmazon())
            {
                OnPurchaseResult(true, e.purchasedProduct.definition.storeSpecificId, null);
            }
            else
            {
                StartServerVerification(e.purchasedProduct);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.LogError("IAPManager: (IAPSecurityException) Invalid receipt. Will NOT attempt to verify on server.");
        }

        // Complete tells Unity IAP the transaction is finished, so it is not delivered to
        // ProcessPurchase again. This is returned even when server verification is still pending
        // or the receipt was rejected.
        return PurchaseProcessingResult.Complete;
    }

    public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogError("IAPManager: OnPurchaseFailed: FAIL. Product: " 
            + product.definition.storeSpecificId + ", PurchaseFailureReason: " + failureReason);

        OnPurchaseResult(false, product.definition.storeSpecificId, failureReason);
    }

    protected virtual void StartServerVerification(UnityEngine.Purchasing.Product product)
    {
        string receipt = GetVerificationString(product.receipt);

        var commerceProduct = GetCommerceProduct(product);

        // The price is recomputed from the store's localized metadata rather than taken from the
        // CommerceProduct. The callback reports definition.id, which may be either the name or the
        // foreignId under which the product was registered.
        ServerVerifyPurchase(commerceProduct, receipt, product.transactionID, GetPriceCents(commerceProduct),
            product.metadata.isoCurrencyCode, (bool success) =>
            {
                if (success)
                {
                    Debug.Log("IAPManager: Purchase verified by server.");
                }
                else
                {
                    Debug.LogError("IAPManager: Purchase failed server verification.");
                }

                OnPurchaseResult(success, product.definition.id, null);
            });
    }

    /// <summary>
    /// Expects the Unity IAP receipt layout: an outer JSON object whose "Payload" is itself a JSON
    /// string holding "json" and "signature". JObject.Parse throws on malformed input.
    /// </summary>
    protected virtual string GetVerificationString(string receipt)
    {
        // This will be sent up to Velrono server

        JObject outerJson = JObject.Parse(receipt);
        var store = (string)outerJson["Store"];

        // Get the payload part of receipt and extract signature
        var payload = (string)outerJson["Payload"];
        JObject payloadJson = JObject.Parse(payload);
        string json = (string)payloadJson["json"];
        string signature = (string)payloadJson["signature"];

        // Apple public verification key (in SKPaymentTransactionReceiptSignedData part of receipt) needs to be
        // hard coded on Velrono server to verify SKPaymentTransactionReceiptSignature.

        JObject verificationJson = new JObject();
        verificationJson["SKPaymentTransactionReceiptSignedData"] = json;
        verificationJson["SKPaymentTransactionReceiptSignature"] = signature;

        // Encode string into base64 to send it up as a field
        byte[] bytesToEncode = Encoding.UTF8.GetBytes(verificationJson.ToString());
        // The server receives the whole verification object as one base64 field, so the signed
        // data and signature travel unescaped inside it.
        string encodedText = Convert.ToBase64String(bytesToEncode);
        return encodedText;
    }

    #endregion

    #region Restore Purchase

    /// <summary>
    /// Restore purchases previously made by this customer.  
    /// Some platforms (Apple) automatically restore purchases, others (Google) don't. 
    /// This function is needed for ones where purchases aren't restored automatically.
    /// </summary>
    public virtual void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for initialization or retrying initialization.
            Debug.Log("IAPManager: RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("IAPManager: RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("IAPManager: RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.LogWarning("IAPManager: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    #endregion

    #region Get Commerce Product Pricing

    public virtual int GetPriceCents(CommerceProduct commerceProduct)
    {
        var product = GetProduct(commerceProduct);

        if (product != null)
        {
            // The float is scaled and then truncated toward zero. For example, a localizedPrice of
            // 2.50 yields 250.
            return (int)(((float)product.metadata.localizedPrice) * 100f);
        }

        return 0;
    }

    public virtual int GetLocalizedPrice(CommerceProduct commerceProduct)
    {
        var product = GetProduct(commerceProduct);

        if (product != null)
        {          
            // The fractional part is dropped, so 2.50 becomes 2.
            return (int)((float)product.metadata.localizedPrice);
        }

        return 0;
    }

    public virtual string GetPriceString(CommerceProduct commerceProduct)
    {
        var product = GetProduct(commerceProduct);

        if (product != null)
        {
            return product.metadata.localizedPriceString;
        }

        return "na";
    }

    public virtual string GetCurrencyString(CommerceProduct commerceProduct)
    {
        var product = GetProduct(commerceProduct);

        if (product != null)
        {
            return product.metadata.isoCurrencyCode;
        }

        return null;
    }

    #endregion

    #region Get Commerce Products

    /// <summary>
    /// Get all commerce products, currently in the system
    /// </summary>
    public virtual IList<CommerceProduct> GetAllCommerceProducts()
    {
        return Commerce.Products;
    }

    /// <summary>
    /// Get commerce products that are currently available on the device platform
    /// </summary>
    public List<CommerceProduct> GetCommerceProductsAvailableInStore()
    {
        var products = GetAllCommerceProducts();

        var productsOnStore = new List<CommerceProduct>();

        foreach (CommerceProduct product in products)
        {
            if (IsProductAvailableInStore(product.name) || IsProductAvailableInStore(product.foreignId))
            {
                productsOnStore.Add(product);
            }
        }

        return productsOnStore;
    }

    protected CommerceProduct GetCommerceProduct(Product product)
    {
        foreach (var cp in GetAllCommerceProducts())
        {
            // The first match on either the name or the foreignId wins.
            if (cp.name == product.definition.id || cp.foreignId == product.definition.id)
            {
                return cp;
            }
        }

        return null;
    }

    public CommerceProduct GetCommerceProduct(string id)
    {
        foreach (var cp in GetAllCommerceProducts())
        {
            if (cp.name == id || cp.foreignId == id)
            {
                return cp;
            }
        }

        return null;
    }

    protected virtual Product GetProduct(CommerceProduct commerceProduct)
    {
        var id = GetCommerceProductIdAvailableInStore(commerceProduct);
        if (id != null)
        {           
            var product = m_StoreController.products.WithID(id);
            return product;
        }

        return null;
    }

    /// <summary>
    /// Check if product with id is available in the store
    /// </summary>
    public virtual bool IsProductAvailableInStore(string id)
    {
        // An empty or null id counts as unavailable. This lets callers pass a missing foreignId
        // without checking it first.
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }

        // This reads m_StoreController directly, so it and every lookup built on it need
        // initialization to have completed.
        var product = m_StoreController.products.WithID(id);

        if (product != null)
        {
            if (product.availableToPurchase)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Check if commerce product is available in the store. The name and the foreign id are both checked.
    /// </summary>
    public virtual bool IsCommerceProductAvailableInStore(CommerceProduct commerceProduct)
    {
        if (IsProductAvailableInStore(commerceProduct.name) || IsProductAvailableInStore(commerceProduct.foreignId))
        {
            return true;
        }

        return false;
    }

    public virtual string GetCommerceProductIdAvailableInStore(CommerceProduct commerceProduct)
    {
        // The name is preferred over the foreignId when both are purchasable in the store.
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

    #endregion

    #region Get Wallet Amount

    public virtual int GetWAlletAmountForCommerceProduct(CommerceProduct commerceProduct)
    {
        if (commerceProduct == null)
        {
            Debug.LogError("IAPManager: Failed to get wallet amount for commerce product, product is null.");
            return 0;
        }

        if (commerceProduct.walletAmount == null)
        {
            Debug.LogWarning("IAPManager: Failed to get wallet amount for commerce product, walletAmount is null.");
            return 0;
        }

        // The amount is cast to int, which truncates any fractional wallet amount.
        return (int)commerceProduct.walletAmount.amount;
    }

    #endregion

    void DebugLogReceipt(IPurchaseReceipt[] validationResult)
    {
        foreach (IPurchaseReceipt receipt in validationResult)
        {
            Debug.Log(receipt.productID);
            Debug.Log(receipt.purchaseDate);
            Debug.Log(receipt.transactionID);

            GooglePlayReceipt google = receipt as GooglePlayReceipt;
            if (null != google)
            {
                Debug.Log(google.purchaseState);
                Debug.Log(google.purchaseToken);
            }

            AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
            if (null != apple)
            {
                Debug.Log(apple.originalTransactionIdentifier);
                Debug.Log(apple.cancellationDate);
                Debug.Log(apple.quantity);
            }
        }
    }
}
