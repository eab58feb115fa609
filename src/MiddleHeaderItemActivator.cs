/*
 * Slides a header item along local Y with DOTween. Hide moves it to 160 and then deactivates it,
 * and Show moves it back to 0.
 */
using System;
using UnityEngine;
using Fenlera;
using DG.Tweening;

public class MiddleHeaderItemActivator : CustomActivator {

	[SerializeField]
	private float duration = 0.3f;

	public override void Hide(float? delay, Action callback) {
		RectTransform rect = transform as RectTransform;
		var tween = rect.DOLocalMoveY(160, duration);
		tween.SetEase(Ease.InOutSine);
		if (delay != null) tween.SetDelay((float) delay);
		tween.OnComplete(() => {
			if(callback != null) { callback(); }
			// Deactivation follows the callback, so the callback runs while the object is still
			// active.
			gameObject.SetActive(false);
		});
	}

	public override void Show(float? delay, Action callback) {
		RectTransform rect = transform as RectTransform;
		var tween = rect.DOLocalMoveY(0, duration);
		tween.SetEase(Ease.InOutSine);
		if (delay != null) tween.SetDelay((float) delay);
		tween.OnComplete(() => {
			if(callback != null) { callback(); }
		});
	}
}
