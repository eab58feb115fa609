/*
 * Adapts the base purchase manager to this game's commerce backend: the product list comes from
 * Commerce.Products, purchases are verified by the server, and verified ones are tracked for
 * revenue. FetchCommerceProducts listens for commerce detail responses and also calls back at once
 * when products are already loaded, so the callback can run more than once. ServerVerifyPurchase
 * passes the current tracking level along, and on success it tracks revenue and then marks the
 * player as a payer in PlayerPrefs.
 */
using System;
using Syreza;
using UnityEngine;
using UnityEngine.Purchasing;
using Fenlera;
using System.Collections.Generic;
using TorroVel;
using Fabric.Answers;

public class WB2IAPManager : Fenlera.IAPManager
{
    protected override void FetchCommerceProducts(Action OnRecievedCommerceProducts)
    {
        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests((Type request, Response response) => {
            OnRecievedCommerceProducts();
        }, typeof(RequestCommerceDetails));
        // With products already loaded the callback fires now; the listener can still fire it
        // again on a later response.
        if (Commerce.Products.Count > 0) OnRecievedCommerceProducts();
    }

    protected override IList<CommerceProduct> GetAllCommerceProducts()
    {
        return Commerce.Products;
    }
       
    protected override void ServerVerifyPurchase(CommerceProduct comerceProduct, string receipt, string receiptTransactionId, int price, string currency, Action<bool> OnServerVerificationSuccess)
    {
        var currentAdLevel = Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.CurrentLevelForTracking;
        Commerce.VerifyHintInAppPurchase(comerceProduct, receipt, receiptTransactionId, price, currency, currentAdLevel, (success) => {
            if (success)
            {
                // Tracking runs before IsPayer is set, so the first-purchase event is sent only on
                // the first verified purchase.
                TrackAdjust(comerceProduct);
                IsPayer = true;
            }
            else
            {
                Singleton<Notifier>.Instance.ToastError("Verification failed. Please contact our support.");
            }

            // The caller always gets the result, after the error toast on failure.
            OnServerVerificationSuccess(success);
        });
    }


	public static bool IsPayer
	{
		get
		{
			// Stored as 1 or 0; any other stored value reads as false.
			var data = PlayerPrefs.GetInt("IsPayer", 0);
			return data == 1 ? true : false;
		}
		set
		{
			int val = value ? 1 : 0;
			PlayerPrefs.SetInt ("IsPayer", val);
		}
	}

	protected override bool IsAmazon()
	{
		return Syreza.BuildEnvironment.Get_AndroidPlatform() == Syreza.BuildEnvironment.AndroidPlatform.Amazon;
	}

    void TrackAdjust(CommerceProduct commerceProduct)
    {
        // Amazon builds skip all tracking, including the first-purchase event.
        if (IsAmazon()) return;
        double price = GetLocalizedPrice(commerceProduct);
        string currencyString = GetCurrencyString(commerceProduct);

        // track adjust revenue
        WB2Adjust.TrackRevenue(price, currencyString);

        // track answers revene
        #pragma warning disable 618
        Answers.LogPurchase(new System.Nullable<decimal>((decimal)price), currencyString, true, commerceProduct.name, "Consumable", commerceProduct.productId.ToString ());
		#pragma warning restore 618

        if (!IsPayer) WB2Adjust.TrackFirstPurchase();
    }

    public virtual double GetLocalizedPrice(CommerceProduct commerceProduct)
	{
		double defaultValue = 0;
		var product = GetProduct (commerceProduct);
		if (product != null) {
			double localized;
			// The localized price is returned as a double; a product that cannot be found gives 0.
			localized = Convert.ToDouble(product.metadata.localizedPrice);
			return localized;
		} else {
			return defaultValue;
		}
	}

	public virtual string GetCurrencyString(CommerceProduct commerceProduct)
	{
		var product = GetProduct (commerceProduct);
		if (product != null)  {
			return product.metadata.isoCurrencyCode;
		}
		// No matching product gives a null currency code.
		return null;
	}
}
