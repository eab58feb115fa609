/*
 * Snaps a horizontal ScrollRect to steps of snapWidth. When scrolling slows below snapVelocity and
 * no drag is running, the content is tweened to the grid point chosen by the cast. isSnapping
 * blocks new snaps until the tween ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectSnapper : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IEventSystemHandler
{
	public float snapWidth = 400f;

	private ScrollRect scrollRect;

	private bool isDragging;

	private bool isSnapping;

	private float snapVelocity = 125f;

	private float snapDuration = 1f;

	private void Awake()
	{
		scrollRect = base.GetComponent<ScrollRect>();
		scrollRect.onValueChanged.AddListener(OnValueChanged);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Stops a running snap tween without completing it, so its OnComplete never runs;
		// isSnapping is cleared here instead.
		scrollRect.content.transform.DOKill(false);
		isSnapping = false;
		isDragging = true;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		isDragging = false;
		// A slow release may raise no further value change, so the snap check runs here directly.
		OnValueChanged(Vector2.zero);
	}

	private void OnValueChanged(Vector2 value)
	{
		if (Mathf.Abs(scrollRect.velocity.x) < snapVelocity && !isDragging && !isSnapping)
		{
			// Cast truncates toward zero: at x -900 with width 400, snapIndex is -2 and targetX -1000.
			int snapIndex = (int)(scrollRect.content.transform.localPosition.x / snapWidth);
			float targetX = snapIndex * snapWidth - snapWidth * 0.5f;
			float distance = targetX - scrollRect.content.transform.localPosition.x;
			// Within 2 units no tween starts; zeroing the velocity keeps inertia from working
			// against the tween.
			if (Mathf.Abs(distance) > 2f)
			{
				scrollRect.velocity = Vector2.zero;
				isSnapping = true;
				Debug.Log("SNAP!");
				scrollRect.content.transform.DOLocalMoveX(targetX, snapDuration, false).SetEase(Ease.OutBack).OnComplete(delegate()
				{
					isSnapping = false;
					scrollRect.velocity = Vector2.zero;
				});
			}
		}
	}
}
