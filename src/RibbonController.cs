/*
 * Animates a rank ribbon. AnimateIn snaps it back to the position captured in Start, writes the
 * current rank name in upper case, moves it to the target with an elastic ease and then pops in
 * the rank and completed labels in turn. AnimateOut moves it back.
 */
using DG.Tweening;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

public class RibbonController : MonoBehaviour
{
	public Text rankText;

	public Text completedText;

	public RectTransform target;

	private Vector3 origLocalPos;

	public float duration;

	public float ribbonAnimInDuration = 0.9f;

	public float ribbonAnimOutDuration = 0.5f;

	public float rankDuration = 0.1f;

	public float completedDuration = 0.1f;

	private void Start()
	{
		origLocalPos = base.transform.localPosition;
	}

	public void AnimateIn()
	{
		// The total length, for callers; with the defaults it is 0.9 + 0.1 + 0.1 = 1.1 seconds.
		duration = ribbonAnimInDuration + rankDuration + completedDuration;
		Reset();
		rankText.text = GetCurrentRankText();
		base.transform.DOMove(target.position, ribbonAnimInDuration, false).SetEase(Ease.OutElastic);
		// The rank label starts 0.4 seconds before the move ends (at 0.5 s with the defaults), and
		// its completion starts the completed label.
		rankText.transform.DOScale(1f, rankDuration).SetEase(Ease.OutBounce).SetDelay(ribbonAnimInDuration - 0.4f).OnComplete(AnimateInCompletedText);
	}

	public void AnimateOut()
	{
		base.transform.DOLocalMove(origLocalPos, ribbonAnimOutDuration, false).SetEase(Ease.InBack);
	}

	private void AnimateInCompletedText()
	{
		completedText.transform.DOScale(1f, completedDuration).SetEase(Ease.OutBounce);
	}

	private void Reset()
	{
		base.transform.localPosition = origLocalPos;
		// Zero-duration tweens set scale 0 at once, so both labels grow from nothing.
		rankText.transform.DOScale(0f, 0f);
		completedText.transform.DOScale(0f, 0f);
	}

	private string GetCurrentRankText()
	{
		return MasterCommanderBase.Instance.ProgressManagerMain.GetNameForCurrentRank(-1).ToUpper();
	}
}
