/*
 * Fades three UI background images in and out with DOTween, keeping one tweener field per image.
 * Each Show method kills that image's running fade and activates its object before fading in. The
 * object is deactivated only when a fade to zero finishes. The campaign sprites are read from the
 * active or next seasonal campaign, and only when the image goes from inactive to active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BackgroundLayerController : MonoBehaviour
{
	[SerializeField]
	private Image mainMenuBackground;
	[SerializeField]
	private Image campaignBackground;
	[SerializeField]
	private Image mainMenuCampaignGradientBackground;


	public float mainMenuFadeDuration;
	public float campaignFadeDuration;

	private Tweener mainBackgroundTweener;
	private Tweener campaignBackgroundTweener;
	private Tweener campaignGradientTweener;

	


	void Start()
	{

	}

	
	public void ShowMainMenuBackground(bool show)
	{
		Debug.Log("ShowMainMenuBackground(bool show)\n\t{: " + show);

		float alpha = show ? 1:0;
		// Kill(false) skips completion, so the old fade's deactivate callback never runs and alpha
		// fades on from wherever it stopped.
		if (mainBackgroundTweener != null && mainBackgroundTweener.IsActive())
		{
			mainBackgroundTweener.Kill(false);
		}

		if (show)
		{
			if (!mainMenuBackground.gameObject.activeSelf)
			{
				mainMenuBackground.gameObject.SetActive(true);
			}
		}
		// The callback captures show, so only a fade-out hides the object.
		mainBackgroundTweener = mainMenuBackground.DOFade(alpha,mainMenuFadeDuration).OnComplete
		(() =>
			{
				if(!show)
				mainMenuBackground.gameObject.SetActive(false);
			}
		);

	}

	public void ShowCampaignBackground(bool show)
	{
		float alpha = show ? 1:0;
		if (campaignBackgroundTweener != null && campaignBackgroundTweener.IsActive())
		{
			campaignBackgroundTweener.Kill(false);
		}

		if (show)
		{
			if (!campaignBackground.gameObject.activeSelf)
			{
				campaignBackground.gameObject.SetActive(true);
				// The sprite is only swapped while the image is hidden, so a visible image keeps
				// its current sprite.
				campaignBackground.sprite = Fenlera.Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign().backgroundHillSprite;
			}
		}
		campaignBackgroundTweener = campaignBackground.DOFade(alpha, campaignFadeDuration).OnComplete
		(() =>
			{
				if(!show)
				campaignBackground.gameObject.SetActive(false);
			}
		);
	}

	public void ShowMainMenuCampaignGradient(bool show)
	{
		float alpha = show ? 1:0;
		if (campaignGradientTweener != null && campaignGradientTweener.IsActive())
		{
			campaignGradientTweener.Kill(false);
		}

		if (show)
		{
			if (!mainMenuCampaignGradientBackground.gameObject.activeSelf)
			{
				mainMenuCampaignGradientBackground.gameObject.SetActive(true);
				mainMenuCampaignGradientBackground.sprite = Fenlera.Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign().mainMenuHillGradient;
			}
		}
		// When hiding an already inactive gradient, no tween starts.
		if(mainMenuCampaignGradientBackground.IsActive()) {
			campaignGradientTweener = mainMenuCampaignGradientBackground.DOFade(alpha, campaignFadeDuration).OnComplete
			(() =>
				{
					if(!show)
					mainMenuCampaignGradientBackground.gameObject.SetActive(false);
				}
			);
		}

	}
}
