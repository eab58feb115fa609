/*
 * Covers its rect with a stack of horizontal image slices, rotated by targetAngle, that slide in
 * from alternating sides and later slide out. Start builds the slices once, so AnimateIn and
 * AnimateOut rely on Start having run. The slice colour is the active campaign's level-completed
 * background colour when its alpha is above zero, and sliceColor otherwise. The colour is
 * reapplied each time the overlay animates in.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using Fenlera;

public class ModalOverlayBackground : MonoBehaviour 
{
	public Color sliceColor;
	public int nrOfSlices = 16;
	public float targetAngle = 30.0f;

	private List<RectTransform> sliceList;
	private List<Image> sliceImages;

	private float sliceLength;

	void Start()
	{
		CreateBackgroundSlices ();
	}

	private void CreateBackgroundSlices()
	{
		sliceList = new List<RectTransform> ();
		sliceImages = new List<Image> ();

		RectTransform myRectTransform = GetComponent<RectTransform> ();
		Vector2 size = myRectTransform.GetRealSizeForRectTransform ();

		// Each slice is as long as the rect's full diagonal, and the stack is as tall, so the
		// rotated overlay still covers every corner. For example, an 800×600 rect has a diagonal
		// of 1000 and a half-diagonal of 500; with 16 slices, each slice is 1000 by 62.5.
		float halfDiagonal = size.magnitude * 0.5f;

		sliceLength = halfDiagonal * 2.0f;

		float sliceHeight = sliceLength / nrOfSlices;

		for (int i = 0; i < nrOfSlices; i++) 
		{
			GameObject sliceObject = new GameObject ("BackgroundSlice" + i);
			Image sliceImage = sliceObject.AddComponent<Image> ();
			sliceImage.color = GetColor ();
			// As raycast targets, the slices catch UI input so it does not reach UI behind them.
			sliceImage.raycastTarget = true;
			sliceImages.Add(sliceImage);

			RectTransform sliceRect = sliceObject.GetComponent<RectTransform> ();
			sliceRect.sizeDelta = new Vector2 (sliceLength, sliceHeight);
			sliceRect.SetParent (myRectTransform.transform);

			// Slices stack upward starting at minus the half-diagonal; in the example, slice i is
			// centred at -500 + 62.5·i.
			sliceRect.localPosition = new Vector3(0.0f, -halfDiagonal + sliceHeight * i, 0.0f);

			sliceRect.localScale = new Vector3 (1f, 1f, 1f);

			sliceList.Add (sliceRect);
		}

		// The parent is rotated after all slices are added, so they all tilt together.
		myRectTransform.eulerAngles = new Vector3 (0, 0, targetAngle);
	}

	public void AnimateIn()
	{
		SetSliceImagesColor ();

		for(int i = 0; i < sliceList.Count; i++)
		{
			RectTransform slice = sliceList[i];

			// Even slices start one slice length to the left and odd ones to the right. Even
			// delays grow with i and odd delays shrink, so with 16 slices, slice 0 starts at once,
			// slice 1 after 0.225 s and slice 15 after 0.015 s.
			if (i % 2 == 0) 
			{
				slice.localPosition = new Vector3 (-sliceLength, slice.localPosition.y, 0.0f);
				slice.DOLocalMoveX(0.0f, Random.Range(0.5f, 0.7f)).SetDelay(0.015f * i).SetEase(Ease.OutCubic);
			}
			else 
			{
				slice.localPosition = new Vector3 (sliceLength, slice.localPosition.y, 0.0f);
				slice.DOLocalMoveX(0.0f, Random.Range(0.5f, 0.7f)).SetDelay(0.015f * (sliceList.Count - (float)i)).SetEase(Ease.OutCubic);
			}
		}
	}

	public void AnimateOut()
	{
		for(int i = 0; i < sliceList.Count; i++)
		{
			RectTransform slice = sliceList[i];

			if (i % 2 == 0) 
			{
				// The out animation uses a shorter stagger step (0.005 s) and sets no ease.
				slice.DOLocalMoveX(-sliceLength, Random.Range(0.5f, 0.7f)).SetDelay(0.005f * i);
			}
			else 
			{
				slice.DOLocalMoveX(sliceLength, Random.Range(0.5f, 0.7f)).SetDelay(0.005f * (sliceList.Count - (float)i));
			}
		}
	}

	private void SetSliceImagesColor()
	{
		Color c = GetColor ();

		foreach(Image image in sliceImages)
		{
			image.color = c;
		}
	}

	private Color GetColor()
	{
		DataContainer activeGame = Singleton<DataHolder>.Instance.ActiveCampaign;

		if (activeGame == null) 
		{
			return sliceColor;
		}
			
		Color backgroundColor = activeGame.GetLevelCompletedBackgroundColor ();

		// A fully transparent campaign colour counts as unset and falls back to sliceColor.
		if(backgroundColor.a > 0f)
		{
			Color color = new Color (backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a);
			return color;
		}
		else 
		{
			return sliceColor;
		}
	}
}
