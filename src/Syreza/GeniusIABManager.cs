/*
 * Extends IABManager with a product list and purchase flow driven by Commerce.Products. Start
 * defers Init until a RequestCommerceDetails request completes; SetProducts then builds IABProduct
 * entries and productIds, adding a second entry for each foreignId. A successful purchase sets
 * IsPayer and works out price and currency from storeDefinedProducts; for HINT_PACK products whose
 * wallet currency reads "7" it asks the server to verify before consuming. A successful consume
 * shows an overlay, updates hints, reports revenue converted through an exchange rate and requests
 * products again. Billing or inventory failures clear isInited, which StoreController checks
 * before building rows or buying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Syreza;
using TorroVel;
using Fenlera;
using OnePF;

namespace Syreza
{
	public class GeniusIABManager : IABManager
	{
		public delegate void VerificationFailedListener ();

		/// <summary>
		/// Holds product names and foreign ids in Commerce.Products order; StoreController filters
		/// them by store availability.
		/// </summary>
		[HideInInspector]
		public List<string> productIds;

		public event VerificationFailedListener VerificationFailed;
		public event Action QueryInventoryEvent;

		public override void Start ()
		{
			base.Start ();

			storeDefinedProducts = new List<SkuDetails>();

			if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer)) 
			{
				if (Environment.CurrentEnvironmentType == EnvironmentType.DEVELOPMENT)
				{
					OpenIAB.enableDebugLogging (true);
				}
			}

			// Init waits for a RequestCommerceDetails response, so the product list exists before
			// store setup.
			Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests((System.Type request, Response response) =>
				{
					Debug.Log ("*** InitIABManager - ListenToRequests");
					Init();
				}
			, typeof(RequestCommerceDetails));
		}

		protected override void SetProducts()
		{
			// The old list is emptied and then replaced, so any earlier reference to it is left
			// empty.
			productIds.Clear();
			products.Clear();

			productIds = new List<string>();
			IList<CommerceProduct> availableProducts = Commerce.Products;
			int i = 0;
			foreach (CommerceProduct cp in availableProducts) 
			{
				string store = GetStoreName ();

				// Every type other than CONSUMABLE is registered as non-consumable.
				var nonConsumable = cp.type == (int)ProductKind.CONSUMABLE ? false : true;
				IABProduct iabp = new IABProduct (cp.name, nonConsumable);
				iabp.SetStoreSKU (store, cp.name);
				products.Add (iabp);
				productIds.Add (cp.name);

				// A foreignId gets its own store entry so a purchase under either id resolves;
				// ProductForSKU matches on name or foreignId.
				if (!String.IsNullOrEmpty(cp.foreignId))
				{
					string id = cp.foreignId;
					IABProduct foreignIABProduct = new IABProduct (id, cp.type != (int)ProductKind.CONSUMABLE);
					foreignIABProduct.SetStoreSKU (store, cp.foreignId);
					products.Add (foreignIABProduct);
					productIds.Add (id);
				}

				++i;
			}
		}

		protected override void BillingSupported()
		{
			Debug.Log ("Billing supported event");
		}

		protected override void BillingNotSupportedEvent(string error)
		{
			isInited = false;
			Debug.LogError(name + " Billing not supported! Error: " + error);
		}

		protected override void QueryInventorySuccess(List<Purchase> nonConsumablePurchases)
		{
			Debug.Log ("Query Inventory Success Genius: " + nonConsumablePurchases);
			if (nonConsumablePurchases != null)
			{
				foreach (Purchase purchase in nonConsumablePurchases)
				{
					Debug.Log ("nonconsumable pruchases list contains " + purchase.Sku);
				}
			}
			// this is where we hook into the initialization so first run is processed correctly
			if (QueryInventoryEvent != null)
			{
				QueryInventoryEvent ();
			}
		}

		protected override void QueryInventoryFailedEvent(string error)
		{
			isInited = false;
			Debug.LogError(name + " Failed to query inventory! Error: " + error);
		}

		protected override void PurchaseSucceededEvent(Purchase purchase)
		{
			Debug.Log("Purchase: purchase succeded!");
			// Stored in PlayerPrefs before any server verification.
			IsPayer = true;

			string purchasedSku = purchase.Sku;
			CommerceProduct product = ProductForSKU (purchasedSku);
			if (product != null && product.walletAmount != null) 
			{
				Debug.Log ("Purchased product: " + product.name + ", wallet amount: " + product.walletAmount + ", receipt = " + purchase.DeveloperPayload);
			}

			string currencyCode = String.Empty;
			int priceInCents = 0;
			if (isInited)
			{
				foreach (SkuDetails skuDetail in storeDefinedProducts)
				{
					if (skuDetail.Sku.Equals(purchasedSku))
					{
						if (string.IsNullOrEmpty(skuDetail.PriceValue) && string.IsNullOrEmpty(skuDetail.CurrencyCode))
						{
							// When the store gives no numeric price or currency, letters are
							// stripped and the first remaining character is dropped as a symbol.
							// Example: "$1.99" becomes "1.99", then 199 cents, with currency taken
							// from the phone locale.
							string replacedPrice = Regex.Replace(skuDetail.Price, "[a-z]|[A-Z]", string.Empty);
							priceInCents = Mathf.RoundToInt(float.Parse(replacedPrice.Substring(1)) * 100f);
							currencyCode = CurrencyHelper.GetCurrencyCode(AppUtils.GetPhoneLocale());
						}
						else
						{
							Debug.Log ("Price: " + skuDetail.PriceValue + " Currency: " + skuDetail.CurrencyCode);
							// Example: PriceValue "0.99" gives 99 cents.
							priceInCents = Mathf.RoundToInt(float.Parse(skuDetail.PriceValue) * 100f);
							currencyCode = skuDetail.CurrencyCode;
						}
					}
				}
			}

			Debug.Log ("Price - " + priceInCents + ", Currency - " + currencyCode);

			// Getting the current level from ProgressManager and using that to track where the IAP takes place
			int levelCompletedBeforePurchase = Singleton<MasterCommanderBase>.Instance.ProgressManager.CurrentLevelForTracking;
			string verificationString = GetVerificationString(purchase);

			// Only products passing this test are verified and consumed in this method.
			bool iapHint = (product != null) && (product.type == (int)ProductKind.HINT_PACK) && (product.walletAmount != null) && (product.walletAmount.currency.ToString() == "7");
			// If it is a hint IAP, then the server needs to respond to confirm the purchase for purchase statistics
			if (iapHint)
			{
				Commerce.VerifyHintInAppPurchase(product, verificationString, priceInCents, currencyCode, levelCompletedBeforePurchase, (bool verificationSucess) =>
					{
						if (verificationSucess)
						{
							Debug.Log("Purchase: Server Verification success");
							// Consumption waits for server confirmation; a successful consume then
							// reaches ConsumePurchaseSucceededEvent.
							if (IsConsumableProduct(purchase.Sku))
							{
								ConsumeProduct(purchase);
							}
						}
						else
						{
							Debug.LogError("Purchase: Server Verification failed!");
							Singleton<Notifier>.Instance.ToastError ("Verification failed. Please contact our support.");

							if (VerificationFailed != null)
							{
								VerificationFailed ();
							}
						}
					}
				);
			}
		}

		protected override void PurchaseFailedEvent(int errorCode, string errorMessage)
		{
			Debug.LogException(new UnityException(name + " Failed to purchase! ErrorCode: " + errorCode + ", Error: " + errorMessage));
		}

		protected override void ConsumePurchaseSucceededEvent(Purchase purchase)
		{
			Debug.Log ("Consume Purchase Succeeded Event");

			string purchasedSku = purchase.Sku;
			// Returns -1 when no product or wallet amount is found.
			int purchasedSkuCurrency = GetCurrencyForProduct(purchasedSku);
			string toastMessage = String.Empty;
			int iapAmount = GeWalletAmountForProduct (purchasedSku);
			if (iapAmount > 0) 
			{
				StartCoroutine (this.ShowIAPOverlayWithDelay (iapAmount, 0.3f));

			}

			if (purchasedSkuCurrency.ToString() == "7")
			{
				Commerce.UpdateAvailableHints();

				toastMessage = Singleton<MasterCommanderBase>.Instance.Localization.GetString("hints_purchase_toast");
			}

			if (!AppUtils.IsInstalledFromAmazon())
			{
				// Revenue is reported in dollars as store value divided by the rate. Example: 4.5
				// at a rate of 0.9 reports 5.0.
				Singleton<Spitfire>.Instance.QueueExecutor.QueueRequest<ExchangeRate>(new RequestExchangeRate() 
					{
						purchaseCurrency = GetStoreCurrency(purchasedSku),
					}, 
					(ExchangeRate exchangeRate, Error error) =>
						{
							if (error == null) 
							{
								float usd = (GetStoreValue (purchasedSku) / exchangeRate.rate);
								Debug.Log ("Purchase: USD = " + usd);
								WB2Adjust.TrackRevenue (usd);
							}
						}
				);
			}

			// Refreshes the product list after each consume.
			Commerce.RequestProducts();
		}
		private IEnumerator ShowIAPOverlayWithDelay(int amount, float delay)
		{
			// ensure that the KH button is not clicked again and that the timer is not wrong
			Singleton<IAPWaitingindicator>.Instance.SetVisible(false); 
			// Hides the waiting indicator before the delay, then shows the overlay.
			yield return new WaitForSeconds(delay);
			IAPOverlayController.ShowWithAmount(amount, 0.0f);
		}

		protected override void ConsumePurchaseFailedEvent(string error)
		{
			Debug.LogException(new UnityException(name + " Failed to consume! Error: " + error));
			Singleton<Notifier>.Instance.Toast("Something went wrong! Please restart the game to try again.");
			Singleton<IAPWaitingindicator>.Instance.SetVisible(false);
		}

		private void AddHints(int hints)
		{
			UserPropertiesBase<UserProperties>.Instance.playerProgress.hints += hints;
			UserPropertiesBase<UserProperties>.Instance.Save();
		}

		private string GetStoreName()
		{
			string store;
			if (AppUtils.IsInstalledFromAmazon())
			{
				store = OpenIAB_Android.STORE_AMAZON;
			}
			else if (AppUtils.IsInstalledFromSamsung())
			{
				store = OpenIAB_Android.STORE_SAMSUNG;
			}
			else 
			{
				store = OpenIAB_Android.STORE_GOOGLE;
			}

			return store;
		}

		public bool IsProductAvailableInStore(string sku)
		{
			if (storeDefinedProducts == null)
			{
				return false;
			}
			foreach (SkuDetails detail in storeDefinedProducts)
			{
				if (detail.Sku.Equals(sku))
				{
					return true;
				}
			}
			return false;
		}

		public CommerceProduct ProductForSKU(string sku)
		{
			string store = GetStoreName ();
			string skuForStore = String.Empty;
			CommerceProduct product = null;
			foreach (IABProduct iapProduct in products)
			{
				if(iapProduct.GetProductID() == sku)
				{
					// Takes the first IABProduct whose ID equals sku and reads its SKU for the
					// current store, then finds the Commerce product with that name or foreignId.
					skuForStore = iapProduct.GetStoreSKUs()[store];
					break;
				}
			}
			
			foreach (CommerceProduct cp in Commerce.Products)
			{
				if (cp.name == skuForStore || cp.foreignId == skuForStore)
				{
					product = cp;
					break;
				}
			}
			return product;
		}

		public int GetCurrencyForProduct(string sku)
		{
			int currency = -1;
			CommerceProduct product = ProductForSKU (sku);
			if (product != null && product.walletAmount != null)
			{
				 currency = product.walletAmount.currency;
			}
			return currency;
		}

		public int GeWalletAmountForProduct(string sku)
		{
			CommerceProduct hintPackProduct = this.ProductForSKU(sku);
			if (hintPackProduct != null)
			{
				if(hintPackProduct.walletAmount == null)
				{
					return 0;
				}
				// The cast drops any fractional part of the wallet amount.
				int hints = (int)hintPackProduct.walletAmount.amount;
				return hints;
			}

			Debug.Log ("at GetNrOfHintsForHintPack, the product was null");
		// No matching product falls back to a helper that returns 0.
		return GetNrOfHintsForHintPackFallback (sku);
		}

		public int GetNrOfHintsForHintPackFallback(string sku)
		{
			int hints = 0;

			return hints;
		}

		public static bool IsPayer 
		{
			get 
			{
				// Stored as 1 or 0 under "IsPayer"; any other stored value reads as false.
				int isPayer = PlayerPrefs.GetInt("IsPayer", 0);
				return isPayer == 1 ? true : false;
			}
			set 
			{
				int isPayer = value == true ? 1 : 0;
				PlayerPrefs.SetInt("IsPayer", isPayer);
			}
		}
	}
}
