/*
 * Picks one other game to promote on the main menu and opens or installs it when the player picks
 * it. Awake builds a fixed list of promo items, one per Game value, each with an icon, a title and
 * a download link per OS; five of them also get an app-open URL. Start, and every later login
 * response, calls TryShowCrossPromotion. That method reads a remote client property, picks the
 * payer or non-payer config, and shows the first game in that config's priority list that the
 * player has not already pressed. Pressed flags live in PlayerPrefs, so they last between
 * sessions. On Amazon none of this runs and the item list stays null.
 */
using UnityEngine;
using Syreza;
using System.Collections.Generic;

public class CrossPromoManager : Fenlera.Singleton<CrossPromoManager>
{
    public MainMenuViewController mainMenuViewController;
    
    [SerializeField] Sprite ruzzleIcon;
    [SerializeField] Sprite WordBrainIcon;
    [SerializeField] Sprite PotionPopIcon;
    [SerializeField] Sprite WordalotIcon;
    [SerializeField] Sprite BackPackerIcon;
    [SerializeField] Sprite WordDominationIcon;
    [SerializeField] Sprite QuizDuelIcon;

    /// <summary>
    /// The numbers are game ids, not list positions. They are compared with the ids in the config's
    /// GameIDPriority and are built into PlayerPrefs keys, so changing one breaks config matching
    /// and orphans stored pressed flags.
    /// </summary>
    public enum Game
    {
        Ruzzle = 1,
        WordBrain = 7,
        PotionPop = 8,
        Wordalot = 10,
        Backpacker = 13,
        WordDomination = 17,
        QuizDuel = 30
    }

    public enum OS
    {
        Android,
        iOS
    }

    protected CrossPromoManager.OS currentOS;

    List<CrossPromoItem> items;

    public CrossPromoManager()
    {
    }

    /// <summary>
    /// Unity runs Awake before Start, so the list exists by the time Start first asks for a
    /// promotion.
    /// </summary>
    private void Awake()
    {
        if (MasterCommanderBase.IsAmazon())
        {
            return;
        }

        items = new List<CrossPromoItem>();
        LocalSetup();
    }

    private void Start()
    {
        //Crosspromotion should not show on Amazon platform
        if (MasterCommanderBase.IsAmazon())
        {
            return;
        }

        TryShowCrossPromotion();
        // Promotion is checked again after each login request response, because the payer state
        // and the player's rank it depends on may only be known then.
        Fenlera.Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(delegate(System.Type request, TorroVel.Response response)
        {
            TryShowCrossPromotion();

        }, typeof(TorroVel.RequestLogin));
    }

    /// <summary>
    /// Adding an item here matters only for lookups. Which item is shown depends on the config's
    /// priority order, not on this order.
    /// </summary>
    protected void LocalSetup()
    {
        this.AddItem(this.Ruzzle());
        this.AddItem(this.WordBrain());
        this.AddItem(this.PotionPop());
        this.AddItem(this.WordAlot());
        this.AddItem(this.Backpacker());
        this.AddItem(this.WordDomination());
        this.AddItem(this.QuizDuel());
    }


    /// <summary>
    /// The factory methods are virtual, so a subclass can replace one game's title, icon or links
    /// without touching the others.
    /// </summary>
    protected virtual CrossPromoItem WordBrain()
    {
        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.WordBrain);
        item.SetIcon(WordBrainIcon);
        item.SetTitle("WORDBRAIN", "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/v5ewjb");
        item.SetOpenURL(CrossPromoManager.OS.Android, "se.meldenix.wordbrain");

