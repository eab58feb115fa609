using System;
using UnityEngine;
using Fenlera;
using DG.Tweening;

public class LeftHeaderItemActivator : CustomActivator {

	[SerializeField]
	private float duration = 0.3f;

	public override void Hide(float? delay, Action callback) {
		RectTransform rect = transform as RectTransform;
		// This is the full width; it moves the item its width plus 10 units left of the origin to
		// put it off screen.
		var width = rect.sizeDelta.x;
		var tween = rect.DOLocalMoveX(-width - 10, duration);
		tween.SetEase(Ease.InOutSine);
		if (delay != null) tween.SetDelay((float) delay);
		tween.OnComplete(() => {
			if(callback != null) { callback(); }
		});
	}

	public override void Show(float? delay, Action callback) {
		RectTransform rect = transform as RectTransform;
		var tween = rect.DOLocalMoveX(0, duration);
		tween.SetEase(Ease.InOutSine);
		if (delay != null) tween.SetDelay((float) delay);
		tween.OnComplete(() => {
			if(callback != null) { callback(); }
		});
	}
}
