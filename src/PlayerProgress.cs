/*
 * Keeps the player's hint balance, flags and per-level hint usage, with one UsedHint record per
 * language key, pack and level that holds the ParsedUsedHints string and its total.
 * GetOrCreateUsedHint builds the language key from the active campaign's year key plus the current
 * language. It returns a matching record or a new one that is not yet in the list. The hint-using
 * methods add that record to the list only when its parsed counts still sum to zero.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UsedHint
{
	public int pack;
	public int level;
	public int count;
	public string usedHints;
	public string language;

	public UsedHint()
	{
	}

	public UsedHint(string language, int pack, int level, int count)
	{
		this.language = language;
		this.pack = pack;
		this.level = level;
		this.count = count;
		this.usedHints = string.Empty;
	}

	public UsedHint(string language, int pack, int level, string usedHints)
	{
		this.language = language;
		this.pack = pack;
		this.level = level;
		this.usedHints = usedHints;
		ParsedUsedHints parsedUsedHints = new ParsedUsedHints(usedHints);
		// The count is derived from the string, e.g. "2,0,1" gives 3.
		this.count = parsedUsedHints.TotalCount;
	}
}

[System.Serializable]
public class PlayerProgress
{
	public int hints;
	public int coins;
	public int brainSize;
	public bool tutorialShown;
	public bool resetHelpShown;
	public bool firstPackCompleted;
	public int currentHintometerEnergy;

	public int hintShareRemaining = 1;

	[SerializeField]
	public List<UsedHint> usedHints = new List<UsedHint>();

	[SerializeField]
	public List<Progress> progress;

	public PlayerProgress()
	{
		this.progress = new List<Progress>();
	}

	public void SoftUpdateUsedHints(UsedHint newUsedHint)
	{
		UsedHint hintFound = null;
		// The loop does not stop at a match, so when several records match, the last one is merged
		// into.
		foreach (var oldUsedHint in usedHints)
		{
			if (oldUsedHint.language == newUsedHint.language && oldUsedHint.pack == newUsedHint.pack && oldUsedHint.level == newUsedHint.level)
			{
				hintFound = oldUsedHint;
			}
		}
		if (hintFound == null)
		{
			usedHints.Add(newUsedHint);
		}
		else
		{
			// Example: stored "1,0" merged with incoming "0,2" becomes "1,2" with count 3; a
			// longer incoming string extends the stored one.
			ParsedUsedHints hintToSave = new ParsedUsedHints(hintFound.usedHints).Merge(new ParsedUsedHints(newUsedHint.usedHints));
			hintFound.usedHints = hintToSave.ToString();
			hintFound.count = hintToSave.TotalCount;
		}
	}

	public ParsedUsedHints ParsedUsedHintsOnLevel(int pack, int level, int wordCount)
	{
		UsedHint currentHint = GetOrCreateUsedHint(pack, level);
		string resultString = currentHint.usedHints;
		ParsedUsedHints parsedHints = new ParsedUsedHints(resultString);
		return parsedHints;
	}

	public int HintsUsedOnLevel(int pack, int level)
	{
		UsedHint currentHint = GetOrCreateUsedHint(pack, level);
		return currentHint.count;
	}

	public void UseHintOnLevel(int pack, int level, int wordIndex, int wordCount)
	{
		UsedHint currentHint = GetOrCreateUsedHint(pack, level);
		hints--;
		string resultString = currentHint.usedHints;
		// A level without usage starts from wordCount zeros, e.g. wordCount 3 gives "0,0,0";
		// wordCount 0 or 1 both give "0".
		if (resultString == string.Empty)
		{
			for (int i = 0; i < wordCount - 1; i++)
			{
				resultString += "0,";
			}
			resultString += "0";
		}
		ParsedUsedHints parsedHints = new ParsedUsedHints(resultString);
		if (parsedHints.TotalCount == 0)
		{
			usedHints.Add(currentHint);
		}
		currentHint.count++;
		// Example: "0,0,0" with wordIndex 1 becomes "0,1,0"; an index beyond the list pads it with
		// zeros first.
		parsedHints.SetHintsForWordIndex(wordIndex, parsedHints.GetHintsForWordIndex(wordIndex) + 1);
		currentHint.usedHints = parsedHints.ToString();
		Debug.Log("Used Hints: " + currentHint.usedHints);
		// Reports the whole per-word string for the level, tagged with the plain current language
		// rather than the year-prefixed key.
		UserMethods.ReportHintsUsed(pack, level, Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization.language.value, currentHint.usedHints);
	}

	public void SetDiscoveredWordAsHinted(int pack, int level, int wordIndex, int wordLength, int wordCount)
	{
		UsedHint currentHint = GetOrCreateUsedHint(pack, level);
		string resultString = currentHint.usedHints;
		if (resultString == string.Empty)
		{
			for (int i = 0; i < wordCount - 1; i++)
			{
				resultString += "0,";
			}
			resultString += "0";
		}
		ParsedUsedHints parsedHints = new ParsedUsedHints(resultString);
		if (parsedHints.TotalCount == 0)
		{
			usedHints.Add(currentHint);
		}
		currentHint.count++;
		// Here the word's entry is set to wordLength rather than incremented, while count still
		// grows by one.
		parsedHints.SetHintsForWordIndex(wordIndex, wordLength);
		currentHint.usedHints = parsedHints.ToString();
	}

	private UsedHint GetOrCreateUsedHint(int pack, int level)
	{
		var campaign = Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign;
		string key = campaign.GetKeyForYear() + Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization.language.value;
		foreach (var hint in usedHints)
		{
			if (hint.pack == pack && hint.level == level && hint.language == key)
			{
				return hint;
			}
		}
		return new UsedHint(key, pack, level, 0);
	}
}
