// Scene "Main", which the first commit does not hold: the game's real objects, wired as the scene
// would wire them. Each part of the scene is built in its own file (BuildX), then the parts'
// references to each other are set (LinkX), then the roots are activated in order: the managers
// first (Spitfire's queue is read by others' Awake), then the UI.
using UnityEngine;

public static partial class MainScene
{
    /// <summary>The managers' root: MasterCommander, Spitfire and the other singletons.</summary>
    public static GameObject Managers;

    /// <summary>The UI's root canvas.</summary>
    public static GameObject Canvas;

    /// <summary>The views, under the canvas, each with its WBViewController.</summary>
    public static GameObject Views;

    // What one part of the scene hands the others (set in BuildX, read in LinkX).
    // Core.cs: the managers, the navigation with its header, the main menu, settings and alerts.
    public static Syreza.MasterCommander Commander;
    public static Spitfire Spitfire;
    public static DataHolder Data;
    public static WBNavigationManager Navigation;
    public static MainMenuViewController MainMenu;
    public static Syreza.WBViewController SettingsView;
    public static Notifier Notifier;
    public static AdManager Ads;
    public static RewardsManager Rewards;
    public static HiddenRewardsManager HiddenRewards;
    public static CrossPromoManager CrossPromo;
    public static BackgroundLayerController Background;
    public static ModalBackgroundController ModalBackground;
    public static HeaderTitleActivator HeaderTitle;
    // Progression.cs: pack list, level list, game, level complete, the hint meter.
    public static RankDataSource PackList;
    public static LevelDataSource LevelList;
    public static WB2GameController Game;
    public static LevelCompleteController LevelComplete;
    public static HintometerController Hintometer;
    // OtherViews.cs: store, campaign, spinner, share, gift overlay and the other modals.
    public static Syreza.WBViewController StoreListView;
    public static Syreza.WBViewController StoreGridView;
    public static CampaignView Campaign;
    public static Syreza.WBViewController SpinnerView;
    public static SpinnerButtonController SpinnerButton;
    public static Syreza.WBViewController ShareView;
    public static IAPOverlayController GiftOverlay;
    public static Syreza.WBViewController RemoveAdsView;
    public static CrossPromotionModalController CrossPromoModal;

    public static void Build()
    {
        Managers = SceneKit.Root("Managers");
        Canvas = SceneKit.Root("Canvas");
        Canvas.AddComponent<Canvas>();
        Views = SceneKit.Child(Canvas, "Views");
        BuildCore();
        BuildProgression();
        BuildOtherViews();
        LinkCore();
        LinkProgression();
        LinkOtherViews();
        BuildDeveloperTools();
        Managers.SetActive(true);
        Canvas.SetActive(true);
    }

    /// <summary>A view under Views; it starts active (the navigation hides it after its first frame unless pushed).</summary>
    public static GameObject View(string name)
    {
        return SceneKit.Child(Views, name);
    }

    static partial void BuildCore();
    static partial void BuildProgression();
    static partial void BuildOtherViews();
    static partial void LinkCore();
    static partial void LinkProgression();
    static partial void LinkOtherViews();
    static partial void BuildDeveloperTools();
}

