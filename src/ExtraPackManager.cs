/*
 * Builds two derived extra pack level sets: one with the packs the player owns and one with the
 * packs still available to buy. The source is a per-language ExtraPacksLevelSet loaded from
 * Resources and cached by language. Ownership comes from the player's server inventory plus owned
 * in-app SKUs, and purchasability comes from the commerce product list, filtered by store
 * availability unless the coin store flag is on. Login, purchase and commerce-details completions,
 * inventory queries and language changes all lead to TryCreateLevelSet. It rebuilds both sets once
 * the language set, the commerce products and, if required, the store SKUs exist, then saves them
 * to file persistence and raises ExtraPacksLoaded. Previously saved sets are read at construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenlera;
using TorroVel;
using Syreza;
using Spitfire;
using OnePF;

public class ExtraPackManager
{

    /// <summary>
    /// Chooses which derived set the query methods read: Available reads levelSetAvailablePacks and
    /// Owned reads levelSetOwnedPacks.
    /// </summary>
    public enum ExtraPacksList
    {
        Available,
        Owned
    }

    public delegate void ExtraPackListener();

    /// <summary>
    /// Raised from LoadLevelSet on every language lookup, whether the set was cached, newly loaded
    /// or not found.
    /// </summary>
    public event System.Action DidLoadLevelSet;
    /// <summary>
    /// Raised after each rebuild in TryCreateLevelSet; if nobody listens, a warning is logged
    /// instead.
    /// </summary>
    public event ExtraPackListener ExtraPacksLoaded;

    private TorroVel.IPersistence dataPersistence;
    
    /// <summary>
    /// When false, TryCreateLevelSet waits for store SKUs and CreateMergedLevelSet keeps only
    /// products the store lists.
    /// </summary>
    private bool CoinStoreEnabled;

    /// <summary>
    /// Derived set of purchasable packs; it is persisted under LevelSetAvailable and replaced on
    /// each rebuild.
    /// </summary>
    private ExtraPacksLevelSet levelSetAvailablePacks;
    private ExtraPacksLevelSet levelSetOwnedPacks;
    /// <summary>
    /// The full level set for the current language, used as the template from which both derived
    /// sets are built.
    /// </summary>
    private ExtraPacksLevelSet levelSetClient;

    protected List<SkuDetails> availableIAPProducts;
    protected List<string> ownedIAPProducts;

    /// <summary>
    /// Used as a set of owned product names; UpdateOwnedproducts rebuilds it from scratch each
    /// time.
    /// </summary>
    private Dictionary<string, bool> ownedProducts;

    private readonly string LevelSetAvailable = "LevelSetAvailable";
    private readonly string LevelSetOwnedKey = "levelSetOwned";

    private Localization localization;
    /// <summary>
    /// Cache of sets loaded from Resources, keyed by language value. Languages with no resource are
    /// not cached and are looked up again on every request.
    /// </summary>
    private readonly Dictionary<string, ExtraPacksLevelSet> levelSets = new Dictionary<string, ExtraPacksLevelSet>();

    private static readonly byte[] sharedKey = TorroVel.Encryption.StringToByteArray("SHARED_KEY_HEX_PLACEHOLDER");

    /// <summary>
    /// Localization must already exist on the master singleton, since Init reads it and subscribes
    /// to it straight away.
    /// </summary>
    public ExtraPackManager()
    {
        this.localization = Singleton<Syreza.MasterCommanderBase>.Instance.Localization;
        Init();
    }

    public bool ExtraPacksAreEnabled()
    {
        string presentLanguage = this.localization.language.value;

        bool flag = this.levelSets.ContainsKey(presentLanguage);
        // True when at least one owned product name is known from the inventory or from owned
        // SKUs.
        return this.ownedProducts.Count > 0;
    }

    public bool IsCoinStoreEnabled()
    {
        return this.CoinStoreEnabled;
    }

    /// <summary>
    /// Reports only that the chosen set object exists; the set may still hold no chapters.
    /// </summary>
    public bool DataIsReady(ExtraPacksList listType)
    {
        ExtraPacksLevelSet levelSet = (listType == ExtraPacksList.Available) ? this.levelSetAvailablePacks : this.levelSetOwnedPacks;
        return (levelSet != null);
    }

    public int GetNumberOfChapters(ExtraPacksList listType)
    {
        ExtraPacksLevelSet levelSet = (listType == ExtraPacksList.Available) ? this.levelSetAvailablePacks : this.levelSetOwnedPacks;

        if (levelSet != null)
        {
            return levelSet.ChapterCount;
        }

        return 0;
    }

    public ExtraPacksChapterData GetChapter(int row, ExtraPacksList listType)
    {
        ExtraPacksLevelSet levelSet = (listType == ExtraPacksList.Available) ? this.levelSetAvailablePacks : this.levelSetOwnedPacks;
        // There is no null or range check, so callers must confirm DataIsReady and keep row below
        // GetNumberOfChapters.
        ExtraPacksChapterData chapter = levelSet.chapters[row];
        return chapter;
    }

    public int GetNumberOfPacks(ExtraPacksList listType)
    {
        int num = 0;
        ExtraPacksLevelSet levelSet = (listType == ExtraPacksList.Available) ? this.levelSetAvailablePacks : this.levelSetOwnedPacks;

        if (levelSet == null || levelSet.chapters == null)
        {
            return 0;
        }

        ExtraPacksChapterData[] chapters = levelSet.chapters;

        // Counts packs across all chapters; for example, chapters holding 3 and 2 packs give 5.
        foreach (ExtraPacksChapterData chapterInfo in chapters)
        {
            foreach (ExtraPackData packInfo in chapterInfo.packs)
            {
                num++;
            }
        }

        return num;
    }

    public bool UserOwnsPack(ExtraPackData pack)
    {
        // A pack counts as owned when its packGlobalId equals an inventory item name or an owned
        // SKU.
        return this.ownedProducts != null && this.ownedProducts.ContainsKey(pack.packGlobalId);
    }

    private void Load()
    {
        // An empty set is supplied as the default when nothing is stored under the key.
        this.levelSetAvailablePacks = this.dataPersistence.Get<ExtraPacksLevelSet>(this.LevelSetAvailable, new ExtraPacksLevelSet());
        this.levelSetOwnedPacks = this.dataPersistence.Get<ExtraPacksLevelSet>(this.LevelSetOwnedKey, new ExtraPacksLevelSet());
        // At construction ownedIAPProducts is still null, so only the player inventory contributes
        // to ownership here.
        this.UpdateOwnedproducts();
    }

    private void Save()
    {
        this.dataPersistence.Put(this.LevelSetAvailable, levelSetAvailablePacks);
        this.dataPersistence.Put(this.LevelSetOwnedKey, levelSetOwnedPacks);
    }

    private void Init()
    {
        // Files live under persistentDataPath/extrapacks/, and Load must run after this
        // assignment.
        this.dataPersistence = new TorroVel.FilePersistence(Application.persistentDataPath + "/extrapacks/", sharedKey);
        this.Load();



        Language language = this.localization.language;
        // Loads the current language's set immediately, so a rebuild can happen as soon as product
        // data arrives.
        this.SetLanguage(language);
        this.localization.LocalizationChanged += delegate (Language newLanguage)
        {
            this.SetLanguage(newLanguage);
        };

        Singleton<SpitfireGameObject>.Instance.QueueExecutor.ListenToRequests(delegate (Type request, Response response)
        {
            this.DidGetServerOwnedProducts();
        }, typeof(RequestLogin));
        Singleton<SpitfireGameObject>.Instance.QueueExecutor.ListenToRequests(delegate (Type request, Response response)
        {
            this.DidGetServerOwnedProducts();
        }, typeof(RequestPurchase));
        Singleton<SpitfireGameObject>.Instance.QueueExecutor.ListenToRequests(delegate (Type request, Response response)
        {
            this.DidGetServerProducts();
        }, typeof(RequestCommerceDetails));

        OpenIABEventManager.queryInventorySucceededEvent += new Action<Inventory>(this.DidGetIAPProducts);
    }

    public void SetLanguage(Language language)
    {
        // May be null when no resource exists for the language; TryCreateLevelSet then returns
        // early and the previous derived sets stay as they are.
        this.levelSetClient = this.LoadLevelSet(language);
        this.TryCreateLevelSet();
    }

    private ExtraPacksLevelSet LoadLevelSet(Language language)
    {
        ExtraPacksLevelSet autoLoadScriptableObject = null;
        string value = language.value;

        if (!this.levelSets.ContainsKey(value))
        {
            // For example, the language value "en" loads ExtraPacks/epLevels_en from Resources.
            string path = "ExtraPacks/epLevels_" + value;
            autoLoadScriptableObject = Resources.Load<ExtraPacksLevelSet>(path);
            if (autoLoadScriptableObject != null)
            {
                this.levelSets.Add(value, autoLoadScriptableObject);
            }
        }
        else
        {
            autoLoadScriptableObject = this.levelSets[value];
        }

        // Fires before the caller stores the result in levelSetClient, so listeners reading the
        // manager at this moment still see the previous set.
        if (this.DidLoadLevelSet != null)
        {
            this.DidLoadLevelSet();
        }

        return autoLoadScriptableObject;
    }

    private void DidGetServerProducts()
    {
        this.TryCreateLevelSet();
    }

    private void DidGetServerOwnedProducts()
    {
        this.TryCreateLevelSet();
    }

    private void DidGetIAPProducts(Inventory inventory)
    {
        // Owned SKUs join ownedProducts only at the next UpdateOwnedproducts, which
        // TryCreateLevelSet reaches through CreateOwnedPacksLevelSet.
        this.availableIAPProducts = inventory.GetAllAvailableSkus();
        this.ownedIAPProducts = inventory.GetAllOwnedSkus();
        this.TryCreateLevelSet();
    }

    private void TryCreateLevelSet()
    {

        if (this.levelSetClient == null)
        {
            return;
        }
        if (Spitfire.Commerce.Products == null)
        {
            return;
        }
        // Without the coin store the available set depends on store SKUs, so the rebuild waits for
        // the inventory query.
        if (!this.CoinStoreEnabled && this.availableIAPProducts == null)
        {
            Debug.Log("+ + + GetStoreDefinedProducts null");
            return;
        }

        // The owned set is built first because it refreshes ownedProducts, which
        // CreateMergedLevelSet then uses to drop owned products.
        this.CreateOwnedPacksLevelSet();
        this.CreateMergedLevelSet();
        // Saved before notifying, so both listeners and the next launch see the new sets.
        this.Save();

        this.ExtraPacksWasLoaded();
    }


    private void UpdateOwnedproducts()
    {
        this.ownedProducts = new Dictionary<string, bool>();

        if (UserMethods.Player != null && UserMethods.Player.inventory != null)
        {
            foreach (Item productItem in Spitfire.UserMethods.Player.inventory)
            {
                this.ownedProducts[productItem.name] = true;
            }
        }

        if (ownedIAPProducts != null && this.ownedIAPProducts != null)
        {
            foreach (string productString in this.ownedIAPProducts)
            {
                this.ownedProducts[productString] = true;
            }

        }
    }
    
    private void CreateOwnedPacksLevelSet()
    {
        this.UpdateOwnedproducts();
        // A new object replaces the previous set instead of the old one being edited.
        levelSetOwnedPacks = ScriptableObject.CreateInstance<ExtraPacksLevelSet>();

        List<ExtraPacksChapterData> allChapters = new List<ExtraPacksChapterData>();

        foreach (ExtraPacksChapterData chapterInfo in levelSetClient.chapters)
        {
            ExtraPacksChapterData chapter = new ExtraPacksChapterData();
            chapter.boardWidth = chapterInfo.boardWidth;
            chapter.boardHeight = chapterInfo.boardHeight;

            foreach (ExtraPackData packInfo in chapterInfo.packs)
            {
                string packGlobalId = packInfo.packGlobalId;

                if (this.ownedProducts.ContainsKey(packGlobalId))
                {
                    // packInfo is the object from levelSetClient and is added as it is, so
                    // serverProduct is also set on the cached language set. It becomes null when
                    // no commerce product has that name.
                    packInfo.serverProduct = this.GetProductForItem(packGlobalId);
                    chapter.AddPack(packInfo);
                }
            }

            // Chapters with no owned packs are dropped, so rows here differ from levelSetClient.
            // For example, client chapters A (nothing owned) and B (two owned) give one chapter, B
            // at row 0.
            if (chapter.packs.Count > 0)
            {
                allChapters.Add(chapter);
            }
        }
        this.levelSetOwnedPacks.chapters = allChapters.ToArray();
    }

    private void CreateMergedLevelSet()
    {
        Dictionary<string, CommerceProduct> productByGlobalId = new Dictionary<string, CommerceProduct>();
        IList<CommerceProduct> products = Spitfire.Commerce.Products;
        GeniusIABManager iABManager = (Singleton<IABManager>.Instance as GeniusIABManager);

        if (products != null)
        {
            foreach (CommerceProduct product in products)
            {
                string productGlobalId = product.name;

                // Without the coin store, only products whose name is a store SKU are kept.
                if (!this.CoinStoreEnabled)
                {
                    if (this.IsProductAvailableInStore(product.name))
                    {
                        productByGlobalId[productGlobalId] = product;
                    }
                }
                else
                {
                    productByGlobalId[productGlobalId] = product;
                }

                // Owned products are removed so they never appear as available. An owned product's
                // pack is then skipped in the loop below.
                if (this.ownedProducts.ContainsKey(productGlobalId) && productByGlobalId.ContainsKey(productGlobalId))
                {
                    productByGlobalId.Remove(productGlobalId);
                }
            }
        }

        this.levelSetAvailablePacks = ScriptableObject.CreateInstance<ExtraPacksLevelSet>();
        List<ExtraPacksChapterData> allAvailableChapters = new List<ExtraPacksChapterData>();

        foreach (ExtraPacksChapterData chapterInfo in this.levelSetClient.chapters)
        {
            ExtraPacksChapterData chapter = new ExtraPacksChapterData();
            chapter.boardWidth = chapterInfo.boardWidth;
            chapter.boardHeight = chapterInfo.boardHeight;

            foreach (ExtraPackData packInfo in chapterInfo.packs)
            {
                string packGlobalId = packInfo.packGlobalId;

                // Packs with no remaining commerce product of the same name are not offered.
                if (productByGlobalId.ContainsKey(packGlobalId))
                {
                    packInfo.serverProduct = productByGlobalId[packGlobalId];
                    chapter.AddPack(packInfo);
                }
            }

            if (chapter.packs.Count > 0)
            {
                allAvailableChapters.Add(chapter);
            }
        }

        this.levelSetAvailablePacks.chapters = allAvailableChapters.ToArray();
    }

    /// <summary>
    /// Compares the SKU with each store SKU by exact string equality.
    /// </summary>
    public bool IsProductAvailableInStore(string sku)
    {
        if (this.ownedIAPProducts == null)
        {
            return false;
        }
        foreach (SkuDetails details in this.availableIAPProducts)
        {
            string id = sku;

            if (details.Sku.Equals(id))
            {
                return true;
            }
        }

        return false;
    }

    private void ExtraPacksWasLoaded()
    {
        if (this.ExtraPacksLoaded == null)
        {
            Debug.LogWarning("ExtraPacksLoaded was changed but the ExtraPacksLoaded listener is null.");
            return;
        }

        ExtraPacksLoaded();
    }

    /// <summary>
    /// Searches the full language set, not the derived ones, and returns the first pack with that
    /// tracking id, or null.
    /// </summary>
    public ExtraPackData GetPack(int packTrackingId)
    {
        ExtraPacksChapterData[] serverChapters = this.levelSetClient.chapters;

        foreach (ExtraPacksChapterData chapterInfo in serverChapters)
        {
            foreach (ExtraPackData packInfo in chapterInfo.packs)
            {
                if (packInfo.packTrackingId == packTrackingId)
                {
                    return packInfo;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first product whose name equals itemName; it returns null if there is none or
    /// the product list is missing.
    /// </summary>
    public CommerceProduct GetProductForItem(string itemName)
    {
        CommerceProduct result = null;
        IList<CommerceProduct> products = Spitfire.Commerce.Products;

        if (products != null)
        {
            foreach (CommerceProduct product in products)
            {
                CommerceProduct commerceProduct = product;

                if (commerceProduct.name == itemName)
                {
                    result = commerceProduct;
                    break;
                }
            }

        }

        return result;
    }

    public Level GetNextLevel(Level level)
    {
        Level next = null;

        // packId is used as the tracking id, and the pack must exist in the current language set
        // for the next line to work.
        Pack pack = this.GetPack(level.packId);

        // For example, in a pack of 5 levels, levelId 3 gives level 4, while levelId 4 gives null
        // because 5 is not below 5.
        if (level.levelId + 1 < pack.LevelCount)
        {
            int index = level.levelId + 1;
            next = pack.levels[index];
        }

        return next;
    }

    public ProgressManager.ProgressState GetStateForLevel(Level level)
    {
        int num = level.levelId;
        // For example, with progress 3, levels 0 to 2 are Completed, level 3 is Unlocked and level
        // 4 onward is Locked.
        int extraPackLevelProgress = Singleton<Syreza.MasterCommanderBase>.Instance.ProgressManager.GetExtraPackLevelProgress(level.packId);

        if (num < extraPackLevelProgress)
        {
            return ProgressManager.ProgressState.Completed;
        }

        if (num > extraPackLevelProgress)
        {
            return ProgressManager.ProgressState.Locked;
        }

        return ProgressManager.ProgressState.Unlocked;
    }
}
