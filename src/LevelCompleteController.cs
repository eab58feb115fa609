/*
 * Runs the celebration sequence after a level, pack, chapter or campaign level is finished. The
 * static OpenLevelCompleted stores the completion type and ids in static fields and pushes the
 * view that Start stored, so an instance must have started first. OnShow sets the brain size text
 * and starts at most one coroutine, chosen by the type. Each coroutine animates the brain and a
 * random cheer in, waits, animates them out, then goes on to the next level, the rank list or the
 * campaign view, may show the pack-completed panel, and pops the view. Update records any mouse-up
 * in userTap, which cuts the loop-based waits short.
 */
using System;
using System.Collections;
using DG.Tweening;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompleteController : MonoBehaviour
{

	/// <summary>
	/// Static so the static OpenLevelCompleted can push it; assigned in Start.
	/// </summary>
	[SerializeField] protected static ViewController viewController;
	[SerializeField] PackCompletedController packCompletedController;
	[SerializeField] WB2GameController gameController;
	[SerializeField] RankDataSource rankDataSource;
	[SerializeField] WBViewController campaignViewController;

	/// <summary>
	/// Once set, every remaining countdown loop in the running sequence ends at once; the fixed
	/// WaitForSeconds waits still run in full. OnShow clears it.
	/// </summary>
	bool userTap = false;

	public WBText levelCompleteText;

	private BrainGrowthAnimation brain;

	private static ProgressManager.LevelCompleteType levelCompleteType;
	private static int chapterId;
	private static int packId;

	private ModalOverlayBackground modalBackground;

    private static int levelId;

	private Vector3 trophyOrigLocalPos;

	public BrainTextController brainTextController;

	void Start()
	{
		modalBackground = GetComponentInChildren<ModalOverlayBackground>();

		viewController = GetComponent<ViewController>();
		viewController.OnShown += new System.Action(OnShow);
		viewController.OnHidden += new System.Action(OnHidden);

		brain = transform.GetComponentInChildren<BrainGrowthAnimation>();

	}

	public static void OpenLevelCompleted(ProgressManager.LevelCompleteType completeType, int chapter, int pack, int level)
	{
        levelId = level;
		levelCompleteType = completeType;
		chapterId = chapter;
		packId = pack;

		Singleton<NavigationManager>.Instance.Push(viewController);
	}


	public void OnShow()
    {		
		userTap = false;

		packCompletedController.SetVisible(false);

		var startBrain = Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.GetPreviousBrainSize();
		var endBrain = Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.GetCurrentBrainSize();

		// A previous size of 0 is replaced by the current size, and a current size of 4 turns back
		// to 0: previous 0 with current 2 gives start 2 and end 2, while previous 0 with current 4
		// gives start 0 and end 4.
		if (startBrain == 0) 
		{
			startBrain = Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.GetCurrentBrainSize();

			if (startBrain == 4)
				startBrain = 0;
		}

		brainTextController.SetBrainSize(startBrain, endBrain,0.7f,0.7f);
        
		// display according to level complete types
		if (levelCompleteType == ProgressManager.LevelCompleteType.ExtraPackLevel || levelCompleteType == ProgressManager.LevelCompleteType.ExtraPackLevelAlreadyCompleted)
        {
            StartCoroutine(AnimateInViewLevelComplete());
        }

        if (levelCompleteType == ProgressManager.LevelCompleteType.None || levelCompleteType == ProgressManager.LevelCompleteType.Level)
        {
            StartCoroutine(AnimateInViewLevelComplete());
        }

        if (levelCompleteType == ProgressManager.LevelCompleteType.Pack)
        {
			StartCoroutine(AnimateInViewPackComplete(false));
        }

		if(levelCompleteType == ProgressManager.LevelCompleteType.ExtraPackPackComplete)
		{
			StartCoroutine(AnimateInViewPackComplete(true));
		}

        if (levelCompleteType == ProgressManager.LevelCompleteType.Chapter)
        {
            StartCoroutine(AnimateInViewChapterComplete());
        }

        if (levelCompleteType == ProgressManager.LevelCompleteType.CampaignLevel)
        {            
			StartCoroutine(AnimateInViewCampaignLevelComplete());
        }
    }

	private void OnHidden()
	{
	}

	/// <summary>
	/// Seconds the brain and cheer stay on screen before animating out, unless a tap cuts it short.
	/// </summary>
	float brainDelay = 1.6f;

	void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
			userTap = true;
        }
    }

    IEnumerator AnimateInViewLevelComplete()
    {
		modalBackground.AnimateIn();

		AnimateInBrain();

		float wait = 0.5f;

		// Counting down by frame time lets a tap end the wait early, which WaitForSeconds would
		// not.
		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}

		// Every completion but None grows the brain.
		if (levelCompleteType != ProgressManager.LevelCompleteType.None)
			brain.StartAnimation();
        AnimateInText();

		bool initNextLevel = true;

		// on last level in pack, the level complete screen was shown through the score board
		if (levelCompleteType == ProgressManager.LevelCompleteType.None && gameController.LastLevelInPack()) 
		{
			rankDataSource.PopToRankList ();
			// Stops InitNextLevel from running below, since the rank list has taken over.
			initNextLevel = false;
		}


		wait = brainDelay;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}			



        AnimateOutBrain(0.5f);
        AnimateOutText();

		wait = 0.25f;
		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}            

		modalBackground.AnimateOut();

		// The next level starts while the background fades out, before the view is popped.
		if (initNextLevel)
			gameController.InitNextLevel ();

		wait = 0.75f;
		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}            
				
		// The interstitial attempt comes only after the overlay is popped.
		Singleton<NavigationManager>.Instance.Pop ();

		Singleton<AdManager>.Instance.TryShowInterstitial ();

    }

	IEnumerator AnimateInViewCampaignLevelComplete()
	{
		// The campaign view stays locked through the animation and is unlocked with levelId after
		// the panel ends.
		CampaignView campaignView = campaignViewController.GetComponent<CampaignView> ();
		if (campaignView != null)
			campaignView.LockAfterLevelCompleted ();


		modalBackground.AnimateIn();

		AnimateInBrain();

		float wait = 0.5f;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}

		brain.StartAnimation();
		AnimateInText();

		wait = brainDelay;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}   

		AnimateOutBrain(0.5f);
		AnimateOutText();

		wait = 0.5f;
		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}            


		// Returns to the campaign view under the overlay before the pack panel shows on top.
		Singleton<NavigationManager>.Instance.PopToViewController (campaignViewController);

		var hintReward = UserProperties.Instance.packHintReward;


		Singleton<AudioManager>.Instance.PlayPackCompleteNoHint ();
		packCompletedController.Show (Singleton<DataHolder>.Instance.ActiveCampaign, packId, levelId + 1);

		float preCloseTime = 1f;

		// Waits the panel's duration minus one second so the background fades during the last
		// second; for a 4 s panel it fades at 3 s and the view pops at 4 s.
		yield return new WaitForSeconds (packCompletedController.GetTotalDuration () - preCloseTime);

		modalBackground.AnimateOut();

		yield return new WaitForSeconds (preCloseTime);

		if (campaignView != null)
			campaignView.UnlockAfterLevelCompleted (levelId);

		Singleton<NavigationManager>.Instance.Pop ();
	}

	IEnumerator AnimateInViewPackComplete(bool isExtraPack)
	{
		modalBackground.AnimateIn();
        
		AnimateInBrain();

		float wait = 0.5f;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}

		brain.StartAnimation();
		AnimateInText();

		wait = brainDelay;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}  

		AnimateOutBrain(0.5f);
		AnimateOutText();

		wait = 0.5f;
		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}            


		// The flag is set before the pop, and ReloadAfterAnimationDone is called once the pack
		// animation has started.
		rankDataSource.reloadAfterAnimation = true;
		rankDataSource.PopToRankList();
		rankDataSource.SetScrollPositionToChapter(chapterId);

		var hintReward = UserProperties.Instance.packHintReward;

		// When the hintometer is enabled the no-hint sound plays and no hints are granted below.
		if (HintometerLayoutAdjuster.IsHintometerEnabled())
		{ 
			Singleton<AudioManager>.Instance.PlayPackCompleteNoHint ();
		}
		else {
			Singleton<AudioManager>.Instance.PlayPackComplete ();
		}
		packCompletedController.Show (rankDataSource.GetData(), packId, 0);

		float preCloseTime = 1f;

		yield return new WaitForSeconds (packCompletedController.GetTotalDuration () - preCloseTime);

		modalBackground.AnimateOut();

		yield return new WaitForSeconds (preCloseTime);

		if (!HintometerLayoutAdjuster.IsHintometerEnabled ()) 
		{

			// Hints are granted only after the panel closes, with a 0.2 s delay.
			Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven (UserProperties.Instance.packHintReward, 0.2f);
		}

		rankDataSource.AnimatePackComplete(chapterId, packId);

		rankDataSource.ReloadAfterAnimationDone();

		Singleton<NavigationManager>.Instance.Pop ();

		Singleton<AdManager>.Instance.TryShowInterstitial ();
	}

	IEnumerator AnimateInViewChapterComplete()
	{
		modalBackground.AnimateIn();
        
		AnimateInBrain();

		float wait = 0.5f;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}

		brain.StartAnimation();
		AnimateInText();

		// The chapter sequence returns to the rank list while the brain is still on screen,
		// earlier than the pack sequence.
		rankDataSource.reloadAfterAnimation = true;
		rankDataSource.PopToRankList();
		rankDataSource.SetScrollPositionToChapter(chapterId);

		wait = brainDelay;

		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}


		AnimateOutBrain(0.5f);
		AnimateOutText();

		wait = 0.5f;
		while (wait > 0 && !userTap)
		{
			wait -= Time.deltaTime;
			yield return null;
		}            
        
		if (HintometerLayoutAdjuster.IsHintometerEnabled())
		{ 
			Singleton<AudioManager>.Instance.PlayChapterCompleteNoHint ();
		} else {
			Singleton<AudioManager>.Instance.PlayChapterComplete();
		}
		packCompletedController.Show (rankDataSource.GetData(), packId, 0);

		float preCloseTime = 1f;

		yield return new WaitForSeconds (packCompletedController.GetTotalDuration () - preCloseTime);

		modalBackground.AnimateOut();

		yield return new WaitForSeconds (preCloseTime);

		if (!HintometerLayoutAdjuster.IsHintometerEnabled ()) {
			Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven (UserProperties.Instance.packHintReward, 0.2f);
		}


		rankDataSource.AnimatePackComplete(chapterId, packId);
		// Plays the unlock for the chapter after the one just completed.
		rankDataSource.AnimateChapterUnlock(chapterId + 1);

		rankDataSource.ReloadAfterAnimationDone();



		Singleton<NavigationManager>.Instance.Pop();
    }


	/// <summary>
	/// A shorter sequence with a fixed 0.5 s wait that a tap cannot skip; for pack and chapter
	/// types it returns to the rank list before the brain grows.
	/// </summary>
	IEnumerator AnimateInView()
	{
		modalBackground.AnimateIn();

		AnimateInBrain();

		yield return new WaitForSeconds(0.5f);

		if (levelCompleteType == ProgressManager.LevelCompleteType.Pack)
		{
			rankDataSource.reloadAfterAnimation = true;
			rankDataSource.PopToRankList();
		}
		else if (levelCompleteType == ProgressManager.LevelCompleteType.Chapter)
		{
			rankDataSource.reloadAfterAnimation = true;
			rankDataSource.PopToRankList();
		}

		brain.StartAnimation();
	}

	public void AnimateInBrain()
	{
		Singleton<AudioManager>.Instance.PlayBrain ();
		brain.ResetAnimation();

		// The brain starts at 0.6 of the view height from GetRealSizeForRectTransform, so a height
		// of 1000 gives y = 600, and it then eases to the origin over 0.5 s.
		var size = GetComponent<RectTransform>().GetRealSizeForRectTransform();
		brain.transform.position = new Vector3(0, size.y * 0.6f);

		brain.transform.DOMove(new Vector3(0f, 0f, 0f), 0.5f).SetEase(Ease.OutCubic);
	}

	public void AnimateOutBrain(float duration)
	{
		var size = GetComponent<RectTransform>().GetRealSizeForRectTransform();
		// Moves the brain to 0.8 of the view height below the origin, out of sight.
		brain.transform.DOMove(new Vector3(0f, -size.y * 0.8f, 0f), duration).SetEase(Ease.InCubic);
	}

	public void AnimateInText()
	{
		if(Singleton<MasterCommanderBase>.Instance.Localization.ContainsKey("random_cheers")) {
			int numberOfCheers = int.Parse( Singleton<MasterCommanderBase>.Instance.Localization.GetString ("random_cheers") );
			// Random.Range with ints excludes the maximum, so with N cheers the keys run from 0 to
			// N-1; N must parse as an integer.
			string cheerKey = "random_cheer_" + UnityEngine.Random.Range (0, numberOfCheers);

			// If the chosen cheer key is missing, the text is neither changed nor shown.
			if (Singleton<MasterCommanderBase>.Instance.Localization.ContainsKey (cheerKey)) {



				levelCompleteText.ForceSetText (Singleton<MasterCommanderBase>.Instance.Localization.GetString (cheerKey).ToUpper ());
				// The text starts at zero scale, so the elastic scale to 1 pops it in with
				// overshoot.
				levelCompleteText.transform.localScale = new Vector3 (0, 0, 0);
				levelCompleteText.gameObject.SetActive (true);

				levelCompleteText.transform.DOScale (1, 0.5f).SetEase (Ease.OutElastic, 1.3f, 0.25f);
			}
		}
	}

	public void AnimateOutText()
	{
		StartCoroutine (AnimateOutText (0.2f));
	}

	public IEnumerator AnimateOutText(float duration)
	{
		// WaitForCompletion holds the coroutine until the shrink ends, so the object is
		// deactivated only once it is invisible.
		yield return levelCompleteText.transform.DOScale(0, duration).SetEase(Ease.InCubic).WaitForCompletion();
		levelCompleteText.gameObject.SetActive (false);
	}

	/// <summary>
	/// A close sequence that moves the brain out after the delay, fades the background 0.25 s
	/// later, and pops the view 0.75 s after that.
	/// </summary>
	private IEnumerator CloseViewAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);

        AnimateOutBrain(0.5f);
        

        yield return new WaitForSeconds(0.25f);


		modalBackground.AnimateOut();

		// Only the None type starts the next level here.
		if (levelCompleteType == ProgressManager.LevelCompleteType.None)
		{
			gameController.InitNextLevel();
		}

		yield return new WaitForSeconds(0.75f);

		if (levelCompleteType == ProgressManager.LevelCompleteType.Pack)
		{
			rankDataSource.AnimatePackComplete(chapterId, packId);
		}
		else if (levelCompleteType == ProgressManager.LevelCompleteType.Chapter)
		{
			rankDataSource.AnimatePackComplete(chapterId, packId);
		}

		Singleton<NavigationManager>.Instance.Pop();
    }


}
