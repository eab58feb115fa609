using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using UnityEngine.UI;
using DG.Tweening;

public class WB2GameController : MonoBehaviour
{
    [SerializeField]
    private HintTextController hintsTextController;
    [SerializeField]
    private GameTitleController titleController;

    [SerializeField]
    private GameObject boardStuckNote;
    [SerializeField]
    private Text boardStuckNoteText;
    [SerializeField]
    private Transform restartIcon;

    [SerializeField]
    private AnimateTransformController hintButtonTransformController;
    [SerializeField]
    private AnimateTransformController replayButtonTransformController;
    [SerializeField]
    private SalesTextAnimator salesTextAnimator;

    [SerializeField]
    private RectTransform hintButtonRectTransform;
    [SerializeField]
    private ShareButtonController shareButton;
    [SerializeField]
    private ViewController shareViewController;
    [SerializeField]
    private AnimateTransformController hintButtonAnimateTransformController;

    [SerializeField]
    private RectTransform iapHintIconRectTransform;
    [SerializeField]
    private HintAmountController hintAmountController;
    [SerializeField]
    private ParticleSystem hintButtonPs;
    [SerializeField]
    private SalesTextController salesTextController;

    private Level level;
    protected ViewController viewController;
    private DataContainer data;
    
    private WB2BoardController boardController;
    private WB2AnswerController answerController;

    private LocalNotificationController localNotificationController;

    private int hintsAtStart;
    private bool isLevelCompletedAnimationRunning;

    private int stuckNextTextShownAmount;
    private int stuckNotNextTextShownAmount;
    private int stuckUnknownTextShownAmount;

    private int levelStartsThisSession;

    private bool isSaleActive;
    
    private readonly string hasShareButtonBeenDisplayedKey = "shareButonVisible";

    #region Initialization

    public void SetLevel(Level level)
    {
        if (data != null)
        {
            forceInitLevel = !data.IsData( DataHolder.Instance.ActiveCampaign );
        }

        this.level = level;
        data = DataHolder.Instance.ActiveCampaign;
        HiddenRewardsManager.Instance.SetData(data);
    }

    void Start()
    {
        viewController = GetComponent<ViewController>();

        if (viewController != null)
        {
            viewController.OnShown += OnShown;
            viewController.OnHidden += OnHidden;
            viewController.OnWillShow += OnWillShown;
            viewController.OnWillHide += OnWillHide;
            viewController.OnBackPressed += OnBackButtonPressed;
        }

        answerController = GetComponentInChildren<WB2AnswerController>();
        boardController = GetComponentInChildren<WB2BoardController>();
        
        answerController.boardController = boardController;
        boardController.answerController = answerController;
        boardController.gameController = this;

        localNotificationController = Singleton<Syreza.MasterCommanderBase>.Instance.LocalNotificationController;

        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests((request, response) =>
        {
            UpdateShareTheLoveButtonVisibility();
        }, typeof(TorroVel.RequestCommerceDetails));
    }

    private void OnOfferEnd()
    {
    }

    public Level GetCurrentLevel()
    {
        return level;
    }

    public void InitLevel(Level lvl = null)
    {
        var activeLevel = boardController.level;
        if (
            level != null &&
            activeLevel != null &&
            isShowingSolution == false &&
            isLevelCompletedAnimationRunning == false &&
            forceInitLevel == false &&
            level.chapterId == activeLevel.chapterId &&
            level.packId == activeLevel.packId &&
            level.levelId == activeLevel.levelId &&
            !activeLevel.board.IsNullOrEmpty() &&
            level.board.Equals( activeLevel.board )
           )
        {
            //No need to init again.
            boardController.AnimateInTiles();
            return;
        }
        SetLevelCompletedAnimationRunning(false);

        if (lvl != null)
        {
            level = lvl;
        }

        isShowingSolution = false;
        titleController.SetLevel(level, data);

        hintsAtStart = Singleton<Syreza.MasterCommanderBase>.Instance.HintsManager.HintBalance();

        if (boardController != null)
        {
            boardController.Init(level, data);
            boardController.AnimateInTiles();
        }

        if (answerController != null)
        {
            answerController.Init(level);
            hintsTextController.UpdateHintText();
        }

		data.GetProgressManager().StartLevel(level.packId, level.levelId);

        UserMethods.LevelStarted(
            level.packId,
            level.levelId,
            Singleton<Syreza.MasterCommanderBase>.Instance.HintsManager.HintBalance(),
            Singleton<Syreza.MasterCommanderBase>.Instance.Localization.language.value);
        
        Singleton<Notifier>.Instance.ShowRateUsAlert( level, 1.25f );
        
        levelStartsThisSession++;

            if (levelStartsThisSession > 1 && level.packId >= Common.GetClientProperty("AskForNotifPermissionMinPack", 2)) {
        #if UNITY_IOS
      		if (WordsBrainApplication.Instance.IosNotifSettings == IosNotifSettings.NotSet)
            {
                WordsBrainApplication.Instance.IosNotifSettings = IosNotifSettings.WaitingPopupData;
            }
        #endif
            
        }

        if (showSpinnerIntroductionOnLevelInit)
        {
            Invoke("IntroduceSpinner", 1.2f);
            showSpinnerIntroductionOnLevelInit = false;
        }
        else
        {
            StoreIntroManager.DidStartLevel();
        }

        StartCoroutine(TryShowShareTheLovePopup(1.5f));

        SherlockTracking.TrackLevelStart(level);
    }

