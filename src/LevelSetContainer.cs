/*
 * Picks the level set for the installed game version from a serialized list of versioned entries,
 * each with an optional A/B test variant.
 */
using UnityEngine;
using System;

public class LevelSetContainer : ScriptableObject
{
	[SerializeField]
	private LevelSetVersion[] versions;

	public LevelSet GetLevelSetForVersion(string gameVersion, string abTestVersion)
	{
		// Scans from the end, so with entries in ascending order the newest one not above the game
		// version wins: entries 1.0, 1.5 and 2.0 with game 1.7 pick 1.5. Returns null when the
		// game is older than every entry. The variant is used only when it exists and
		// abTestVersion equals that entry's installVersion.
		for (int i = this.versions.Length - 1; i >= 0; i--)
		{
			LevelSetVersion levelSetVersion = this.versions[i];
			if (this.IsVersionEqualOrHigher(gameVersion, levelSetVersion.installVersion))
			{
				if (levelSetVersion.levelSetABTest != null && string.Equals(levelSetVersion.installVersion, abTestVersion))
				{
					return levelSetVersion.levelSetABTest;
				}
				return levelSetVersion.levelSet;
			}
		}
		return null;
	}

	private bool IsVersionEqualOrHigher(string v1, string v2)
	{
		Version version = new Version(v1);
		Version otherVersion = new Version(v2);
		int comparison = version.CompareTo(otherVersion);
		return comparison >= 0;
	}

	[Serializable]
	private struct LevelSetVersion
	{
		public string installVersion;
		public LevelSet levelSet;
		public LevelSet levelSetABTest;
	}
}
