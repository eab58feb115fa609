/*
 * Introduces store offers to a player who runs out of hints: a free hint pack, then a time-limited
 * discounted pack, then an ad-button notice. "IntroducedType_" and "PurchasedType_" flags plus the
 * enum name are kept in PlayerPrefs. On devices not marked by SetNewDevice the getters report the
 * packs as already introduced and purchased, so no pack offer appears. CheckNoHints picks at most
 * one notice per call. Limits and amounts come from a StoreIntroConfig client property that falls
 * back to the class defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenlera;
using Syreza;

public class StoreIntroManager : MonoBehaviour {
    /// <summary>
    /// PlayerPrefs flag set to 1 once the ad-button notice has been shown.
    /// </summary>
    public static readonly string spinnerInfoPref = "ShowedSpinnerInfo";

    /// <summary>
    /// These keys hold DateTime.ToBinary values as strings, written by SaveDate and read by
    /// GetSavedDate.
    /// </summary>
    public static readonly string discountedPackShowedDate = "discountedPackShowedDate";
    public static readonly string discountedPackPurchaseDate = "discountedPackPurchaseDate";

    /// <summary>
    /// Each of these properties fetches the config again on every access.
    /// </summary>
    public static int totalHintsDiscountedPack { get { return GetStoreIntroConfig().totalHintsDiscountedPack; } }
    public static int extraHintsDiscountedPack { get { return GetStoreIntroConfig().extraHintsDiscountedPack; } }

    public static int extraSpinsDiscountedPack { get { return GetStoreIntroConfig().extraSpinsDiscountedPack; } }
    public static int hintsFreePack { get { return GetStoreIntroConfig().hintsFreePack; } }

    private static bool FreePackEnabled() { return GetStoreIntroConfig().freePackEnabled; }

    public enum IntroType
    {
        FreePack = 1,
        DiscountedPack = 2,
        AdButton = 3
    }

    /// <summary>
    /// Pops the current screen, shows the waiting indicator, queues the amount overlay for 1 second
    /// later, then grants the hints. Marking the purchase closes FreePackIsAvailable and opens the
    /// path to the discounted pack.
    /// </summary>
    public static void PurchaseFreeProduct()
    {
        IAPOverlayController.isWaitingForPurchase = true;
        Singleton<NavigationManager>.Instance.Pop();
        Singleton<IAPWaitingindicator>.Instance.SetVisible(true);
        IAPOverlayController.ShowWithAmountDelayed(hintsFreePack, 1.0f);
        UserMethods.GiveHints(hintsFreePack, HintDepositRequest.FREE_PACK, null);
        SetTypePurchased(IntroType.FreePack);
    }

    /// <summary>
    /// Grants only the extra hints here and stamps the purchase date. Spins are added only if a
    /// SpinnerButtonController exists in the scene.
    /// </summary>
    public static void DidPurchaseDiscountedProduct()
    {
        SetTypePurchased(IntroType.DiscountedPack);
        UserMethods.GiveHints(extraHintsDiscountedPack, HintDepositRequest.DISCOUNTED_PACK, null);
        SaveDate(discountedPackPurchaseDate);
        SpinnerButtonController btn = UnityEngine.Object.FindObjectOfType<SpinnerButtonController>();
        if(btn != null)
			btn.AddFreeSpinsAvailable(extraSpinsDiscountedPack, 2.5f);
	}

    public static bool FreePackIsAvailable
    {
        // GetTypeIntroduced is true on non-new devices, but the GetNewDevice term still makes this
        // false there.
        get { return FreePackEnabled() && GetTypeIntroduced(IntroType.FreePack) && GetNewDevice() && !WB2IAPManager.IsPayer && !GetTypePurchased(IntroType.FreePack); }
    }

    public static bool DiscountedPackIsAvailable
    {
        // Requires a purchased free pack and an open window. TimeLeftForDiscountedPack returns -1
        // when the pack was never shown, so it is unavailable until then.
        get { return GetTypeIntroduced(IntroType.DiscountedPack) && GetNewDevice() && GetTypePurchased(IntroType.FreePack) && !GetTypePurchased(IntroType.DiscountedPack) && TimeLeftForDiscountedPack() >= 0; }
    }

    /// <summary>
    /// Builds a local product whose HNT wallet amount is hintsFreePack and which has no price list.
    /// </summary>
    public static StoreProduct CreateFreePackProduct()
    {
        TorroVel.CommerceProduct product = new TorroVel.CommerceProduct();
        product.walletAmount = new TorroVel.CommercePrice();
        product.name = "FreePack";
        product.walletAmount.currency = TorroVel.CommerceCurrency.HNT;
        product.walletAmount.amount = hintsFreePack;

        var config = new ProductConfig();
        config.Label = string.Format(MasterCommanderBase.Instance.Localization.GetString("x_hints_free"), hintsFreePack).ToUpper();
        config.PriceLabel = MasterCommanderBase.Instance.Localization.GetString("free_pack_claim").ToUpper() + "!";
        config.BackgroundColor = "FED267FF";

        StoreProduct freePack = new StoreProduct(product);
        freePack.introType = StoreIntroManager.IntroType.FreePack;
        freePack.Config = config;

        return freePack;
    }


    /// <summary>
    /// Copies the product named by discPackBaseProduct, or the first product if none matches,
    /// adding extra hints at the base's first price. A 20-hint base with defaults becomes 30 hints
    /// labelled "30 HINTS + 5 SPINS!". The base must have at least one price.
    /// </summary>
    public static StoreProduct CreateDiscountedPackProduct(List<StoreProduct> products)
    {
        if (products == null || products.Count == 0) return null;

        TorroVel.CommerceProduct baseProduct = products[0].CommerceProduct;
        foreach(StoreProduct p in products)
        {
            TorroVel.CommerceProduct currProduct = p.CommerceProduct;
            if (currProduct.name.Equals(GetStoreIntroConfig().discPackBaseProduct))
            {
                baseProduct = currProduct;
                break;
            }
        }

        TorroVel.CommerceProduct product = new TorroVel.CommerceProduct();
        product.walletAmount = new TorroVel.CommercePrice();
        product.name = baseProduct.name;
        product.foreignId = baseProduct.foreignId;
        product.walletAmount.currency = baseProduct.walletAmount.currency;
        product.walletAmount.amount = baseProduct.walletAmount.amount + extraHintsDiscountedPack;
        product.prices = new List<TorroVel.CommercePrice>();
        TorroVel.CommercePrice price = new TorroVel.CommercePrice();
        price.amount = baseProduct.prices[0].amount;
        price.currency = baseProduct.prices[0].currency;
        product.prices.Add(price);

        
        // Uses the same sum as the wallet amount, cast to int for the label.
        int hintsAmount = (int)(baseProduct.walletAmount.amount) + extraHintsDiscountedPack;

		StoreProduct discountedProduct = new StoreProduct(product);
		discountedProduct.introType = StoreIntroManager.IntroType.DiscountedPack;

		var config = new ProductConfig();
		config.Label = "" + hintsAmount + " " + MasterCommanderBase.Instance.Localization.GetString("main_stats_hints").ToUpper() + " + " + extraSpinsDiscountedPack + " " + MasterCommanderBase.Instance.Localization.GetString("spinner_num_spins").ToUpper() + "!";
		config.BackgroundColor = "FED267FF";
		discountedProduct.Config = config;

		return discountedProduct;
    }

    /// <summary>
    /// Every type except AdButton counts as introduced on non-new devices. Disabled offers also
    /// count as introduced, so CheckNoHints moves past them.
    /// </summary>
    private static bool GetTypeIntroduced(IntroType introType)
    {
        // we need a new spinner for a new device
        if (!StoreIntroManager.GetNewDevice() && introType != IntroType.AdButton) return true;
        if (introType == IntroType.DiscountedPack && !GetStoreIntroConfig().discPackEnabled) return true;
        if (introType == IntroType.FreePack && !FreePackEnabled()) return true;

        return PlayerPrefs.GetInt("IntroducedType_" + introType, 0) == 1;
    }
    private static void SetTypeIntroduced(IntroType introType)
    {
        PlayerPrefs.SetInt("IntroducedType_" + introType, 1);
    }

    /// <summary>
    /// On non-new devices every type, AdButton included, counts as purchased.
    /// </summary>
    private static bool GetTypePurchased(IntroType introType)
    {
        // we need a new spinner for a new device
        if (!StoreIntroManager.GetNewDevice()) return true;
        if (introType == IntroType.DiscountedPack && !GetStoreIntroConfig().discPackEnabled) return true;
        if (introType == IntroType.FreePack && !FreePackEnabled()) return true;
        return PlayerPrefs.GetInt("PurchasedType_" + introType, 0) == 1;
    }

    private static void SetTypePurchased(IntroType introType)
    {
        PlayerPrefs.SetInt("PurchasedType_" + introType, 1);
    }

    public static bool GetNewDevice()
    {
        // Only the exact value 100 marks a new device. The default of 0 does not.
        bool newDevice = PlayerPrefs.GetInt("NewDeviceStarterPackAvailable", 0) == 100;
        return newDevice;
    }

    public static void SetNewDevice()
    {
        PlayerPrefs.SetInt("NewDeviceStarterPackAvailable", 100);
    }

	// Use this for initialization
	void Start () {
		
	}


    public static void DidRunOutOfHints()
    {
        Debug.Log("ADS: DidRunOutOfHints()");
        CheckNoHints();
    }

    /// <summary>
    /// Does nothing while any hints remain. Otherwise it tries, in order, the free pack if it has
    /// not been introduced, then the discounted pack once the free pack is bought and the daily
    /// spinner is introduced, then the ad button once sales may show.
    /// </summary>
    private static void CheckNoHints()
    {
        if (MasterCommanderBase.Instance.HintsManager.HintBalance() > 0)
        {
            return;
        }

        // show free pack notification
        if (FreePackEnabled() && !GetTypeIntroduced(IntroType.FreePack))
        {
            ShowFreePackInfo();
        }
        else if (GetTypePurchased(IntroType.FreePack) && RewardsManager.DailySpinnerWasIntroduced == 1 && !GetTypeIntroduced(IntroType.DiscountedPack))
        {
            ShowDiscountedPackInfo();
        }
        else if (GetTypeIntroduced(IntroType.DiscountedPack) && CanShowSales() && !GetTypeIntroduced(IntroType.AdButton))
        {
            TryShowAdButtonInfo(1.2f);
        }
    }

    public static void DidStartLevel()
    {
        CheckNoHints();
    }

    private static void ShowFreePackInfo()
    {
        Singleton<Notifier>.Instance.ShowFreePackInfo(0.75f);
        SetTypeIntroduced(IntroType.FreePack);
    }

    /// <summary>
    /// The show date starts both the discount window and the delay before sales.
    /// </summary>
    private static void ShowDiscountedPackInfo()
    {
        Singleton<Notifier>.Instance.ShowDiscountedPackInfo(0.75f);    
        SetTypeIntroduced(IntroType.DiscountedPack);
        SaveDate(discountedPackShowedDate);
    }

    /// <summary>
    /// Returns seconds until showedDate + discPackActiveMinutes. Shown 10 minutes ago with 30
    /// minutes gives about 1200, and the value goes negative after expiry. It returns -1 when the
    /// pack was bought or never shown.
    /// </summary>
    public static int TimeLeftForDiscountedPack()
    {
        DateTime? timeShown = GetSavedDate(discountedPackShowedDate);
        if (!GetTypePurchased(IntroType.DiscountedPack) && timeShown != null)
        {
            int minutes = GetStoreIntroConfig().discPackActiveMinutes;
            DateTime windowEnd = timeShown.Value.AddMinutes( minutes ) ;
            int timeLeft = (int)(windowEnd - DateTime.Now).TotalSeconds;
            return timeLeft;
        }
        return -1;
    }

    /// <summary>
    /// True once hoursBeforeSales have passed since the discounted pack was shown. If it counts as
    /// introduced but no date was saved, as on non-new devices, it is true at once.
    /// </summary>
    public static bool CanShowSales()
    {
        DateTime? timeShown = GetSavedDate(discountedPackShowedDate);

        if (GetTypeIntroduced(IntroType.DiscountedPack) && timeShown != null)
        {
            int hours = GetStoreIntroConfig().hoursBeforeSales;
            DateTime salesStart = timeShown.Value.AddHours( hours ) ;
            if (DateTime.Now > salesStart) return true;
        }
        else if (GetTypeIntroduced(IntroType.DiscountedPack))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the notice only in the main campaign, with no hints, not shown before, an ad available
    /// and no alert open. It then sets both flags and saves PlayerPrefs immediately.
    /// </summary>
    private static void TryShowAdButtonInfo(float delay = 0.5f)
    {
        if(!DataHolder.Instance.ActiveCampaign.IsMain()){
            return;
        }

        if (MasterCommanderBase.Instance.HintsManager.HintBalance() > 0)
        {
            return; // we have hints, no need for ad
        }

        bool adIntroAlreadyShowed = PlayerPrefs.GetInt(spinnerInfoPref, 0) == 1;
        bool adCanBeShown = AdManager.Instance.CanShowAd();
        
        if (!adIntroAlreadyShowed && adCanBeShown && !AlertViewManagerNew.Instance.IsShowingAlert)
        {
            Singleton<Notifier>.Instance.ShowAdButtonInfo(delay);
            SetTypeIntroduced(IntroType.AdButton);
            PlayerPrefs.SetInt(spinnerInfoPref, 1);
            PlayerPrefs.Save();
        }
    }

    private static void SaveDate(string key)
    {
        // ToBinary keeps the DateTime Kind, so FromBinary restores a local time comparable with
        // DateTime.Now.
        PlayerPrefs.SetString(key, DateTime.Now.ToBinary().ToString());
    }

    public static DateTime? GetSavedDate(string key)
    {
        string dateSaved = PlayerPrefs.GetString(key, string.Empty);
        if(dateSaved.Equals(string.Empty))
        {
            return null;
        }
        
        // Convert.ToInt64 throws FormatException if the stored string is not a number.
        long dateBinary = Convert.ToInt64(PlayerPrefs.GetString(key));
        DateTime dt = DateTime.FromBinary(dateBinary);
        return dt;
    }

    public static StoreIntroConfig GetStoreIntroConfig()
    {
        // Passes a fresh default config as the fallback value.
        StoreIntroConfig config = Common.GetClientProperty ("StoreIntroConfig", new StoreIntroConfig());
        return config;
    }
}

/// <summary>
/// Defaults for the store intro settings, used when no client property overrides them.
/// </summary>
[Serializable]
public class StoreIntroConfig
{
    public bool freePackEnabled = true;
    public bool discPackEnabled = true;
    
    public int totalHintsDiscountedPack = 20;
    public int extraHintsDiscountedPack = 10;
    public int extraSpinsDiscountedPack = 5;
    public int hintsFreePack = 5;

    /// <summary>
    /// Both spans are measured from discountedPackShowedDate.
    /// </summary>
    public int discPackActiveMinutes = 30;
    public int hoursBeforeSales = 23;
    
    /// <summary>
    /// Matched by name in CreateDiscountedPackProduct.
    /// </summary>
    public string discPackBaseProduct = "hint_pack_1";
}
