using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	/// <summary>
	/// Hidden free spin: once found it shows, flies to the spinner button (the object tagged
	/// "SpinnerButton"), adds one free spin there and removes itself.
	/// </summary>
	public class FreeSpinReward : MonoBehaviour, IHiddenReward
	{
		[SerializeField]
		float flightDuration = 0.6f;

		Image image;

		void Start()
		{
			image = GetComponent<Image>();
			image.SetAlpha(0);
		}

		public void OnFound()
		{
			SpinnerButtonController spinnerButton = GameObject.FindGameObjectWithTag("SpinnerButton").GetComponent<SpinnerButtonController>();
			image.SetAlpha(1);

			transform.DOPunchScale(Vector3.one * 0.3f, 0.5f, 10, 1f);
			transform.DOScale(transform.localScale * 0.5f, flightDuration).SetDelay(0.5f);
			transform.DOMove(spinnerButton.transform.position, flightDuration).SetEase(Ease.InOutCubic).SetDelay(0.5f).OnComplete(() =>
			{
				// The spinner button raises OnFreeSpinRewarded, which tells the rewards manager the
				// animation is over.
				spinnerButton.AddFreeSpinsAvailable(1);
				Destroy(gameObject);
			});
		}
	}
}
