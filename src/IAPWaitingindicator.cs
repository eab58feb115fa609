/*
 * Slides a bar in or out and, while it is shown, pulses its text. SetVisible(true) starts a fade
 * loop that reschedules itself, alternating text alpha between 1 and 0.2, and SetVisible(false)
 * kills the text tweens, which ends the loop.
 */
using UnityEngine;
using DG.Tweening;
using Fenlera;
using UnityEngine.UI;

public class IAPWaitingindicator : Singleton<IAPWaitingindicator>
{
	[SerializeField] Image bar;
	[SerializeField] Text text;

    bool pulseVisible;
	float pulseAnimationDuration = 0.3f;

	void Start()
	{

	}

	void Update()
	{

	}

	public void SetVisible(bool visible)
	{
		Vector3 targetPosition;
		if (visible)
		{
			targetPosition = new Vector3(0, 15, 0);

			text.SetAlpha(0);
			pulseVisible = false;

			DoPulseAnimation();
		}
		else
		{
			targetPosition = new Vector3(0, -15, 0);

			StopPulseAnimation();
		}

		bar.transform.DOLocalMove(targetPosition, 0.25f).SetEase(Ease.OutBack);


	}

	private void DoPulseAnimation()
	{
		if (!pulseVisible)
		{
			// Each completed fade flips pulseVisible and starts the opposite fade.
			text.DOFade(1, pulseAnimationDuration).SetEase(Ease.OutCubic).OnComplete(() => {
				pulseVisible = true;
				DoPulseAnimation();
			});
		}
		else
		{
			text.DOFade(0.2f, pulseAnimationDuration).SetEase(Ease.InCubic).OnComplete(() => {
				pulseVisible = false;
				DoPulseAnimation();
			});
		}
	}

	private void StopPulseAnimation()
	{
		DOTween.Kill(text);
	}

}
