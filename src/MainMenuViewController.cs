/*
 * Drives the main menu screen. It hooks the lifecycle events of the WBViewController on the same
 * object and points the IAP overlay's static hint targets at this menu while it is shown. It also
 * chooses between a plain layout and a seasonal campaign layout. SetCampaignLayout is the central
 * step: it runs from Start, on every will-show, when campaign configs are mapped, when a modal
 * hides and on app resume. It sets the button alignment and the background layers together. The
 * campaign and modal subscriptions live between OnWillShow and OnWillHide, and OnDestroy removes
 * them if the menu goes away first.
 */
using System.Runtime.CompilerServices;
using Syreza;
using Firebase.Messaging;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuViewController : MonoBehaviour
{
	[SerializeField]
	private VerticalLayoutGroup buttonLayout;

	[SerializeField]
	private Transform iapHintTargetTransform;

	[SerializeField]
	private HintAmountController hintAmountController;

	[SerializeField]
	private ParticleSystem hintButtonPs;

	[SerializeField]
	private RankDataSource rankDataSource;

	[SerializeField]
	private HeaderTitleActivator headerTitleActivator;

	[SerializeField]
	private GameObject campaignLayout;

	[SerializeField]
	private Image campaignForegroundHill;

	[SerializeField]
	private BackgroundLayerController backgroundLayerController;

	[SerializeField]
	private GameObject crossPromoButton;

	/// <summary>
	/// Cached in Start; SetCampaignLayout uses it to ask whether this menu is the active view.
	/// </summary>
	private WBViewController viewController;

	/// <summary>
	/// Guards OnApplicationPause so a resume before Start has finished does not run
	/// SetCampaignLayout without viewController and the layout setup.
	/// </summary>
	private bool hasCalledStart;

	public enum ButtonLayoutVerticalAlignment
	{
		Top,
		Bottom
	}

	private void Start()
	{
		MasterCommanderBase.Instance.Localization.LoadLanguageSetting();
		viewController = base.GetComponent<WBViewController>();
		viewController.OnWillShow += OnWillShow;
		viewController.OnShown += OnShown;
		viewController.OnBackPressed += OnBackButtonPressed;
		viewController.OnWillHide += OnWillHide;
		viewController.OnHidden += OnHidden;
		SetButtonLayoutAlignment();
		SetIAPAnimationReferences(true);
		backgroundLayerController.ShowMainMenuBackground(true);
		// Runs after the client-property alignment, so a shown campaign layout can override it to
		// Top.
		SetCampaignLayout();
		hasCalledStart = true;
		DataHolder.Instance.OnCampaignConfigsMapped += SetCampaignLayout;
	}

	private void OnDestroy()
	{
		// Unsubscribes only from singletons that report alive, so destroying the menu does not
		// reach a singleton that is gone.
		if (DataHolder.IsAlive()) DataHolder.Instance.OnCampaignConfigsMapped -= SetCampaignLayout;
		if (NavigationManager.IsAlive()) NavigationManager.Instance.OnModalHidden -= ModalHidden;
	}

	private void ModalHidden(ViewController viewController)
	{
		SetCampaignLayout();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Refreshes only on resume (pauseStatus false).
		if (!pauseStatus && hasCalledStart)
		{
			SetCampaignLayout();
		}
	}

	private void OnWillShow()
	{
		// Re-subscribed on every show because OnWillHide removes it; Start also subscribes, so the
		// handler is removed first to keep a single one.
		DataHolder.Instance.OnCampaignConfigsMapped -= SetCampaignLayout;
		DataHolder.Instance.OnCampaignConfigsMapped += SetCampaignLayout;
		// Subscribed only while the menu is shown; OnWillHide and OnDestroy remove it.
		NavigationManager.Instance.OnModalHidden += ModalHidden;
		backgroundLayerController.ShowMainMenuBackground(true);
		SetCampaignLayout();
	}

	private void OnShown()
	{
		DataHolder.Instance.ActivateMainCampaign();
		headerTitleActivator.ShowLogo(true);
		SetIAPAnimationReferences(true);
	}

	private void OnWillHide()
	{
		DataHolder.Instance.OnCampaignConfigsMapped -= SetCampaignLayout;
		NavigationManager.Instance.OnModalHidden -= ModalHidden;
		// The campaign background is cleared here only while the main campaign is active; with a
		// seasonal campaign active it stays on.
		if (DataHolder.Instance.ActiveCampaign.IsMain())
		{
			backgroundLayerController.ShowCampaignBackground(false);
		}
		backgroundLayerController.ShowMainMenuBackground(false);
		backgroundLayerController.ShowMainMenuCampaignGradient(false);
	}

	private void OnHidden()
	{
		SetIAPAnimationReferences(false);
	}

	/// <summary>
	/// The overlay holds these in static fields, so they point at this menu only between show and
	/// hide; clearing them on hide stops the overlay from using this menu's objects while it is
	/// hidden.
	/// </summary>
	private void SetIAPAnimationReferences(bool set)
	{
		if (set)
		{
			IAPOverlayController.hintTargetTransform = iapHintTargetTransform;
			IAPOverlayController.hintAmountController = hintAmountController;
			IAPOverlayController.hintButtonPs = hintButtonPs;
		}
		else
		{
			IAPOverlayController.hintTargetTransform = null;
			IAPOverlayController.hintAmountController = null;
			IAPOverlayController.hintButtonPs = null;
		}
	}

	private void OnBackButtonPressed()
	{
		WBViewController menuViewController = base.GetComponent<WBViewController>();
		// Back on the active menu quits the app; anywhere else it goes to the view controller.
		if (WBNavigationManager.Instance.IsActiveView(menuViewController))
		{
			Application.Quit();
			return;
		}
		menuViewController.OnBackButtonPressed();
	}

	private void SetButtonLayoutAlignment()
	{
		// The client property defaults to false, which gives Bottom alignment.
		bool moreGamesEnabled = Common.GetClientProperty("MoreGamesEnabled", false);
		if (moreGamesEnabled)
		{
			SetButtonLayoutAlignment(ButtonLayoutVerticalAlignment.Top);
			return;
		}
		SetButtonLayoutAlignment(ButtonLayoutVerticalAlignment.Bottom);
	}

	private void SetButtonLayoutAlignment(ButtonLayoutVerticalAlignment alignment)
	{
		switch (alignment)
		{
		case ButtonLayoutVerticalAlignment.Top:
			buttonLayout.childAlignment = TextAnchor.UpperCenter;
			break;
		case ButtonLayoutVerticalAlignment.Bottom:
			buttonLayout.childAlignment = TextAnchor.LowerCenter;
			break;
		}
	}

	private void SetCampaignLayout()
	{
		// The campaign layout needs a campaign whose state is neither Collection nor Disabled,
		// progress above zero, and either a non-main active campaign or this menu as the active
		// view. Example: the main campaign is active and another view is on top, so the plain
		// layout is used. Every other path ends in ShowMainMenuWithoutCampaign.
		DataContainer activeorNextSeasonalCampaign = DataHolder.Instance.GetActiveorNextSeasonalCampaign();
		if (activeorNextSeasonalCampaign != null)
		{
			switch (activeorNextSeasonalCampaign.CampaignState())
			{
			case DataContainer.State.Collection:
			case DataContainer.State.Disabled:
				break;
			default:
			{
				bool hasProgress = DataHolder.Instance.GetMainData().GetProgressManager().GetCurrentBrainSize() > 0;
				bool seasonalActiveOrMenuShown = !DataHolder.Instance.ActiveCampaign.IsMain() || NavigationManager.Instance.IsActiveView(viewController);
				if (seasonalActiveOrMenuShown && hasProgress)
				{
					campaignLayout.SetActive(true);
					CampaignPlayButton campaignPlayButton = campaignLayout.GetComponentInChildren<CampaignPlayButton>();
					campaignPlayButton.SetCampaign(activeorNextSeasonalCampaign);
					SetButtonLayoutAlignment(ButtonLayoutVerticalAlignment.Top);
					backgroundLayerController.ShowCampaignBackground(true);
					backgroundLayerController.ShowMainMenuCampaignGradient(true);
					campaignForegroundHill.sprite = DataHolder.Instance.GetActiveorNextSeasonalCampaign().mainMenuForegroundHill;
					return;
				}
				ShowMainMenuWithoutCampaign();
				return;
			}
			}
		}
		ShowMainMenuWithoutCampaign();
	}

	/// <summary>
	/// Plain layout: no campaign block, buttons at the bottom, only the main menu background.
	/// </summary>
	private void ShowMainMenuWithoutCampaign()
	{
		campaignLayout.SetActive(false);
		SetButtonLayoutAlignment(ButtonLayoutVerticalAlignment.Bottom);
		backgroundLayerController.ShowMainMenuBackground(true);
		backgroundLayerController.ShowCampaignBackground(false);
		backgroundLayerController.ShowMainMenuCampaignGradient(false);
	}

	public void OpenGift()
	{
		// Opens the IAP overlay with amount 10 and zero delay.
		IAPOverlayController.ShowWithAmountDelayed(10, 0f);
	}

	public void OpenMainProgression()
	{
		DataContainer dataContainerMain = MasterCommanderBase.Instance.DataContainerMain;
		// The main campaign is made active before Init, so the rank list is built with it active.
		DataHolder.Instance.ActiveCampaign = dataContainerMain;
		rankDataSource.Init();
		WBViewController rankViewController = rankDataSource.GetComponent<WBViewController>();
		NavigationManager.Instance.Push(rankViewController);
		backgroundLayerController.ShowCampaignBackground(false);
	}

	/// <summary>
	/// Hiding gives a 444-high list with spacing 15; showing with an item gives 557 with spacing 5.
	/// Showing with a null item changes nothing.
	/// </summary>
	public void ShowCrossPromotion(bool show, CrossPromoItem item = null)
	{
		if (!show)
		{
			crossPromoButton.SetActive(false);
			buttonLayout.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(buttonLayout.transform.GetComponent<RectTransform>().sizeDelta.x, 444f);
			buttonLayout.spacing = 15f;
		}
		else if (show && item != null)
		{
			crossPromoButton.SetActive(true);
			crossPromoButton.GetComponent<CrossPromoButton>().Init(item);
			buttonLayout.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(buttonLayout.transform.GetComponent<RectTransform>().sizeDelta.x, 557f);
			buttonLayout.spacing = 5f;
		}
	}
}
