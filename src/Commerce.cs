/*
 * Keeps the client's view of the store and of the player's hint and star balances. Server replies
 * are cached in Persistence under three keys, and hint counts are mirrored into UserProperties.
 * Login triggers a balance refresh and a catalogue fetch, and the read-only properties then serve
 * the last persisted values. Purchases change the local wallet or counter before the request is
 * queued and undo that change if the server reports an error, so the shown balance moves at once
 * and reverts on failure.
 */
using System;
using System.Collections.Generic;
using Syreza;
using TorroVel;
using Fenlera;

public class Commerce : Methods
{
    /// <summary>
    /// These server currency ids decide which wallet a balance reply updates; the IAP id is sent as
    /// the currency of real-money purchases.
    /// </summary>
    public const int HintsCurrencyID = 7;
    public const int IAPCurrencyID = 3;
    public const int StarCurrencyID = 2;

    /// <summary>
    /// These are the persistence keys for the cached catalogue and for the hint and star wallets.
    /// </summary>
    private const string PersistenceCommerceDetails    = "commerce_details";
    private const string PersistenceCommerceHintWallet = "commerce_hint_wallet";
    private const string PersistenceCommerceStarWallet = "commerce_star_wallet";

    /// <summary>
    /// In-memory copy of the catalogue. RequestProducts fills it, or Products fills it lazily from
    /// the persisted details.
    /// </summary>
    private static IList<CommerceProduct> ServerProducts = new List<CommerceProduct>();

    public static void Init()
    {
    }

    public static void InitOnLogin()
    {
        UpdateAvailableHints();
        RequestProducts();
    }

    public static void RequestProducts()
    {
        // On success the reply is persisted first, then the list is refilled in place, so callers
        // already holding the list see the new contents. On error, both the cache and the list
        // stay as they were.
        QueueExecutor.QueueRequest(new RequestCommerceDetails(), delegate (CommerceDetails commerceDetails, Error error) {
            if (error == null)
            {
                Persistence.Put(PersistenceCommerceDetails, commerceDetails);

                if (ServerProducts != null)
                {
                    ServerProducts.Clear();
                }
                else
                {
                    ServerProducts = new List<CommerceProduct>();
                }

                foreach (CommerceProduct product in commerceDetails.products)
                {
                    ServerProducts.Add(product);
                }
            }
        });
    }

