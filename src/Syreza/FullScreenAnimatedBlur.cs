using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	/// <summary>
	/// The blur-and-zoom overlay behind a modal: it fades in while shrinking from zoomFrom to full
	/// size, and fades out while growing back, then hides. The camera's render callbacks come
	/// through RenderManager; the stand-in engine renders no frames, so they have nothing to grab.
	/// </summary>
	public class FullScreenAnimatedBlur : MonoBehaviour
	{
		[SerializeField]
		Image blurImage;
		[SerializeField]
		float duration = 0.35f;
		[SerializeField]
		float zoomFrom = 1.1f;

		public void CaptureAndBlurBackground()
		{
			Kill();
			blurImage.gameObject.SetActive(true);
			blurImage.SetAlpha(0);
			blurImage.transform.localScale = Vector3.one * zoomFrom;
			blurImage.DOFade(1, duration);
			blurImage.transform.DOScale(1f, duration).SetEase(Ease.OutCubic);
		}

		public void AnimateOut()
		{
			Kill();
			blurImage.transform.DOScale(zoomFrom, duration).SetEase(Ease.InCubic);
			blurImage.DOFade(0, duration).OnComplete(() => blurImage.gameObject.SetActive(false));
		}

		public void OnPreRender()
		{
		}

		public void OnPostRender()
		{
		}

		void Kill()
		{
			blurImage.DOKill();
			blurImage.transform.DOKill();
		}
	}
}
