/*
 * Tracks the player's coin balance held in user properties and reports coin changes to listeners
 * through three events. Start links it to the store manager's inventory query, to settings and
 * commerce-details request completions, to language changes and to extra pack level-set loads.
 * Each of these either re-sends coin status or re-tests the list of coin products for sale.
 * Methods that change or may change the balance (level completion, spinner wins, purchases,
 * start-up balance) schedule a delayed amount notification, and that notification is postponed
 * while any object tagged "MessageToast" exists. The iABManager field is set only in Start, so
 * before then CoinsProducts returns an empty list and PurchaseCoinsProduct does nothing.
 */
using System;
using System.Collections.Generic;
using Spitfire;
using UnityEngine;
using Fenlera;
using TorroVel;
using Syreza;
using System.Collections;

public class CoinsManager : MonoBehaviour
{
    /// <summary>
    /// Raised with the result of CoinsAreEnabled whenever settings, language or the extra pack
    /// level set change.
    /// </summary>
    public event Action<bool> CoinsStatusDidUpdate;
    /// <summary>
    /// Raised with the stored balance after the delay in TrySendAmountUpdateCR, once no toast is on
    /// screen.
    /// </summary>
    public event Action<int> CoinsAmountDidUpdate;
    /// <summary>
    /// Raised from TestCoinProductsLoaded with a newly built list of coin products.
    /// </summary>
    public event Action<List<CommerceProduct>> CoinProductsDidLoad;
    

    /// <summary>
    /// Obtained in Start with an `as` cast, which yields null if the IABManager singleton is not a
    /// GeniusIABManager.
    /// </summary>
    private GeniusIABManager iABManager;


    /// <summary>
    /// Depends on the extra pack manager's state, which is why Start re-sends it after settings,
    /// language and level-set events.
    /// </summary>
    public bool CoinsAreEnabled()
    {
        bool eligible = false;

        bool areEnabled = Singleton<Syreza.MasterCommanderBase>.Instance.ExtraPackManager.ExtraPacksAreEnabled();
        
		return eligible && areEnabled;
    }

    public int GetNumAvailableCoins()
    {
        // Reads the persisted balance directly with no caching, so each notification carries the
        // latest saved value.
        return UserPropertiesBase<UserProperties>.Instance.playerProgress.coins;
    }

    public List<CommerceProduct> CoinsProducts()
    {
        IList<CommerceProduct> allProducts = Spitfire.Commerce.Products;
        List<CommerceProduct> coinProducts = new List<CommerceProduct>();

        foreach (CommerceProduct product in allProducts)
        {
            // A product counts as a coin pack when its type code is 3 and its wallet amount's
            // currency prints as "1". Null products and products with no wallet amount are
            // excluded.
            bool isCoinProduct = (product != null) && (product.type == 3) && (product.walletAmount != null) && (product.walletAmount.currency.ToString() == "1") ? true : false;

            // Also requires the store to be initialised and to list the product by name, so packs
            // the current store does not sell are left out.
            if (this.iABManager != null && isCoinProduct && this.iABManager.IsInited() && this.iABManager.IsProductAvailableInStore(product.name))
            {
                coinProducts.Add(product);
            }
        }

        return coinProducts;
    }

    public void PurchaseCoinsProduct(CommerceProduct product)
    {
        if (this.iABManager != null)
        {
            // Buys by product name and does nothing if Start found no store manager. A null
            // product throws here.
            this.iABManager.PurchaseProduct(product.name);
        }
    }

    public void DidCompleteLevel()
    {
        // The reward size comes from the client property "LevelRewardCoins" and defaults to 0.
        // Without that property, completing a level adds nothing but still saves and notifies.
        int coinsGiven = Common.GetClientProperty("LevelRewardCoins", 0);

        UserPropertiesBase<UserProperties>.Instance.playerProgress.coins = UserPropertiesBase<UserProperties>.Instance.playerProgress.coins + coinsGiven;
        // Saved before the notification is scheduled, so listeners read a value that is already
        // persisted.
        UserPropertiesBase<UserProperties>.Instance.Save();

        this.TrySendAmountUpdate(0.1f);
    }