    private IEnumerator TryShowShareTheLovePopup(float delay) {
        yield return new WaitForSeconds( delay );
        var shareShown = PlayerPrefs.GetInt("ShareTheLovePopupForceShown", 0) == 1;
        var enabled = Common.GetClientProperty("ShareTheLoveEnabled", false);
        var hasShareButtonBeenDisplayed = PlayerPrefs.GetInt(hasShareButtonBeenDisplayedKey, 0) == 1;
        if (!shareShown && WBNavigationManager.Instance.ActiveView() == viewController && !AlertViewManagerNew.Instance.IsShowingAlert && hasShareButtonBeenDisplayed && enabled ) {
            OpenSharePopup(shareViewController);
            PlayerPrefs.SetInt("ShareTheLovePopupForceShown", 1);
        }
    }

    
    #endregion

    #region Animation

    #region Share the Love

    
    private void UpdateShareTheLoveButtonVisibility()
    {
        var shareTheLoveEnabled = Common.GetClientProperty("ShareTheLoveEnabled", false);
        var shareButtonMinPack = Common.GetClientProperty("ShareTheLoveButtonMinPack", 9);
        var currentPack = level == null ? 0 : level.packId;
        var hintsToCollect = ShareTheLoveManager.Instance.HintsToCollect() > 0;

        var shareButtonWasShown = PlayerPrefs.GetInt(hasShareButtonBeenDisplayedKey, 0) == 1 ? true : false;
        
        if ( shareButtonWasShown || currentPack >= shareButtonMinPack )
        {
            if ( shareTheLoveEnabled || hintsToCollect)
            {
                shareButton.Show( true );
                hintButtonAnimateTransformController.AnimateToSmall(0);
                PlayerPrefs.SetInt(hasShareButtonBeenDisplayedKey, 1);
                PlayerPrefs.Save();
                
            }
            else
            {
                shareButton.Show( false );
                hintButtonAnimateTransformController.AnimateToFull(0);
            }

        }
        else
        {
            shareButton.Show( false );
            hintButtonAnimateTransformController.AnimateToFull(0);
        }
    }

    #endregion
	
    private void IntroduceSpinner()
    {
        Singleton<Notifier>.Instance.ShowSpinnerIntroduction();
    }

    public void OnWillShown()
    {
        if (level != null)
        {
            titleController.SetLevel(level, data);
        }

        InitLevel(null);
    }

    private void OnShown()
    {
        NotifyHintometerOnGameScreen(true);
        SetIAPAnimationReferences(true);
        UpdateShareTheLoveButtonVisibility();
        shareButton.AnimateFlare(true);
		ShareTheLoveManager.CheckRemoteNotifications();
    }

    private void OnHidden()
    {
        SetIAPAnimationReferences(false);
        NotifyHintometerOnGameScreen(false);
    }

