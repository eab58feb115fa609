using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	/// <summary>
	/// Fits the hint button's width to its label (plus padding, at least minWidth) while its right
	/// edge stays where it was placed.
	/// </summary>
	public class HintButtonResizeController : MonoBehaviour
	{
		[SerializeField]
		Text label;
		[SerializeField]
		float padding = 60f;
		[SerializeField]
		float minWidth = 200f;

		bool measured;
		float rightEdge;

		public void ResizeAndAdjustPosition()
		{
			RectTransform rect = (RectTransform)transform;
			if (!measured)
			{
				rightEdge = rect.localPosition.x + rect.sizeDelta.x * (1f - rect.pivot.x);
				measured = true;
			}

			GUIStyle style = new GUIStyle();
			style.font = label.font;
			style.fontSize = label.fontSize;
			float width = Mathf.Max(minWidth, style.CalcSize(new GUIContent(label.text)).x + padding);

			rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
			Vector3 position = rect.localPosition;
			position.x = rightEdge - width * (1f - rect.pivot.x);
			rect.localPosition = position;
		}
	}
}
