/*
 * Shows and hides without animation. Show moves the panel to world position (0,0), and both
 * methods run the callback at once and ignore the delay.
 */
using UnityEngine;
using Fenlera;
using DG.Tweening;

public class RewardScreenActivator : CustomActivator {

	private RectTransform rectTransform;

	void Awake()
	{
		rectTransform = (RectTransform)transform;
	}

	public override void Show(float? delay, System.Action callback)
	{
		rectTransform.position = new Vector2(0f,0f);
		if(callback != null)
		{
			callback();
		}
	}

	public override void Hide(float? delay, System.Action callback)
	{
		if(callback != null)
		{
			callback();
		}
	}

}
