// Scene "Main", part OtherViews: the two stores, the campaign, the spinner and its button, the
// share view, the gift overlay, the remove-ads interstitial and the cross-promotion modal.
using System;
using System.Collections.Generic;
using System.Linq;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class MainScene
{
    /// <summary>
    /// Builds the modal and secondary views of the Main scene under Views: the list and grid
    /// stores, the campaign with its day grid and reward table, the daily spinner and its button,
    /// and the share, gift, remove-ads and more-games views. BuildOtherViews calls one builder per
    /// view. Each builder keeps the objects other parts need in MainScene fields or in the private
    /// fields here, and records its views and prefabs in otherViewObjects so that null text keys
    /// can be filled afterwards. LinkOtherViews runs once every part is built and connects these
    /// objects to the game, the hint meter, the level complete screen and the Notifier.
    /// </summary>
    private static CampaignCollectableHelper campaignCollectables;
    private static ParticleSystem campaignCollectableParticles;
    private static SpinnerController spinnerController;
    private static WBTAlertView campaignRewardInfoAlert;
    /// <summary>
    /// Views and prefabs built in this part, gathered by ModalView, OtherPrefab and a few direct
    /// adds. It is cleared at the start of each BuildOtherViews, so a repeated Build does not walk
    /// objects from an earlier run.
    /// </summary>
    private static readonly List<GameObject> otherViewObjects = new List<GameObject>();

    static partial void BuildOtherViews()
    {
        otherViewObjects.Clear();
        // BuildStoreList must come before BuildRemoveAds, which hands StoreListView to the
        // interstitial; swapping the two would set a null store.
        BuildStoreList();
        BuildStoreGrid();
        BuildCampaign();
        BuildSpinner();
        BuildShareView();
        BuildGiftOverlay();
        BuildRemoveAds();
        BuildCrossPromo();
        // Texts set by code have no key; a scene stores an empty one, not none.
        foreach (GameObject go in otherViewObjects)
        {
            // The true argument reaches inactive children such as hidden labels. Only null keys
            // are replaced, keys already set are kept, and texts of the main menu and settings
            // views are not in the list.
            foreach (LocalizedText text in go.GetComponentsInChildren<LocalizedText>(true).Where(t => t.key == null))
            {
                text.key = "";
            }
        }
    }

    static partial void LinkOtherViews()
    {
        // The campaign view gets the game's view controller and, below, the header title activator
        // built in Core.
        SceneKit.Set(Campaign, "gameViewController", Game.GetComponent<WBViewController>());
        // The lookup includes inactive children; the spinner works with this and with
        // hintButtonIconTransform, which is set below.
        spinnerController.hintButtonParticleController = Game.GetComponentInChildren<HintButtonParticleController>(true);
        SceneKit.Set(Campaign, "headerTitleActivator", HeaderTitle);
        // The collectable counter, created inside the campaign header, gets the main menu's view
        // controller.
        SceneKit.Set(Campaign.GetComponentInChildren<CampaignCollectableCounter>(true), "mainMenuWC", MainMenu.GetComponent<WBViewController>());
        // The more-games button opens the cross-promotion modal.
        WBViewController modal = CrossPromoModal.GetComponent<WBViewController>();
        // This listener is added beside the TrackClick action that the main menu gave this button,
        // so one click does both. NavigationManager's singleton is read at click time, while modal
        // is captured once here.
        MainMenu.GetComponentInChildren<MoreGamesButton>(true).GetComponent<Button>().onClick.AddListener(() => Singleton<NavigationManager>.Instance.Push(modal));
        // The spinner button sits beside the hint meter; a won hint flies to the hint button.
        SpinnerButton.transform.SetParent(Hintometer.transform.parent, false);
        // The hint meter's hintButtonIcon field is read back through SceneKit.Get and cast to
        // Image; the cast throws if the field holds anything else.
        spinnerController.hintButtonIconTransform = ((Image)SceneKit.Get(Hintometer, "hintButtonIcon")).transform;
        // The pack completed screen shares the campaign's collectable helper and particles, both
        // kept from BuildCampaign in private fields.
        PackCompletedController packCompleted = LevelComplete.GetComponentInChildren<PackCompletedController>(true);
        SceneKit.Set(packCompleted, "campaignCollectableHelper", campaignCollectables);
        SceneKit.Set(packCompleted, "campaignCollectableParticleSystem", campaignCollectableParticles);
        // The reward info alert was made in BuildCampaign; the Notifier already exists from
        // BuildCoreManagers and receives the alert here.
        SceneKit.Set(Notifier, "campaignRewardInfoPrefab", campaignRewardInfoAlert);
    }

    /// <summary>A modal view: shown over the view below, which stays, with the background blurred.</summary>
    private static WBViewController ModalView(GameObject view)
    {
        // Used by the list store, grid store, spinner, share, remove-ads and more-games views; the
        // gift overlay sets the same two flags itself but with a different activator.
        otherViewObjects.Add(view);
        WBViewController controller = view.AddComponent<WBViewController>();
        controller.isModal = true;
        controller.modalBlur = true;
        view.AddComponent<Fenlera.CustomActivator>();
        return controller;
    }

    private static GameObject OtherPrefab(string name)
    {
        // Every prefab of this part goes through here, so the key pass in BuildOtherViews reaches
        // it.
        GameObject prefab = SceneKit.Prefab(name);
        otherViewObjects.Add(prefab);
        return prefab;
    }

    private static void OtherCloseButton(GameObject view)
    {
        // The close action pops whatever NavigationManager's singleton holds at click time.
        Button close = SceneKit.Button(view, "Close Button", () => Singleton<NavigationManager>.Instance.Pop());
        SceneKit.Label(close.gameObject, "Label", "back");
    }

    private static void BuildStoreList()
    {
        GameObject view = View("Store");
        StoreListView = ModalView(view);
        SceneKit.Label(view, "Title", "store_get_more_hints");
        // Product rows go under Content/Products and are stacked by a vertical layout; the row
        // built below is handed to the store as productRowPrefab.
        GameObject content = SceneKit.Child(view, "Content");
        GameObject products = SceneKit.Child(content, "Products");
        products.AddComponent<VerticalLayoutGroup>();
        GameObject loader = SceneKit.Child(view, "Loader");
        loader.AddComponent<Image>();
        loader.AddComponent<Loader>();
        // The touch disabler and the buy and buying texts all start hidden.
        GameObject touchDisabler = SceneKit.Child(view, "Touch Disabler");
        touchDisabler.AddComponent<Image>();
        touchDisabler.SetActive(false);
        WBText buy = SceneKit.Label(view, "Buy Text", "store_buy");
        WBText buying = SceneKit.Label(view, "Buying Text", "store_buying");
        buy.gameObject.SetActive(false);
        buying.gameObject.SetActive(false);
        OtherCloseButton(view);

        // The row's background is its own Image; icon and divider are children, and its buying
        // label starts hidden.
        GameObject row = OtherPrefab("Store Product Row");
        row.AddComponent<Image>();
        row.AddComponent<EventTrigger>();
        StoreProductController rowController = row.AddComponent<StoreProductController>();
        rowController.headerText = SceneKit.Child(row, "Hints").AddComponent<Text>();
        rowController.priceText = SceneKit.Child(row, "Price").AddComponent<Text>();
        rowController.buyingLabel = SceneKit.Label(row, "Buying", "store_buying");
        rowController.buyingLabel.gameObject.SetActive(false);
        rowController.backgroundImage = row.GetComponent<Image>();
        rowController.icon = SceneKit.Child(row, "Icon").AddComponent<Image>();
        rowController.divider = SceneKit.Child(row, "Divider");
        rowController.divider.AddComponent<Image>();
        SceneKit.Wire(rowController);

        HintStoreController store = view.AddComponent<HintStoreController>();
        SceneKit.Set(store, "contentView", content.transform);
        SceneKit.Set(store, "productsParent", products.transform);
        SceneKit.Set(store, "productRowPrefab", rowController);
        SceneKit.Set(store, "touchDisabler", touchDisabler);
        SceneKit.Set(store, "buyText", buy);
        SceneKit.Set(store, "buyingText", buying);
        SceneKit.Set(store, "loader", loader);
        // The sale badge is read from the store after this Wire call and switched off, so the
        // store starts without it.
        SceneKit.Wire(store);
        ((GameObject)SceneKit.Get(store, "mainMenuSaleBadge")).SetActive(false);
    }

    private static void BuildStoreGrid()
    {
        GameObject view = View("Store Grid");
        StoreGridView = ModalView(view);
        SceneKit.Label(view, "Title", "store_get_more_hints");
        // Ads info and the sale timer start hidden; the items use a grid layout, and their
        // RectTransform is given to the store as itemsParent.
        HintStoreController2 store = view.AddComponent<HintStoreController2>();
        store.adsInfo = SceneKit.Child(view, "Ads Info");
        store.adsInfo.SetActive(false);
        GameObject items = SceneKit.Child(view, "Items");
        store.itemsParent = (RectTransform)items.transform;
        SceneKit.Set(store, "grid", items.AddComponent<GridLayoutGroup>());
        GameObject loader = SceneKit.Child(view, "Loader");
        loader.AddComponent<Image>();
        loader.AddComponent<Loader>();
        SceneKit.Set(store, "loader", loader);
        GameObject touchDisabler = SceneKit.Child(view, "Touch Disabler");
        touchDisabler.AddComponent<Image>();
        touchDisabler.SetActive(false);
        SceneKit.Set(store, "touchDisabler", touchDisabler);
        // The sale timer has an animate-in controller, and a SalesTextController that goes through
        // Wire before the store receives it as SalesText.
        GameObject sales = SceneKit.Child(view, "Sale Time Left");
        sales.AddComponent<SalesTextAnimateInController>();
        SceneKit.Set(store, "SalesText", SceneKit.Wire(sales.AddComponent<SalesTextController>()));
        sales.SetActive(false);
        OtherCloseButton(view);

        // Three card prefabs: the general item, a free pack with an extra Free Hints text, and a
        // discounted pack. LinkCore points the Notifier's starter offers at this grid store.
        store.itemPrefab = StoreCard("Store Item").gameObject;
        Store2ProductController freePack = StoreCard("Free Pack Item");
        SceneKit.Child(freePack.gameObject, "Free Hints").AddComponent<FreePackText>().key = "x_hints_free";
        store.freePackPrefab = freePack.gameObject;
        store.discPackPrefab = StoreCard("Discounted Pack Item").gameObject;
        SceneKit.Wire(store);
    }

    /// <summary>A card of the grid store, a prefab: its button asks the store to buy its product.</summary>
    private static Store2ProductController StoreCard(string name)
    {
        // Each card gets its own badges and particles, named after it. For Store Item that gives
        // Store Item Sale Badge, Store Item Badge and Store Item Sale Particles, so the three
        // cards make six badge prefabs and three particle prefabs.
        GameObject card = OtherPrefab(name);
        Image background = card.AddComponent<Image>();
        Store2ProductController controller = card.AddComponent<Store2ProductController>();
        // The card itself is the button, bound by name to its controller's MakePurchase.
        SceneKit.PrefabButton(card, controller, "MakePurchase");
        SceneKit.Set(controller, "backgroundImage", background);
        Text header = SceneKit.Child(card, "Hints").AddComponent<Text>();
        SceneKit.Set(controller, "headerText", header);
        // The header's Outline goes to the controller as headerTextOutLine.
        SceneKit.Set(controller, "headerTextOutLine", header.gameObject.AddComponent<Outline>());
        SceneKit.Set(controller, "headerText2", SceneKit.Child(card, "Hints Label").AddComponent<Text>());
        SceneKit.Set(controller, "priceText", SceneKit.Child(card, "Price").AddComponent<Text>());
        // The buying label starts hidden, and the controller gets its object rather than the
        // label.
        WBText buying = SceneKit.Label(card, "Buying", "store_buying");
        buying.gameObject.SetActive(false);
        SceneKit.Set(controller, "buyingText", buying.gameObject);
        SceneKit.Set(controller, "flare", SceneKit.Child(card, "Flare").AddComponent<Image>());
        SceneKit.Set(controller, "hintsImage", SceneKit.Child(card, "Hints Icon").AddComponent<Image>());
        SceneKit.Set(controller, "salesBadgePrefab", StoreBadge(name + " Sale Badge"));
        SceneKit.Set(controller, "normalBadgePrefab", StoreBadge(name + " Badge"));
        GameObject particles = OtherPrefab(name + " Sale Particles");
        particles.AddComponent<ParticleSystem>();
        controller.particlesGO = particles;
        return SceneKit.Wire(controller);
    }

    private static GameObject StoreBadge(string name)
    {
        GameObject badge = OtherPrefab(name);
        // The Image is added to the badge object and set as the controller's backgroundImage
        // before Wire runs on the controller.
        SceneKit.Set(badge.AddComponent<BadgeController>(), "backgroundImage", badge.AddComponent<Image>());
        SceneKit.Wire(badge.GetComponent<BadgeController>());
        return badge;
    }

    private static void BuildCampaign()
    {
        GameObject view = View("Campaign");
        otherViewObjects.Add(view);
        // The campaign view asks for the header's back button; its CampaignView is stored in
        // Campaign for LinkCore and LinkOtherViews.
        WBViewController controller = view.AddComponent<WBViewController>();
        controller.showBackButton = true;
        // The one activator serves both directions: a view pushed over it scales its sections out
        // and fades the collectable, and the pop back scales and fades them in again.
        CampaignPushActivator pushActivator = view.AddComponent<CampaignPushActivator>();
        Campaign = view.AddComponent<CampaignView>();

        // The title, whose name text is styled through the campaign_title key, starts hidden.
        GameObject title = SceneKit.Child(view, "Campaign Title");
        SceneKit.Set(SceneKit.Child(title, "Campaign Name").AddComponent<WBText>().gameObject.AddComponent<CampaignTextModifier>(), "uiKey", "campaign_title");
        title.SetActive(false);
        SceneKit.Set(Campaign, "campaignTitle", title);

        GameObject header = SceneKit.Child(view, "Collectables");
        campaignCollectables = header.AddComponent<CampaignCollectableHelper>();
        // The collectable icon is both the image the campaign shows and, through its transform,
        // the level-complete reward target; the push activator also fades it.
        Image collectable = SceneKit.Child(header, "Collectable Icon").AddComponent<Image>();
        SceneKit.Set(Campaign, "campaignCollectableImage", collectable);
        SceneKit.Set(Campaign, "levelCompleteRewardTarget", collectable.transform);
        SceneKit.Child(header, "Collectable Count").AddComponent<WBText>().gameObject.AddComponent<CampaignCollectableCounter>();
        campaignCollectableParticles = SceneKit.Child(header, "Collectable Particles").AddComponent<ParticleSystem>();
        // The info button calls Notifier.ShowCampaignRewardInfo, whose alert prefab LinkOtherViews
        // sets.
        Button info = SceneKit.Button(header, "Rewards Info Button", () => Singleton<Notifier>.Instance.ShowCampaignRewardInfo());
        SceneKit.Child(info.gameObject, "Info Icon").AddComponent<Image>();
        // The time-left text carries both a campaign timer and a timer text component.
        WBText timeLeft = SceneKit.Child(header, "Time Left").AddComponent<WBText>();
        timeLeft.gameObject.AddComponent<CampaignRemainingTimer>();
        timeLeft.gameObject.AddComponent<TimerText>();
        SceneKit.Set(Campaign, "descriptionText", SceneKit.Child(view, "Description").AddComponent<WBText>());

        GameObject grid = SceneKit.Child(view, "Level Grid");
        // The level cells are laid out by a grid inside a 600 by 700 area, and the day prefab from
        // CampaignCell becomes the level cell prefab.
        CampaignLevelGrid levelGrid = grid.AddComponent<CampaignLevelGrid>();
        GameObject cells = SceneKit.Child(grid, "Level Cells");
        ((RectTransform)cells.transform).sizeDelta = new Vector2(600f, 700f);
        cells.AddComponent<GridLayoutGroup>();
        SceneKit.Set(levelGrid, "levelCellContainer", cells.transform);
        SceneKit.Set(levelGrid, "levelCellPrefab", CampaignCell());
        SceneKit.Set(Campaign, "levelGrid", levelGrid);

        // The four day colours are handed to the campaign as Images inside a container that is
        // hidden right after, so they are never drawn. Completed and missed use the same values
        // that CampaignCell gives each cell.
        GameObject colours = SceneKit.Child(view, "Day Colours");
        Color completed = new Color(0.42f, 0.75f, 0.33f, 1f), missed = new Color(0.85f, 0.33f, 0.33f, 1f), today = new Color(0.98f, 0.76f, 0.25f, 1f), future = new Color(0.6f, 0.7f, 0.85f, 1f);
        SceneKit.Set(Campaign, "levelCompletedImageColor", CampaignColour(colours, "Completed", completed));
        SceneKit.Set(Campaign, "levelMissedImageColor", CampaignColour(colours, "Missed", missed));
        SceneKit.Set(Campaign, "levelTodayImageColor", CampaignColour(colours, "Today", today));
        SceneKit.Set(Campaign, "levelFutureImageColor", CampaignColour(colours, "Future", future));
        colours.SetActive(false);

        // The play button's look follows campaign_play_button through its CampaignImageModifier,
        // which the button also holds as modifier; grey 0.6 is its disabled colour, and its own
        // transform is topTransform.
        GameObject play = SceneKit.Child(view, "Play Button");
        play.AddComponent<Image>();
        CampaignImageModifier playLook = play.AddComponent<CampaignImageModifier>();
        SceneKit.Set(playLook, "uiKey", "campaign_play_button");
        CampaignViewPlayButton playButton = play.AddComponent<CampaignViewPlayButton>();
        play.AddComponent<Button>().onClick.AddListener(playButton.OnTap);
        SceneKit.Set(playButton, "campaignView", Campaign);
        SceneKit.Set(playButton, "text", SceneKit.Label(play, "Label", "campaign_levellist_play_button"));
        SceneKit.Set(playButton, "modifier", playLook);
        SceneKit.Set(playButton, "disabledColor", new Color(0.6f, 0.6f, 0.6f, 1f));
        SceneKit.Set(playButton, "topTransform", play.transform);
        SceneKit.Set(Campaign, "campaignViewPlayButton", playButton);

        GameObject particles = SceneKit.Child(view, "Campaign Particles");
        // The particle prefab has an image, a CampaignParticle and its own image modifier keyed
        // campaign_particle.
        GameObject particle = OtherPrefab("Campaign Particle");
        particle.AddComponent<Image>();
        particle.AddComponent<CampaignParticle>();
        SceneKit.Set(particle.AddComponent<CampaignImageModifier>(), "uiKey", "campaign_particle");
        SceneKit.Set(particles.AddComponent<CampaignParticles>(), "particlePrefab", particle);
        // Shown only for a campaign whose data enables its particles.
        SceneKit.Set(particles.AddComponent<CampaignComponentEnabledModifier>(), "uiKey", "campaign_particles");

        // The push activator scales only the header, grid and play button and fades only the
        // collectable icon; the title, description and particles are not in its lists.
        SceneKit.Set(pushActivator, "transforms", new Transform[] { header.transform, grid.transform, play.transform });
        SceneKit.Set(pushActivator, "imagesToFade", new Image[] { collectable });
        // Built here, kept in a field, and given to the Notifier in LinkOtherViews.
        campaignRewardInfoAlert = CampaignRewardInfoAlert();
    }

    private static Image CampaignColour(GameObject parent, string name, Color color)
    {
        Image image = SceneKit.Child(parent, name).AddComponent<Image>();
        image.color = color;
        return image;
    }

    /// <summary>A day of the campaign grid, a prefab: tapping it plays that day's level.</summary>
    private static GameObject CampaignCell()
    {
        GameObject cell = OtherPrefab("Campaign Day");
        CampaignLevelCell controller = cell.AddComponent<CampaignLevelCell>();
        // The cell itself is the button, bound to StartLevel; its background is the cell's own
        // Image, and the completed badge holds the tick as a child.
        SceneKit.PrefabButton(cell, controller, "StartLevel");
        controller.bgImage = cell.GetComponent<Image>();
        controller.completedBG = SceneKit.Child(cell, "Badge").AddComponent<Image>();
        controller.completedStateImage = SceneKit.Child(controller.completedBG.gameObject, "Tick").AddComponent<Image>();
        controller.dayText = SceneKit.Child(cell, "Day").AddComponent<WBText>();
        // Same values as the Completed and Missed day colours in BuildCampaign.
        controller.completedColor = new Color(0.42f, 0.75f, 0.33f, 1f);
        controller.missedColor = new Color(0.85f, 0.33f, 0.33f, 1f);
        SceneKit.Wire(controller);
        return cell;
    }

    /// <summary>The alert listing the campaign's reward tiers (Notifier's campaign reward info).</summary>
    private static WBTAlertView CampaignRewardInfoAlert()
    {
        // Returns the WBTAlertView; the CampaignRewardInfoController on the same object receives
        // the popup, scroll rect, tier grid and row prefab.
        GameObject alert = OtherPrefab("Campaign Reward Info");
        alert.AddComponent<Fenlera.CustomActivator>();
        WBTAlertView view = alert.AddComponent<WBTAlertView>();
        CampaignRewardInfoController info = alert.AddComponent<CampaignRewardInfoController>();
        GameObject popup = SceneKit.Child(alert, "Popup");
        SceneKit.Set(info, "popupTransform", popup.transform);
        SceneKit.Set(info, "backgroundImage", popup.AddComponent<Image>());
        ScrollRect scroll = SceneKit.Child(popup, "Scroll").AddComponent<ScrollRect>();
        SceneKit.Set(info, "scrollRect", scroll);
        GameObject tiers = SceneKit.Child(scroll.gameObject, "Tiers");
        // Each tier row takes a 500 by 80 cell in the grid under the scroll rect.
        tiers.AddComponent<GridLayoutGroup>().cellSize = new Vector2(500f, 80f);
        SceneKit.Set(info, "tierContainer", tiers);
        // A row pairs a collectable icon and count with an equals text and a hint icon and count.
        GameObject row = OtherPrefab("Campaign Reward Row");
        CampaignRewardRowController rowController = row.AddComponent<CampaignRewardRowController>();
        SceneKit.Set(rowController, "rowBackground", row.AddComponent<Image>());
        SceneKit.Set(rowController, "collectableImage", SceneKit.Child(row, "Collectable Icon").AddComponent<Image>());
        SceneKit.Set(rowController, "collectableText", SceneKit.Child(row, "Collectables").AddComponent<WBText>());
        SceneKit.Set(rowController, "equalsText", SceneKit.Child(row, "Equals").AddComponent<WBText>());
        SceneKit.Set(rowController, "hintImage", SceneKit.Child(row, "Hint Icon").AddComponent<Image>());
        SceneKit.Set(rowController, "hintText", SceneKit.Child(row, "Hints").AddComponent<WBText>());
        SceneKit.Set(info, "rewardRowPrefab", row);
        // Close calls the alert view's Cancel and shows the back label.
        SceneKit.Label(SceneKit.PrefabButton(popup, "Close Button", view, "Cancel").gameObject, "Label", "back");
        return view;
    }

    private static void BuildSpinner()
    {
        // The spinner view is modal; its 640 by 640 container holds the wheel and the ticker.
        GameObject view = View("Spinner");
        SpinnerView = ModalView(view);
        spinnerController = view.AddComponent<SpinnerController>();
        GameObject container = SceneKit.Child(view, "Spinner Container");
        ((RectTransform)container.transform).sizeDelta = new Vector2(640f, 640f);
        spinnerController.spinnerContainer = (RectTransform)container.transform;

        // The sound manager is wired first and then given five arpeggio sources:
        // Enumerable.Range(1, 5) yields 1 to 5, naming them Bling 1 to Bling 5. The spinner
        // controller, the wheel and the ticker share this one sound manager.
        SpinnerSoundManager sounds = SceneKit.Wire(SceneKit.Child(view, "Spinner Sounds").AddComponent<SpinnerSoundManager>());
        sounds.blingArpeggio = Enumerable.Range(1, 5).Select(i => SceneKit.Child(sounds.gameObject, "Bling " + i).AddComponent<AudioSource>()).ToList();
        spinnerController.soundManager = sounds;

        GameObject wheel = SceneKit.Child(container, "Wheel");
        Image wheelImage = wheel.AddComponent<Image>();
        Spinner spinner = wheel.AddComponent<Spinner>();
        spinner.soundManager = sounds;
        SceneKit.Set(spinner, "spinnerBackground", wheelImage);
        // Press and release on the wheel call OnClick and OnRelease through event trigger entries.
        EventTrigger trigger = wheel.AddComponent<EventTrigger>();
        OtherViewsKit.Trigger(trigger, EventTriggerType.PointerDown, spinner.OnClick);
        OtherViewsKit.Trigger(trigger, EventTriggerType.PointerUp, spinner.OnRelease);
        SpinnerTickerController ticker = SceneKit.Child(container, "Ticker").AddComponent<SpinnerTickerController>();
        ticker.gameObject.AddComponent<Image>();
        ticker.soundManager = sounds;
        SceneKit.Set(spinner, "tickerController", ticker);
        // Three slice prefabs, named 5x, 6x and 8x, are built the same way by SpinnerSlice.
        SceneKit.Set(spinner, "slicePrefab5x", SpinnerSlice("Spinner Slice 5x"));
        SceneKit.Set(spinner, "slicePrefab6x", SpinnerSlice("Spinner Slice 6x"));
        SceneKit.Set(spinner, "slicePrefab8x", SpinnerSlice("Spinner Slice 8x"));
        spinnerController.spinner = spinner;

        spinnerController.hintParticles = SceneKit.Child(view, "Hint Particles").AddComponent<ParticleSystem>();

        // The button that opens it, found by its tag on the first frame.
        GameObject buttonArea = SceneKit.Child(Canvas, "Daily Spinner");
        // The button area is a child of Canvas, not of Views, and LinkOtherViews moves the spinner
        // button beside the hint meter.
        otherViewObjects.Add(buttonArea);
        buttonArea.tag = "SpinnerButton";
        SpinnerButton = buttonArea.AddComponent<SpinnerButtonController>();
        // Flare, ad icon and free spin count start hidden; the button itself is hidden last, after
        // SpinnerButton is wired.
        Button button = SceneKit.Button(buttonArea, "Spinner Button", SpinnerButton.SpinnerButtonPressed);
        GameObject flare = SceneKit.Child(button.gameObject, "Flare");
        flare.AddComponent<Image>();
        flare.SetActive(false);
        GameObject adIcon = SceneKit.Child(button.gameObject, "Ad Icon");
        adIcon.AddComponent<Image>();
        adIcon.SetActive(false);
        Text amount = SceneKit.Child(button.gameObject, "Free Spins").AddComponent<Text>();
        amount.gameObject.SetActive(false);
        SceneKit.Set(SpinnerButton, "spinnerViewController", SpinnerView);
        SceneKit.Set(SpinnerButton, "spinnerButton", button.gameObject);
        SceneKit.Set(SpinnerButton, "flare", flare);
        SceneKit.Set(SpinnerButton, "adIcon", adIcon);
        SceneKit.Set(SpinnerButton, "amountText", amount);
        SceneKit.Set(SpinnerButton, "addedFreeSpinPs", SceneKit.Child(buttonArea, "Free Spin Particles").AddComponent<ParticleSystem>());
        SceneKit.Wire(SpinnerButton);
        button.gameObject.SetActive(false);
    }

    /// <summary>A slice of the wheel, a prefab, with its knob tagged for the wheel to bring forward.</summary>
    private static GameObject SpinnerSlice(string name)
    {
        // Each slice's colours are fixed here; the hint background uses the same colour as the
        // campaign's Today colour.
        GameObject slice = OtherPrefab(name);
        SliceController controller = slice.AddComponent<SliceController>();
        SceneKit.Set(controller, "background", SceneKit.Child(slice, "Background").AddComponent<Image>());
        SceneKit.Set(controller, "text", SceneKit.Child(slice, "Amount").AddComponent<Text>());
        controller.icon = SceneKit.Child(slice, "Icon").AddComponent<Image>();
        GameObject knob = SceneKit.Child(slice, "Knob");
        knob.AddComponent<Image>();
        knob.tag = "SpinnerKnob";
        controller.knob = knob.transform;
        SceneKit.Set(controller, "darkBlue", new Color(0.16f, 0.27f, 0.52f, 1f));
        SceneKit.Set(controller, "lightBlue", new Color(0.27f, 0.43f, 0.75f, 1f));
        SceneKit.Set(controller, "hintBackground", new Color(0.98f, 0.76f, 0.25f, 1f));
        SceneKit.Set(controller, "yellowTextColor", new Color(1f, 0.83f, 0.37f, 1f));
        SceneKit.Wire(controller);
        return slice;
    }

    private static void BuildShareView()
    {
        // The share controller gets a body text and the claim button's label; the button calls
        // GetHintsFromDownload.
        GameObject view = View("Share");
        ShareView = ModalView(view);
        SceneKit.Label(view, "Title", "Share_button_text");
        ClaimHintsForDownloads claim = view.AddComponent<ClaimHintsForDownloads>();
        SceneKit.Set(claim, "bodyText", SceneKit.Child(view, "Body").AddComponent<Text>());
        Button claimButton = SceneKit.Button(view, "Claim Button", claim.GetHintsFromDownload);
        SceneKit.Set(claim, "buttonText", SceneKit.Child(claimButton.gameObject, "Label").AddComponent<Text>());
        OtherCloseButton(view);
    }

    private static void BuildGiftOverlay()
    {
        // Not built through ModalView: it sets the same modal and blur flags but uses
        // RewardScreenActivator and an Animator instead of CustomActivator.
        GameObject view = View("Gift Overlay");
        otherViewObjects.Add(view);
        WBViewController controller = view.AddComponent<WBViewController>();
        controller.isModal = true;
        controller.modalBlur = true;
        view.AddComponent<RewardScreenActivator>();
        view.AddComponent<Animator>();
        GiftOverlay = view.AddComponent<IAPOverlayController>();
        // The gift box button calls OnGiftClicked; the icon, particles, amount and open text go to
        // the overlay controller.
        SceneKit.Button(view, "Gift Box", GiftOverlay.OnGiftClicked);
        SceneKit.Set(GiftOverlay, "hintsIcon", SceneKit.Child(view, "Hints Icon").AddComponent<Image>());
        SceneKit.Set(GiftOverlay, "ps", SceneKit.Child(view, "Gift Particles").AddComponent<ParticleSystem>());
        SceneKit.Set(GiftOverlay, "amountText", SceneKit.Child(view, "Amount").AddComponent<Text>());
        SceneKit.Set(GiftOverlay, "openText", SceneKit.Label(view, "Open Text", "gift_tap_to_open"));
    }

    private static void BuildRemoveAds()
    {
        GameObject view = View("Remove Ads");
        RemoveAdsView = ModalView(view);
        SceneKit.Label(view, "Title", "remove_ads_title");
        SceneKit.Label(view, "Body", "remove_ads_body");
        // The interstitial opens the list store, which BuildStoreList has already created; its own
        // buttons call OpenStore and Close.
        RemoveAdsInterstitial interstitial = view.AddComponent<RemoveAdsInterstitial>();
        SceneKit.Set(interstitial, "storeViewController", StoreListView);
        SceneKit.Label(SceneKit.Button(view, "Store Button", interstitial.OpenStore).gameObject, "Label", "store");
        SceneKit.Label(SceneKit.Button(view, "Close Button", interstitial.Close).gameObject, "Label", "back");
    }

    private static void BuildCrossPromo()
    {
        GameObject view = View("More Games");
        // ModalView's return value is dropped; LinkOtherViews reads the view controller back from
        // CrossPromoModal's object.
        ModalView(view);
        CrossPromoModal = view.AddComponent<CrossPromotionModalController>();
        SceneKit.Label(view, "Title", "more_games");
        // Each of the three buttons calls one of the modal's open methods.
        SceneKit.Label(SceneKit.Button(view, "Word Game Button", CrossPromoModal.OpenWordBrain).gameObject, "Label", "cross_promo_game_1");
        SceneKit.Label(SceneKit.Button(view, "Word Duel Button", CrossPromoModal.OpenRuzzle).gameObject, "Label", "cross_promo_game_2");
        SceneKit.Label(SceneKit.Button(view, "Puzzle Game Button", CrossPromoModal.OpenPotionPop).gameObject, "Label", "cross_promo_game_3");
        OtherCloseButton(view);
    }
}

/// <summary>Inspector settings of this part: event triggers.</summary>
file static class OtherViewsKit
{
    /// <summary>
    /// Adds a new entry on each call, so the wheel ends with one entry for pointer down and one for
    /// pointer up; the event data is ignored and the action is called with no arguments.
    /// </summary>
    public static void Trigger(EventTrigger trigger, EventTriggerType type, Action action)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }
}
