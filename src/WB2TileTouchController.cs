/*
 * Forwards pointer input on a tile to the parent board. A press touches the tile, and so does
 * entering it while the left mouse button is held, so a drag reaches each tile it crosses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WB2TileTouchController : MonoBehaviour , IPointerDownHandler, IPointerEnterHandler
{
	private WB2BoardController board;
	private WB2TileController tile;

	// Use this for initialization
	void Start () {
		tile = GetComponentInParent<WB2TileController>();
		board = GetComponentInParent<WB2BoardController>();
	}

	private void Touch()
	{
		if (board != null)
		{
			board.OnTileTouch(tile, false);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Touch();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (Input.GetMouseButton(0))
		{
			Touch();
		}
	}
}
