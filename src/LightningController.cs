/*
 * Animates a hidden lightning reward when it is found. The image appears, is reparented to the
 * hintometer and pulses, then shrinks while flying to the hintometer's lightning target. One unit
 * of energy is added to the hintometer, and the object is destroyed six seconds after the flight
 * ends. OnReward does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fenlera;

public class LightningController : MonoBehaviour, IHiddenReward 
{
	
	private Canvas canvas;
	private Image image;

	private ParticleSystem ps;

	void Start()
	{
		canvas = GetComponent<Canvas> ();
		image = GetComponent<Image> ();

		ps = GetComponentInChildren<ParticleSystem> ();

		// The image stays invisible until OnFound.
		image.SetAlpha (0);
	}

	public void OnFound()
	{
		Transform lightningCounter = Fenlera.Singleton<HintometerController>.Instance.transform;
		image.SetAlpha (1);

		// Flight time grows with world distance at 0.001 s per unit; for example, 500 units gives
		// 0.5 s.
		float scaleOutDuration = Vector3.Distance (transform.position, lightningCounter.position) * 0.001f;
		// Setting parent keeps the world position. It must happen before the local moves below so
		// that their targets are in the hintometer's local space.
		transform.parent = lightningCounter;

		float targetX = Fenlera.Singleton<HintometerController>.Instance.GetAnimationDestinationXForLightning ();

		transform.DOPunchScale (Vector3.one * 0.3f, 0.5f, 10, 1f).SetDelay (0.3f);
		transform.DOScale (Vector3.one * transform.localScale.x * 0.25f, scaleOutDuration).SetDelay (0.8f);

		float scaleOutStartDelay = 0.9f;
		// If the hintometer is already animating, the energy is added with no delay. Otherwise it
		// is delayed until the flight ends; for example, 0.9 + 0.5 = 1.4 s.
		var timeTillScaleComplete = Fenlera.Singleton<HintometerController>.Instance.IsAnimatingHintometer () ? 0 : scaleOutDuration + scaleOutStartDelay;
		Fenlera.Singleton<HintometerController>.Instance.AddEnergy (1, timeTillScaleComplete);

		transform.DOLocalMoveX (targetX, scaleOutDuration).SetEase (Ease.InOutCubic).SetDelay (scaleOutStartDelay);
		
		// OnPlay fires when this move starts after its delay. At that point the particles begin
		// and the canvas stops overriding sorting.
		transform.DOLocalMoveY(0, scaleOutDuration).SetEase (Ease.InOutQuad).SetDelay (scaleOutStartDelay).OnPlay (() =>
		                                                                                                        {
			ps.Play();

			if(canvas != null)
			{
				canvas.overrideSorting = false;
				canvas.sortingOrder = 0;
			}
		}).OnComplete(() =>
		              {
			image.SetAlpha(0);

			ps.Stop ();
			// Stop halts emission, and the object is destroyed six seconds later.
			Destroy(gameObject, 6);

		});
	}

	public void OnReward()
	{
		
	}
}
