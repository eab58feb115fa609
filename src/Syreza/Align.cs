using UnityEngine;

namespace Syreza
{
	/*
	 * Relative alignment tool
	 * Assumes that we are using screen space overlay as the canvas so that
	 * each element may be placed relative to each other using 
	 * rightOf and leftOf
	 * All paddings are measured in pixels
	 */
	public class Align : MonoBehaviour 
	{
		public GameObject rightOf;
		public GameObject leftOf;
		public GameObject above;
		public GameObject below;
		public int paddingLeft;
		public int paddingRight;
		public int paddingTop;
		public int paddingBottom;
		
		public bool compensateCenterPivot;

		void Start () 
		{
			DoAlignment();
		}

		/// <summary>
		/// Only the horizontal relations act; above and below have no effect.
		/// </summary>
		public void DoAlignment()
		{
			if(rightOf != null)
			{
				PlaceToRight(); 
			}
			if(leftOf != null)
			{
				PlaceToLeft();
			}
		}

		private void PlaceToRight()
		{
			// Registers this component with the target so that it is realigned whenever the
			// target's text width changes.
			SetAlignmentRelation(rightOf);

			RectTransform rightOfRect = (RectTransform)rightOf.transform;
			float newOffsetXPosition = rightOfRect.position.x;
			float width = rightOfRect.sizeDelta.x;
			if(compensateCenterPivot)
			{
				RectTransform thisRect = (RectTransform)this.transform;
				newOffsetXPosition = newOffsetXPosition + thisRect.sizeDelta.x/2;
			}
			newOffsetXPosition = newOffsetXPosition + paddingLeft;
			// Adds the neighbour's full width to its position, which assumes its pivot is on its
			// left edge.
			this.transform.position = new Vector3(newOffsetXPosition+width, this.transform.position.y, 1);

		}

		private void PlaceToLeft()
		{
			SetAlignmentRelation(leftOf);

			RectTransform leftOfRect = (RectTransform)leftOf.transform;
			float newOffsetXPosition = leftOfRect.position.x;
			if(compensateCenterPivot)
			{
				// As in PlaceToRight, the half width is this element's own.
				RectTransform thisRect = (RectTransform)this.transform;
				newOffsetXPosition = newOffsetXPosition - thisRect.sizeDelta.x/2;
			}
			newOffsetXPosition = newOffsetXPosition - paddingRight;
			this.transform.position = new Vector3(newOffsetXPosition, this.transform.position.y, 1);
		}

		private void PlaceAbove()
		{
			
		}

		private void PlaceBelow()
		{
			
		}

		private void SetAlignmentRelation(GameObject go)
		{
			ResizeWidthToText resize = go.GetComponent<ResizeWidthToText>();
			if(resize != null)
			{
				resize.alignmentRelation = this;
			}
		}
	}
}
