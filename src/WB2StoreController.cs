/*
 * Hint-pack store screen. Awake stores the view controller in a static field so the static Open
 * can push it, but only when the network is reachable. Each time the view is about to show, rows
 * are created or refreshed from the IAB manager's product list on Android and iPhone only, and
 * kept in productRows under consecutive row ids. UpdatePositions then stacks the rows under the
 * header divider, sizes the content and places the share view below it. Tapping a row calls
 * PurchaseAction with its row id, which looks up the SKU to buy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TorroVel;

public class WB2StoreController : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Image headerDivider;

	public RectTransform contentView;
	public StoreShareController shareView;

	[Tooltip("The product row prefab to init several times for each product")]
	[SerializeField] StoreProductController productRowPrefab;

	/// <summary>
	/// Static so Open can reach it without an instance. Assigned in Awake; if several instances
	/// wake, the last one wins.
	/// </summary>
	static Fenlera.ViewController viewController;

	private UserProperties userProperties;
	private Syreza.Localization localisation;

	/// <summary>
	/// Content height captured in Start before any rows exist; UpdatePositions adds row heights to
	/// it.
	/// </summary>
	private float origSizeY = 0.0f;

	/// <summary>
	/// Keys are row ids 0..n-1 in creation order, and each key equals its row's rowId.
	/// </summary>
	Dictionary<int, StoreProductController> productRows = new Dictionary<int, StoreProductController>();

	void Awake()
	{
		viewController = GetComponent<Fenlera.ViewController>();
	}

	void Start()
	{
		userProperties = Fenlera.UserPropertiesBase<UserProperties>.Instance;
		localisation = Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization;

		// Subscribed in Start, so rows are built on every show rather than once.
		viewController.OnWillShow += OnWillShow;

		origSizeY = contentView.sizeDelta.y;
	}

	void OnWillShow()
	{
		shareView.UpdateVisibility();

		try
		{
			var _GIABManager = Fenlera.Singleton<Fenlera.IABManager>.Instance as Syreza.GeniusIABManager;

			if (_GIABManager.IsInited())
			{
				Debug.Log("Storecontroller: IABMANAGER is inited....");
				if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
				{
					var _rowId = 0;
					var _sharingIsActive = shareView.gameObject.activeSelf ? 0 : 1;

					foreach (string _sku in _GIABManager.productIds)
					{
						var _product = _GIABManager.ProductForSKU(_sku);
						// A SKU gets a row only if its product has type 3 and a wallet amount
						// whose currency renders as "7", and the store reports it available.
						var _isProductOfTypeCurrencyWallet = _product != null &&
										_product.type == 3 &&
										_product.walletAmount != null && _product.walletAmount.currency.ToString() == "7";

						if (_GIABManager.IsProductAvailableInStore(_sku) && _isProductOfTypeCurrencyWallet)
						{
							StoreProductController _productRow = null;

							// Row ids count only qualifying SKUs, so existing rows are refreshed
							// in place by position. Rows beyond the current count are left as they
							// are.
							if (!productRows.TryGetValue(_rowId, out _productRow))
							{
								_productRow = Instantiate(productRowPrefab) as StoreProductController;
								_productRow.transform.SetParent(contentView, false);
								_productRow.rowId = _rowId;
								_productRow.sku = _sku;
								_productRow.priceLabel.text = _GIABManager.GetStorePrice(_sku);
								_productRow.productLabel.text = _GIABManager.GeWalletAmountForProduct(_sku) + " " + localisation.GetString("main_stats_hints").ToUpper();
								_productRow.SetNumHints(_GIABManager.GeWalletAmountForProduct(_sku));

								var _eventTrigger = _productRow.GetComponent<EventTrigger>();
								var _eventTriggerEntry = new EventTrigger.Entry();
								_eventTriggerEntry.eventID = EventTriggerType.PointerClick;
								// _productRow is declared inside the loop body, so each closure
								// holds its own row and reads its rowId at click time.
								_eventTriggerEntry.callback.AddListener((eventData) => {
									PurchaseAction(_productRow.rowId);
								});

								_eventTrigger.triggers.Add(_eventTriggerEntry);

								productRows.Add(_rowId, _productRow);

								// Grows the content by each new row's height; UpdatePositions
								// later overwrites this height.
								contentView.sizeDelta = new Vector2(contentView.sizeDelta.x, contentView.sizeDelta.y + _productRow.GetComponent<RectTransform>().sizeDelta.y);
							}
							else
							{
								_productRow = productRows[_rowId];
								_productRow.priceLabel.text = _GIABManager.GetStorePrice(_sku);
								_productRow.productLabel.text = _GIABManager.GeWalletAmountForProduct(_sku) + " " + localisation.GetString("main_stats_hints").ToUpper();
								_productRow.SetNumHints(_GIABManager.GeWalletAmountForProduct(_sku));
							}

							_rowId++;
						}
					}
				}
			}
			else
			{
				Debug.Log("Storecontroller: IABMANAGER NOT inited....");
			}
		}
		catch (System.NullReferenceException error)
		{
			Debug.LogError("Failed to set store price and names. Exception:" + error.Message);
		}

		// Toasts when there are no rows at all or when the first row is inactive.
		if (productRows.Count == 0 || productRows [0].gameObject.activeSelf == false) {
			Fenlera.Singleton<Notifier>.Instance.Toast(Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("store_error"));
		}

		UpdatePositions();
	}

	public static void Open()
	{
		// Only carrier-data or local-network reachability opens the store; anything else shows a
		// toast.
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
			Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			Fenlera.Singleton<Fenlera.NavigationManager>.Instance.Push(viewController);
			Debug.Log("Internet");
		} else {
			Debug.Log("No Internet");
			Fenlera.Singleton<Notifier>.Instance.Toast(Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("no_network_message"));
		}
	}

	void UpdatePositions()
	{
		float rowSizeY = 0.0f;

		try
		{
			var _giapManager = Fenlera.Singleton<Fenlera.IABManager>.Instance as Syreza.GeniusIABManager;

			if (_giapManager.IsInited())
			{
				if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
				{
					var _itemId = 0;

					foreach (string _sku in _giapManager.productIds)
					{
						if (_giapManager.IsProductAvailableInStore(_sku))
						{
							StoreProductController _productRow = null;

							if (productRows.TryGetValue(_itemId, out _productRow))
							{
								rowSizeY = _productRow.GetComponent<RectTransform>().sizeDelta.y;
								var realHeaderDividerSizeY = Fenlera.RectTransformExtensions.GetRealSizeForRectTransform(
									headerDivider.transform as RectTransform
								).y;

								var _localPosRowX = _productRow.transform.localPosition.x;
								// With the divider at y 0, a divider height of 40 and rows 100
								// tall, index 2 goes to y -240. The index counts every available
								// SKU, not just wallet rows.
								var _localPosRowY = headerDivider.transform.localPosition.y - realHeaderDividerSizeY - _itemId * rowSizeY;
	
								_productRow.transform.localPosition = new Vector2(
									_localPosRowX,
									_localPosRowY
								);
							}
							_itemId++;
						}
					}
				}
			}
		}
		catch
		{
		}

		// With an original height of 500 and three rows 100 tall, the content becomes 800 tall.
		var deltaYRowsPlus = origSizeY + rowSizeY * productRows.Count;
		var deltaYShareView = (shareView.transform as RectTransform).sizeDelta.y;
		var deltaYRowsPlusShare = origSizeY + deltaYShareView;
		var deltaShareViewDivider = 0f;

		// When sharing remains, the content is raised by half the share view's height: a 200-tall
		// share view puts the content at y 100.
		if (shareView.GetComponent<StoreShareController>().HasShareRemaining()) {
			deltaShareViewDivider = deltaYShareView / 2.0f;
		}

		contentView.sizeDelta = new Vector2(contentView.sizeDelta.x, deltaYRowsPlus);

		contentView.transform.localPosition = new Vector3(
			contentView.transform.localPosition.x,
			deltaShareViewDivider,
			contentView.transform.localPosition.z
		);

		// Places the share view half the content height below the content's y; continuing the
		// example, 100 - 400 gives -300.
		shareView.transform.localPosition = new Vector3(
			shareView.transform.localPosition.x,
			contentView.transform.localPosition.y - (deltaYRowsPlus / 2.0f),
			shareView.transform.localPosition.z
		);
	}

	public void PurchaseAction(int productIndex)
	{
		Debug.Log("Buying product " + productIndex);

		var _giftManager = Fenlera.Singleton<Fenlera.IABManager>.Instance as Syreza.GeniusIABManager;

		if (_giftManager.IsInited())
		{
			// Keys run 0..n-1 without gaps, so an index below the count always has a row.
			if (productIndex < productRows.Count)
			{
				_giftManager.PurchaseProduct(productRows[productIndex].sku);
			}
			else
			{
				Debug.LogError("Tried to purchase productIndex " + productIndex + " which is not defined");
			}
		}
		else
		{
			Fenlera.Singleton<Notifier>.Instance.Toast(localisation.GetString("could_not_purchase"));
		}
	}

	/// <summary>
	/// Builds four rows with ids 0-3 and fixed SKU and price labels, wired to PurchaseAction. It
	/// must run before any rows exist, since Dictionary.Add throws on an existing key.
	/// </summary>
	void SetupDebugProducts()
	{
		for (int i = 0; i < 4; ++i)
		{
			StoreProductController _productRow = null;

			_productRow = Instantiate(productRowPrefab) as StoreProductController;
			_productRow.transform.SetParent(contentView, false);
			_productRow.rowId = i;
			_productRow.sku = "HINT PACK " + i;
			_productRow.priceLabel.text = "7 SEK";
			_productRow.productLabel.text = i.ToString() + localisation.GetString("main_stats_hints").ToUpper();


			var _eventTrigger = _productRow.GetComponent<EventTrigger>();
			var _eventTriggerEntry = new EventTrigger.Entry();
			_eventTriggerEntry.eventID = EventTriggerType.PointerClick;
			_eventTriggerEntry.callback.AddListener((eventData) => {
				PurchaseAction(_productRow.rowId);
			});

			_eventTrigger.triggers.Add(_eventTriggerEntry);

			productRows.Add(i, _productRow);

			Debug.Log("Added product " + i);
		}

		Debug.Log("ProductRows now cointains " + productRows.Count);
	}
}
