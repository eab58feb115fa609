/*
 * Sets up one wheel slice: Init writes the label, sizes and rotates a radially filled background
 * to the slice's angle, then picks colors and an icon by type and position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SliceController : MonoBehaviour
{
	[SerializeField]
	private Image background;

	[SerializeField]
	private Text text;

	[SerializeField]
	private Color darkBlue;

	[SerializeField]
	private Color lightBlue;

	[SerializeField]
	private Color hintBackground;

	[SerializeField]
	private Color yellowTextColor;

	[SerializeField]
	private Sprite lightningSprite;

	[SerializeField]
	private Sprite hintSprite;

	public Transform knob;

	private Vector3 knobLocalPosition;

	private bool inited;

	public Image icon;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Init(int position, int numberOfSlices, string text, int type)
	{
		this.text.text = text;
		SliceAndRotate(position, numberOfSlices);
		SetColor(position, type);
		SetSprite(type);
	}

	private void SliceAndRotate(int position, int numberOfSlices)
	{
		// The integer division runs first. With 8 slices, sliceAngle is 45, the fill is 0.125, and
		// position 2 rotates to -90 + 22.5 = -67.5 degrees. Zero slices throws
		// DivideByZeroException.
		float sliceAngle = 360 / numberOfSlices;
		background.fillAmount = sliceAngle / 360f;
		float angle = -sliceAngle * position + sliceAngle / 2f;
		Vector3 endValue = new Vector3(0f, 0f, angle);
		// A zero-duration tween applies the rotation at once.
		background.transform.DORotate(endValue, 0f, RotateMode.Fast);
		knobLocalPosition = knob.localPosition;
		inited = true;
	}

	private void SetColor(int position, int type)
	{
		if (type == 1)
		{
			background.color = hintBackground;
			this.text.color = yellowTextColor;
			return;
		}
		// Slices of any type other than 1 alternate colors by position parity.
		if (position % 2 == 0)
		{
			background.color = darkBlue;
			return;
		}
		background.color = lightBlue;
	}

	private void SetSprite(int type)
	{
		// Type 0 uses the lightning sprite with a fixed tint; any other type uses the hint sprite
		// and leaves the icon color as it is.
		if (type == 0)
		{
			icon.sprite = lightningSprite;
			icon.color = new Color(1f, 0.827451f, 0.36862746f, 1f);
			return;
		}
		icon.sprite = hintSprite;
	}
}
