/*
 * Serializable data for one puzzle level: its board string, its ids, its words and swipes, counts
 * derived from them, and completion read from a DataContainer's progress manager.
 */
using UnityEngine;

[System.Serializable]
public class Level {

	public string 		board;
	public int					chapterId;
	public int 					packId;
	public int 					levelId;
	public string[] 	words;
	public string[] 	swipes;
	[System.NonSerialized]
	public int					solvedCount;
	public bool				isExtraPackLevel;


	public Level(int chapter, int pack, int level, bool isExtraPack = false)
	{
		chapterId = chapter;
		packId = pack;
		levelId = level;
		this.isExtraPackLevel = isExtraPack;
	}

	public int WordCount
	{
		get { return words.Length; }
	}

	public int TileCount
	{
		// Counts the board characters other than underscores, so "AB_C" gives 3.
		get { return board.Replace("_",string.Empty).Length;}
	}

	public bool IsCompleted(DataContainer data)
	{
		return (data.GetProgressManager().GetStateForLevel(this) == ProgressManager.ProgressState.Completed);
	}
}
