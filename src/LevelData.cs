/*
 * Serializable level record with its words, board string and progress fields; LevelFromJSON fills
 * one from a JSON object with "board" and a "words" array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SimpleJSON;

[System.Serializable]
public class LevelData
{
	public string[] words; // The words on this page
	public string board;

	public bool locked;
	public bool completed;
	public int levelNumber;
	public int levelOffset;
	public int solvedCount;

	public LevelData()
	{
	}

	public override string ToString()
	{
		return string.Join (",", words);
	}

	public static LevelData LevelFromJSON(string jsonData)
	{
		JSONNode n = JSON.Parse (jsonData);
		LevelData ld = new LevelData ();
		ld.board = n ["board"].Value;

		int wordCount = n ["words"].AsArray.Count;
		List<string> words = new List<string> ();
		for (int i = 0; i < wordCount; i++)
		{
			words.Add (n["words"][i].Value);
		}
		ld.words = words.ToArray ();
		// Only board, words and locked come from here; completed, levelNumber, levelOffset and
		// solvedCount keep their defaults.
		ld.locked = false;

		return ld;
	}
}
