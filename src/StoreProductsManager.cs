using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fenlera;
using Syreza;
using TorroVel;

/// <summary>
/// Builds the store's product list: the starter offer that is open (free pack or discounted pack)
/// first, then the server's hint packs that the app store sells.
/// </summary>
public class StoreProductsManager : MonoBehaviour
{
    /// <summary>Null until the purchase manager has initialised (the store cannot price products before).</summary>
    public List<StoreProduct> GetStoreProducts()
    {
        WB2IAPManager iapManager = Singleton<MasterCommanderBase>.Instance.IAPManager;
        if (!iapManager.IsInitialized())
        {
            return null;
        }

        List<StoreProduct> hintPacks = iapManager.GetCommerceProductsAvailableInStore()
            .Where(IsHintPack).Select(product => new StoreProduct(product)).ToList();

        List<StoreProduct> storeProducts = new List<StoreProduct>();
        if (StoreIntroManager.FreePackIsAvailable)
        {
            storeProducts.Add(StoreIntroManager.CreateFreePackProduct());
        }
        else if (StoreIntroManager.DiscountedPackIsAvailable)
        {
            StoreProduct discountedPack = StoreIntroManager.CreateDiscountedPackProduct(hintPacks);
            if (discountedPack != null)
            {
                storeProducts.Add(discountedPack);
            }
        }
        storeProducts.AddRange(hintPacks);
        return storeProducts;
    }

    /// <summary>A hint pack puts hints in the wallet and is paid in app-store money.</summary>
    static bool IsHintPack(CommerceProduct product)
    {
        return product.walletAmount != null && product.walletAmount.currency == Commerce.HintsCurrencyID
            && product.prices != null && product.prices.Any(price => price.currency == Commerce.IAPCurrencyID);
    }
}
