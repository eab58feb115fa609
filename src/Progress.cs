/*
 * Serializable per-language progress record holding an int-to-int map of current levels per pack
 * and a current rank.
 */
using System.Collections.Generic;

[System.Serializable]
public class Progress
{
	public Dictionary<int, int> currentLevelsInPacks = new Dictionary<int, int>();

	public string language;

	public int currentRank;

	public Progress()
	{
	}

	public Progress(string language)
	{
		this.language = language;
	}
}
