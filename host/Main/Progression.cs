// Scene "Main", the main progression: the pack list, the level list, the game board with its
// buttons, the level-complete overlay and the hint meter.
using Syreza;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public static partial class MainScene
{
    /// <summary>
    /// Set by BuildHintometer and read by LinkProgression, so BuildProgression has to run before
    /// LinkProgression or this is still null there.
    /// </summary>
    private static HintometerLayoutAdjuster hintometerLayout;

    /// <summary>
    /// The build order matters. BuildGame runs first because it sets Game, swipedWord, hintIcon and
    /// hintParticles, which the other builders read. BuildLevelList comes next because it sets
    /// LevelList, which BuildPackList reads. BuildLevelComplete needs both Game and PackList.
    /// BuildHintometer goes last because it reads everything BuildGame produced.
    /// </summary>
    static partial void BuildProgression()
    {
        GameObject packView = View("Pack List");
        GameObject levelView = View("Level List");
        GameObject gameView = View("Game");
        GameObject completeView = View("Level Complete");
        // Calling this later would leave Game null in BuildLevelList and BuildLevelComplete. It
        // would also make BuildHintometer dereference a null swipedWord.
        Progression.BuildGame(gameView);
        Progression.BuildLevelList(levelView);
        Progression.BuildPackList(packView);
        Progression.BuildLevelComplete(completeView);
        Progression.BuildHintometer(packView, levelView, gameView);
        // RankCell's title swipe measures the screen by the object named "UI".
        Progression.Size(SceneKit.Child(Canvas, "UI"), Screen.width, Screen.height);
    }

    /// <summary>
    /// This wires in objects that BuildProgression does not create. It writes onto Game,
    /// LevelComplete and hintometerLayout, so it only works once those are assigned.
    /// </summary>
    static partial void LinkProgression()
    {
        // Both store views go to the same StoreABTest component that BuildGame put on the game
        // view, one as the old store and one as the new.
        Game.GetComponent<StoreABTest>().oldStore = StoreListView;
        Game.GetComponent<StoreABTest>().newStore = StoreGridView;
        SceneKit.Set(Game, "shareViewController", ShareView);
        SceneKit.Set(LevelComplete, "campaignViewController", Campaign.GetComponent<WBViewController>());
        // The meter makes room for itself in the header.
        SceneKit.Set(hintometerLayout, "headerRectTransform", (RectTransform)HeaderTitle.logo.transform.parent);
    }

    /// <summary>
    /// Builder helpers for the progression screens. The three static fields pass objects made while
    /// building the game view on to BuildHintometer.
    /// </summary>
    private static class Progression
    {
        /// <summary>
        /// Assigned in HintButton and read both in BuildGame after HintButton returns and in
        /// BuildHintometer.
        /// </summary>
        private static Image hintIcon;
        private static HintButtonParticleController hintParticles;
        /// <summary>
        /// Must be created before Board runs, because Board hands this text to the board
        /// controller.
        /// </summary>
        private static Text swipedWord;

        public static void BuildPackList(GameObject view)
        {
            // A zero stretch makes the view fill its parent exactly.
            Stretch(view);
            view.AddComponent<WBViewController>().showBackButton = true;
            // The first activator plays a forward push (cells in from below), the second a return.
            var up = view.AddComponent<PackListUpActivator>();
            var down = view.AddComponent<PackListDownActivator>();
            // PackList is a field of the enclosing class, so the level-complete builder can reach
            // this data source afterwards.
            PackList = view.AddComponent<RankDataSource>();
            TableView table = Table(view, "Rank Table");
            // Both activators get the same scroll rect as the data source's table, so the push and
            // return animations move the cells the list shows.
            SceneKit.Set(up, "scrollRect", table.GetComponent<ScrollRect>());
            SceneKit.Set(down, "scrollRect", table.GetComponent<ScrollRect>());
            SceneKit.Set(PackList, "tableView", table);
            SceneKit.Set(PackList, "rankCellPrefab", RankCellPrefab());
            SceneKit.Set(PackList, "packCellPrefab", PackCellPrefab());
            // The footer here is 200 units tall, compared with 150 for the level list's footer.
            SceneKit.Set(PackList, "footerCellPrefab", CellPrefab("Pack List Footer", 200f));
            // LevelList must already be built here, or a null is stored as the level data source.
            SceneKit.Set(PackList, "levelDataSource", LevelList);
        }

        public static void BuildLevelList(GameObject view)
        {
            Stretch(view);
            view.AddComponent<WBViewController>().showBackButton = true;
            var up = view.AddComponent<LevelListUpActivator>();
            var down = view.AddComponent<LevelListDownActivator>();
            // The backdrop is created fully transparent. Only the activators, which receive it
            // below, ever change it.
            Image backdrop = Img(view, "Backdrop", new Color(0f, 0f, 0f, 0f));
            // With raycasting off, the invisible backdrop does not swallow taps meant for the
            // table cells.
            backdrop.raycastTarget = false;
            Stretch(backdrop.gameObject);
            LevelList = view.AddComponent<LevelDataSource>();
            TableView table = Table(view, "Level Table");
            // The same scroll rect and backdrop are given to both the forward and the return
            // activator.
            foreach (Component activator in new Component[] { up, down })
            {
                SceneKit.Set(activator, "scrollRect", table.GetComponent<ScrollRect>());
                SceneKit.Set(activator, "image", backdrop);
            }
            SceneKit.Set(LevelList, "tableView", table);
            SceneKit.Set(LevelList, "levelCellPrefab", LevelCellPrefab());
            SceneKit.Set(LevelList, "headerCellPrefab", LevelHeaderPrefab());
            SceneKit.Set(LevelList, "footerCellPrefab", CellPrefab("Level List Footer", 150f));
            SceneKit.Set(LevelList, "categoryTitle", Txt(view, "Category Title"));
            // The level list keeps the game controller, so Game has to be set by BuildGame before
            // this runs.
            SceneKit.Set(LevelList, "gameController", Game);
        }

        public static void BuildGame(GameObject view)
        {
            Stretch(view);
            view.AddComponent<WBViewController>().showBackButton = true;
            view.AddComponent<LeftToRightActivator>();
            // Game is the static field that the button lambdas and the later builders read.
            Game = view.AddComponent<WB2GameController>();
            view.AddComponent<StoreABTest>();

            GameObject title = SceneKit.Child(view, "Game Title");
            GameTitleController titleController = title.AddComponent<GameTitleController>();
            SceneKit.Set(titleController, "titleText", Txt(title, "Pack Title"));
            SceneKit.Set(titleController, "levelText", Txt(title, "Level Number"));

            // Assigned before Board is called, because Board passes it straight to the board
            // controller.
            swipedWord = Txt(view, "Swiped Word");
            WB2BoardController board = Board(view);
            WB2AnswerController answers = SceneKit.Child(view, "Answers").AddComponent<WB2AnswerController>();
            // A fixed 1000 × 400 area for the answer tiles and word numbers.
            Size(answers.gameObject, 1000f, 400f);
            answers.answerTilePrefab = AnswerTilePrefab();
            answers.wordNumberPrefab = WordNumberPrefab();

            // HintButton also fills the hintIcon and hintParticles fields, which the assignments
            // at the end of this method depend on.
            HintTextController hints = HintButton(view, answers);
            var hintAnimation = hints.GetComponent<AnimateTransformController>();
            // The lambda reads the static Game when tapped, not when built. By then Game holds the
            // controller assigned above.
            Button restart = SceneKit.Button(view, "Restart Button", () => Game.ReInitBoard());
            Image restartIcon = Img(restart.gameObject, "Restart Icon", Color.white);
            var restartAnimation = restart.gameObject.AddComponent<AnimateTransformController>();

            GameObject stuckNote = SceneKit.Child(view, "Board Stuck Note");
            stuckNote.AddComponent<Image>();
            stuckNote.AddComponent<InfoTextActivator>();
            Text stuckText = Txt(stuckNote, "Board Stuck Text");
            // The stuck note starts hidden. Its image, activator and text are all under this
            // object, so one toggle shows or hides them together.
            stuckNote.SetActive(false);

            Button share = SceneKit.Button(view, "Share Button", () => Game.OpenSharePopup(ShareView));
            ShareButtonController shareController = share.gameObject.AddComponent<ShareButtonController>();
            SceneKit.Set(shareController, "flare", Img(share.gameObject, "Flare", Color.white).gameObject);

            SkipLevelController skip = SceneKit.Child(view, "Skip Level Button").AddComponent<SkipLevelController>();
            skip.bgImage = skip.gameObject.AddComponent<Image>();
            // The click goes straight to the skip controller, not through Game.
            skip.gameObject.AddComponent<Button>().onClick.AddListener(skip.SkipLevel);
            skip.text = Txt(skip.gameObject, "Skip Label");
            skip.timerText = Txt(skip.gameObject, "Skip Timer");
            skip.gameController = Game;

            // The same HintTextController is passed twice, here and as the hint amount controller,
            // so the game has two references to one component.
            SceneKit.Set(Game, "hintsTextController", hints);
            SceneKit.Set(Game, "titleController", titleController);
            SceneKit.Set(Game, "boardStuckNote", stuckNote);
            SceneKit.Set(Game, "boardStuckNoteText", stuckText);
            SceneKit.Set(Game, "restartIcon", restartIcon.transform);
            // The hint button's one AnimateTransformController is stored under two names, as here
            // and again a few lines below.
            SceneKit.Set(Game, "hintButtonTransformController", hintAnimation);
            SceneKit.Set(Game, "replayButtonTransformController", restartAnimation);
            SceneKit.Set(Game, "hintButtonRectTransform", (RectTransform)hints.transform);
            SceneKit.Set(Game, "shareButton", shareController);
            SceneKit.Set(Game, "hintButtonAnimateTransformController", hintAnimation);
            SceneKit.Set(Game, "iapHintIconRectTransform", (RectTransform)hintIcon.transform);
            SceneKit.Set(Game, "hintAmountController", hints);
            // Passing true lets GetComponentInChildren find the particle system on the "Hint
            // Particles" child even if that child is inactive.
            SceneKit.Set(Game, "hintButtonPs", hintParticles.GetComponentInChildren<ParticleSystem>(true));
        }

        /// <summary>The board: tiles are made under it; the tutorial hand moves over them.</summary>
        private static WB2BoardController Board(GameObject view)
        {
            // A fixed 900 × 900 area inside which the board controller lays out tiles copied from
            // the tile prefab.
            GameObject go = SceneKit.Child(view, "Board");
            Size(go, 900f, 900f);
            WB2BoardController board = go.AddComponent<WB2BoardController>();
            board.levelTimer = go.AddComponent<LevelTimer>();
            SceneKit.Set(board, "tilePrefab", TilePrefab());
            SceneKit.Set(board, "swipedWord", swipedWord);
            GameObject hand = SceneKit.Child(go, "Tutorial Hand");
            Image handImage = hand.AddComponent<Image>();
            Image splash = Img(hand, "Tutorial Splash", new Color(1f, 1f, 1f, 0f));
            // Neither the hand nor its splash takes raycasts. Swipes on the tiles beneath them
            // still register while the tutorial plays.
            handImage.raycastTarget = splash.raycastTarget = false;
            // The tutorial hand starts hidden, and the board controller receives it to show when
            // needed.
            hand.SetActive(false);
            SceneKit.Set(board, "tutorialHand", hand);
            SceneKit.Set(board, "tutorialHandImage", handImage);
            SceneKit.Set(board, "tutorialSplashImage", splash);
            SceneKit.Set(board, "tutorialHandUp", new Sprite { name = "Hand Up" });
            SceneKit.Set(board, "tutorialHandDown", new Sprite { name = "Hand Down" });
            SceneKit.Set(board, "tutorialText", Txt(view, "Tutorial Text"));
            return board;
        }

        /// <summary>The hint button: its label, the icon hints fly to, its burst and colours.</summary>
        private static HintTextController HintButton(GameObject view, WB2AnswerController answers)
        {
            // The tap goes through Game at click time and passes the list store view, not the grid
            // one.
            Button button = SceneKit.Button(view, "Hint Button", () => Game.UseHint(StoreListView));
            GameObject go = button.gameObject;
            Size(go, 300f, 120f);
            // The image fetched here is the one SceneKit.Button put on the button. Its green
            // matches the hint meter fill and the completed level cell.
            Image image = go.GetComponent<Image>();
            image.color = new Color(0.36f, 0.71f, 0.45f, 1f);
            SceneKit.Set(go.AddComponent<CampaignImageModifier>(), "uiKey", "hint_button");
            // The sales background and the store image share the same orange and both start
            // hidden, so the plain green button shows first.
            Image sales = Img(go, "Sales Background", new Color(0.98f, 0.56f, 0.27f, 1f));
            sales.gameObject.SetActive(false);
            Image storeImage = Img(go, "Store Button Image", new Color(0.98f, 0.56f, 0.27f, 1f));
            SceneKit.Set(storeImage.gameObject.AddComponent<CampaignImageModifier>(), "uiKey", "store_button");
            storeImage.gameObject.SetActive(false);
            // The icon is kept in a field because both the game controller and the hint meter
            // refer to it.
            hintIcon = Img(go, "Hint Icon", Color.white);
            WBText label = Txt<WBText>(go, "Hint Text");
            hintParticles = go.AddComponent<HintButtonParticleController>();
            SceneKit.Set(hintParticles, "particles", SceneKit.Child(go, "Hint Particles").AddComponent<ParticleSystem>());
            var animation = go.AddComponent<AnimateTransformController>();
            // The small state shrinks the button from 300 to 200 units wide while keeping the 120
            // height. The 50-unit offset is half of the 100 units lost.
            SceneKit.Set(animation, "smallSize", new Vector2(200f, 120f));
            SceneKit.Set(animation, "smallOffset", new Vector3(50f, 0f, 0f));
            var resize = go.AddComponent<HintButtonResizeController>();
            SceneKit.Set(resize, "label", label);

            HintTextController hints = go.AddComponent<HintTextController>();
            SceneKit.Set(hints, "hintText", label);
            SceneKit.Set(hints, "salesButtonBackground", sales);
            hints.answerController = answers;
            hints.hintButtonImage = image;
            hints.storeButtonImage = storeImage;
            hints.button = image;
            hints.resizeController = resize;
            return hints;
        }

        public static void BuildLevelComplete(GameObject view)
        {
            Stretch(view);
            // This view is modal, unlike the other three progression views, which show back
            // buttons.
            view.AddComponent<WBViewController>().isModal = true;
            view.AddComponent<RewardScreenActivator>();
            LevelComplete = view.AddComponent<LevelCompleteController>();

            GameObject overlay = SceneKit.Child(view, "Overlay");
            // The overlay is sized in screen pixels, not stretched, so it covers Screen.width ×
            // Screen.height when built.
            Size(overlay, Screen.width, Screen.height);
            overlay.AddComponent<ModalOverlayBackground>().sliceColor = new Color(0.98f, 0.56f, 0.45f, 1f);
            GameObject brain = Img(view, "Brain", Color.white).gameObject;
            Size(brain, 400f, 400f);
            brain.AddComponent<BrainGrowthAnimation>();
            BrainTextController brainText = SceneKit.Child(view, "Brain Size").AddComponent<BrainTextController>();
            SceneKit.Set(brainText, "brainText", Txt(brainText.gameObject, "Brain Size Text"));
            WBText cheer = Txt<WBText>(view, "Level Complete Text");
            // The cheer text starts hidden and is handed to the level-complete controller below.
            cheer.gameObject.SetActive(false);

            GameObject packDone = SceneKit.Child(view, "Pack Completed");
            packDone.AddComponent<CanvasGroup>();
            PackCompletedController packCompleted = packDone.AddComponent<PackCompletedController>();
            Image packImage = Img(packDone, "Pack Image", Color.white);
            // The pack image starts hidden, while the pack icon next to it stays visible.
            packImage.gameObject.SetActive(false);
            SceneKit.Set(packCompleted, "packImage", packImage);
            SceneKit.Set(packCompleted, "icon", Img(packDone, "Pack Icon", Color.white));
            SceneKit.Set(packCompleted, "header", Txt<WBText>(packDone, "Pack Solved Text"));
            SceneKit.Set(packCompleted, "tickSprite", new Sprite { name = "Tick" });
            SceneKit.Set(packCompleted, "packBackgroundSprite", new Sprite { name = "Pack Background" });
            // campaignCollectableHelper and its particles are the campaign view's (OtherViews.cs), whose counter they update.

            LevelComplete.levelCompleteText = cheer;
            LevelComplete.brainTextController = brainText;
            SceneKit.Set(LevelComplete, "packCompletedController", packCompleted);
            SceneKit.Set(LevelComplete, "gameController", Game);
            // PackList must already exist, which is why BuildPackList runs before this builder.
            SceneKit.Set(LevelComplete, "rankDataSource", PackList);
        }

        /// <summary>The hint meter, a strip under the header over every screen; tagged for the game to find.</summary>
        public static void BuildHintometer(params GameObject[] viewsBelowHeader)
        {
            // The strip hangs from the canvas itself, not from any one view, so it stays above all
            // screens. The views passed in are only handed to the layout adjuster.
            GameObject strip = SceneKit.Child(Canvas, "Hint Meter");
            Size(strip, Screen.width, 60f);
            hintometerLayout = strip.AddComponent<HintometerLayoutAdjuster>();
            var animation = strip.AddComponent<AnimateTransformController>();
            // The collapsed size keeps the full screen width but has zero height, so the strip
            // shrinks vertically.
            SceneKit.Set(animation, "smallSize", new Vector2(Screen.width, 0f));
            HintometerHideController hide = strip.AddComponent<HintometerHideController>();
            GameObject background = Img(strip, "Hint Meter Background", Color.white).gameObject;
            Size(background, 640f, 40f);
            GameObject meter = SceneKit.Child(strip, "Hintometer");
            // Unity throws on assignment if "Hintometer" is not a tag defined in the project's tag
            // settings.
            meter.tag = "Hintometer";
            Size(meter, 600f, 30f);
            Hintometer = meter.AddComponent<HintometerController>();
            Image fill = Img(meter, "Meter Fill", new Color(0.36f, 0.71f, 0.45f, 1f));
            RectTransform fillRect = (RectTransform)fill.transform;
            // The fill is anchored and pivoted at the middle of the meter's left edge, so a wider
            // fill grows rightward only. At 300 units it covers half of the 600-unit meter.
            fillRect.anchorMin = fillRect.pivot = new Vector2(0f, 0.5f);
            fillRect.anchorMax = new Vector2(0f, 0.5f);
            // A zero width makes the meter start empty. The height of 30 matches the meter's
            // height.
            fillRect.sizeDelta = new Vector2(0f, 30f);
            SceneKit.Set(Hintometer, "meterImage", fill);
            SceneKit.Set(Hintometer, "hintometerHintIcon", Img(meter, "Meter Hint Icon", Color.white));
            SceneKit.Set(Hintometer, "rewardParticles", SceneKit.Child(meter, "Reward Particles").AddComponent<ParticleSystem>());
            SceneKit.Set(Hintometer, "fillbarParticles", SceneKit.Child(meter, "Fill Particles").AddComponent<ParticleSystem>());
            // hintIcon and hintParticles come from HintButton, which is why BuildGame has to run
            // first.
            SceneKit.Set(Hintometer, "hintButtonIcon", hintIcon);
            SceneKit.Set(Hintometer, "hintButtonParticleController", hintParticles);
            SceneKit.Set(Hintometer, "gameController", Game);
            hide.hintometer = meter;
            hide.hintometerBackground = background;

            // Each view's transform is cast to RectTransform. With the three views
            // BuildProgression passes, the array holds pack list, level list and game, in that
            // order.
            var below = new RectTransform[viewsBelowHeader.Length];
            for (int i = 0; i < below.Length; i++) below[i] = (RectTransform)viewsBelowHeader[i].transform;
            SceneKit.Set(hintometerLayout, "adjustDownViewControllers", below);
            SceneKit.Set(hintometerLayout, "hintometerGameObject", meter);
            SceneKit.Set(hintometerLayout, "hintometerBackgroundGameObject", background);
            // The swiped-word text is also given to the layout adjuster, besides the views.
            SceneKit.Set(hintometerLayout, "boardWordTextTransform", (RectTransform)swipedWord.transform);
        }

        // Prefabs (templates copied by the pools and the controllers)

        private static RankCell RankCellPrefab()
        {
            GameObject go = SceneKit.Prefab("Rank Cell");
            Size(go, 1000f, 140f);
            // The CanvasGroup is added before the GetComponent below that fetches it. Reversing
            // the order would store a null.
            go.AddComponent<CanvasGroup>();
            RankCell cell = go.AddComponent<RankCell>();
            GameObject content = SceneKit.Child(go, "Rank Content");
            Stretch(content);
            cell.content = (RectTransform)content.transform;
            SceneKit.Set(cell, "canvasGroup", go.GetComponent<CanvasGroup>());
            SceneKit.Set(cell, "name", Txt(content, "Rank Name"));
            SceneKit.Set(cell, "sizeText", Txt(content, "Board Size"));
            Image solved = Img(content, "Solved Icon", Color.white);
            // The solved icon is created disabled, not inactive, so the cell's object stays active
            // while the icon is not drawn.
            solved.enabled = false;
            SceneKit.Set(cell, "solvedIcon", solved);
            // The rank cell gets its own "Packs" child as the parent under which pack cells are
            // placed.
            SceneKit.Set(cell, "packCellParent", (RectTransform)SceneKit.Child(content, "Packs").transform);
            SceneKit.Set(cell, "swipeParticles", SceneKit.Child(content, "Swipe Particles").AddComponent<ParticleSystem>());
            SceneKit.Set(cell, "swipeMaterial", new Material((Material)null) { name = "Rank Swipe", shader = Shader.Find("Custom/RankSwipe") });
            return cell;
        }

        private static PackCell PackCellPrefab()
        {
            GameObject go = SceneKit.Prefab("Pack Cell");
            Size(go, 1000f, 110f);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            PackCell cell = go.AddComponent<PackCell>();
            SceneKit.Set(cell, "icon", Img(go, "Pack Icon", Color.white));
            SceneKit.Set(cell, "nameText", Txt(go, "Pack Name"));
            SceneKit.Set(cell, "solvedIcon", Img(go, "Solved Icon", Color.white));
            return cell;
        }

        private static LevelCell LevelCellPrefab()
        {
            GameObject go = SceneKit.Prefab("Level Cell");
            Size(go, 1000f, 180f);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            LevelCell cell = go.AddComponent<LevelCell>();
            // Locked and unlocked levels share one dark colour and differ only in alpha (0.42
            // against 1). Completed levels use the hint button's green.
            cell.colorLocked = new Color(0.13f, 0.2f, 0.26f, 0.42f);
            cell.colorUnlocked = new Color(0.13f, 0.2f, 0.26f, 1f);
            cell.colorCompleted = new Color(0.36f, 0.71f, 0.45f, 1f);
            GameObject preview = SceneKit.Child(go, "Preview");
            Size(preview, 160f, 160f);
            preview.AddComponent<CanvasRenderer>();
            cell.preview = preview.AddComponent<LevelPreview>();
            // Each level cell prefab gets a new material using the named shader. Shader.Find
            // returns null if that shader is not available at runtime.
            cell.preview.material = new Material((Material)null) { name = "Level Preview", shader = Shader.Find("Custom/UnlitTransparent") };
            SceneKit.Set(cell, "levelText", Txt(go, "Level Label"));
            SceneKit.Set(cell, "solvedIcon", Img(go, "Solved Icon", Color.white));
            return cell;
        }

        private static GameObject LevelHeaderPrefab()
        {
            GameObject go = SceneKit.Prefab("Level List Header");
            Size(go, 1000f, 320f);
            // Icon and description are set as plain fields, while the name goes through
            // SceneKit.Set.
            LevelListHeaderCell header = go.AddComponent<LevelListHeaderCell>();
            header.icon = Img(go, "Category Icon", Color.white);
            SceneKit.Set(header, "name", Txt(go, "Pack Name"));
            header.description = Txt(go, "Pack Description");
            // The list switches its header and footer on when it shows them.
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A bare table cell of the given height, used here for the two list footers (200 and 150
        /// units).
        /// </summary>
        private static GameObject CellPrefab(string name, float height)
        {
            GameObject go = SceneKit.Prefab(name);
            Size(go, 1000f, height);
            go.AddComponent<TableViewCell>();
            // Like the header prefab, footers are stored inactive.
            go.SetActive(false);
            return go;
        }

        /// <summary>A board tile: touched through its raycast image, its letter a child text.</summary>
        private static GameObject TilePrefab()
        {
            GameObject go = SceneKit.Prefab("Tile");
            WB2TileController tile = go.AddComponent<WB2TileController>();
            go.AddComponent<WB2TileTouchController>();
            Image image = go.AddComponent<Image>();
            Text letter = Txt(go, "Letter");
            // The letter ignores raycasts, so touches fall through to the tile's image.
            letter.raycastTarget = false;
            tile.defaultColor = Color.white;
            tile.selectedColor = new Color(0.98f, 0.56f, 0.27f, 1f);
            tile.defaultLetterColor = new Color(0.13f, 0.2f, 0.26f, 1f);
            tile.selectedLetterColor = Color.white;
            SceneKit.Set(tile, "image", image);
            SceneKit.Set(tile, "letterTransform", (RectTransform)letter.transform);
            // The word particles are a separate prefab object, not a child of the tile, and the
            // tile keeps only a reference to it.
            GameObject particles = SceneKit.Prefab("Word Particles");
            particles.AddComponent<ParticleSystem>();
            SceneKit.Set(tile, "particleSystem", particles);
            return go;
        }

        private static GameObject AnswerTilePrefab()
        {
            GameObject go = SceneKit.Prefab("Answer Tile");
            go.AddComponent<Image>();
            WB2AnswerTileController tile = go.AddComponent<WB2AnswerTileController>();
            tile.text = Txt(go, "Letter");
            tile.defaultColor = Color.white;
            tile.highlightedColor = new Color(0.98f, 0.56f, 0.27f, 1f);
            // Answer tiles use the same white and orange as board tiles, plus a pale yellow for
            // blinking.
            tile.blinkColor = new Color(1f, 0.85f, 0.4f, 1f);
            return go;
        }

        private static GameObject WordNumberPrefab()
        {
            GameObject go = SceneKit.Prefab("Word Number");
            go.AddComponent<Image>();
            WordNumberTile tile = go.AddComponent<WordNumberTile>();
            tile.text = Txt(go, "Number");
            tile.defaultColor = Color.white;
            tile.highlightedColor = new Color(0.98f, 0.56f, 0.27f, 1f);
            // The circle and tick sprites are new, empty Sprite objects with only a name set.
            tile.circle = new Sprite { name = "Circle" };
            tile.tick = new Sprite { name = "Tick" };
            return go;
        }

        // Pieces

        /// <summary>A table view with its scroll rect's content along its top.</summary>
        private static TableView Table(GameObject parent, string name)
        {
            GameObject go = SceneKit.Child(parent, name);
            Stretch(go);
            TableView table = go.AddComponent<TableView>();
            // The content is anchored to the top edge and stretched across, with its pivot at the
            // top centre and zero size. Its height therefore grows downward from the top as cells
            // are added.
            RectTransform content = (RectTransform)SceneKit.Child(go, "Content").transform;
            content.anchorMin = new Vector2(0f, 1f);
            content.anchorMax = Vector2.one;
            content.pivot = new Vector2(0.5f, 1f);
            content.sizeDelta = Vector2.zero;
            // This fetches the ScrollRect already on the table's object and points it at the new
            // content child.
            go.GetComponent<ScrollRect>().content = content;
            return table;
        }

        /// <summary>
        /// Every image made here is on a new named child of the parent, never on the parent itself.
        /// </summary>
        private static Image Img(GameObject parent, string name, Color color)
        {
            Image image = SceneKit.Child(parent, name).AddComponent<Image>();
            image.color = color;
            return image;
        }

        private static Text Txt(GameObject parent, string name)
        {
            return Txt<Text>(parent, name);
        }

        /// <summary>A text the code fills; a localized one gets the empty key a scene stores.</summary>
        private static T Txt<T>(GameObject parent, string name) where T : Text
        {
            T text = SceneKit.Child(parent, name).AddComponent<T>();
            // Only LocalizedText instances get this assignment. Plain Text and WBText, unless they
            // derive from LocalizedText, are returned unchanged.
            if (text is LocalizedText localized) localized.key = "";
            return text;
        }

        /// <summary>
        /// This writes sizeDelta, which equals the real width and height only while both anchors
        /// coincide. Under stretched anchors the same numbers would be added to the parent's size.
        /// </summary>
        public static void Size(GameObject go, float width, float height)
        {
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        }

        /// <summary>
        /// Anchors 0..1 with a zero sizeDelta make the object exactly as large as its parent.
        /// Calling Size afterwards overwrites that sizeDelta.
        /// </summary>
        private static void Stretch(GameObject go)
        {
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }
    }
}
