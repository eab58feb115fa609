/*
 * Records which word indexes the player has found in each pack and level, keeps one level's list
 * in memory, and stores it in PlayerPrefs as comma-separated indexes. Both public methods call
 * TryLoadCorrectLevel first, so the cached list matches the requested level before it is read or
 * changed. Each new discovery appends its index and rewrites the whole entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Fenlera;  
using Syreza;

public class DiscoveredWordsController : Singleton<DiscoveredWordsController>
{
	/// <summary>
	/// A value of -1 means nothing is loaded yet, so the first call always loads.
	/// </summary>
	int currentPack = -1;
	int currentLevel = -1;
	List<int> discoveredWords = new List<int>();

	void Start ()
	{
	
	}

	public bool TryDiscoverWord(string word, string[] words, int packId, int levelId) 
	{
		TryLoadCorrectLevel (packId, levelId);
		int wordIndex = -1;
		for (int i = 0; i < words.Length; ++i)
		{
			// Matching ignores case, and if a word appears twice the last matching index wins.
			if (words[i].ToLower() == word.ToLower())
			{
				wordIndex = i;
			}
		}
		// A word that is already stored returns false and writes nothing.
		if (wordIndex >= 0 && !discoveredWords.Contains(wordIndex))
		{
			discoveredWords.Add(wordIndex);
			SaveData(packId, levelId);
			return true;
		}
		return false;
	}

	public List<int> GetDiscoveredWords(int packId, int levelId)
	{
		TryLoadCorrectLevel (packId, levelId);
		// This is the cached list itself, so later discoveries for the same level appear in it,
		// while loading another level assigns a new list.
		return discoveredWords;
	}

	void TryLoadCorrectLevel(int pack, int level)
	{
		if (currentPack == pack && currentLevel == level)
		{
			return;
		}
		LoadData (pack, level);

		currentPack = pack;
		currentLevel = level;
	}

	void LoadData(int pack, int level)
	{
		var data = PlayerPrefs.GetString(GetPrefString (pack, level));
		// A missing entry reads as empty and splits into one empty item, which fails TryParse and
		// leaves the list empty.
		var dataSplit = data.Split(',');
		discoveredWords = new List<int> ();
		foreach (var item in dataSplit) 
		{
			int wordIndex;
			if (int.TryParse(item, out wordIndex))
			{
				discoveredWords.Add(wordIndex);
			}
		}
	}

	void SaveData(int pack, int level)
	{
		var data = string.Empty;
		var wroteAny = false;
		// For example, indexes 0 and 3 are saved as "0,3".
		foreach (var item in discoveredWords) 
		{
			if (wroteAny)
			{
				data += ',';
			}
			data += item;
			wroteAny = true;
		}
		PlayerPrefs.SetString (GetPrefString (pack, level), data);
		PlayerPrefs.Save ();
	}

	string GetPrefString(int packId, int levelId){
		var prefString = "PlayerDiscoveredWords_" + packId.ToString () + "_" + levelId.ToString ();
		var language = Singleton<MasterCommanderBase>.Instance.Localization.language;
		// English keeps the plain key, while other languages put language.value right before
		// packId.
		if (language.isLanguage("en"))
			return prefString;
		else 
			return "PlayerDiscoveredWords_" + language.value + packId.ToString () + "_" + levelId.ToString ();
	}
}
