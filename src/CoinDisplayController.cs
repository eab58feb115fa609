/*
 * Shows the player's coin balance in the UI and follows the coins manager. Start applies the
 * current enabled state and amount, then subscribes to both change events, and OnDestroy removes
 * those subscriptions. Each amount change counts the shown number from the old value to the new
 * one over one second, while the coin icon is punched three times in a parallel coroutine. A tap
 * is routed by which view is active: the extra-pack modal forwards to the coin store, the coin
 * store, settings or hint store views are popped, and any other view pushes the coin store.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using Syreza;
using Fenlera;

public class CoinDisplayController : MonoBehaviour {
	[SerializeField] private GameObject content;
	[SerializeField] private Text amountText;
	[SerializeField] private Image coinIcon;
	[SerializeField] private WBViewController coinStoreViewController;
	[SerializeField] private ExtraPackModalController extraPackModal;
	[SerializeField] private WBViewController settingsViewController;
	[SerializeField] private WBViewController hintStoreController;

	/// <summary>
	/// Last amount passed to UpdateCoinsAmount; it starts at 0, so the first nonzero balance counts
	/// up from 0.
	/// </summary>
	private int currentAmount;

	// Use this for initialization
	void Start () {
		// Reads the current state before subscribing, so the display is correct even if no change
		// event fires later.
		this.UpdateCoinsStatus(MasterCommanderBase.Instance.CoinsManager.CoinsAreEnabled());
		this.UpdateCoinsAmount(MasterCommanderBase.Instance.CoinsManager.GetNumAvailableCoins());

		MasterCommanderBase.Instance.CoinsManager.CoinsStatusDidUpdate += this.UpdateCoinsStatus;
		MasterCommanderBase.Instance.CoinsManager.CoinsAmountDidUpdate += this.UpdateCoinsAmount;
	}

	void OnDestroy () {
		MasterCommanderBase.Instance.CoinsManager.CoinsStatusDidUpdate -= this.UpdateCoinsStatus;
		MasterCommanderBase.Instance.CoinsManager.CoinsAmountDidUpdate -= this.UpdateCoinsAmount;
	}

	// Debug
	private void DebugDoCount() {
		this.UpdateCoinsAmount(this.currentAmount + 50);
	}

	private void UpdateCoinsStatus(bool enabled) {
		this.content.SetActive(enabled);
	}
	
	private void UpdateCoinsAmount(int newAmount) {
		// An equal amount returns early, so a repeated event does not restart the animation.
		if (this.currentAmount == newAmount) {
			return;
		}
		
		// Kill existing tweens, completing a punch so the scale is back where it started
		this.coinIcon.transform.DOKill(true);
		// Stops any count or punch coroutine left from a previous change, so two counts never
		// write the label at once.
		this.StopAllCoroutines();
		
		float duration = 1.0f;

		// Animate current amount to the new one
		this.StartCoroutine(this.AnimateAmount(this.currentAmount, newAmount, duration));

		// Punch the Coin icon
		this.StartCoroutine(this.PunchScale(duration));
		
		// Finally, store the new amount
		this.currentAmount = newAmount;
	}

	private IEnumerator AnimateAmount(float currentAmount , float newAmount, float duration) {
		// Eases from the old amount to the new one over the duration, e.g. 100 to 150 shows about
		// 125 at 0.5 s; the float is truncated to an int for display.
		AnimationCurve countCurve = AnimationCurve.EaseInOut(0, currentAmount, duration, newAmount);
		float time = 0;

		while (time < duration) {
			time += Time.deltaTime;
			int displayAmount = (int)countCurve.Evaluate(time);
			this.amountText.text = displayAmount.ToString();
			yield return null;
		}
	}

	private IEnumerator PunchScale(float totalDuration) {
		int punchCount = 3;
		// With the 1 s duration this gives three punches of about 0.33 s each.
		float punchDuration = totalDuration / (float)punchCount;
		int punchesRemaining = punchCount;

		while (punchesRemaining > 0) {
			--punchesRemaining;

			// Punch down
			this.coinIcon.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), punchDuration, 1, 1.0f).SetEase(Ease.InOutQuad);
		
			yield return new WaitForSeconds(punchDuration);

			// Reset scale in case we stopped in the middle
			this.coinIcon.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	public void OnTap() {
		// Checked first, so a tap while the extra-pack modal is active goes through the modal
		// instead of popping or pushing a view.
		if (WBNavigationManager.Instance.IsActiveView(this.extraPackModal.viewController)) {
			this.extraPackModal.OpenCoinStore();
		} else if (WBNavigationManager.Instance.IsActiveView(this.coinStoreViewController) || 
			WBNavigationManager.Instance.IsActiveView(this.settingsViewController) ||
			WBNavigationManager.Instance.IsActiveView(this.hintStoreController)) {
			WBNavigationManager.Instance.Pop();
		} else {
			this.OpenStore();
		}
	}

	private void OpenStore() {
		WBNavigationManager.Instance.Push(this.coinStoreViewController);
	}
}
