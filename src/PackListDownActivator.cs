/*
 * Animates a rank list in from the top and out toward the bottom, one cell after another. Show and
 * Hide each start a coroutine that staggers the cells of the scroll content, waits for the last
 * one plus 0.2 seconds and then calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class PackListDownActivator : CustomActivator
{
	[SerializeField]
	private ScrollRect scrollRect;

	public override void Hide(float? delay, Action callback)
	{
		StartCoroutine(HideRanksDown(callback));
	}

	public override void Show(float? delay, Action callback)
	{
		StartCoroutine(ShowRanksDown(callback));
	}

	private IEnumerator ShowRanksDown(Action callback)
	{
		List<RankCell> allCells = GetAllRankCells();
		foreach (RankCell rankCell in allCells)
		{
			rankCell.SetHidden(true);
		}
		// Waits one frame with every cell hidden before moving the list back to the origin and
		// animating.
		yield return null;
		base.transform.position = new Vector2(0f, 0f);
		float delay = 0.3f;
		List<RankCell> cells = GetActiveRankCells();
		for (int i = 0; i < cells.Count; i++)
		{
			RankCell rankCell = cells[i];
			// Each start delay grows by half the value the cell returns, so the cells overlap: if
			// every call returns 0.4, they start at 0.3, 0.5 and 0.7.
			delay += rankCell.AnimateTopIn(delay) * 0.5f;
		}
		yield return new WaitForSeconds(delay + 0.2f);
		foreach (RankCell rankCell in allCells)
		{
			// Unhides every cell, including the inactive ones that were not animated.
			rankCell.SetHidden(false);
		}
		isActive = true;
		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator HideRanksDown(Action callback)
	{
		float delay = 0f;
		List<RankCell> cells = GetActiveRankCells();
		for (int i = 0; i < cells.Count; i++)
		{
			RankCell rankCell = cells[i];
			delay += rankCell.AnimateBottomOut(delay) * 0.5f;
		}
		yield return new WaitForSeconds(delay + 0.2f);
		gameObject.SetActive(false);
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
			// Skips the padding and bottom children by name and skips inactive children; the order
			// is sibling order.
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
