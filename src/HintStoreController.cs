/*
 * Lists store products as tappable rows, starts an IAP purchase for the tapped row and reports the
 * result. Start, each OnWillShow and each IAP initialisation rebuild the rows from
 * StoreProductsManager. A tap records the product id in buyingProductId and the row in
 * _productRowBeingPurchased. The buyingProduct lookup and SetPurchasingMode use that id to swap
 * the row's labels and block touches, and OnPurchaseResult clears both. Open is static and reads
 * the viewController field that Awake sets, so an instance must have awoken before Open is called.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Fenlera;
using Syreza;
using DG.Tweening;
using TorroVel;
using UnityEngine.Purchasing;

public class HintStoreController : MonoBehaviour
{
    [SerializeField] RectTransform contentView;
    [SerializeField] RectTransform productsParent;
    [SerializeField] StoreProductController productRowPrefab;
    [SerializeField] GameObject touchDisabler;
    [SerializeField] Text buyText;
    [SerializeField] Text buyingText;
    [SerializeField] GameObject loader;
    [SerializeField] GameObject mainMenuSaleBadge;

    public static ViewController viewController;

    /// <summary>
    /// Layout constants in UI units: content height is headerHeight + rows * rowHeight +
    /// bottompadding.
    /// </summary>
    const int headerHeight = 96;
    const int rowHeight = 120;
    const int bottompadding = 20;

    WB2IAPManager iAPManager;
    Syreza.Localization localisation;
    List<StoreProductController> productRows;
    List<StoreProduct> products;
    bool isPurchasing;
    string buyingProductId;

    /// <summary>
    /// Returns the first row whose commerce product name or foreignId equals buyingProductId, or
    /// null when the id is null or empty or no row matches.
    /// </summary>
    StoreProductController buyingProduct
    {
        get
        {
            if (!String.IsNullOrEmpty(buyingProductId))
            {
                foreach (StoreProductController productRow in productRows)
                {
                    if (buyingProductId.Equals(productRow.product.CommerceProduct.name)
                           || buyingProductId.Equals(productRow.product.CommerceProduct.foreignId))
                    {
                        return productRow;
                    }
                }
            }
            return null;
        }
    }
  
    /// <summary>
    /// Set only when a real IAP purchase starts; OnPurchaseResult ignores every result while it is
    /// null.
    /// </summary>
    StoreProductController _productRowBeingPurchased;

    void Awake()
    {
        productRows = new List<StoreProductController>();
        viewController = GetComponent<ViewController>();
    }
      
    /// <summary>
    /// Open can turn modal blur off for one showing; disabling the view puts it back to true for
    /// the next push.
    /// </summary>
    void OnDisable()
    {
        WBViewController wBViewController = viewController as WBViewController;
        wBViewController.modalBlur = true;
    }

    void Start()
    {
        // Sizes the content for four rows before the products are read: 96 + 4 * 120 + 20 = 596.
        int productsCount = 4;
        contentView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, headerHeight + productsCount * rowHeight + bottompadding);

        iAPManager = Singleton<MasterCommanderBase>.Instance.IAPManager;
        localisation = Singleton<MasterCommanderBase>.Instance.Localization;

        Singleton<MasterCommanderBase>.Instance.IAPManager.OnInitilizeSuccess += DisplayProducts;
        DisplayProducts();

        viewController.OnWillShow += OnWillShow;
        viewController.OnShown += OnShown;

        iAPManager.OnPurchaseResult += OnPurchaseResult;
    }

    void OnWillShow()
    {
        DisplayProducts();
    }

    void OnShown()
    {
        SetPurchasingMode(false);
    }

    /// <summary>
    /// Rebuilds every row from the current product list. A null list leaves the existing rows
    /// untouched. An empty list removes them but keeps the loader and the previous content height.
    /// With 3 products the height becomes 96 + 360 + 20 = 476.
    /// </summary>
    void DisplayProducts()
    {
        products = GetProducts();

        if (products == null)
        {
            return;
        }

        foreach (StoreProductController productRow in productRows)
        {
            productRow.gameObject.SetActive(false);
            // DestroyImmediate removes the old row at once, so it is no longer a child of
            // productsParent when the new rows are added below.
            DestroyImmediate(productRow.gameObject);
        }
        productRows.Clear();

        if (products.Count > 0)
        {
            loader.SetActive(false);
            int productsCount = 0;

            for (int i = 0; i < products.Count; i++)
            {
                AddProduct(products[i]);
                productsCount++;
            }

            contentView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, headerHeight + productsCount * rowHeight + bottompadding);
        }

        // The row that showed the purchasing state was destroyed above, so the rebuilt row
        // matching buyingProductId gets the mode reapplied.
        if (buyingProduct != null)
        {
            SetPurchasingMode(isPurchasing);
        }
    }

    List<StoreProduct> GetProducts()
    {
        return Singleton<MasterCommanderBase>.Instance.StoreProductsManager.GetStoreProducts();
    }

    void AddProduct(StoreProduct product)
    {
        CommerceProduct commerceProduct = product.CommerceProduct;
        StoreProductController productRow = Instantiate(productRowPrefab);
        productRow.transform.SetParent(productsParent, false);
        productRow.Init(product);
        // Only the first row added hides its divider.
        if (productRows.Count == 0)
        {
            productRow.divider.SetActive(false);
        }

        // trigger touch event
        EventTrigger trigger = productRow.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry {
            eventID = EventTriggerType.PointerUp
        };
        // The lambda captures this row and its commerce product, so each row's PointerUp buys its
        // own product.
        entry.callback.AddListener((eventData) => {
            PurchaseAction(commerceProduct, productRow);
        });
        trigger.triggers.Add(entry);

        productRows.Add(productRow);
    }

    public void PurchaseAction(CommerceProduct product, StoreProductController productRow)
    {
        // Set before branching, so the free-pack path also records the id that buyingProduct
        // matches against.
        buyingProductId = Singleton<MasterCommanderBase>.Instance.IAPManager.GetCommerceProductIdAvailableInStore(product);

        // Free packs go through StoreIntroManager and never reach the IAP manager or purchasing
        // mode.
        if (productRow.product.introType == StoreIntroManager.IntroType.FreePack) {
            StoreIntroManager.PurchaseFreeProduct();
        }
        else if (iAPManager.IsInitialized() == true) {
            SetPurchasingMode(true);
            Singleton<IAPWaitingindicator>.Instance.SetVisible(true);
            IAPOverlayController.isWaitingForPurchase = true;
            // MonoBehaviour.Invoke calls the navigation manager's Pop method by name half a second
            // later.
            Singleton<NavigationManager>.Instance.Invoke("Pop", 0.5f);
            // Recorded before PurchaseProduct, so a result raised during that call already finds
            // the row.
            _productRowBeingPurchased = productRow;
            iAPManager.PurchaseProduct(product);
        }
        else {
            NotifyUserPurchaseFailed(PurchaseFailureReason.PurchasingUnavailable);
        }
    }

    /// <summary>
    /// Shows the matched row's buying label in place of its header text while purchasing, and shows
    /// touchDisabler to block other taps.
    /// </summary>
    void SetPurchasingMode(bool isPurchasing)
    {
        if (buyingProduct != null)
        {
            buyingProduct.headerText.gameObject.SetActive(!isPurchasing);
            buyingProduct.buyingLabel.gameObject.SetActive(isPurchasing);
        }
        touchDisabler.SetActive(isPurchasing);
    }

    public static void Open(bool withBlur = true)
    {
        // Carrier data or local network covers every NetworkReachability value except
        // NotReachable. Offline, the view is not pushed and only a localised toast appears.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
            || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            WBViewController wBViewController = viewController as WBViewController;
            wBViewController.modalBlur = withBlur;
            Singleton<NavigationManager>.Instance.Push(wBViewController);
            Debug.Log("Internet");
        }
        else
        {
            Debug.Log("No Internet");
            Singleton<Notifier>.Instance.Toast(Singleton<MasterCommanderBase>.Instance.Localization.GetString("no_network_message"));
        }
    }

    /// <summary>
    /// Handles every result the shared IAP manager raises, but acts only on one started from this
    /// store with a row recorded.
    /// </summary>
    void OnPurchaseResult(PurchaseResult purchaseResult)
    {
        // hide purchasing text
        if (_productRowBeingPurchased == null) {
            return;
        }
        // Runs before buyingProductId is cleared, so buyingProduct can still find the row and
        // restore its labels.
        SetPurchasingMode(false);
        Singleton<IAPWaitingindicator>.Instance.SetVisible(false);

        if (purchaseResult.Success) {
            IAPOverlayController.ShowWithAmountDelayed((int)purchaseResult.ProductAmount, 0.25f);

            if (_productRowBeingPurchased.product.introType == StoreIntroManager.IntroType.DiscountedPack) {
                StoreIntroManager.DidPurchaseDiscountedProduct();
            }
        }
        else {
            // A failure clears the overlay's waiting flag that PurchaseAction set, then maps the
            // reason to a toast.
            IAPOverlayController.isWaitingForPurchase = false;
            NotifyUserPurchaseFailed(purchaseResult.FailureReason);
        }

        buyingProductId = null;
        _productRowBeingPurchased = null;
    }

    /// <summary>
    /// A null reason is only logged. UserCancelled shows nothing, each other listed reason shows a
    /// fixed English toast, and reasons not in the switch show none.
    /// </summary>
    void NotifyUserPurchaseFailed(PurchaseFailureReason? reason)
    {
        if (reason.HasValue == false) {
            Debug.LogError("IAP Trying to notify user but failurereson was null.");
            return;
        }

        if (reason.HasValue) {
            //https://docs.unity3d.com/ScriptReference/Purchasing.PurchaseFailureReason.html
            switch(reason.Value) {
                case PurchaseFailureReason.UserCancelled:
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    Singleton<Notifier>.Instance.Toast("Product unavailable");
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    Singleton<Notifier>.Instance.Toast("Payment declined");
                    break;
                case PurchaseFailureReason.PurchasingUnavailable:
                    Singleton<Notifier>.Instance.Toast("Purchasing unavailable");
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    Singleton<Notifier>.Instance.Toast("Validation failed");
                    break;
                case PurchaseFailureReason.ExistingPurchasePending:
                    Singleton<Notifier>.Instance.Toast("Already purchasing");
                    break;
                case PurchaseFailureReason.Unknown:
                    Singleton<Notifier>.Instance.Toast("Something went wrong");
                    break;
           }
        }
    }
}
