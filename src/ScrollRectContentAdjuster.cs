/*
 * Shrinks each page's content as the page moves away from world x 0 while the ScrollRect scrolls.
 * It stops doing so while the parent view is hiding and starts again once it is shown.
 */
using System.Collections.Generic;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectContentAdjuster : MonoBehaviour
{
	public List<ScrollRectContentAdjusterPage> pages;

	private ScrollRect scrollRect;

	private ViewController viewController;

	private float minScale = 0.5f;

	private float minPosX = 375f;

	private bool isActive = true;

	private void Awake()
	{
		viewController = base.GetComponentInParent<ViewController>();
		scrollRect = base.GetComponent<ScrollRect>();
		scrollRect.onValueChanged.AddListener(OnValueChanged);
	}

	private void Start()
	{
		if (viewController != null)
		{
			viewController.OnWillHide += OnWillHide;
			viewController.OnShown += OnShow;
		}
		// Applies the scale once at start, before any scroll event.
		OnValueChanged(Vector2.zero);
	}

	private void OnValueChanged(Vector2 value)
	{
		if (!isActive)
		{
			return;
		}
		for (int i = 0; i < pages.Count; i++)
		{
			ScrollRectContentAdjusterPage page = pages[i];
			float x = page.transform.TransformPoint(Vector3.zero).x;
			// The distance is capped at 375, so the scale runs from 1 at x 0 down to 0.5; a page
			// at x 187.5 gets ratio 0.5 and scale 0.75.
			float ratio = Mathf.Abs(x) / minPosX;
			ratio = ((ratio <= 1f) ? ratio : 1f);
			float scale = 1f - ratio * minScale;
			page.content.transform.localScale = new Vector2(scale, scale);
		}
	}

	private void OnShow()
	{
		isActive = true;
	}

	private void OnWillHide()
	{
		isActive = false;
	}
}
