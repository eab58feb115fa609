/*
 * Shows store products as a two-column grid of scaled-in tiles; free and discounted packs use
 * their own prefabs and push the grid down. SetupGrid derives cell size, spacing and padding from
 * the view's width and must run before AddProducts. AddProducts reads cellHeight and cellPadding
 * and adds the special-pack strip to the top padding. Show, hide and IAP-initialisation events
 * rebuild or animate the tiles, and a tile's OnRequestPurchase starts a purchase. The isPurchasing
 * flag set by SetPurchasingMode stops DisplayProducts from rebuilding tiles mid-purchase, and
 * OnPurchaseResult resets the mode and clears the recorded product.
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

public class HintStoreController2 : MonoBehaviour
{
    public GameObject itemPrefab;
    public GameObject freePackPrefab;
    public GameObject discPackPrefab;

    [SerializeField] GameObject loader;
    [SerializeField] GameObject touchDisabler;
    public GameObject adsInfo;
    public RectTransform itemsParent;
    [SerializeField] UnityEngine.UI.GridLayoutGroup grid;
    [SerializeField] SalesTextController SalesText;

    string buyingProductId;

    WB2IAPManager iAPManager;
    Syreza.Localization localisation;
    List<StoreProduct> products;
    List<Store2ProductController> productRows;

    public static ViewController viewController;

    /// <summary>
    /// Set by SetupGrid and read by AddProducts to size itemsParent.
    /// </summary>
    float cellHeight;
    float cellPadding;
    public static float purchaseWaitDuration = 2.0f;
    bool isPurchasing;
    Store2ProductController _productRowBeingPurchased;
    /// <summary>
    /// Height in UI units added above the grid for a free or discounted pack tile.
    /// </summary>
    int specialPackHeight = 300;

    void Awake()
    {
        productRows = new List<Store2ProductController>();
        viewController = GetComponent<ViewController>();
    }

    void Start()
    {
        // Grid measurements come first because AddProducts sizes the container from them.
        SetupGrid();

        iAPManager = Singleton<MasterCommanderBase>.Instance.IAPManager;
        localisation = Singleton<MasterCommanderBase>.Instance.Localization;

        Singleton<MasterCommanderBase>.Instance.IAPManager.OnInitilizeSuccess += DisplayProducts;

        products = Singleton<MasterCommanderBase>.Instance.StoreProductsManager.GetStoreProducts();

        AddProducts();

        viewController.OnWillShow += OnWillShow;
        viewController.OnShown += OnShown;
        viewController.OnWillHide += OnWillHide;

        iAPManager.OnPurchaseResult += OnPurchaseResult;
    }

    /// <summary>
    /// Returns the first tile whose commerce product name or foreignId equals buyingProductId, or
    /// null for an empty id or no match.
    /// </summary>
    Store2ProductController buyingProduct {
        get {
            if (!String.IsNullOrEmpty(buyingProductId)) {
                foreach (Store2ProductController productRow in productRows) {
                    if (buyingProductId.Equals(productRow.product.CommerceProduct.name) || buyingProductId.Equals(productRow.product.CommerceProduct.foreignId)) {
                        return productRow;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// For example, width = 1000 gives cellSize 440, cellHeight 497.2, and padding (int)(1000 * 0.12 *
    /// 0.332) = 39. That makes 39 + 440 + 39 + 440 = 958, so two columns fit.
    /// </summary>
    void SetupGrid()
    {
        float seperatorMultipler = 0.44f;

        float width = RectTransformExtensions.GetRealSizeForRectTransform((RectTransform)transform).x;

        float cellSize = width * seperatorMultipler;
        cellHeight = cellSize * 1.13f;
        grid.cellSize = new Vector2(cellSize, cellHeight);

        int padding = (int)(width * (1f - seperatorMultipler * 2) * 0.332f);

        // The top padding is the ads panel's height when ads show, and otherwise the same padding
        // as the sides.
        grid.padding = new RectOffset(padding, 0, GetAdsInfoHeight(padding), 0);
        grid.spacing = new Vector2(padding, padding);

        cellPadding = padding;
    }

    void OnWillShow()
    {
        SetupGrid();
        // IsShowingAds keeps the ads panel off. The rebuilt tiles stay at scale zero until
        // OnShown.
        adsInfo.CustomActivate(IsShowingAds(), 0.3f);
        AddProducts();
    }

    int GetAdsInfoHeight(int defaultHeight)
    {
        // Measures the real height of adsInfo only while ads are shown. Since IsShowingAds returns
        // false, this returns defaultHeight.
        return IsShowingAds() ? (int)((RectTransform)adsInfo.transform).GetRealSizeForRectTransform().y : defaultHeight;
    }

    bool IsShowingAds() { return false; }

    void OnShown()
    {
        // Tiles are added at scale zero, so this call is what makes them visible.
        ShowProducts();
        TryShowSalesTimeRemaining();
    }

    void OnWillHide()
    {
        adsInfo.CustomActivate(false);
        AnimateOutProducts();

        if (SalesText.gameObject.activeSelf) {
            SalesText.GetComponent<SalesTextAnimateInController>().AnimateOut();
        }
    }

    /// <summary>
    /// Each pair of tiles shares a delay of (index / 2) * 0.05 s, so a whole two-column row pops in
    /// together. Indices 0 and 1 start at 0 s, 2 and 3 at 0.05 s, and 4 and 5 at 0.1 s. Without
    /// animation, every tile is set straight to full scale.
    /// </summary>
    void ShowProducts(bool animated = true)
    {
        if (animated) {
            float i = 0;
            foreach (Store2ProductController productRow in productRows) {
                int row = (int)i;
                row /= 2;
                productRow.transform.DOScale(Vector3.one, 0.28f).SetEase(Ease.OutBack).SetDelay(row * 0.05f).easeOvershootOrAmplitude = 0.95f;
                i++;
            }
        }
        else {
            foreach (Store2ProductController productRow in productRows) {
                productRow.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Counts down from the last tile, so the delays run in reverse. With five tiles, indices 0 to
    /// 4 get rows 2, 1, 1, 0, 0: the last tiles shrink first and the first tile shrinks 0.1 s
    /// later.
    /// </summary>
    void AnimateOutProducts()
    {
        float i = productRows.Count - 1;
        foreach (Store2ProductController productRow in productRows) {
            int row = (int)i;
            row /= 2;
            Debug.Log(" + + + + " + row);
            productRow.transform.DOScale(Vector3.zero, 0.28f).SetEase(Ease.InBack).SetDelay(row * 0.05f).easeOvershootOrAmplitude = 0.95f;
            i--;
        }
    }

    /// <summary>
    /// Rebuilds every tile from the current product list. A null or empty list leaves no tiles but
    /// still sizes itemsParent for two grid rows.
    /// </summary>
    void AddProducts()
    {
        products = Singleton<MasterCommanderBase>.Instance.StoreProductsManager.GetStoreProducts();

        foreach (Store2ProductController productRow in productRows) {
            productRow.gameObject.SetActive(false);
            DestroyImmediate(productRow.gameObject);
        }

        bool hasSpecialPack = false;
        productRows.Clear();

        if (products != null && products.Count > 0) {
            if (loader != null) {
                loader.SetActive(false);
            }

            int productsCount = 0;

            for (int i = 0; i < products.Count; i++) {
                StoreProduct product = products[i];

                GameObject storePrefab = itemPrefab;

                // FreePack and DiscountedPack products get their own prefab and set
                // hasSpecialPack; every other product uses itemPrefab.
                if (product.introType == StoreIntroManager.IntroType.FreePack) {
                    hasSpecialPack = true;
                    storePrefab = freePackPrefab;
                }
                else if (product.introType == StoreIntroManager.IntroType.DiscountedPack) {
                    hasSpecialPack = true;
                    storePrefab = discPackPrefab;
                }

                AddProduct(product, storePrefab);
                productsCount++;
            }
        }

        // Always two grid rows tall plus the special strip. For example, with rowHeight = 536.2 and
        // padding 39: 1072.4, or 1411.4 with a special pack.
        float rowHeight = (cellHeight + cellPadding);
        itemsParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rowHeight * 2 + (specialPackHeight + cellPadding) * (hasSpecialPack ? 1 : 0));

        // The rebuilt tile matching buyingProductId gets the current purchasing state back.
        if (buyingProduct != null) {
            buyingProduct.SetPurchasingMode(isPurchasing);
        }

        if (hasSpecialPack) {
            // Adds specialPackHeight + 20 to the top padding SetupGrid just set, so 39 becomes
            // 359. Without a fresh SetupGrid first, the addition would stack on each call.
            grid.padding = new RectOffset(grid.padding.left, grid.padding.right, grid.padding.top + specialPackHeight + 20, grid.padding.bottom);
        }
        else {
            grid.padding = new RectOffset(grid.padding.left, grid.padding.right, grid.padding.top, grid.padding.bottom);
        }
    }

    /// <summary>
    /// Runs on IAP initialisation. While a purchase is in progress it only refreshes the list, so
    /// the tile that buyingProduct finds is not destroyed.
    /// </summary>
    void DisplayProducts()
    {
        Debug.Log(" + + + HintProductsDidLoad");
        products = Singleton<MasterCommanderBase>.Instance.StoreProductsManager.GetStoreProducts();

        if (isPurchasing) {
            return;
        }
        SetupGrid();
        AddProducts();
        // Tiles appear at full scale at once instead of animating in.
        ShowProducts(false);
    }

    void TryShowSalesTimeRemaining()
    {
        CommerceDetails commerceDetails = Commerce.GetCommerceDetails();
        // Shows the countdown only when details exist, an offer is active and time-limited, and
        // StoreIntroManager allows sales. Otherwise an already active label is animated out.
        if (commerceDetails != null && Commerce.HasActiveOffer() && Commerce.HasTimeLimitedOffer() && StoreIntroManager.CanShowSales()) {
            SalesText.gameObject.SetActive(true);
            SalesText.Init(commerceDetails.GetFurthestOfferEndDate());
            SalesText.GetComponent<SalesTextAnimateInController>().AnimateIn();
        }
        else if (SalesText.gameObject.activeSelf) {
            SalesText.GetComponent<SalesTextAnimateInController>().AnimateOut();
        }
    }

    void AddProduct(StoreProduct product, GameObject storePrefab)
    {
        string colorString = product.Config != null && product.Config.BackgroundColor != null ? product.Config.BackgroundColor : "no color";
        Store2ProductController productRowController = Instantiate (storePrefab).GetComponent<Store2ProductController>();
        productRowController.transform.SetParent(itemsParent, false);
        productRowController.Init(product);
        productRowController.OnRequestPurchase += PurchaseAction;
        productRows.Add(productRowController);

        productRowController.transform.localScale = Vector2.zero;
    }

    /// <summary>
    /// Free packs bypass IAP. With IAP initialised, this enters purchasing mode, flags the overlay,
    /// calls NavigationManager's Pop by name half a second later and starts the purchase. Otherwise
    /// the user sees the "Purchasing unavailable" toast.
    /// </summary>
    public void PurchaseAction(CommerceProduct product, Store2ProductController productRow)
    {
        // Recorded before branching, so SetPurchasingMode can find the tile through buyingProduct.
        buyingProductId = Singleton<MasterCommanderBase>.Instance.IAPManager.GetCommerceProductIdAvailableInStore(product);

        if (productRow.product.introType == StoreIntroManager.IntroType.FreePack) {
            StoreIntroManager.PurchaseFreeProduct();
        }
        else if (iAPManager.IsInitialized() == true) {
            SetPurchasingMode(true);
            IAPOverlayController.isWaitingForPurchase = true;
            Singleton<IAPWaitingindicator>.Instance.SetVisible(true);
            Singleton<NavigationManager>.Instance.Invoke("Pop", 0.5f);
            // Recorded before PurchaseProduct, so a result raised during that call already sees
            // the tile.
            _productRowBeingPurchased = productRow;
            iAPManager.PurchaseProduct(product);
        }
        else {
            NotifyUserPurchaseFailed(PurchaseFailureReason.PurchasingUnavailable);
        }
    }

    /// <summary>
    /// Acts on every result the IAP manager raises; the tile is null-checked only where the
    /// discounted-pack notice needs it.
    /// </summary>
    void OnPurchaseResult(PurchaseResult purchaseResult)
    {
        // Runs before buyingProductId is cleared, so the matched tile's own purchasing state is
        // turned off too.
        SetPurchasingMode(false);

        if (purchaseResult.Success) {
            IAPOverlayController.ShowWithAmountDelayed((int)purchaseResult.ProductAmount, 0.25f);

            if (_productRowBeingPurchased != null && _productRowBeingPurchased.product.introType == StoreIntroManager.IntroType.DiscountedPack) {
                StoreIntroManager.DidPurchaseDiscountedProduct();
            }
        }
        else {
            IAPOverlayController.isWaitingForPurchase = false;
            NotifyUserPurchaseFailed(purchaseResult.FailureReason);
        }

        buyingProductId = null;
        _productRowBeingPurchased = null;
    }

    /// <summary>
    /// Stores the flag that DisplayProducts and AddProducts read. Also toggles the waiting
    /// indicator, the matched tile's state and, when assigned, the touch blocker.
    /// </summary>
    void SetPurchasingMode(bool isPurchasing)
    {
        Singleton<IAPWaitingindicator>.Instance.SetVisible(isPurchasing);
        this.isPurchasing = isPurchasing;

        if (buyingProduct != null) {
            buyingProduct.SetPurchasingMode(isPurchasing);
        }
        else {
            Debug.Log("Setting isPurchasing to " + isPurchasing + ". Purchasing product is null.");
        }
        if (touchDisabler != null) {
            touchDisabler.SetActive(isPurchasing);
        }
    }

    public static void Open(bool withBlur = true)
    {
        // Any reachability except NotReachable counts as online. Offline, the view is not pushed
        // and a localised toast appears.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
            WBViewController wBViewController = viewController as WBViewController;
            wBViewController.modalBlur = withBlur;
            Singleton<NavigationManager>.Instance.Push(wBViewController);
            Debug.Log("Internet");
        }
        else {
            Debug.Log("No Internet");
            Singleton<Notifier>.Instance.Toast(Singleton<MasterCommanderBase>.Instance.Localization.GetString("no_network_message"));
        }
    }

    /// <summary>
    /// A null reason is only logged. UserCancelled shows nothing, each other listed reason shows a
    /// fixed English toast, and unlisted reasons show none.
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
