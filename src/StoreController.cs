/*
 * Builds and shows a store screen that lists in-app products. Open pushes the cached
 * ViewController onto the navigation stack only when the device reports a network route, and
 * otherwise shows an error toast. Awake stores that ViewController in a static field that Open
 * depends on, and Start subscribes OnWillShow. Each time the view is about to show, OnWillShow
 * trims the share section, creates one clickable row per store-available product (reusing rows
 * kept in productRows by row index), grows contentView for each new row, and calls UpdatePositions
 * to stack the rows under the share view. A row click passes its row index to PurchaseAction,
 * which buys that row's sku.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Fenlera;
using System.Linq;
using Syreza;
using OnePF;

public class StoreController : MonoBehaviour 
{
	public RectTransform contentView;
	public RectTransform shareView;
	public bool showShareView;

	[SerializeField]
	[Tooltip("The product row prefab to init several times for each product")]
	private StoreProductController productRowPrefab;

	public GameObject twitterButton;
	public Text shareText;


	private UserProperties userProperties;
	private Syreza.Localization localisation;

	// stores instantiated StoreProductControllers indexed by rowId
	private Dictionary<int, StoreProductController> productRows = new Dictionary<int, StoreProductController>();

	/// <summary>
	/// Static so the static Open can reach it; it is assigned in Awake, so Open relies on a
	/// StoreController having awakened first.
	/// </summary>
	private static ViewController viewController;
	public static void Open()
	{
		// Only LAN or carrier reachability lets the store open; NotReachable takes the toast
		// branch.
		if ((Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) || 
			(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork))
		{
			Singleton<NavigationManager>.Instance.Push(viewController);
			Debug.Log ("Internet");
		}
		else
		{
			Debug.Log ("No Internet");
			MessageToast.Show(Singleton<MasterCommanderBase>.Instance.Localization.GetString("no_network_message"), MessageType.Error);
		}
	}

	private void Awake()
	{
		viewController = GetComponent<ViewController>();
	}

	private void Start () 
	{
		userProperties = UserPropertiesBase<UserProperties>.Instance;
		localisation = Singleton<MasterCommanderBase>.Instance.Localization;
		// OnWillShow runs on every later show of this view, not just the first, so it is written
		// to reuse rows it already built.
		viewController.OnWillShow += OnWillShow;
	}
		
	public void PurchaseAction(int productIndex)
	{
		Debug.Log ("Buying product " + productIndex);
		GeniusIABManager iabManager = Singleton<IABManager>.Instance as GeniusIABManager;
		if (iabManager.IsInited())
		{
			// Row keys run from 0 upward without gaps because OnWillShow adds them in rowCount
			// order, so comparing with Count bounds the lookup from above.
			if (productIndex < productRows.Count)
			{			
				iabManager.PurchaseProduct (productRows[productIndex].sku);
			}
			else 
			{
				Debug.LogError("Tried to purchase productIndex " + productIndex + " which is not defined");
			}
		}
		else 
		{
			// A billing manager that has not finished initialising refuses the purchase with a
			// localized toast instead of calling into the store.
			MessageToast.Show (localisation.GetString ("could_not_purchase"), MessageType.Error);
		}
	}

	private void TryRemoveShareButtons()
	{
		bool displayButtons = true;

		if (!Singleton<SocialManager>.Instance.IsTwitterAvailable()) 
		{
			if (twitterButton != null)
			{
				Destroy(twitterButton);
			}
			displayButtons = false;
		}
		bool hintSharesAvailable = userProperties.playerProgress.hintShareRemaining > 0;
		// Hides the share view at most once: clearing showShareView stops later shows from
		// shrinking contentView again. Example: contentView height 600 and share view height 120
		// leave 480.
		if (!hintSharesAvailable && showShareView)
		{
			showShareView = false;
			shareView.gameObject.SetActive(false);
			contentView.sizeDelta = new Vector2(contentView.sizeDelta.x, contentView.sizeDelta.y - shareView.sizeDelta.y);
		}
	}

	private void UpdatePositions()
	{
		try
		{
			GeniusIABManager iabManager = Singleton<IABManager>.Instance as GeniusIABManager;
			if (iabManager.IsInited())
			{
				if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer)) 
				{
					int rowCount = 0;

					// With the share view active, rows start one row height lower. Example: share
					// view at y 0, row height 100, rowCount 2 and share active gives y = 0 - (2 +
					// 1) * 100 = -300.
					int shareOffset = shareView.gameObject.activeSelf ? 1 : 0;

					foreach (var productId in iabManager.productIds)
					{
						// rowCount counts only store-available products, the same filter
						// OnWillShow used, so each index finds the row built for it.
						if (iabManager.IsProductAvailableInStore (productId))
						{
							StoreProductController row = null;
							if (productRows.TryGetValue(rowCount, out row))
							{
								row.transform.localPosition = new Vector2(row.transform.localPosition.x, shareView.transform.localPosition.y - (rowCount + shareOffset) * row.GetComponent<RectTransform>().sizeDelta.y);
							}
							rowCount++;
						}
					}
				}
			}
		}
		catch
		{
			return;
		}
	}

	private void OnWillShow()
	{
		// Writes the result back into shareText, so 10 replaces the {0} placeholder on the first
		// show and later shows format the already filled text.
		shareText.text = string.Format (shareText.text, 10).ToUpper();

		// Runs first so the share view's final active state is in place before UpdatePositions
		// reads it.
		TryRemoveShareButtons();
		try
		{
			GeniusIABManager iabManager = Singleton<IABManager>.Instance as GeniusIABManager;
			if (iabManager.IsInited())
			{
				if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer)) 
				{
					int rowCount = 0;

					int shareOffset = shareView.gameObject.activeSelf? 0 : 1;

					foreach (var productId in iabManager.productIds)
					{
						if (iabManager.IsProductAvailableInStore (productId))
						{
							StoreProductController productRow = null;
							// Rows kept from an earlier show are reused as they are; only missing
							// indices are instantiated, so their labels are set once.
							if (!productRows.TryGetValue (rowCount, out productRow))
							{
								productRow = Instantiate (productRowPrefab) as StoreProductController;
								// Passing false keeps the prefab's local layout values instead of
								// preserving its world position.
								productRow.transform.SetParent (contentView, false);
								productRow.rowId = rowCount;
								productRow.sku = productId;

								// set price and name
								productRow.priceLabel.text = iabManager.GetStorePrice (productId);
								productRow.productLabel.text = iabManager.GeWalletAmountForProduct (productId) + " " + localisation.GetString("main_stats_hints").ToUpper();

								// add the on click event
								EventTrigger trigger = productRow.GetComponent<EventTrigger> ();
								EventTrigger.Entry entry = new EventTrigger.Entry();
								entry.eventID = EventTriggerType.PointerClick;
								// productRow is declared inside the loop, so each closure holds
								// its own row and reads its rowId at click time.
								entry.callback.AddListener( (eventData) => { PurchaseAction( productRow.rowId ); } );
								trigger.triggers.Add( entry );

								// add to dictionary
								productRows.Add (rowCount, productRow);

								// set the contentView correct
								contentView.sizeDelta = new Vector2 (contentView.sizeDelta.x, contentView.sizeDelta.y + productRow.GetComponent<RectTransform> ().sizeDelta.y);
							}
							rowCount++;
						}
					}
				}
			}
			else
			{
				MessageToast.Show(localisation.GetString("no_network_message"), MessageType.Error);
			}
		}
		catch (NullReferenceException e)
		{
			Debug.LogError("Failed to set store price and names. Exception:" + e.Message);
		}

		// Also warns when no row exists after building, or the first row is inactive.
		if (productRows.Count == 0 || !productRows[0].gameObject.activeSelf)
		{
			MessageToast.Show(localisation.GetString("no_network_message"), MessageType.Error);
		}
		// Positions are recomputed on every show, for reused rows too.
		UpdatePositions();
	}
}