    private void SetIAPAnimationReferences(bool set)
    {
        if (set)
        {
            IAPOverlayController.hintTargetTransform = iapHintIconRectTransform;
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

    private void NotifyHintometerOnGameScreen(bool onGameScreen)
    {
        if (HintometerLayoutAdjuster.IsHintometerEnabled())
        {
            try
            {
                GameObject.FindGameObjectWithTag("Hintometer").GetComponent<HintometerController>().onGameScreen = onGameScreen;
            }
            catch (NullReferenceException /* GameObject not found? */)
            {

            }
        }
    }

    #endregion

    public void DidFillHintometer()
    {
        // Do not introduce if an introduction was already shown
        if (RewardsManager.DailySpinnerWasIntroduced == 1)
        {
            return;
        }

        var completed = boardController.IsLevelCompleted();

        if (!completed)
        {
            IntroduceSpinner();
        }
        else
        {
            showSpinnerIntroductionOnLevelInit = true;
        }
    }

    private void OnWillHide()
    {
        boardController.AnimateOutTiles();
		shareButton.AnimateFlare( false );
    }

    #region Board, Hints, Restart

    public void Reset()
    {
        Debug.Log( " + + + + REset!!");
        SetLevelCompletedAnimationRunning(false);

        if (boardController != null)
        {
            boardController.Reset();
        }

        if (answerController != null)
        {
            answerController.Reset();
        }

        SetBoardStuckState(false, WB2Board.GuessResult.Unknown);
    }

    public void ReInitBoard()
    {
        if (isLevelCompletedAnimationRunning == true) return;

        if (isShowingSolution)
        {
            StopCoroutine("ShowSolutionCR");
            isShowingSolution = false;
        }

        if (boardController != null)
        {
            boardController.ReInitBoard();
        }

        if (answerController != null)
        {
            answerController.ReInit();
        }

        SetBoardStuckState(false, WB2Board.GuessResult.Unknown);
    }

    public void SetBoardStuckState(bool show, WB2Board.GuessResult result = WB2Board.GuessResult.Unknown)
    {
		if (show)
        {
            Tweener tween = null;
            tween = restartIcon.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360).SetDelay(1.25f).OnComplete(() =>
            {
                tween.Restart(true, -1f); // The true parameter includes delays
            });

            boardStuckNoteText.text = GetUnsolvableText(result);

            boardStuckNote.CustomActivate(true, 1.25f, null);
        }
        else
        {
            boardStuckNote.CustomActivate(false, 0.2f, null);

            restartIcon.DOKill(false);

            restartIcon.DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.Fast);
        }
    }

    private string GetUnsolvableText(WB2Board.GuessResult guessResult)
    {
        string stuckString = Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("unsolvable_state_stuck");

        string detailLocalizationKey = string.Empty;


        switch (guessResult)
        {
            case WB2Board.GuessResult.Next:
                {
                    switch (stuckNextTextShownAmount)
                    {
                        case 0: detailLocalizationKey = "unsolvable_state_next1"; break;
                        case 1: detailLocalizationKey = "unsolvable_state_next2"; break;
                        case 2: detailLocalizationKey = "unsolvable_state_solvable"; break;
                    }

                    stuckNextTextShownAmount++;

                    if (stuckNextTextShownAmount > 2)
                    {
                        stuckNextTextShownAmount = 0;
                    }
                    
                    break;
                }
            case WB2Board.GuessResult.NotNext:
                {
                    switch (stuckNotNextTextShownAmount)
                    {
                        case 0: detailLocalizationKey = "unsolvable_state_not_next1"; break;
                        case 1: detailLocalizationKey = "unsolvable_state_not_next2"; break;
                        case 2: detailLocalizationKey = "unsolvable_state_solvable"; break;
                    }

                    stuckNotNextTextShownAmount++;

                    if (stuckNotNextTextShownAmount > 2)
                    {
                        stuckNotNextTextShownAmount = 0;
                    }
                    break;
                }
            case WB2Board.GuessResult.Unknown:
                {
                    switch (stuckUnknownTextShownAmount)
                    {
                        case 0: detailLocalizationKey = "unsolvable_state_unknown1"; break;
                        case 1: detailLocalizationKey = "unsolvable_state_unknown2"; break;
                        case 2: detailLocalizationKey = "unsolvable_state_solvable"; break;
                    }

                    stuckUnknownTextShownAmount++;

                    if (stuckUnknownTextShownAmount > 2)
                    {
                        stuckUnknownTextShownAmount = 0;
                    }
                    break;
                }
            default:
                {
                    Debug.LogError("Attempted to get text for a unsolvable guessresult that is not defined. Returning an empty string.");
                    break;
                }
        }
        
        string unsolvableText = stuckString +
            Environment.NewLine +
            Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString(detailLocalizationKey);

        return unsolvableText;
    }

    public bool isShowingSolution = false;

    public void ShowSolution()
    {
        isShowingSolution = true;
        StartCoroutine("ShowSolutionCR", level.swipes);

        int levelId = level.packId * 100 + level.levelId;
        Tracker.TrackGuiInteraction("SolveLevelButton", levelId + "", string.Empty);

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("levelID", levelId);
        eventParams.Add("packID", level.packId);
        SherlockTracking.TrackEvent("SolveLevelButton", eventParams);
    }

