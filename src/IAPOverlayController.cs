/*
 * Shows a modal gift overlay that reveals a number of hints, then either flies the hint icon to a
 * hint button or passes the amount to the hints manager. The static entry point stores the amount
 * in shared static fields and schedules Show on the single instance, which Start registers, so
 * Start must run before ShowWithAmountDelayed is called. Show retries every second while the
 * active view is modal, then pushes the view. The view events hide the waiting indicator and reset
 * the tap guard, and a tap runs OpenGift once per showing, chaining animator, sound, particles and
 * tweens.
 */
using System;
using System.Collections;
using DG.Tweening;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;


public class IAPOverlayController : MonoBehaviour
{
	[SerializeField] private ParticleSystem ps;
	[SerializeField] public static HintAmountController hintAmountController;
	[SerializeField] private Image hintsIcon;
	[SerializeField] private Text amountText;
	[SerializeField] private Text openText;

	private static Syreza.WBViewController viewController;
	private static int hintAmount;
	/// <summary>
	/// Set from outside; the fly-to-button path in OpenGift only runs when hintButtonPs and
	/// hintAmountController are both non-null.
	/// </summary>
	public static Transform hintTargetTransform;
	public static ParticleSystem hintButtonPs;
	private static Vector3 origHintIconLocalPosition;
	private static Animator animator;
	/// <summary>
	/// Cleared both when the view hides and at the end of the fly-to-button animation.
	/// </summary>
	public static bool isWaitingForPurchase;
	/// <summary>
	/// Blocks repeated gift taps until OnWillShow resets it for the next showing.
	/// </summary>
	private bool userTapped;

	public static IAPOverlayController instance;

	void Start()
	{
		viewController = GetComponent<Syreza.WBViewController>();
		viewController.OnShown += new Action(OnShown);
		viewController.OnWillShow += new Action(OnWillShow);
		viewController.OnHidden += new Action(OnHidden);

		// Captured once so every opening can put the icon back here after an earlier fly-away
		// moved it.
		origHintIconLocalPosition = hintsIcon.transform.localPosition;
		animator = GetComponent<Animator>();

		instance = this;
	}

	private void OnWillShow()
	{
		Singleton<IAPWaitingindicator>.Instance.SetVisible(false);
		// A zero-duration fade hides the icon at once, before the view appears.
		hintsIcon.DOFade(0, 0f);
		userTapped = false;
	}

	private void OnShown()
	{
		openText.DOFade(1, 0.4f);
	}

	private void OnHidden()
	{
		isWaitingForPurchase = false;
		Debug.LogError("isWaiting for purchase FALSE");
	}

	public static void ShowWithAmountDelayed(int amount, float delay = 0)
	{
		hintAmount = amount;

		// Invoke calls by method name on the shared instance, so it throws if no instance has
		// started yet.
		instance.Invoke("Show", delay);
	}

	static float openDelay = 2;

	public void Show()
	{
		if (WBNavigationManager.Instance.ActiveView().isModal) {
			instance.Invoke ("Show", 1);
			return;
		}
		WBNavigationManager.Instance.Push(viewController);
	}

	public void OnGiftClicked()
	{
		if (!userTapped)
		{
			OpenGift();
		}
	}

	private void UnBlurBackground()
	{
		WBNavigationManager.Instance.BlurBackground(false);
	}

	private IEnumerator PLayParticlesDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		ps.Play();
	}

	private void OpenGift()
	{
		userTapped = true;
		DOTween.Kill(openText);
		openText.DOFade(0, 0.2f);
		hintsIcon.transform.localPosition = origHintIconLocalPosition;
		hintsIcon.DOFade(1, 0);
		// An empty Vector3 is zero scale, so the later scale to 1 pops the icon in from nothing.
		hintsIcon.transform.DOScale (new Vector3 (), 0);

		animator.SetTrigger("Open");
		Singleton<AudioManager>.Instance.PlayPurchaseOpenBox (0.15f);

		StartCoroutine (PLayParticlesDelayed (0.6f));

		// With an amount of 3 this reads "+3 " followed by the upper-cased localized hints word.
		amountText.text = "+" + hintAmount + " " + Singleton<MasterCommanderBase>.Instance.Localization.GetString ("game_hints").ToUpper ();
		amountText.DOFade (1, 0.4f).SetDelay(0.5f).OnComplete (() => {
			amountText.DOFade(0, 0.4f).SetDelay(1.5f);
		});
		// The icon grows after 0.5 s over 0.7 s; once it finishes, the background unblurs 0.6 s
		// later.
		hintsIcon.transform.DOScale (new Vector3 (1, 1, 1), 0.7f).SetDelay (0.5f).SetEase(Ease.OutBack).OnComplete (() => {

			Invoke ("UnBlurBackground", 0.6f);

			if (hintButtonPs != null && hintAmountController != null && hintsIcon != null)
			{
				hintsIcon.transform.DOScale (new Vector3 (0.2f, 0.2f, 0.2f), 0.4f).SetDelay (1.1f).SetEase(Ease.OutQuad);
				hintsIcon.transform.DOMove (hintTargetTransform.position, 0.5f).SetDelay (1f).SetEase(Ease.InOutQuad).OnComplete (() => {
					hintsIcon.DOFade (0, 0);
					Singleton<NavigationManager>.Instance.Pop ();
					isWaitingForPurchase = false;
					hintAmountController.UpdateHintText ();
					hintButtonPs.Play ();
				});
			}
			else 
			{
				// The fallback shrinks in place, pops the view and lets the hints manager grant
				// the amount.
				hintsIcon.transform.DOScale (new Vector3 (0.2f, 0.2f, 0.2f), 0.5f).SetDelay (1.5f).OnComplete (() => {
					Singleton<NavigationManager>.Instance.Pop();
					Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven(hintAmount);
				});
			}

		});
	}
}
