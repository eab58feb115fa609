/*
 * Animates a rank list in from the bottom and out through the top. It walks the active cells in
 * reverse sibling order, so the last cell moves first. Show and Hide each start a coroutine that
 * staggers the per-cell animations, waits for them plus 0.2 seconds and then calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class PackListUpActivator : CustomActivator
{
	[SerializeField]
	private ScrollRect scrollRect;

	public override void Hide(float? delay, Action callback)
	{
		StartCoroutine(HideRanksUp(callback));
	}

	public override void Show(float? delay, Action callback)
	{
		base.transform.position = new Vector2(0f, 0f);
		StartCoroutine(ShowRanksUp(callback));
	}

	private IEnumerator HideRanksUp(Action callback)
	{
		// Waits one frame before reading the active cells.
		yield return null;
		float delay = 0f;
		List<RankCell> cells = GetActiveRankCells();
		for (int i = cells.Count - 1; i >= 0; i--)
		{
			RankCell rankCell = cells[i];
			delay += rankCell.AnimateTopOut(delay) * 0.5f;
		}
		yield return new WaitForSeconds(delay + 0.2f);
		// Deactivates the whole list only after the wait for the last animation.
		gameObject.SetActive(false);
		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator ShowRanksUp(Action callback)
	{
		// Moves the list to x 5000 while every cell is hidden, then back to the origin after one
		// frame.
		base.transform.position = new Vector3(5000f, 0f, 0f);
		List<RankCell> allCells = GetAllRankCells();
		foreach (RankCell rankCell in allCells)
		{
			rankCell.SetHidden(true);
		}
		yield return null;
		base.transform.position = new Vector3(0f, 0f, 0f);
		float delay = 0.4f;
		List<RankCell> cells = GetActiveRankCells();
		for (int i = cells.Count - 1; i >= 0; i--)
		{
			RankCell rankCell = cells[i];
			// Delays start at 0.4 and grow by half of each returned value: with three cells each
			// returning 0.4, the last cell starts at 0.4, the middle at 0.6 and the first at 0.8.
			delay += rankCell.AnimateBottomIn(delay) * 0.5f;
		}
		yield return new WaitForSeconds(delay + 0.2f);
		foreach (RankCell rankCell in allCells)
		{
			rankCell.SetHidden(false);
		}
		isActive = true;
		if (callback != null)
		{
			callback();
		}
	}

	private List<RankCell> GetActiveRankCells()
	{
		List<RankCell> cells = new List<RankCell>();
		foreach (Transform transform in scrollRect.content)
		{
			// The same filtering as GetAllRankCells plus activeSelf, so inactive rows are not
			// animated.
			if (transform.name != "TopPadding" && transform.name != "Bottom" && transform.gameObject.activeSelf)
			{
				RankCell rankCell = transform.GetComponent<RankCell>();
				if (rankCell != null)
				{
					cells.Add(rankCell);
				}
			}
		}
		return cells;
	}

	private List<RankCell> GetAllRankCells()
	{
		List<RankCell> cells = new List<RankCell>();
		foreach (Transform transform in scrollRect.content)
		{
			if (transform.name != "TopPadding" && transform.name != "Bottom")
			{
				RankCell rankCell = transform.GetComponent<RankCell>();
				if (rankCell != null)
				{
					cells.Add(rankCell);
				}
			}
		}
		return cells;
	}
}
