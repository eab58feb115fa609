/*
 * Serializable data for one pack of levels, with a display name and a sum derived from the sizes
 * of its boards.
 */
using System;
using UnityEngine;

[Serializable]
public class Pack
{
	public string name;
	public string category;
	public string categoryLocalized;
	public int packId;
	public int packInChapterId;
	public int chapterId;
	public Level[] levels;

	public virtual int LevelCount
	{
		get
		{
			return levels.Length;
		}
	}

	public virtual string GetTidyPackName()
	{
		if (!string.IsNullOrEmpty(categoryLocalized))
		{
			return categoryLocalized;
		}
		string[] separators = new string[] { "_" };
		// Without a localized category, the name up to its first underscore is used, so
		// "animals_2" gives "ANIMALS".
		string tidyName = name.Split(separators, StringSplitOptions.None)[0];
		tidyName = tidyName.ToUpper();
		return tidyName;
	}

	public virtual int BrainSizeValue
	{
		get
		{
			int size = 0;
			for (int i = 0; i < LevelCount; i++)
			{
				// Each level adds (packId + 1) times the square root of its board length,
				// truncated per level. Pack 2 with 16-character boards adds 12 per level.
				size += (int)((packId + 1) * Mathf.Sqrt(levels[i].board.Length));
			}
			return size;
		}
	}
}
