/*
 * Slides a UI panel horizontally with a DOTween move: Show brings it in from the left to x = 0,
 * and Hide carries it from x = 0 off to the right, then deactivates the object. Both take the
 * travel distance from the parent's width, scaled, and run the optional callback when the tween
 * completes.
 */
using System;
using DG.Tweening;
using Fenlera;
using UnityEngine;

public class LeftToRightActivator : CustomActivator
{
	private RectTransform panel;
	private float duration = 0.4f;

	void Awake()
	{
		this.panel =  transform as RectTransform;
	}
	
	public override void Hide(float? delay, Action callback)
	{
		// DOMove works in world position, so the parent's width is multiplied by its scale; a
		// parent 1080 wide at scale 0.5 gives 540.
		var screenSize = this.panel.sizeDelta.x;

		if (transform.parent != null)
		{
			var rect = transform.parent as RectTransform;
			screenSize = rect.sizeDelta.x * transform.parent.localScale.x;
		}
		
		var startPos = 0;
		var endPos = screenSize;

		// The panel jumps to the start point first, so the slide always runs the full width
		// whatever its current place.
		transform.position = new Vector2 (startPos, 0);
		transform.DOMove(new Vector2(endPos, 0), duration, false).SetEase(Ease.InOutSine).OnComplete(()=>
		{
			gameObject.SetActive(false);

			if (callback != null)
			{
				callback();
			}
		});
	}

	public override void Show(float? delay, Action callback)
	{
		var screenSize = panel.sizeDelta.x;
		
		if (transform.parent != null)
		{
			var rect = transform.parent as RectTransform;
			screenSize = rect.sizeDelta.x * transform.parent.localScale.x;
		}
		
		var startPos = -screenSize;
		var endPos = 0;

		// A slide out still running is stopped, so its end does not switch the shown panel off.
		transform.DOKill();
		transform.position = new Vector2 (startPos, 0);
		transform.DOMove(new Vector2(endPos, 0), duration, false).SetEase(Ease.InOutSine).OnComplete(()=>
		{
			isActive = true;
			
			if (callback != null)
			{
				callback();
			}
		});
	}
}