        item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/ift1dn");
        item.SetOpenURL(CrossPromoManager.OS.iOS, "wordbrain://");
        return item;
    }

    protected virtual CrossPromoItem Ruzzle()
    {
        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.Ruzzle);
        item.SetIcon(ruzzleIcon);
        item.SetTitle("RUZZLE", "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/qpt2s5");
        item.SetOpenURL(CrossPromoManager.OS.Android, "se.meldenix.rumble.free");

        item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/ig8u84");
        item.SetOpenURL(CrossPromoManager.OS.iOS, "ruzzle://");
        return item;
    }

    protected virtual CrossPromoItem PotionPop()
    {
        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.PotionPop);
        item.SetIcon(PotionPopIcon);
        item.SetTitle("POTION POP", "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/8bd3h9");
        item.SetOpenURL(CrossPromoManager.OS.Android, "se.meldenix.potionpop");


        item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/9lmibc");
        item.SetOpenURL(CrossPromoManager.OS.iOS, "fbPOTIONPOP_FACEBOOK_APP_ID://");
        return item;
    }

    protected virtual CrossPromoItem WordAlot()
    {

        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.Wordalot);
        item.SetIcon(WordalotIcon);
        item.SetTitle("WORDALOT", "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/iyohnq");
        item.SetOpenURL(CrossPromoManager.OS.Android, "se.meldenix.wordalot");

		item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/xyug0g");
        item.SetOpenURL(CrossPromoManager.OS.iOS, "fbWORDALOT_FACEBOOK_APP_ID://");
        return item;
    }

    protected virtual CrossPromoItem Backpacker()
    {

        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.Backpacker);
        item.SetIcon(BackPackerIcon);
        item.SetTitle("BACKPACKER", "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/luvlzs");
        item.SetOpenURL(CrossPromoManager.OS.Android, "com.ixsavel.backpacker");

        item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/d89sm8");
        item.SetOpenURL(CrossPromoManager.OS.iOS, "fbBACKPACKER_FACEBOOK_APP_ID://");
        return item;
    }

    protected virtual CrossPromoItem WordDomination()
    {
        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.WordDomination);
        item.SetIcon(WordDominationIcon);
        item.SetTitle("WORD DOMINATION", "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/1hjqwy");

        item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/gwbw0c");
        return item;
    }

    protected virtual CrossPromoItem QuizDuel()
    {
        CrossPromoItem item = new CrossPromoItem(CrossPromoManager.Game.QuizDuel);
        item.SetIcon(QuizDuelIcon);
        // The title is localised by system language, yet it is still tagged "en"; every other item
        // uses a fixed English title.
        item.SetTitle(GetQuizDuelNameForCurrentLanguage(), "en");

        item.SetDownloadLink(CrossPromoManager.OS.Android, "https://app.adjust.com/kzf042");

        item.SetDownloadLink(CrossPromoManager.OS.iOS, "https://app.adjust.com/w82ad5");

        return item;
    }

    protected void AddItem(CrossPromoItem item)
    {
        items.Add(item);
    }

    /// <summary>
    /// This returns the live list rather than a copy, so a caller that adds or removes items
    /// changes what the lookups here see.
    /// </summary>
    public List<CrossPromoItem> GetItems()
    {
        return items;
    }

	/// <summary>
	/// This is a linear search that acts on the first item with a matching id. If no item matches,
	/// nothing opens and nothing is tracked.
	/// </summary>
	public void OpenAppOrRedirectToAppStore( CrossPromoManager.Game game)
	{
		foreach(CrossPromoItem item in items)
		{
			if(item.IsGame(game))
			{
                OpenAppOrRedirectToAppStore(item);
                return;
			}
		}
	}

	public void OpenAppOrRedirectToAppStore( CrossPromoItem item )
	{
        // The action starts as "open" and becomes "install" in either fallback, so the tracking
        // event records what actually happened.
        var action = "open";

        string openURL = item.GetOpenURL();

        if (openURL == null)
        {
            action = "install";
            Application.OpenURL(item.GetDownloadLink());
        }
        else
        {
            // If the app can't be opened (for example, it is not installed), the player is sent to
            // the download link instead.
            var success = AppUtils.OpenApp(openURL);
            if (!success) 
            {
                action = "install";
                Application.OpenURL(item.GetDownloadLink());
            }
        }

        var id = "X-PromoMoreGames_" + item.GetGameIdentifier();
        Tracker.TrackGuiInteraction(id, "accept", action);
    }

    /// <summary>
    /// This does nothing when no config applies or the rank is below FromChapter. It hides the
    /// promotion only when a config applies but every priority id has been pressed or has no item.
    /// For example, with FromChapter 5, a rank of 5 shows a promotion and a rank of 4 leaves the
    /// menu untouched.
    /// </summary>
    public void TryShowCrossPromotion()
    {
        CrossPromotionConfig config = GetConfig();

        if (config == null) return;

        if (Fenlera.Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.CurrentRank >= config.FromChapter)
        {
            CrossPromoItem item = GetCrossPromoItem(config);

            if (item == null)
            {
                mainMenuViewController.ShowCrossPromotion(false, null);
            }
            else {
                mainMenuViewController.ShowCrossPromotion(true, item);
            }
        }
    }

    /// <summary>
    /// The payer flag selects exactly one candidate. A payer whose Payer config is disabled gets
    /// null, not the NonPayer config, because that branch requires a non-payer.
    /// </summary>
    private CrossPromotionConfig GetConfig()
    {
        CrossPromotionConfigs clientProperty = Common.GetClientProperty<CrossPromotionConfigs>("CrossPromoConfigs", null);

        if (clientProperty == null) return null;
        
        if (clientProperty.Payer != null && clientProperty.Payer.isEnabled && WB2IAPManager.IsPayer)
        {
            return clientProperty.Payer;
        }

        if (clientProperty.NonPayer != null && clientProperty.NonPayer.isEnabled && !WB2IAPManager.IsPayer)
        {
            return clientProperty.NonPayer;
        }

        return null;
    }

    /// <summary>
    /// This walks the priority ids in order and returns the first one that is not flagged as
    /// pressed and has an item. For example, with priority [7, 1] and game 7 already pressed, game
    /// 1's item is returned. Ids with no item are skipped silently.
    /// </summary>
    private CrossPromoItem GetCrossPromoItem(CrossPromotionConfig config)
    {
        foreach (int id in config.GameIDPriority)
        {
            if (HasPlayerPressedXPromo(id))
            {
                Debug.Log("!!!!!!!!!!!!!! PLAYER HAS ALREADY PRESSED XPROMO WITH ID " + id);
                continue;
            }

            foreach (CrossPromoItem item in items)
            {
                if ((int)item.GetGameIdentifier() == id)
                {
                    return item;
                }
            }
        }

        return null;
    }

    public void SetPlayerHasPressedXPromo(CrossPromoItem item)
    {
        // The key is the prefix followed by the numeric id, e.g. "x_promo_game_opened7" for id 7,
        // so renumbering the Game enum loses earlier flags.
        PlayerPrefs.SetInt("x_promo_game_opened" + (int)item.GetGameIdentifier(), 1);
    }

    private bool HasPlayerPressedXPromo(int gameID)
    {
        // Only the value 1 counts as pressed; a missing key reads as 0.
        return PlayerPrefs.GetInt("x_promo_game_opened" + gameID, 0) == 1;
    }

    private bool HasPlayed(int GameID)
    {
        if (UserMethods.Player.applications.Contains(GameID))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Danish, Norwegian and Swedish share one title, and Dutch returns the same string as the
    /// default.
    /// </summary>
    private string GetQuizDuelNameForCurrentLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.German: return "QUIZDUELL";
            case SystemLanguage.Danish:
            case SystemLanguage.Norwegian:
            case SystemLanguage.Swedish:
                return "QUIZKAMPEN";
            case SystemLanguage.English: return "QUIZCLASH";
            case SystemLanguage.Italian: return "QUIZDUELLO";
            case SystemLanguage.French: return "DUEL QUIZ";
            case SystemLanguage.Russian: return "BORBA UMOV";
            case SystemLanguage.Polish: return "QUIZWANIE";
            case SystemLanguage.Finnish: return "QUIZTAISTO";
            case SystemLanguage.Indonesian: return "DUEL OTAK";
            case SystemLanguage.Dutch: return "QUIZDUEL";
            default: return "QUIZDUEL";
        }
    }

    /// <summary>
    /// This is deserialised from the "CrossPromoConfigs" client property. Either member may be
    /// null, which GetConfig treats the same as disabled.
    /// </summary>
    [System.Serializable]
    public class CrossPromotionConfigs
    {
        public CrossPromotionConfig Payer;
        public CrossPromotionConfig NonPayer;
    }

    [System.Serializable]
    public class CrossPromotionConfig
    {
        public bool isEnabled;
        /// <summary>
        /// This is compared with the player's current rank using &gt;=, so the promotion first
        /// appears at this exact rank.
        /// </summary>
        public int FromChapter;
        public int[] GameIDPriority;
    }
}
