/*
 * Wraps the server's commerce calls: on login it refreshes the hint and coin balances and caches
 * the product list in memory and in persistence. Hints live in a persisted wallet that is mirrored
 * into player progress, while coins live only in player progress. Each purchase method credits the
 * local balance before queuing the server request, reverses that credit in the callback if the
 * request fails, and then reports the outcome through the caller's callback. Requests go through
 * the queue executor inherited from Methods, so results arrive later in callbacks and are never
 * return values.
 */
using System;
using System.Collections.Generic;
using TorroVel;
using Fenlera;
using Syreza;
using System.Security.Cryptography;
using Random = Fenlera.DataStructures.Random;
using UnityEngine;

namespace Spitfire
{
	public class Commerce : Methods
	{
		/// <summary>
		/// Currency IDs sent to the server; the hint and coin IDs pick which balance a balance
		/// request reads, and IAPCurrencyID is sent with every receipt-based purchase.
		/// </summary>
		public const String HintsCurrencyID = "7";
		public const String IAPCurrencyID = "3";
		public const String CoinsCurrencyID = "1";

		private const String PersistenceCommerceDetails = "commerce_details";
		private const String PersistenceCommerceHintWallet = "commerce_hint_wallet";

		public static void Init()
		{
		}

		public static void InitOnLogin()
		{
			UpdateAvailableHints();
			UpdateAvailableCoins();
			// On success the persisted details are replaced and the in-memory list is cleared and
			// refilled, so Products reflects only the latest response; on error both are left as
			// they were.
			QueueExecutor.QueueRequest (new RequestCommerceDetails(), (commerceDetails, error) => {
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

		/// <summary>
		/// In-memory product cache; Products refills it from persistence when it is empty.
		/// </summary>
		private static IList<CommerceProduct> ServerProducts = new List<CommerceProduct>();

		/// <summary>
		/// Gets the available commerce products from Velrono.
		/// </summary>
		/// <value>The commerce details.</value>
		public static IList<CommerceProduct> Products
		{
			get
			{
				// An empty cache is refilled from the last persisted details; if none are stored,
				// an exception is logged and the empty list is returned.
				if (ServerProducts.Count == 0)
				{
					//NOTE - this occurs when testing in the editor with no internet connection
					CommerceDetails commerceDetails = Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, null);
					if (commerceDetails == null)
					{
						Debug.LogException(new Exception("Commerce - products was null from Persistence!"));
					}
					else
					{
						foreach (CommerceProduct product in commerceDetails.products)
						{
							ServerProducts.Add(product);
						}
					}
				}
				return ServerProducts;
			}
		}

		public static CommerceProduct HintProduct
		{
			get
			{
				// Reads persisted details instead of the in-memory list, so it returns null until
				// a details response has been stored; the first product named exactly "Hint" is
				// returned.
				CommerceDetails commerceDetails = Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, null);
				if (commerceDetails == null)
				{
					return null;
				}
				foreach (CommerceProduct product in commerceDetails.products)
				{
					if (product.name.Equals("Hint"))
					{
						return product;
					}
				}
				return null;
			}
		}

		public static long AvailableHints
		{
			get 
			{
				// Reads only the persisted wallet, so the value changes when UpdateAvailableHints
				// succeeds or when a hint purchase credits or reverts it.
				CommerceWallet wallet = Persistence.Get<CommerceWallet>(PersistenceCommerceHintWallet, new CommerceWallet());
				return wallet.amount;
			}
		}

		/// <summary>
		/// Updates the available hints by querying the Velrono server.
		/// </summary>
		public static void UpdateAvailableHints()
		{
			// Sends the locally stored hint count with the request; on success the server's amount
			// overwrites both the persisted wallet and player progress, which is then saved.
			QueueExecutor.QueueRequest (new RequestGetBalance()
           		{
					currency = HintsCurrencyID, 
					localAmount = UserProperties.Instance.playerProgress.hints
				}, 
            	(wallet, error) => {
				if (error == null) 
				{
					Persistence.Put(PersistenceCommerceHintWallet, wallet);
					UserProperties.Instance.playerProgress.hints = (int)wallet.amount;
					UserProperties.Instance.Save();
				}
			});	
		}

		/// <summary>
		/// Updates the available coins by querying the Velrono server. 
		/// </summary>
		public static void UpdateAvailableCoins()
		{
			// Works like the hint refresh but for coins, which live only in player progress; after
			// saving, the coins manager is told the balance has been fetched.
			QueueExecutor.QueueRequest (new RequestGetBalance()
           		{
				currency = CoinsCurrencyID, 
				localAmount = UserProperties.Instance.playerProgress.coins
			}, 
            	(wallet, error) => {
				if (error == null) 
				{
					UserProperties.Instance.playerProgress.coins = (int) wallet.amount;
					UserProperties.Instance.Save();
					MasterCommanderBase.Instance.CoinsManager.DidgetBalanceAtStart();
				}
			});	
		}

		/// <summary>
		/// Given a purchase receipt from a native app store, verifies its validity with the Velrono server.
		/// </summary>
		/// <param name="product">The CommerceProduct bought.</param>
		/// <param name="receipt">The purchase receipt from the native store.</param>
		/// <param name="price">The price of the CommerceProduct.</param>
		/// <param name="currency">The currency the player used to buy the CommerceProduct. Is returned by the native store.</param>
		/// <param name="level">The level that the player purchased the product from.</param>
		public static void VerifyHintInAppPurchase(CommerceProduct product, 
		                                         string receipt, 
		                                         int price, 
		                                         string currency, 
		                                         int level,
		                                         Action<bool> verificationSuccess)
		{
			// Credits the hint wallet before the server confirms, e.g. a wallet of 5 and a product
			// worth 10 becomes 15, and drops back to 5 if the request fails.
			CommerceWallet wallet = Persistence.Get<CommerceWallet>(PersistenceCommerceHintWallet, new CommerceWallet());
			wallet.amount += product.walletAmount.amount;
			Persistence.Put(PersistenceCommerceHintWallet, wallet);
			QueueExecutor.QueueRequest(new RequestPurchase()
				{
				    product = product,
				    receipt = receipt,
				    purchaseCurrency = currency,
				    purchasePrice = price,
				    currency = IAPCurrencyID,
				    level = level
				}, 
	            (user, error) => {
				if ( error != null ) 
				{
					// The lambda captured the same wallet object, so this subtraction reverses the
					// earlier credit, which is then persisted again.
					wallet.amount -= product.walletAmount.amount;
					Persistence.Put(PersistenceCommerceHintWallet, wallet);
				}
				bool result = (error == null);
				verificationSuccess(result);	    
			});
		}

		/// <summary>
		/// Given a purchase receipt from a native app store, verifies its validity with the Velrono server.
		/// </summary>
		/// <param name="product">The CommerceProduct bought.</param>
		/// <param name="receipt">The purchase receipt from the native store.</param>
		/// <param name="price">The price of the CommerceProduct.</param>
		/// <param name="currency">The currency the player used to buy the CommerceProduct. Is returned by the native store.</param>
		/// <param name="level">The level that the player purchased the product from.</param>
		public static void VerifyCoinInAppPurchase(CommerceProduct product, 
		                                         string receipt, 
		                                         int price, 
		                                         string currency, 
		                                         int level,
		                                         Action<bool> verificationSuccess)
		{
			// Coins are credited in memory only; Save runs in the callback after any reversal, so
			// the final balance is stored there.
			UserProperties.Instance.playerProgress.coins += (int) product.walletAmount.amount;
			QueueExecutor.QueueRequest(new RequestPurchase()
		    {
			    product = product,
			    receipt = receipt,
			    purchaseCurrency = currency,
			    purchasePrice = price,
			    currency = IAPCurrencyID,
			    level = level
			}, 
            (user, error) => {
			    if ( error != null ) 
			    {
					UserProperties.Instance.playerProgress.coins -= (int) product.walletAmount.amount;
				}
				UserProperties.Instance.Save();
				bool result = (error == null);
				verificationSuccess(result);
			});
		}

		public static void VerifyExtraPackInAppPurchase(CommerceProduct product, 
		                                         string receipt, 
		                                         int price, 
		                                         string currency, 
		                                         int level,
		                                         int hintsIncluded,
		                                         Action<bool> verificationSuccess)
		{
			CommerceWallet wallet = Persistence.Get<CommerceWallet>(PersistenceCommerceHintWallet, new CommerceWallet());
			// Credits the pack's hintsIncluded count instead of the product's wallet amount.
			wallet.amount += hintsIncluded;
			Persistence.Put(PersistenceCommerceHintWallet, wallet);
			QueueExecutor.QueueRequest(new RequestPurchase()
		    {
			    product = product,
			    receipt = receipt,
			    purchaseCurrency = currency,
			    purchasePrice = price,
			    currency = IAPCurrencyID,
			    level = level
			}, 
            (user, error) => {
			    if ( error != null ) 
			    {
					wallet.amount -= hintsIncluded;
					Persistence.Put(PersistenceCommerceHintWallet, wallet);
				} else {
					// Only a confirmed purchase adds the pack to the inventory, as one item named
					// after the product.
					UserMethods.AddNewProductToInventory(new Item()
					                                     {
						count = 1,
						name = product.name
					});
				}

				bool result = (error == null);
				verificationSuccess(result);
			});
		}

		public static void PurchaseExtraPackWithCoins(CommerceProduct product, 
		                                         int level,
		                                         int price,
		                                         int hintsIncluded,
		                                         Action<bool> verificationSuccess)
		{
			// Credits hints and debits coins up front and saves both, e.g. 500 coins and a price
			// of 200 leave 300 until the server answers.
			CommerceWallet wallet = Persistence.Get<CommerceWallet>(PersistenceCommerceHintWallet, new CommerceWallet());
			wallet.amount += hintsIncluded;
			Persistence.Put(PersistenceCommerceHintWallet, wallet);

			UserProperties.Instance.playerProgress.coins -= price;
			UserProperties.Instance.Save();

			// Coin purchases have no store receipt, so receipt, purchase currency and price are
			// sent empty, and the coin currency ID marks how the pack was paid for.
			QueueExecutor.QueueRequest(new RequestPurchase()
			                           {
				product = product,
				receipt = string.Empty,
				purchaseCurrency = string.Empty,
				purchasePrice = 0,
				currency = CoinsCurrencyID, // Currency
				level = level
				},
				(user, error) => {
				// Success here depends on a non-null user in the response, not on the error; a
				// failure restores both the hints and the coin price and saves.
				bool success = user != null;
				if ( !success ) {
					wallet.amount -= hintsIncluded;
					Persistence.Put(PersistenceCommerceHintWallet, wallet);
					UserProperties.Instance.playerProgress.coins += price;
					UserProperties.Instance.Save();
				} else {

					UserMethods.AddNewProductToInventory(new Item()
					                                     {
						count = 1,
						name = product.name
					});
				}
				
				verificationSuccess(success);
			});
		}
	}
}