    private IEnumerator ShowSolutionCR(string[] swipes)
    {
        if (boardController.NumSwipedWords() > 0)
        {
            boardController.ReInitBoard();
            answerController.ReInit();
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(0.35f);
        }

        if (level.swipes != null)
        {
            for (int i = level.swipes.Length - 1; i >= 0; i--)
            {
                float delay = boardController.SwipeWord(level.swipes[i]);
                yield return new WaitForSeconds(delay);
            }
        }
    }

    public void UseHint(Syreza.WBViewController storeController)
    {
        if (isShowingSolution)
        {
            return;
        }

        if (answerController != null && answerController.CanShowSolution())
        {
            ShowSolution();
            return;
        }
        
        if (Singleton<Syreza.MasterCommanderBase>.Instance.HintsManager.HintBalance() < 1)
        {
            GetComponent<StoreABTest>().OpenStore();
            return;
        }

        if (answerController != null)
        {
            bool didUseHint = answerController.UseHint();

            if (didUseHint)
            {
                Singleton<AudioManager>.Instance.PlayHint(0f);
                Debug.Log("+ + + didUseHint " + Singleton<Syreza.MasterCommanderBase>.Instance.HintsManager.HintBalance());

                if (Singleton<Syreza.MasterCommanderBase>.Instance.HintsManager.HintBalance() < 1)
                {
                    StoreIntroManager.DidRunOutOfHints();
                }
            }
        }

        hintsTextController.UpdateHintText();
    }

    #endregion

    #region Level Completion

    public void LevelCompleted(bool foundReward = true)
    {
        var hintsUsed = hintsAtStart - Singleton<Syreza.MasterCommanderBase>.Instance.HintsManager.HintBalance();
        var duration = boardController.levelTimer.duration;
        var completeType = data.GetProgressManager().DidCompleteLevel(level, hintsUsed, duration);

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("Duration", duration);
        eventParams.Add("hints_used", hintsUsed);
        SherlockTracking.TrackLevelEnd(level, completeType == ProgressManager.LevelCompleteType.Pack || completeType == ProgressManager.LevelCompleteType.Chapter, eventParams);

        float delay = foundReward ? 0.3f : 1.75f;
        StartCoroutine(DisplayLevelCompletedView(completeType, delay));
    }

    IEnumerator DisplayLevelCompletedView(ProgressManager.LevelCompleteType completeType, float delay)
    {		
        SetLevelCompletedAnimationRunning(true);
		yield return new WaitForSeconds(delay);
        
        while (AlertViewManagerNew.Instance.IsShowingAlert) {
            yield return new WaitForSeconds(0.1f);
        }
		
        LevelCompleteController.OpenLevelCompleted(completeType, level.chapterId, level.packId, level.levelId);
    }

    public bool LastLevelInPack()
    {
        Level nextLevel = data.GetProgressManager().GetNextLevel(level);
        return (nextLevel == null);
    }

    public void InitNextLevel()
    {
        level = data.GetProgressManager().GetNextLevel(level);

        if (level != null)
        {
            Reset();
            InitLevel(level);
        }
    }

    #endregion

    #region Other

    public void SetLevelCompletedAnimationRunning(bool running)
    {
        if (running)
        {
            isLevelCompletedAnimationRunning = true;
            WBNavigationManager.Instance.backButton.SetActive(false);
            WBNavigationManager.Instance.SetAllowEscapeButtonBackNavigation(false);
        }
        else
        {
            isLevelCompletedAnimationRunning = false;
            WBNavigationManager.Instance.backButton.SetActive(true);
            WBNavigationManager.Instance.SetAllowEscapeButtonBackNavigation(true);
        }
    }

    public bool IsLevelCompletedAnimationRunning()
    {
        return isLevelCompletedAnimationRunning;
    }

    public void OnBackButtonPressed()
    {
        if (!isLevelCompletedAnimationRunning)
        {
            viewController.Pop(true);
        }
    }

    #endregion
    
    public Level GetLevel()
    {
        return level;
    }

	public void OpenSharePopup(ViewController shareViewController) {
        if (isLevelCompletedAnimationRunning)
        {
            return;
        }
        
        Tracker.TrackOpenShareView();
        
        NavigationManager.Instance.Push( shareViewController );
	}
    #region Getters / Setters

    private bool showSpinnerIntroductionOnLevelInit;
    private bool forceInitLevel;
    #endregion
}
