/*
 * Shows a purchase modal for one extra pack and buys it with either coins or an in-app purchase,
 * depending on whether the pack manager reports the coin store as enabled. Start picks the payment
 * mode and wires the purchase-outcome listeners. Init then fills the texts, icon and color from
 * the pack data and pushes the modal onto navigation. Either buy path puts the buttons into a
 * purchasing state that blocks touches. A purchase response or a verification failure starts a
 * delayed ownership check, which either grants the included hints and closes the modal or unlocks
 * the buttons; a store failure unlocks them directly.
 */
using TorroVel;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;

	public class ExtraPackModalController : MonoBehaviour
	{
		[SerializeField] public WBViewController viewController;

		[SerializeField] private GameObject coinsButton;
		[SerializeField] private GameObject iapButton;

		[SerializeField] private Image background;
		[SerializeField] private Text nameText;
		[SerializeField] private Image iconImage;
		[SerializeField] private Text descriptionText;
		[SerializeField] private Text coinsPriceText;
		[SerializeField] private Text moneyPriceText;
		[SerializeField] private Text extraHintsText;

		[SerializeField] private GameObject touchDisabler;

		[SerializeField] private Text buyText;
		[SerializeField] private Text buyingText;
		[SerializeField] private Text buyTextCoins;
		[SerializeField] private Text buyingTextCoins;

		[SerializeField] private CustomModalHide customModalHide;

		/// <summary>
		/// Assigned in Start from the shared IAB manager cast to GeniusIABManager; it is null until
		/// then, or if that instance is of another type.
		/// </summary>
		private GeniusIABManager iABManager;

		/// <summary>
		/// Set once in Start. It chooses which button is visible, which label pair
		/// SetPurchasingMode toggles, and which hint count is granted.
		/// </summary>
		private bool useCoins;
		private ExtraPackData data;

		void Start()
		{
			useCoins = Singleton<MasterCommanderBase>.Instance.ExtraPackManager.IsCoinStoreEnabled();

			coinsButton.SetActive(useCoins);
			iapButton.SetActive(!useCoins);

			// Any answered RequestPurchase request, like a verification failure below, leads to
			// the same delayed ownership check; the request and response objects are ignored.
			Singleton<SpitfireGameObject>.Instance.QueueExecutor.ListenToRequests((request, response) => {
				DidReceivePurchaseResponse();
			}, new Type[] { typeof(RequestPurchase) });

			iABManager = Singleton<IABManager>.Instance as GeniusIABManager;
			iABManager.VerificationFailed += DidReceivePurchaseResponse;
			// Static event subscription; OnDestroy unsubscribes it.
			OpenIABEventManager.purchaseFailedEvent += PurchaseFailed;
		}

		void OnDestroy()
		{
			if (iABManager != null) {
				iABManager.VerificationFailed -= DidReceivePurchaseResponse;
			}
			OpenIABEventManager.purchaseFailedEvent -= PurchaseFailed;
		}

		/// <summary>
		/// Expects Start to have run. Before that, useCoins is false and iABManager is null, so the
		/// money price is left unchanged and the IAP labels are the ones toggled.
		/// </summary>
		public void Init(ExtraPackData data)
		{
			this.data = data;
			gameObject.SetActive(true);

			SetName();
			SetIcon();
			SetColor();
			SetDescriptionText();
			SetExtraHintsText();
			SetCoinsPriceText();
			SetMoneyPriceText();

			SetPurchasingMode(false);
			
			WBNavigationManager.Instance.Push(viewController);
		}

		public void Close()
		{
			WBNavigationManager.Instance.Pop();
		}

		private void SetName()
		{
			nameText.text = data.categoryLocalized.ToUpper();
		}

		private void SetColor ()
		{
			Color color = Singleton<IconsManager>.Instance.GetColorForCategory(data.name);
			background.color = color;
		}

		private void SetIcon()
		{
			Sprite icon = Singleton<IconsManager>.Instance.GetIconForCategory (data.GetCategory());
			// A missing icon only logs an error, and the image keeps whatever sprite it already
			// had.
			if (icon != null) {
				iconImage.sprite = icon;
			} else {
				Debug.LogError ("ExtraPackModal: Failed to set icon for " + data.GetCategory () + ". Have you defined the icon for this pack?");
			}
		}

		private void SetDescriptionText()
		{
			// The description template gets the level count and the localized category as its
			// first two arguments; the hint-reward sentence is appended after one space.
			string packDescription = string.Format(Singleton<MasterCommanderBase>.Instance.Localization.GetString("extrapack_description"), data.LevelCount.ToString(), data.categoryLocalized);
			string hintReward = string.Format(Singleton<MasterCommanderBase>.Instance.Localization.GetString("extrapack_hint_reward"), data.GetHintsReward().ToString());

			descriptionText.text = packDescription + " " + hintReward;
		}

		private void SetExtraHintsText()
		{
			// Always shows the IAP hint count, whatever the payment mode.
			string extraHintsString = string.Format(Singleton<MasterCommanderBase>.Instance.Localization.GetString("extrapack_hints_included"), data.GetHintsIncludedIAP().ToString());
			extraHintsText.text = extraHintsString.ToUpper();
		}

		private void SetMoneyPriceText()
		{
			if (iABManager != null) {
				moneyPriceText.text = iABManager.GetStorePrice (data.serverProduct.name);
			}
		}

		private void SetCoinsPriceText()
		{
			long coinPrice = GetCoinPrice();
			// -1 from GetCoinPrice means no matching price and is shown as a fixed placeholder; a
			// price of 250 shows "250".
			if (coinPrice > -1) {
				coinsPriceText.text = string.Empty + coinPrice;
			} else {
				coinsPriceText.text = "na";
			}
		}

		private long GetCoinPrice()
		{
			// Returns the amount of the first price whose currency, converted to a string, equals
			// "1". Later matches are ignored, and no match gives -1.
			foreach (CommercePrice price in data.serverProduct.prices)
			{
				if (price.currency + string.Empty == "1")
				{
					return price.amount;
				}
			}

			return -1;
		}

		public void PurchaseWithCoins()
		{
			// With 100 coins and a price of 250, the coin store opens instead of a purchase
			// starting.
			if (Singleton<MasterCommanderBase>.Instance.CoinsManager.GetNumAvailableCoins() < GetCoinPrice())
			{
				OpenCoinStore();
			}
			else
			{
				SetPurchasingMode(true);

				int levelNumber = Singleton<MasterCommanderBase>.Instance.ProgressManager.CurrentLevelForTracking;

				// The success callback only notifies the coins manager. The purchasing state is
				// cleared elsewhere, by PurchaseFailed or by CheckStateChanged when the pack is
				// not owned.
				Spitfire.Commerce.PurchaseExtraPackWithCoins(data.serverProduct, levelNumber, (int) GetCoinPrice(), data.GetHintsIncludedCoins(), (verificationSucess) =>
				{
					if (verificationSucess)
					{
						Singleton<MasterCommanderBase>.Instance.CoinsManager.DidPurchaseExtraPackWithCoins();
					}
				});
			}
		}

		public void OpenCoinStore()
		{
			// Hides this modal before the coin store opens; CoinStoreWillHide shows it again if it
			// is still the active view.
			customModalHide.Hide(() => {});

			CoinStoreController.viewController.OnWillHide += CoinStoreWillHide;
			CoinStoreController.Open (false);
		}

		// If the coin store has been closed AND we have navigated back to show this view, make the hide animation
		// to the bottom of the screen (since we have showed a modal in the meantime we have left that hide state)
		private void CoinStoreWillHide()
		{
			if (Fenlera.Singleton<Fenlera.NavigationManager>.Instance.IsActiveView(viewController)) {
				customModalHide.Show(() => {});
			}

			// Unsubscribing here pairs each OpenCoinStore subscription with exactly one hide, so
			// repeated visits do not stack handlers.
			CoinStoreController.viewController.OnWillHide -= CoinStoreWillHide;
		}

		public void PurchaseWithMoney()
		{
			string sku = data.serverProduct.name;

			Debug.Log("Buying product " + data.serverProduct.name + ", p = " + sku);

			PurchaseIAPAction(sku);
		}

		// Actual IAP call
		public void PurchaseIAPAction(string sku)
		{
			// When the IAB manager is not inited, the purchase is refused with a toast and the
			// buttons stay in their normal state.
			if (iABManager.IsInited())
			{
				SetPurchasingMode (true);
				iABManager.PurchaseProduct(sku);
			}
			else
			{
				MessageToast.Show(Singleton<MasterCommanderBase>.Instance.Localization.GetString("could_not_purchase"), MessageType.Error);
			}
		}

		private void SetPurchasingMode(bool isPurchasing)
		{
			// Coins mode toggles the coin button's labels and IAP mode the IAP button's; the touch
			// disabler blocks input for as long as purchasing is on.
			var normalText = useCoins ? buyTextCoins : buyText;
			var purchasingText = useCoins ? buyingTextCoins : buyingText;

			purchasingText.gameObject.SetActive(isPurchasing);
			normalText.gameObject.SetActive(!isPurchasing);

			touchDisabler.SetActive(isPurchasing);
		}

		/// <summary>
		/// The error code and message are ignored; any failure just unlocks the buttons.
		/// </summary>
		void PurchaseFailed(int errorCode, string errorMessage)
		{
			SetPurchasingMode(false);
		}

		void DidReceivePurchaseResponse()
		{
			StartCoroutine(CheckStateChanged(0.25f));
		}

		IEnumerator CheckStateChanged(float delay)
		{
			// Ownership is read 0.25 s after the response arrives, not at once.
			yield return new WaitForSeconds(delay);

			bool userOwnsProducNow = Singleton<MasterCommanderBase>.Instance.ExtraPackManager.UserOwnsPack(data);

			Debug.Log("+ + DidReceivePurchaseResponse " + userOwnsProducNow);

			if (userOwnsProducNow)
			{
				TryGiveHintsForPurchase();

				Singleton<NavigationManager>.Instance.Pop();
			}
			else
			{
				SetPurchasingMode (false);
			}
		}

		void TryGiveHintsForPurchase()
		{
			// In coins mode with 5 included coin hints, this deposits 5 hints with the EXTRA_PACK
			// reason, notifies the hints manager with (5, 0) and refreshes the available count. A
			// count of zero or less grants nothing.
			int includedHints = useCoins ? data.GetHintsIncludedCoins () : data.GetHintsIncludedIAP ();
			if (includedHints > 0) {
				Spitfire.UserMethods.GiveHints (includedHints, Spitfire.HintDepositRequest.EXTRA_PACK, null);
				Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven (includedHints, 0);
				Spitfire.Commerce.UpdateAvailableHints ();
			}
		}
	}
