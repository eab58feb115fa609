using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	/// <summary>
	/// The blurred copy of the screen behind a modal: CaptureAndBlurBackground shows the overlay
	/// and fades it in, AnimateOut fades it out and hides it. Nothing is drawn; the overlay holds
	/// its state and alpha.
	/// </summary>
	public class FullScreenBlur : MonoBehaviour
	{
		[SerializeField]
		Image blurImage;
		[SerializeField]
		float duration = 0.25f;

		public void CaptureAndBlurBackground()
		{
			blurImage.DOKill();
			blurImage.gameObject.SetActive(true);
			blurImage.SetAlpha(0);
			blurImage.DOFade(1, duration);
		}

		public void AnimateOut()
		{
			blurImage.DOKill();
			blurImage.DOFade(0, duration).OnComplete(() => blurImage.gameObject.SetActive(false));
		}
	}
}