    public void DidPurchaseCoinPack()
    {
        // The balance is not changed here; this only schedules a notification of the stored value
        // after 0.1 s.
        this.TrySendAmountUpdate(0.1f);
    }

    public void DidPurchaseExtraPackWithCoins()
    {
        this.TrySendAmountUpdate(0.1f);
    }

    public void DidgetBalanceAtStart()
    {
        // Uses a longer 0.5 s delay than the other notifications.
        this.TrySendAmountUpdate(0.5f);
    }

    void Start()
    {
        // Must run before any purchase or product query, since the field stays null until this
        // point.
        this.iABManager = (Singleton<IABManager>.Instance as GeniusIABManager);

        this.iABManager.QueryInventoryEvent += QueryInventorySucceededEvent;

        // Each completed settings request re-sends coin status to listeners.
        Singleton<SpitfireGameObject>.Instance.QueueExecutor.ListenToRequests(delegate (Type request, Response response)
        {
            if (this.CoinsStatusDidUpdate != null)
            {
                this.CoinsStatusDidUpdate(this.CoinsAreEnabled());
            }
        }, typeof(RequestSettings));
        Singleton<Syreza.MasterCommanderBase>.Instance.Localization.LocalizationChanged += delegate (Language newLanguage)
        {
            if (this.CoinsStatusDidUpdate != null)
            {
                this.CoinsStatusDidUpdate(this.CoinsAreEnabled());
            }
        };
        Singleton<Syreza.MasterCommanderBase>.Instance.ExtraPackManager.DidLoadLevelSet += delegate
        {
            if (this.CoinsStatusDidUpdate != null)
            {
                this.CoinsStatusDidUpdate(this.CoinsAreEnabled());
            }
        };
        // Commerce details and inventory query results both lead to TestCoinProductsLoaded, so the
        // product list is re-tested whenever either source updates.
        Singleton<SpitfireGameObject>.Instance.QueueExecutor.ListenToRequests(delegate (Type request, Response response)
        {
            this.TestCoinProductsLoaded();
        }, typeof(RequestCommerceDetails));
    }


    void QueryInventorySucceededEvent()
    {
        this.TestCoinProductsLoaded();
    }

    private void TestCoinProductsLoaded()
    {
        List<CommerceProduct> coinsProducts = this.CoinsProducts();
        
        // Fires only when at least one coin product exists, the store is initialised and its
        // product id list is set. The event receives a list built again, not the coinsProducts
        // list above.
        if (coinsProducts.Count > 0 && this.iABManager.IsInited() && this.iABManager.productIds != null && this.CoinProductsDidLoad != null)
        {
            this.CoinProductsDidLoad(this.CoinsProducts());
        }
    }

    private void TrySendAmountUpdate(float delay = 0.5f)
    {
        // Each call starts its own coroutine, so several quick calls produce several
        // notifications.
        this.StartCoroutine(this.TrySendAmountUpdateCR(delay));
    }

    private IEnumerator TrySendAmountUpdateCR(float delay)
    {
        yield return new WaitForSeconds(delay);
        // While a toast object exists, the check repeats every 0.5 s in a new coroutine, so the
        // amount update is never sent under a toast.
        if (GameObject.FindGameObjectsWithTag("MessageToast").Length > 0)
        {
            Debug.Log("+ + + Amount Update, toast exists");
            this.TrySendAmountUpdate(0.5f);
        }
        else
        {
            Debug.Log("+ + + Amount Update!");
            if (this.CoinsAmountDidUpdate != null)
            {
                this.CoinsAmountDidUpdate(this.GetNumAvailableCoins());
            }
        }
        yield break;
    }

    public void DidWinSpinnerCoinAmount(int amount)
    {
        // For example, a balance of 40 and an amount of 25 give 65, which is saved before the
        // notification 0.1 s later.
        UserPropertiesBase<UserProperties>.Instance.playerProgress.coins += amount;
        UserPropertiesBase<UserProperties>.Instance.Save();

        this.TrySendAmountUpdate(0.1f);

    }
}
