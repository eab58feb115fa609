/*
 * Asset data for one language's levels: chapters hold packs, and each count is an array length or,
 * for Chapter.LevelCount, the sum of its packs' counts.
 */
using UnityEngine;

public class LevelSet : ScriptableObject {
	public string language;
	public bool singleSolutionGenerated;
	public Chapter[] chapters;

	public int ChapterCount
	{
		get
		{
			return chapters.Length;
		}
	}
}

[System.Serializable]
public class Chapter
{
	public string name;
	public int chapterId;
	public int boardWidth;
	public int boardHeight;
	public Pack[] packs;

	public int PackCount
	{
		get
		{
			return packs.Length;
		}
	}

	public int LevelCount
	{
		get
		{
			int count = 0;
			foreach (Pack pack in packs)
			{
				count += pack.LevelCount;
			}
			return count;
		}
	}
}
