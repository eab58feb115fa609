/*
 * Builds the list of purchasable hint packs from the commerce catalogue and announces it through
 * HintProductsDidLoad. Start takes the IAB manager and listens for two triggers: its
 * inventory-query event and the completion of commerce-details requests. Each trigger rebuilds the
 * list through HintProducts and raises the event only when the list is non-empty, the store is
 * initialised with product ids and someone is subscribed. HintProducts relies on iABManager, which
 * Start sets, so before Start it returns an empty list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using TorroVel;
using Newtonsoft.Json;
using Syreza;

public class HintPackManager : MonoBehaviour
{
    private GeniusIABManager iABManager;

    public event System.Action<List<CommerceProduct>> HintProductsDidLoad;

    public List<CommerceProduct> HintProducts()
    {
        IList<CommerceProduct> products = Commerce.Products;
        List<CommerceProduct> hintProducts = new List<CommerceProduct>();
        foreach (CommerceProduct product in products)
        {
            
            ProductConfig config = null;
            if (!String.IsNullOrEmpty(product.config) )
                config = JsonConvert.DeserializeObject<ProductConfig>(product.config); 
            
            // A product counts as a hint pack only if it is an IAB product with a wallet amount
            // and prices, and the wallet currency and the first price's currency match the two
            // fixed codes.
            bool isHintProduct = product != null && product.type == CommerceProduct.Type.IAB && product.walletAmount != null && 
                                    product.walletAmount.currency.ToString() == "7" && product.prices != null && product.prices[0].currency.ToString() == "3";

            if ( config != null && config.HasOffer() )  // Do not add today's offers - method is called after offers are updated 
                continue;

            if (iABManager != null && isHintProduct && iABManager.IsInited() )
            {
                // The store may know the product by either its name or its foreign id, so a match
                // on either keeps it.
                if ( iABManager.IsProductAvailableInStore(product.name) || iABManager.IsProductAvailableInStore(product.foreignId) )
                {
                    hintProducts.Add(product);
                }
            }           
        }
        return hintProducts;
    }

    void Start()
    {
        iABManager = Singleton<IABManager>.Instance as GeniusIABManager;
        iABManager.QueryInventoryEvent += QueryInventorySucceededEvent;

        // Fires after every commerce-details request, whatever the response, so subscribers can
        // receive the event several times.
        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests((Type request, Response response) => {
            TestHintProductsLoaded();         
        }, typeof(RequestCommerceDetails));      
    }       

    private void QueryInventorySucceededEvent()
    {
       TestHintProductsLoaded();      
    }

    private void TestHintProductsLoaded()
    {
        var hintProducts = HintProducts();
        if ( hintProducts.Count > 0 && iABManager.IsInited() && iABManager.productIds != null && HintProductsDidLoad != null )
        {
            HintProductsDidLoad(hintProducts);
        }
    }
}
