// Scene "Main", the core part: the managers, the canvas background and header, the modal blur, the
// main menu and settings views, the navigation, and Notifier's alert prefabs.
using System.Collections.Generic;
using System.Reflection;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class MainScene
{
    /// <summary>
    /// Builds the core of the Main scene in code: the manager objects under Managers, the canvas
    /// background, the header, the modal blur, the main menu and settings views, and the navigation
    /// that ties them together. BuildCore creates these objects and keeps the ones other parts need
    /// in MainScene's static fields. LinkCore runs later, once every part has been built, and
    /// passes references across parts, such as the game, the pack list and the two stores. The
    /// Notifier gets its alert prefabs from CoreAlert, CoreDataAlert and CoreRateUsAlert. The three
    /// private fields carry objects from BuildCore into LinkCore.
    /// </summary>
    private static GameObject headerLogo;
    private static CampaignPlayButton campaignPlayButton;
    /// <summary>
    /// Set when the main menu's Store button is built; that button's lambda reads this field at
    /// click time, and LinkCore gives the component both stores.
    /// </summary>
    private static StoreABTest mainMenuStore;

    static partial void BuildCore()
    {
        // The managers come first because CrossPromo, which BuildCoreManagers sets, is handed the
        // main menu further down and must already exist then.
        BuildCoreManagers();
        Background = BuildCoreBackground();
        // Views was created before the background, so it is moved after it. A Unity UI canvas
        // draws later siblings on top, so views stay over the background, while the header and
        // modal background made next land after Views and above it.
        Views.transform.SetAsLastSibling();
        GameObject header = SceneKit.Child(Canvas, "Header");
        ModalBackground = BuildCoreModalBackground();
        // The menu object is kept in its own variable because the navigation's root view
        // controller is read from it once MainMenu is built.
        GameObject menu = View("Main Menu");
        MainMenu = BuildCoreMainMenu(menu);
        SettingsView = BuildCoreSettings(View("Settings"));
        CrossPromo.mainMenuViewController = MainMenu;

        // Navigation must exist before BuildCoreHeader runs, because that method stores the back
        // and settings buttons on it; calling the header builder before this point would hit a
        // null Navigation.
        Navigation = SceneKit.Child(Canvas, "Navigation").AddComponent<WBNavigationManager>();
        Navigation.rootViewController = menu.GetComponent<WBViewController>();
        Navigation.modalBackgroundBlurController = ModalBackground;
        BuildCoreHeader(header);
    }

    /// <summary>
    /// Build calls this after BuildCore, BuildProgression and BuildOtherViews, so it can read what
    /// those parts set, such as Game, PackList, Campaign and the stores.
    /// </summary>
    static partial void LinkCore()
    {
        // The header's title switcher listens to the game view (its events are read from the view it sits on);
        // the game view shows its own level title, which takes the header's place while the game is up.
        HeaderTitle = Game.gameObject.AddComponent<HeaderTitleActivator>();
        HeaderTitle.logo = headerLogo;
        // The true argument includes inactive children, so the lookup does not depend on whether
        // the level title is shown at this moment.
        HeaderTitle.levelTitle = Game.GetComponentInChildren<GameTitleController>(true).gameObject;
        // The main menu here and the campaign view in LinkOtherViews both receive this same
        // activator.
        SceneKit.Set(MainMenu, "headerTitleActivator", HeaderTitle);

        // The navigation gets the game and both lists from the progression part; the pack list
        // also serves as the main menu's rank data source.
        Navigation.gameController = Game;
        Navigation.packList = PackList;
        Navigation.levelList = LevelList;
        SceneKit.Set(MainMenu, "rankDataSource", PackList);
        // Built here rather than in BuildCore because the stats hang under the pack list's object,
        // which only exists once BuildProgression has run.
        BuildCorePlayerStats(PackList.gameObject);
        // The main menu's campaign play button gets the view controller that BuildCampaign put on
        // the same object as Campaign.
        campaignPlayButton.campaignViewController = Campaign.GetComponent<WBViewController>();
        // Both stores go to the menu's store switch; which one the Store button opens is left to
        // StoreABTest.OpenStore.
        mainMenuStore.oldStore = StoreListView;
        mainMenuStore.newStore = StoreGridView;
        // The starter offers open the store that has cards for them (free and discounted pack prefabs).
        SceneKit.Set(Notifier, "storeViewController", StoreGridView);
        // The ad manager gets the game, the spinner view and the remove-ads view; the rewards
        // manager gets the spinner view and its button.
        SceneKit.Set(Ads, "gameController", Game);
        SceneKit.Set(Ads, "spinnerViewController", SpinnerView);
        SceneKit.Set(Ads, "removeAdsInterstitialViewController", RemoveAdsView);
        SceneKit.Set(Rewards, "spinnerViewController", SpinnerView);
        SceneKit.Set(Rewards, "spinnerButtonController", SpinnerButton);
    }

    /// <summary>
    /// Creates the manager objects under Managers, each with its component, and stores the ones
    /// other parts use in MainScene's fields.
    /// </summary>
    private static void BuildCoreManagers()
    {
        GameObject commander = SceneKit.Child(Managers, "MasterCommander");
        Commander = commander.AddComponent<Syreza.MasterCommander>();
        // CrossPromoManager shares the MasterCommander's object; the component that SceneKit.Wire
        // returns is what lands in CrossPromo.
        CrossPromo = SceneKit.Wire(commander.AddComponent<CrossPromoManager>());

        Spitfire = SceneKit.Child(Managers, "Spitfire").AddComponent<Spitfire>();
        // Spitfire's production flag and application id are assigned directly as public fields.
        Spitfire.production = true;
        Spitfire.applicationId = 1;
        // The development test manager is only created and not kept; nothing else here refers to
        // it.
        SceneKit.Child(Managers, "DevelopmentTestManager").AddComponent<DevelopmentTestManager>();

        Data = SceneKit.Child(Managers, "DataHolder").AddComponent<DataHolder>();
        // The 'as' cast yields null when an asset is missing or is not a DataContainer, and the
        // loop below skips any null container.
        DataContainer main = Resources.Load("Data/MainData") as DataContainer;
        DataContainer christmas = Resources.Load("Data/Campaigns/christmas") as DataContainer;
        foreach (DataContainer container in new[] { main, christmas })
        {
            if (container != null)
            {
                // Each missing hill sprite gets a placeholder Sprite named after its role; a
                // sprite the asset already holds is kept as it is.
                container.backgroundHillSprite = container.backgroundHillSprite ?? new Sprite { name = "Background Hill" };
                container.mainMenuForegroundHill = container.mainMenuForegroundHill ?? new Sprite { name = "Foreground Hill" };
                container.mainMenuHillGradient = container.mainMenuHillGradient ?? new Sprite { name = "Hill Gradient" };
            }
        }
        // mainData is set even when the main asset failed to load.
        SceneKit.Set(Data, "mainData", main);
        // With the campaign asset loaded, campaigns is a one-element array holding it; without it,
        // campaigns is an empty array rather than null.
        SceneKit.Set(Data, "campaigns", christmas != null ? new[] { christmas } : new DataContainer[0]);

        // The sounds are all AudioSources on the manager's own object.
        AudioManager audio = SceneKit.Child(Managers, "AudioManager").AddComponent<AudioManager>();
        // Every instance field of AudioManager, public or not, whose declared type is exactly
        // AudioSource gets its own new AudioSource on the manager's object. List fields and fields
        // of other types are skipped, and GetFields does not return private fields declared on
        // base classes.
        foreach (FieldInfo f in typeof(AudioManager).GetFields(Inspector.Flags))
        {
            if (f.FieldType == typeof(AudioSource)) f.SetValue(audio, audio.gameObject.AddComponent<AudioSource>());
        }
        // The step list is a List and not an AudioSource field, so the reflection loop leaves it
        // alone; it is filled here with ten separate sources, indexes 0 to 9.
        audio.hintometerStepAudio = new List<AudioSource>();
        for (int i = 0; i < 10; i++)
        {
            audio.hintometerStepAudio.Add(audio.gameObject.AddComponent<AudioSource>());
        }

        // One icon per category, twelve in all, each with a placeholder sprite named after its
        // category, such as "animals icon", and a white tint.
        var icons = new List<CategoryIcon>();
        foreach (string category in new[] { "random", "animals", "food", "nature", "sports", "science", "music", "home", "travel", "body", "jobs", "christmas" })
        {
            icons.Add(new CategoryIcon { category = category, sprite = new Sprite { name = category + " icon" }, color = Color.white });
        }
        // The icons reach the IconsManager as an array, through its categoryIconsV1 field.
        SceneKit.Set(SceneKit.Child(Managers, "IconsManager").AddComponent<IconsManager>(), "categoryIconsV1", icons.ToArray());

        SceneKit.Child(Managers, "AlertViewManagerNew").AddComponent<AlertViewManagerNew>();
        // The Notifier is built before the rewards and ad managers; LinkCore later gives it the
        // grid store, and LinkOtherViews gives it the campaign reward info alert.
        Notifier = BuildCoreNotifier(SceneKit.Child(Managers, "Notifier"));
        Rewards = SceneKit.Child(Managers, "RewardsManager").AddComponent<RewardsManager>();
        Ads = SceneKit.Child(Managers, "AdManager").AddComponent<AdManager>();

        // The hidden rewards manager gets two prefabs: a lightning effect with an image, its own
        // canvas, a controller and a Sparks particle child, and a free spin reward with an image.
        HiddenRewards = SceneKit.Child(Managers, "HiddenRewardsManager").AddComponent<HiddenRewardsManager>();
        GameObject lightning = SceneKit.Prefab("Lightning");
        lightning.AddComponent<Image>();
        lightning.AddComponent<Canvas>();
        lightning.AddComponent<LightningController>();
        SceneKit.Child(lightning, "Sparks").AddComponent<ParticleSystem>();
        GameObject freeSpin = SceneKit.Prefab("Free Spin");
        freeSpin.AddComponent<Image>();
        freeSpin.AddComponent<FreeSpinReward>();
        SceneKit.Set(HiddenRewards, "lightningPrefab", lightning);
        SceneKit.Set(HiddenRewards, "freeSpinPrefab", freeSpin);

        // The purchase waiting indicator's bar sits 15 units below its parent's origin and holds
        // the waiting text as its child.
        IAPWaitingindicator waiting = SceneKit.Child(Managers, "IAPWaitingindicator").AddComponent<IAPWaitingindicator>();
        Image bar = SceneKit.Child(waiting.gameObject, "Waiting Bar").AddComponent<Image>();
        bar.transform.localPosition = new Vector3(0f, -15f, 0f);
        SceneKit.Set(waiting, "bar", bar);
        SceneKit.Set(waiting, "text", SceneKit.Child(bar.gameObject, "Waiting Text").AddComponent<Text>());
        // Unity UI buttons and event triggers receive pointer input only through an EventSystem in
        // the scene.
        SceneKit.Child(Managers, "EventSystem").AddComponent<EventSystem>();
        GameObject camera = SceneKit.Child(Managers, "Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    private static BackgroundLayerController BuildCoreBackground()
    {
        BackgroundLayerController background = SceneKit.Child(Canvas, "Background").AddComponent<BackgroundLayerController>();
        // The main menu and campaign fades both last 0.3 seconds.
        background.mainMenuFadeDuration = 0.3f;
        background.campaignFadeDuration = 0.3f;
        // Only the main menu background starts active; the campaign background and its gradient
        // are created inactive.
        SceneKit.Set(background, "mainMenuBackground", SceneKit.Child(background.gameObject, "Main Menu Background").AddComponent<Image>());
        Image campaign = SceneKit.Child(background.gameObject, "Campaign Background").AddComponent<Image>();
        campaign.gameObject.SetActive(false);
        SceneKit.Set(background, "campaignBackground", campaign);
        Image gradient = SceneKit.Child(background.gameObject, "Campaign Gradient").AddComponent<Image>();
        gradient.gameObject.SetActive(false);
        SceneKit.Set(background, "mainMenuCampaignGradientBackground", gradient);
        return background;
    }

    /// <summary>
    /// The pack list's stats over the chapters: brain size and total progress, refreshed after each
    /// state the server sends (the rank ribbon is left out: nothing calls its AnimateIn).
    /// </summary>
    private static void BuildCorePlayerStats(GameObject packList)
    {
        // Player Stats hangs under the pack list's object, so it shows with that view; the brain
        // text and its controller share one object.
        GameObject stats = SceneKit.Child(packList, "Player Stats");
        SceneKit.Child(stats, "Brain").AddComponent<Text>().gameObject.AddComponent<BrainSizeController>();
        SceneKit.Wire(SceneKit.Child(stats, "Progress Pie").AddComponent<ProgressPieChart>());
    }

    /// <summary>The header: back button, logo or level title, settings button (shown per view by the navigation).</summary>
    private static void BuildCoreHeader(GameObject header)
    {
        // Back pops the navigation stack. The button starts hidden and carries the left-header
        // activator; views such as Settings ask for it through showBackButton.
        Button back = SceneKit.Button(header, "Back Button", () => Navigation.Pop());
        back.gameObject.AddComponent<LeftHeaderItemActivator>();
        SceneKit.Label(back.gameObject, "Label", "back");
        back.gameObject.SetActive(false);
        Navigation.backButton = back.gameObject;

        // The logo is kept in headerLogo so that LinkCore can hand it to the header title
        // activator, which swaps it with the game's level title.
        headerLogo = SceneKit.Child(header, "Logo");
        headerLogo.AddComponent<Image>();
        headerLogo.AddComponent<MiddleHeaderItemActivator>();

        // Settings is pushed from here and from the main menu's own settings button; SettingsView
        // is already set when this button is made, and the lambda reads it at click time in any
        // case.
        Button settings = SceneKit.Button(header, "Settings Button", () => Navigation.Push(SettingsView));
        settings.gameObject.AddComponent<RightHeaderItemActivator>();
        SceneKit.Label(settings.gameObject, "Label", "settings");
        Navigation.settingsButton = settings.gameObject;
    }

    private static ModalBackgroundController BuildCoreModalBackground()
    {
        GameObject go = SceneKit.Child(Canvas, "Modal Background");
        // One blur image, starting inactive, is shared by the still and the animated blur; the
        // controller returned here becomes Navigation's modalBackgroundBlurController.
        Image blur = SceneKit.Child(go, "Blur").AddComponent<Image>();
        blur.gameObject.SetActive(false);
        SceneKit.Set(go.AddComponent<FullScreenBlur>(), "blurImage", blur);
        SceneKit.Set(go.AddComponent<FullScreenAnimatedBlur>(), "blurImage", blur);
        return go.AddComponent<ModalBackgroundController>();
    }

    private static MainMenuViewController BuildCoreMainMenu(GameObject menu)
    {
        // The main menu asks for the header's settings button, not the back button.
        WBViewController view = menu.AddComponent<WBViewController>();
        view.showSettingsButton = true;
        menu.AddComponent<LeftToRightActivator>();
        MainMenuViewController controller = menu.AddComponent<MainMenuViewController>();
        // Background must already be built, which BuildCore ensures by building it before the
        // menu.
        SceneKit.Set(controller, "backgroundLayerController", Background);

        // The hint icon's transform goes to the controller as iapHintTargetTransform, the amount
        // text is a WBText driven by HintAmountController, and a particle system sits under the
        // hints.
        GameObject hints = SceneKit.Child(menu, "Hints");
        SceneKit.Set(controller, "iapHintTargetTransform", SceneKit.Child(hints, "Hint Icon").AddComponent<Image>().transform);
        HintAmountController amount = hints.AddComponent<HintAmountController>();
        WBText amountText = SceneKit.Child(hints, "Hint Amount").AddComponent<WBText>();
        amountText.key = "";
        SceneKit.Set(amount, "hintText", amountText);
        SceneKit.Set(controller, "hintAmountController", amount);
        SceneKit.Set(controller, "hintButtonPs", SceneKit.Child(hints, "Hint Particles").AddComponent<ParticleSystem>());

        // Rank, brain size and progress each get a controller passed through SceneKit.Wire.
        GameObject stats = SceneKit.Child(menu, "Stats");
        SceneKit.Wire(SceneKit.Child(stats, "Rank").AddComponent<StatsRankController>());
        SceneKit.Wire(SceneKit.Child(stats, "Brain Size").AddComponent<StatsBrainSizeController>());
        SceneKit.Wire(SceneKit.Child(stats, "Progress").AddComponent<StatsProgressionController>());

        // The campaign block is switched off at the end of this section; its play button's tap
        // goes to the CampaignPlayButton whose campaign view LinkCore sets later.
        GameObject campaign = SceneKit.Child(menu, "Campaign");
        SceneKit.Set(controller, "campaignLayout", campaign);
        SceneKit.Set(controller, "campaignForegroundHill", SceneKit.Child(campaign, "Foreground Hill").AddComponent<Image>());
        GameObject playCampaign = SceneKit.Child(campaign, "Campaign Play Button");
        playCampaign.AddComponent<Image>();
        campaignPlayButton = playCampaign.AddComponent<CampaignPlayButton>();
        playCampaign.AddComponent<Button>().onClick.AddListener(campaignPlayButton.OnTap);
        // The title has two anchor transforms, top and centre, both given to the button; the title
        // label is created under the centre one.
        GameObject top = SceneKit.Child(playCampaign, "Title Top");
        GameObject center = SceneKit.Child(playCampaign, "Title Center");
        WBText campaignTitle = SceneKit.Label(center, "Title", "campaign");
        WBText campaignSubtitle = SceneKit.Label(playCampaign, "Subtitle", "");
        SceneKit.Set(campaignPlayButton, "title", campaignTitle);
        SceneKit.Set(campaignPlayButton, "subtitle", campaignSubtitle);
        SceneKit.Set(campaignPlayButton, "titleTopTransform", top.transform);
        SceneKit.Set(campaignPlayButton, "titleCenterTransform", center.transform);
        // The button's look follows the campaign it is set to (SetCampaign forces it on these).
        SceneKit.Set(playCampaign.AddComponent<CampaignImageModifier>(), "uiKey", "main_menu_campaign_button");
        SceneKit.Set(campaignTitle.gameObject.AddComponent<CampaignTextModifier>(), "uiKey", "main_menu_campaign_button");
        campaign.SetActive(false);

        // Buttons stack vertically 15 units apart, and the layout group is also handed to the menu
        // controller.
        GameObject buttons = SceneKit.Child(menu, "Buttons");
        VerticalLayoutGroup layout = buttons.AddComponent<VerticalLayoutGroup>();
        layout.spacing = 15f;
        SceneKit.Set(controller, "buttonLayout", layout);
        SceneKit.Label(SceneKit.Button(buttons, "Play Button", controller.OpenMainProgression).gameObject, "Label", "play");
        // The lambda reads mainMenuStore when clicked, so it can refer to the StoreABTest added on
        // the next line.
        Button store = SceneKit.Button(buttons, "Store Button", () => mainMenuStore.OpenStore());
        mainMenuStore = store.gameObject.AddComponent<StoreABTest>();
        SceneKit.Label(store.gameObject, "Label", "store");
        SceneKit.Label(SceneKit.Button(buttons, "Menu Settings Button", () => Navigation.Push(SettingsView)).gameObject, "Label", "settings");
        // The tracker starts null and is assigned once the button exists; the lambda captures the
        // variable, so by the time a click arrives it holds the MoreGamesButton. LinkOtherViews
        // adds a second listener to this button that pushes the cross-promotion modal.
        MoreGamesButton moreGamesTracker = null;
        Button moreGames = SceneKit.Button(buttons, "More Games Button", () => moreGamesTracker.TrackClick());
        moreGamesTracker = moreGames.gameObject.AddComponent<MoreGamesButton>();
        SceneKit.Label(moreGames.gameObject, "Label", "more_games");

        // The cross-promo button gets no click action here, keeps a plain Text label and starts
        // hidden; the menu controller receives its object.
        Button crossPromo = SceneKit.Button(buttons, "Cross Promo Button", null);
        crossPromo.gameObject.AddComponent<CrossPromoButton>();
        SceneKit.Child(crossPromo.gameObject, "Label").AddComponent<Text>();
        crossPromo.gameObject.SetActive(false);
        SceneKit.Set(controller, "crossPromoButton", crossPromo.gameObject);

        // The sister game promo holds a hidden button that calls its own OpenWBCrossPromo; the
        // promo component gets that button and the menu controller.
        GameObject wordBrain = SceneKit.Child(buttons, "Sister Game Promo");
        WordBrainXPromoButton sisterPromo = wordBrain.AddComponent<WordBrainXPromoButton>();
        Button sisterButton = SceneKit.Button(wordBrain, "Sister Game Button", () => sisterPromo.OpenWBCrossPromo());
        sisterButton.gameObject.SetActive(false);
        sisterPromo.crossPromoButton = sisterButton.gameObject;
        sisterPromo.menuController = controller;
        return controller;
    }

    private static WBViewController BuildCoreSettings(GameObject settings)
    {
        // Settings asks for the header's back button, unlike the main menu.
        WBViewController view = settings.AddComponent<WBViewController>();
        view.showBackButton = true;
        settings.AddComponent<LeftToRightActivator>();
        SceneKit.Label(settings, "Title", "settings");

        // Each toggle shows its On label and hides its Off label at start; changing the toggle
        // writes the new value to SoundOn or NotificationsOn.
        SoundController sound = SceneKit.Child(settings, "Sound Toggle").AddComponent<SoundController>();
        SceneKit.Label(sound.gameObject, "Label", "sound");
        sound.on = SceneKit.Label(sound.gameObject, "On", "on");
        sound.off = SceneKit.Label(sound.gameObject, "Off", "off");
        sound.off.gameObject.SetActive(false);
        sound.GetComponent<Toggle>().onValueChanged.AddListener(on => sound.SoundOn = on);

        GameObject notificationsObject = SceneKit.Child(settings, "Notifications Toggle");
        Toggle notificationsToggle = notificationsObject.AddComponent<Toggle>();
        NotificationToggleController notifications = notificationsObject.AddComponent<NotificationToggleController>();
        SceneKit.Label(notificationsObject, "Label", "notifications");
        notifications.on = SceneKit.Label(notificationsObject, "On", "on");
        notifications.off = SceneKit.Label(notificationsObject, "Off", "off");
        notifications.off.gameObject.SetActive(false);
        notificationsToggle.onValueChanged.AddListener(on => notifications.NotificationsOn = on);

        // Support and rate buttons each get an Image, a Button and a listener bound to their
        // controller's method, OpenMailSupportDialog or RateApp.
        GameObject support = SceneKit.Child(settings, "Contact Support Button");
        EmailSupportController email = support.AddComponent<EmailSupportController>();
        support.AddComponent<Image>();
        support.AddComponent<Button>().onClick.AddListener(email.OpenMailSupportDialog);
        SceneKit.Label(support, "Label", "contact_support");

        GameObject rate = SceneKit.Child(settings, "Rate App Button");
        RateAppController rateApp = rate.AddComponent<RateAppController>();
        rate.AddComponent<Image>();
        rate.AddComponent<Button>().onClick.AddListener(rateApp.RateApp);
        SceneKit.Label(rate, "Label", "rate_app");
        return view;
    }

    private static Notifier BuildCoreNotifier(GameObject go)
    {
        Notifier notifier = go.AddComponent<Notifier>();
        // Single-button alerts pass null as the cancel key, so CoreAlert makes no cancel button
        // for them; the rebrand, force upgrade, ad button and daily spinner alerts are built that
        // way.
        SceneKit.Set(notifier, "rebrandInfoPrefab", CoreAlert("Rebrand Alert", "rebrand_title", "rebrand_body", "ok", null));
        SceneKit.Set(notifier, "rateUsAlertPrefab", CoreRateUsAlert());
        // The enable-notifications, free pack, discounted pack and follow-us alerts pass a cancel
        // key and so get two buttons.
        SceneKit.Set(notifier, "enableNotificationsAlertPrefab", CoreAlert("Enable Notifications Alert", "notifications",
            "enable_notifications_body", "daily_spinner_notifications_yes_button", "daily_spinner_notifications_later_button"));
        WBTAlertView forceUpgrade = CoreAlert("Force Upgrade Alert", "force_upgrade_title", "force_upgrade_message_android", "force_upgrade_button", null);
        // The force upgrade alert cannot be dismissed. Its ForceUpgradeController gets the WBText
        // named Body, searched among all children including inactive ones; Array.Find returns null
        // if no child has that name.
        forceUpgrade.isDismissable = false;
        forceUpgrade.gameObject.AddComponent<ForceUpgradeController>().text = System.Array.Find(forceUpgrade.GetComponentsInChildren<WBText>(true), t => t.name == "Body");
        SceneKit.Set(notifier, "forceUpdateAlertPrefab", forceUpgrade);
        SceneKit.Set(notifier, "adButtonInfoPrefab", CoreAlert("Ad Button Alert", "free_hints", "ad_button_info_body", "ok", null));
        SceneKit.Set(notifier, "dailySpinnerInfoPrefab", CoreAlert("Daily Spinner Alert", "daily_spinner_intro_title", "daily_spinner_intro_body", "ok", null));
        SceneKit.Set(notifier, "freePackIntroPrefab", CoreAlert("Free Pack Alert", "free_hints", "free_pack_intro_body", "store", "daily_spinner_notifications_later_button"));
        SceneKit.Set(notifier, "discountedPackIntroPrefab", CoreAlert("Discounted Pack Alert", "discounted_pack_intro_title", "discounted_pack_intro_body", "store", "daily_spinner_notifications_later_button"));

        // The campaign alerts get their title and body (and some their button text) from the alert data.
        SceneKit.Set(notifier, "campaignIntroPrefab", CoreDataAlert("Campaign Intro Alert", "ok"));
        SceneKit.Set(notifier, "campaignCountdownPrefab", CoreDataAlert("Campaign Countdown Alert", null));
        // campaignRewardInfoPrefab (the reward tiers table) is made with the campaign view (OtherViews.cs).
        SceneKit.Set(notifier, "campaignRewardUserPrefab", CoreDataAlert("Campaign Reward Alert", null));
        SceneKit.Set(notifier, "campaignFollowUsPrefab", CoreAlert("Campaign Follow Us Alert", "campaign_follow_us_title",
            "campaign_follow_us_body", "campaign_follow_us_button", "daily_spinner_notifications_later_button"));

        // The generic alert: every text comes from the data; no cancel text makes it a one-button alert.
        GameObject generic = SceneKit.Prefab("Message Alert");
        // The controller gets the content transform, both texts, both button labels and the cancel
        // button's object itself.
        MessageChoiceAlertView alert = generic.AddComponent<MessageChoiceAlertView>();
        GameObject content = SceneKit.Child(generic, "Content");
        SceneKit.Set(alert, "content", content.transform);
        SceneKit.Set(alert, "titleText", SceneKit.Child(content, "Title").AddComponent<Text>());
        SceneKit.Set(alert, "bodyText", SceneKit.Child(content, "Body").AddComponent<Text>());
        // PrefabButton binds each button by name to the alert's Confirm or Cancel method.
        Button confirm = SceneKit.PrefabButton(content, "Confirm Button", alert, "Confirm");
        SceneKit.Set(alert, "confirmButtonText", SceneKit.Child(confirm.gameObject, "Label").AddComponent<Text>());
        Button cancel = SceneKit.PrefabButton(content, "Cancel Button", alert, "Cancel");
        SceneKit.Set(alert, "cancelButtonText", SceneKit.Child(cancel.gameObject, "Label").AddComponent<Text>());
        SceneKit.Set(alert, "cancelButton", cancel.gameObject);
        SceneKit.Set(notifier, "genericAlert", alert);

        // The toast prefab carries an Image and a ToastController with a Message text; toasts are
        // anchored to a Toast Target child of the Notifier's own object.
        GameObject toast = SceneKit.Prefab("Toast");
        toast.AddComponent<Image>();
        SceneKit.Set(toast.AddComponent<ToastController>(), "messageText", SceneKit.Child(toast, "Message").AddComponent<Text>());
        SceneKit.Set(notifier, "toastPrefab", toast);
        SceneKit.Set(notifier, "toastTarget", SceneKit.Child(go, "Toast Target").transform);
        return notifier;
    }

    /// <summary>An alert prefab: title, body, a confirm and an optional cancel button bound to the alert's handlers.</summary>
    private static WBTAlertView CoreAlert(string name, string titleKey, string bodyKey, string confirmKey, string cancelKey)
    {
        GameObject go = SceneKit.Prefab(name);
        go.AddComponent<Image>();
        WBTAlertView alert = go.AddComponent<WBTAlertView>();
        // Title and body labels are skipped for a null key; every call shown here passes both.
        if (titleKey != null) SceneKit.Label(go, "Title", titleKey);
        if (bodyKey != null) SceneKit.Label(go, "Body", bodyKey);
        // The confirm button always exists and calls Confirm, and only its label depends on
        // confirmKey; a cancel button is created only when cancelKey is given.
        Button confirm = SceneKit.PrefabButton(go, "Confirm Button", alert, "Confirm");
        if (confirmKey != null) SceneKit.Label(confirm.gameObject, "Label", confirmKey);
        if (cancelKey != null) SceneKit.Label(SceneKit.PrefabButton(go, "Cancel Button", alert, "Cancel").gameObject, "Label", cancelKey);
        // ForceCampaignDataInChildren is added last, after every child label and button is in
        // place.
        go.AddComponent<ForceCampaignDataInChildren>();
        return alert;
    }

    /// <summary>A campaign alert whose title, body and (without a confirm key) button text come from its data.</summary>
    private static Syreza.MessageChoiceAlertView CoreDataAlert(string name, string confirmKey)
    {
        GameObject go = SceneKit.Prefab(name);
        go.AddComponent<Image>();
        Syreza.MessageChoiceAlertView alert = go.AddComponent<Syreza.MessageChoiceAlertView>();
        SceneKit.Set(alert, "titleText", SceneKit.Child(go, "Title").AddComponent<Text>());
        SceneKit.Set(alert, "bodyText", SceneKit.Child(go, "Body").AddComponent<Text>());
        // With a confirmKey the button gets a fixed localized label; without one its Label is a
        // plain Text handed over as confirmButtonText. The intro alert passes "ok", for example,
        // while the countdown alert passes null.
        Button confirm = SceneKit.PrefabButton(go, "Confirm Button", alert, "Confirm");
        if (confirmKey != null) SceneKit.Label(confirm.gameObject, "Label", confirmKey);
        else SceneKit.Set(alert, "confirmButtonText", SceneKit.Child(confirm.gameObject, "Label").AddComponent<Text>());
        go.AddComponent<ForceCampaignDataInChildren>();
        return alert;
    }

    private static WBTAlertView CoreRateUsAlert()
    {
        // Returns the WBTAlertView, while the RateUsController on the same object receives every
        // part: colours, body, stars, two buttons, feedback text and a close button.
        GameObject go = SceneKit.Prefab("Rate Us Alert");
        go.AddComponent<Image>();
        WBTAlertView alert = go.AddComponent<WBTAlertView>();
        RateUsController rate = go.AddComponent<RateUsController>();
        // Stars start light grey (0.8), selected stars are orange (1, 0.6, 0.2) and
        // selectedPositiveColor is yellow (1, 0.85, 0.1); the button default, positive and
        // negative colours are white, green and red.
        rate.defaultColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        rate.selectedColor = new Color(1f, 0.6f, 0.2f, 1f);
        rate.selectedPositiveColor = new Color(1f, 0.85f, 0.1f, 1f);
        rate.buttonDefaultColor = Color.white;
        rate.buttonPositiveColor = Color.green;
        rate.buttonNegativeColor = Color.red;
        SceneKit.Label(go, "Title", "rate_app");
        rate.bodyText = SceneKit.Child(go, "Body").AddComponent<Text>();
        rate.starsGO = SceneKit.Child(go, "Stars");
        // Five stars, named Star 1 to Star 5 from i + 1. Each button calls TouchStar with its own
        // Image as the persistent call's argument, so stars[i] and the argument of star i are the
        // same Image.
        rate.stars = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            Button star = SceneKit.PrefabButton(rate.starsGO, "Star " + (i + 1), rate, "TouchStar");
            rate.stars[i] = star.GetComponent<Image>();
            star.GetComponent<PersistentCall>().argument = rate.stars[i];
        }
        // Button 1's image and label are kept for the controller to change, while Button 2 gets a
        // fixed localized label.
        Button button1 = SceneKit.PrefabButton(go, "Button 1", rate, "Button1");
        rate.button1Image = button1.GetComponent<Image>();
        rate.button1Text = SceneKit.Child(button1.gameObject, "Label").AddComponent<Text>();
        Button button2 = SceneKit.PrefabButton(go, "Button 2", rate, "Button2");
        rate.button2 = SceneKit.Label(button2.gameObject, "Label", "RATE_RUZZLE_POPUP_MAYBE_LATER");
        // The feedback text sits two levels down, at Feedback/Text.
        rate.feedbackText = SceneKit.Child(SceneKit.Child(go, "Feedback"), "Text").AddComponent<Text>();
        SceneKit.PrefabButton(go, "Close Button", rate, "OnCloseClicked");
        return alert;
    }
}

/// <summary>The binding flags of a scene's inspector fields.</summary>
file static class Inspector
{
    /// <summary>
    /// Instance fields, public and non-public; static fields are left out, so the AudioManager loop
    /// never touches them.
    /// </summary>
    public const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
}
