/*
 * Holds per-word hint counts for one level, parsed from and written back to a comma-separated
 * string. Example: "1,,2" parses to 1, 0 and 2, giving Words 3 and TotalCount 3, and ToString
 * gives "1,0,2". The setter and Merge pad the list with zeros to reach an index, and Merge keeps
 * the larger count at each position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParsedUsedHints
{
	public ParsedUsedHints(string usedHintsString)
	{
		if (usedHintsString == null)
		{
			return;
		}
		string[] usedHintsParts = usedHintsString.Split(new char[] { ',' });
		foreach (var s in usedHintsParts)
		{
			if (s == string.Empty)
			{
				usedHints.Add(0);
				continue;
			}
			// Convert.ToInt32 throws FormatException on any non-numeric part.
			usedHints.Add(System.Convert.ToInt32(s));
		}
	}

	public int Words
	{
		get
		{
			return usedHints.Count;
		}
	}

	public int TotalCount
	{
		get
		{
			int count = 0;
			foreach (var wordHints in usedHints)
			{
				count += wordHints;
			}
			return count;
		}
	}

	public int GetHintsForWordIndex(int index)
	{
		// Indexes past the end read as 0 instead of throwing.
		if (index > usedHints.Count - 1)
		{
			return 0;
		}
		return usedHints[index];
	}

	public ParsedUsedHints SetHintsForWordIndex(int index, int value)
	{
		MakeIndexSafe(index);
		usedHints[index] = value;
		return this;
	}

	void MakeIndexSafe(int index)
	{
		int size = usedHints.Count;
		while (index >= size)
		{
			usedHints.Add(0);
			size++;
		}
	}

	public ParsedUsedHints Merge(ParsedUsedHints hints)
	{
		for (int i = 0; i < hints.usedHints.Count; i++)
		{
			MakeIndexSafe(i);
			usedHints[i] = Mathf.Max(usedHints[i], hints.usedHints[i]);
		}
		return this;
	}

	public override string ToString()
	{
		string toString = string.Empty;
		foreach (var item in usedHints)
		{
			toString += item + ",";
		}
		return toString.TrimEnd(new char[] { ',' });
	}

	List<int> usedHints = new List<int>();
}