    public static IList<CommerceProduct> Products
    {
        get
        {
            // An empty list means no fetch has completed yet, so the last persisted catalogue is
            // copied in. If nothing was persisted, the same empty list is returned.
            if (ServerProducts.Count == 0)
            {
                CommerceDetails commerceDetails = Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, null);
                if (commerceDetails != null)
                {
                    foreach (CommerceProduct commerceProduct in commerceDetails.products)
                    {
                        ServerProducts.Add(commerceProduct);
                    }
                }
            }
            return ServerProducts;
        }
    }

    public static CommerceDetails GetCommerceDetails()
    {
        return Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, null);
    }

    public static CommerceProduct HintProduct
    {
        get
        {
            // Reads the persisted details rather than ServerProducts and returns the first product
            // named exactly "Hint". It returns null when no catalogue is stored or no product
            // matches.
            CommerceDetails commerceDetails = Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, null);
            if (commerceDetails == null)
            {
                return null;
            }
            foreach (CommerceProduct commerceProduct in commerceDetails.products)
            {
                if (commerceProduct.name.Equals("Hint"))
                {
                    return commerceProduct;
                }
            }
            return null;
        }
    }

    public static long AvailableHints
    {
        get
        {
            // When no wallet is stored, the fallback is a fresh CommerceWallet, so the result is
            // whatever amount a new wallet holds.
            CommerceWallet commerceWallet = Persistence.Get<CommerceWallet>(PersistenceCommerceHintWallet, new CommerceWallet());
            return commerceWallet.amount;
        }
    }

    public static long AvailableStars
    {
        get
        {
            CommerceWallet commerceWallet = Persistence.Get<CommerceWallet>(PersistenceCommerceStarWallet, new CommerceWallet());
            return commerceWallet.amount;
        }
    }

    public static void UpdateAvailableHints()
    {
        // One request fetches both balances; each returned wallet is routed by its currency id,
        // and any other currency is ignored.
        RequestGetMultipleBalances requestCommerceHints = new RequestGetMultipleBalances
        {
            currencies = new List<int>() { HintsCurrencyID, StarCurrencyID }
        };

        QueueExecutor.QueueRequest(requestCommerceHints, delegate (GetMultipleBalancesResponse response, Error error) {
            if (error != null)
            {
                return;
            }

            foreach (CommerceWallet wallet in response.wallet)
            {
                if (wallet.currency == HintsCurrencyID)
                {
                    Persistence.Put(PersistenceCommerceHintWallet, wallet);

                    // The hint balance is also copied into player progress, narrowed to int, so
                    // the two match after each refresh.
                    UserProperties.Instance.playerProgress.hints = (int)wallet.amount;
                    UserProperties.Instance.Save();
                }
                else if (wallet.currency == StarCurrencyID)
                {
                    Persistence.Put(PersistenceCommerceStarWallet, wallet);
                }
            }
        });
    }

    public static void VerifyHintInAppPurchase(CommerceProduct product, string receipt, string receiptTransactionId, int price, string currency, int level, Action<bool> verificationSuccess)
    {
        // The hint wallet is credited before the request is queued: with 5 hints and a product
        // worth 10, the stored amount becomes 15 at once.
        CommerceWallet wallet = Persistence.Get(PersistenceCommerceHintWallet, new CommerceWallet());
        wallet.amount += product.walletAmount.amount;
        Persistence.Put(PersistenceCommerceHintWallet, wallet);

        QueueExecutor.QueueRequest(new RequestPurchase
        {
            product = product,
            receipt = receipt,
            receiptTransactionId = receiptTransactionId,
            purchaseCurrency = currency,
            purchasePrice = price,
            currency = Commerce.IAPCurrencyID.ToString(),
            level = level,
            campaignKey = TryGetCampaignKey(product)
        },
        delegate (User user, Error error) {
            // On error, the same captured wallet object is debited and stored again, taking the
            // example back to 5. Player progress is credited only on success.
            if (error != null)
            {
                wallet.amount -= product.walletAmount.amount;
                Persistence.Put(PersistenceCommerceHintWallet, wallet);
            }

            bool success = error == null;
            if (success)
            {
                UserProperties.Instance.playerProgress.hints += (int)product.walletAmount.amount;
                UserProperties.Instance.Save();
            }
            verificationSuccess(success);
        });
    }

    public static void VerifyCoinInAppPurchase(CommerceProduct product, string receipt, int price, string currency, int level, Action<bool> verificationSuccess)
    {
        // Coins are credited in memory before the request but saved only in the callback, after
        // any rollback, so the saved value follows the server's answer.
        UserProperties.Instance.playerProgress.coins += (int)product.walletAmount.amount;

        QueueExecutor.QueueRequest(new RequestPurchase
        {
            product = product,
            receipt = receipt,
            purchaseCurrency = currency,
            purchasePrice = price,
            currency = Commerce.IAPCurrencyID.ToString(),
            level = level
        },
        delegate (User user, Error error) {
            if (error != null)
            {
                UserProperties.Instance.playerProgress.coins -= (int)product.walletAmount.amount;
            }
            UserProperties.Instance.Save();

            bool success = error == null;
            verificationSuccess(success);
        });
    }

    public static void GetHintsFromStars(Action<bool> verificationSuccess)
    {
        CommerceProduct product = Singleton<ShareTheLoveManager>.Instance.GetShareProduct();

        // Every star is spent, and the star count becomes the number of products bought.
        int numberOfProducts = (int)AvailableStars;

        // The star wallet is reduced by the full count before the request is sent.
        CommerceWallet wallet = Persistence.Get(PersistenceCommerceStarWallet, new CommerceWallet());
        wallet.amount -= numberOfProducts;
        Persistence.Put(PersistenceCommerceStarWallet, wallet);

        QueueExecutor.QueueRequest(new RequestPurchase
        {
            product = product,
            receipt = null,
            currency = Commerce.StarCurrencyID.ToString(),
            level = Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.CurrentLevelForTracking,
            numberOfProducts = numberOfProducts
        },
        delegate (User user, Error error)
        {
            bool success = error == null;
            if (success)
            {
                // Each star buys one product, so with 3 stars and a product worth 2 hints the
                // player gains 6.
                UserProperties.Instance.playerProgress.hints += (int)product.walletAmount.amount * numberOfProducts;
                UserProperties.Instance.Save();
            }
            else
            {
                // On failure the wallet is read again instead of reusing the earlier object, and
                // the spent stars are added back.
                CommerceWallet wallet2 = Persistence.Get(PersistenceCommerceStarWallet, new CommerceWallet());
                wallet2.amount += numberOfProducts;
                Persistence.Put(PersistenceCommerceStarWallet, wallet2);
            }
            verificationSuccess(success);
        });
    }

    /// <summary>
    /// Unlike the other readers, this falls back to an empty CommerceDetails instead of null, so
    /// the offer helpers below can call methods on it directly.
    /// </summary>
    private static CommerceDetails CommerceDetails
    {
        get
        {
            return Singleton<Spitfire>.Instance.Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, new CommerceDetails());
        }
    }

    public static bool HasActiveOffer()
    {
        // With no offers, or with a time-limited one, the result is whether the furthest offer end
        // date is later than DateTime.Now. With offers but none time-limited, it is true. For
        // example, a time-limited offer that ended yesterday gives false.
        if (CommerceDetails.HasOffers() == false || CommerceDetails.HasTimeLimitedOffer())
        {
            return CommerceDetails.HasTimeLimitedOffer() ? (CommerceDetails.GetFurthestOfferEndDate() > DateTime.Now) : false;
        }
        else
        {
            return true;
        }
    }

    public static bool HasTimeLimitedOffer()
    {
        return CommerceDetails.HasTimeLimitedOffer();
    }

    public DateTime GetFurthestOfferEndDate()
    {
        return CommerceDetails.GetFurthestOfferEndDate().Value;
    }

    /// <summary>
    /// A product's offer counts only when the details list an offer for it and HasActiveOffer
    /// holds.
    /// </summary>
    public static bool HasOfferCampaignForProduct(CommerceProduct product)
    {
        CommerceDetails details = CommerceDetails;
        bool offers = details.HasOfferForProduct(product) && HasActiveOffer();
        return offers;
    }

    /// <summary>
    /// Supplies the campaign key of the product's offer for purchase requests, or null when the
    /// product has no active offer or no offer object is found.
    /// </summary>
    private static string TryGetCampaignKey(CommerceProduct product)
    {
        if (HasOfferCampaignForProduct(product))
        {
            CommerceProductOffer offer = CommerceDetails.GetOfferForProduct(product);
            if (offer != null)
            {
                return offer.campaignKey;
            }
        }

        return null;
    }
}
