/*
 * Sets this RectTransform's width to the measured width of its Text, using a GUIStyle with the
 * same font and size, and keeps the height. Update re-measures only when the text differs from the
 * last measured string. After each resize, an Align registered here is asked to realign.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	/*
	 * Dynamically updates the RectTransforms width so that the width is
	 * exactly encapsuleting the current text
	 */
	public class ResizeWidthToText : MonoBehaviour 
	{
		private Text text;
		private string previousText;

		[HideInInspector] public Align alignmentRelation;

		void Start () 
		{
			UpdateWidth();
		}

		void Update () 
		{
			// Relies on Start having assigned text before the first Update.
			if(text.text != previousText)
			{
				UpdateWidth();
			}
		}

		public void UpdateWidth()
		{
			text = GetComponent<Text>();
			previousText = text.text;

			GUIStyle style = new GUIStyle();
			style.font = text.font;
			style.fontSize = text.fontSize;
			Vector2 size = style.CalcSize(new GUIContent(text.text));

			RectTransform thisRect = (RectTransform)this.transform;
			thisRect.sizeDelta = new Vector2(size.x, thisRect.sizeDelta.y);
			if(alignmentRelation)
			{
				alignmentRelation.DoAlignment();
			}
		}

		private void NotifyAlignment()
		{
			Align alignment = GetComponent<Align>();
			if(alignment != null)
			{

			}
		}
	}
}
