/*
 * Builds the answer area for a level: one tile per letter of each word, laid out in up to five
 * centred rows sized to this RectTransform, with an optional number badge before each word.
 * wordTransforms maps each lowercase word to its tiles, and the other methods reach tiles through
 * it by index into words. wordHints holds how many letters of each word are revealed; LoadHints
 * reloads it from HintsManager, and hints reveal letters in the order in shuffledWordIndexes.
 * Highlighting marks the first word the board has not completed and writes it to the "nextword"
 * pref. Init must run first, and boardController must be assigned before a second Init, ReInit, or
 * any highlight or hint call.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Fenlera;
using Syreza;

public class WB2AnswerController : MonoBehaviour
{
	public GameObject answerTilePrefab;
	public GameObject wordNumberPrefab;

	public float rowPadding = 3;

	List<string> words;
	int longestWordLength;
	int wordsCompleted;
	bool[] wordCompleted;
	/// <summary>
	/// Revealed letters per word, aligned with words; the count is also the position in that word's
	/// shuffle of the next letter to reveal.
	/// </summary>
	int[] wordHints;

	/// <summary>
	/// Keys are lowercase words, so a word listed twice keeps only the tiles of its later copy.
	/// </summary>
	Dictionary<string, WB2AnswerWordData> wordTransforms;
	List<GameObject> answerTilesList;
	List<GameObject> numberTilesList;
	
	HintsManager hintsManager;
	
	[HideInInspector]
	public WB2BoardController boardController;
	
	Level level;
	
	/// <summary>
	/// Last index passed to HighlightWord; BobTile reads it.
	/// </summary>
	int currentlyHighlightedWord;

	/// <summary>
	/// For each word, the order in which hints reveal its letter positions.
	/// </summary>
	List<List<int>> shuffledWordIndexes;
	
	void Awake ()
	{
		hintsManager = Singleton<MasterCommanderBase>.Instance.HintsManager;
	}

	private List<List<int>> CreateShuffledWordIndexes(string[] words)
	{
		var wordShuffles = new List<List<int>>();
		for (var i = 0; i < words.Length; i++)
		{
			var shuffledIndexes = ShuffledIndexes (words [i]);
			wordShuffles.Add(shuffledIndexes);
		}
		return wordShuffles;
	}

	private List<int> ShuffledIndexes(string word)
	{
		var letterIndexes = new List<int>();
		for (var i = 0; i < word.Length; i++)
		{
			letterIndexes.Add (i);
		}
		var shuffle = Common.GetClientProperty ("ShuffleHints", false);
		// Seeding with the word's hash gives the same order for the same word within a run, so
		// LoadHints reveals the same letters that UseHint did.
		var indexes = shuffle ? Shuffle(letterIndexes, new System.Random(word.GetHashCode())) : letterIndexes;
		return indexes;
	}

	private List<int> Shuffle(List<int> list, System.Random rng)
	{
		// In-place Fisher–Yates shuffle; the list that was passed in is returned.
		int n = list.Count;  
		while (n > 1) {  
			n--;  
			int k = rng.Next(n + 1);
			int value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}

		return list;
	}

	public void Init (Level level)
	{
		// Reset destroys the previous level's tiles and does nothing on the first call, while
		// answerTilesList is still null.
		Reset ();

		this.level = level;

		string[] levelWords = level.words;

		for (var i = 0; i < levelWords.Length; i++) 
		{
			// Lowercasing here keeps words and the wordTransforms keys in one case.
			levelWords[i] = levelWords[i].ToLower();
		}

		int wordNumberPaddingUnits = 0;
		// Numbers appear only when there is more than one word, the board has at most 16 letters,
		// and the "NumberedWords" client property (default true) allows it.
		if (level.WordCount > 1 && level.board.Length <= 4 * 4 && Common.GetClientProperty("NumberedWords", true))
		{
			wordNumberPaddingUnits = 1;
		}

		float numberWidthInUnits = 0.65f;
		// For example, 3 words reserve 3 × 0.65 = 1.95 extra units per row in the fit check.
		float wordNumberRowPadding = wordNumberPaddingUnits == 1? levelWords.Length*numberWidthInUnits: 0;

		shuffledWordIndexes = CreateShuffledWordIndexes(levelWords);

		Vector2 areaSize = ((RectTransform)transform).GetRealSizeForRectTransform();
		float areaWidth = areaSize.x;
		float areaHeight = areaSize.y;

		wordsCompleted = 0;
		wordCompleted = new bool[levelWords.Length];
		wordHints = new int[levelWords.Length];

		answerTilesList = new List<GameObject>();
		numberTilesList = new List<GameObject>();
		wordTransforms = new Dictionary<string, WB2AnswerWordData>();
		words = new List<string>(levelWords);

		bool isEnglish = Singleton<MasterCommanderBase>.Instance.Localization.language.value != "el";

		longestWordLength = 0;
		for (int i = 0; i < levelWords.Length; i++)
		{
			longestWordLength = Mathf.Max (longestWordLength, levelWords[i].Length);
		}

		int numRows = 1;
		float widthPerLetterInUnits;
		float letterWidth;

		// Row width in letter units for 1 to 5 rows; more rows allow wider rows with smaller
		// letters.
		int[] availableWidthsInUnits = { 11, 12, 15, 18, 20 };
		List<string>[] wordsInRows;

		// Starts with one row and adds rows until every row fits or five rows are reached.
		while (true)
		{
			int maxWordLength = 0;

			widthPerLetterInUnits = areaWidth / availableWidthsInUnits[numRows-1];
			// The letter size is the smaller of the width-based size and the height left after
			// padding, split across rows; for example, with 330 width and 1 row, the width limit
			// is 330/11 = 30.
			letterWidth = Mathf.Min(widthPerLetterInUnits, (areaHeight - ((numRows-1) + rowPadding))/numRows);

			wordsInRows = new List<string>[numRows];
			for (int i = 0; i < numRows; i++)
			{
				wordsInRows[i] = new List<string>();
			}

			int[] wordWidthsIncSpaceForNumber = new int[levelWords.Length];
			for (int i = 0; i < levelWords.Length; i++)
			{
				wordWidthsIncSpaceForNumber[i] = levelWords[i].Length + wordNumberPaddingUnits;
				maxWordLength = Mathf.Max(maxWordLength, levelWords[i].Length + wordNumberPaddingUnits);
			}

			int currentRowIndex = 0;
			int rowLength = 0;
			int maxRowLengthInUnits = availableWidthsInUnits[numRows-1];

			for (int i = 0; i < levelWords.Length; i++)
			{
				// Greedy packing: a word moves to the next row when it would overflow, except in
				// the last row, which takes all remaining words. For example, "cat horse dog" (13)
				// exceeds 11, so a second row is tried with a width of 12: "cat horse" reaches 10,
				// then 10+3 > 12 puts "dog" on row two.
				if (rowLength + wordWidthsIncSpaceForNumber[i] > maxRowLengthInUnits && currentRowIndex < numRows - 1)
				{
					currentRowIndex++;
					rowLength = 0;
				}
				wordsInRows[currentRowIndex].Add(levelWords[i]);
				rowLength += wordWidthsIncSpaceForNumber[i] + 1; // add one for the space char
			}

			// add space for numbering
			bool expandGrid = false;
			foreach (List<string> row in wordsInRows)
			{
				string rowString = String.Join(" ", row.ToArray());
				if (rowString.Length + wordNumberRowPadding > availableWidthsInUnits[numRows-1])
				{
					expandGrid = true;
				}
			}
			// At five rows the loop stops even if some rows still overflow.
			if (expandGrid && numRows < 5) 
			{
				numRows++;
			}
			else 
			{
				break;
			}
		}
		
		float wordNumberPadding = wordNumberPaddingUnits == 1? letterWidth*numberWidthInUnits: 0;
		// Greedy packing can leave the last row empty; that row is then left out when the height
		// is divided.
		var visibleRowCount = wordsInRows[wordsInRows.Length-1].Count == 0? wordsInRows.Length-1:wordsInRows.Length;
		float rowSpace = areaHeight*0.9f/visibleRowCount;
		// Rows share 90% of the height, below a 5% top margin, and Y decreases by one rowSpace for
		// each row.
		float currentY = -rowSpace*0.5f-areaHeight*0.05f;
		int tileNumber = 1;
		foreach (List<string> row in wordsInRows) 
		{
			var rowString = String.Join (" ", row.ToArray());
			var rowWidthInPixels = rowString.Length*letterWidth;
			// Centring uses the joined row length in letters; the number padding added to X per
			// word is not part of this width.
			var letterOffsetInPixels = (areaWidth - rowWidthInPixels)*0.5f;
			float currentX = letterOffsetInPixels+letterWidth*0.5f;
			foreach (string word in row) 
			{
				if (wordNumberPaddingUnits == 1)
				{
					GameObject numberObject = Instantiate (wordNumberPrefab, Vector3.zero, Quaternion.identity);
					// The badge sits 0.9 letter widths left of the centre of the word's first
					// tile.
					Vector3 newNumberPosition = new Vector3(currentX-letterWidth*0.9f,currentY,0);
					WordNumberTile numberTile = numberObject.GetComponent<WordNumberTile>();
					numberTile.text.text = ""+ tileNumber;
					tileNumber++;
					numberTile.text.gameObject.SetActive(true);
					numberObject.transform.SetParent(transform, false);
					numberObject.transform.localPosition = newNumberPosition;
					RectTransform numberRectTransform = numberTile.transform as RectTransform;
					numberRectTransform.sizeDelta = new Vector2(letterWidth*numberWidthInUnits,letterWidth*numberWidthInUnits);
					numberTilesList.Add(numberObject);
				}
				// The display text is upper case unless the language value is "el", while the
				// dictionary key stays lowercase; isWord compares the two ignoring case.
				WB2AnswerWordData wordData = new WB2AnswerWordData(isEnglish ? word.ToUpper() : word);
				for (int i = 0; i < word.Length; i++)
				{ 
					Vector3 newTilePosition = new Vector3(currentX,currentY,0);
					GameObject tileObject = Instantiate (answerTilePrefab, Vector3.zero, Quaternion.identity);
					answerTilesList.Add(tileObject);
					WB2AnswerTileController tileController = tileObject.GetComponent<WB2AnswerTileController>();
					RectTransform rectTransform = tileObject.transform as RectTransform;
					rectTransform.SetParent(transform, false);
					rectTransform.localPosition = newTilePosition;
					// Tiles are 2 smaller than the spacing, which leaves a gap between them.
					rectTransform.sizeDelta = new Vector2(letterWidth-2,letterWidth-2);
					string letter = word.Substring(i,1);
					letter = isEnglish ? letter.ToUpper() : letter;
					tileController.letter = letter;
					
					currentX += letterWidth; 

					wordData.AddLetterTransform(rectTransform);
				}
				// Moves past one space, plus the number padding when numbers are shown.
				currentX += letterWidth + wordNumberPadding;
				wordTransforms[word] = wordData;
			}
			currentY -= rowSpace;
		}

		LoadHints ();
		// The first word is highlighted whether or not it is completed.
		HighlightWord (0, true);
	}

	public System.Collections.ArrayList GetTransformsForWord(string word)
	{
		// The key lookup is case-sensitive against lowercase keys, so "CAT" returns null.
		if (wordTransforms.ContainsKey(word))
		{
			var wordData = wordTransforms[word];
			if (wordData.isWord (word))
			{
				return wordData.GetTransforms();
			}
			return null;
		}
		return null;
	}

	public void LoadHints ()
	{
		for (int i = 0; i< words.Count; i++) 
		{
			// That many positions are shown in shuffle order and the rest are hidden; for example,
			// 2 hints on a 4-letter word with order [2,0,3,1] show letters 2 and 0.
			int numUsedhintsForWordLeft = hintsManager.GetNumHintsUsedForWord(level, i);
			wordHints[i] = numUsedhintsForWordLeft;

			string word = words[i];
			for (int j = 0; j<word.Length; j++) 
			{
				WB2AnswerTileController tile = GetTile(i,shuffledWordIndexes[i][j]);
				RectTransform tileTransform = tile.transform as RectTransform;
				AnimateHint(numUsedhintsForWordLeft > 0, tileTransform);
				numUsedhintsForWordLeft--;
			}
		}
	}

	public bool CanShowSolution()
	{
		// A solution can be shown only when the "ShowSolution" property is set, the level has
		// swipes, it is not pack 0 level 0, and the cached wordHints cover every letter.
		var showSolution = Common.GetClientProperty("ShowSolution", false);
		if (!showSolution)
			return false;

		if (words == null || level == null || level.swipes == null || level.swipes.Length == 0 || 
			(level.packId == 0 && level.levelId ==0)) {
			return false;
		}

		int totalNumLetters = 0;
		int totalUsedHints = 0;
		for (int i = 0; i< words.Count; i++) 
		{
			totalNumLetters += words[i].Length;
			int numUsedhintsForWordLeft = hintsManager.GetNumHintsUsedForWord(level, i);
			totalUsedHints += wordHints[i];
		}
		// For example, words of 3 and 4 letters need at least 7 hints in total.
		return totalNumLetters <= totalUsedHints;
	}

	void AnimateHint (bool show, RectTransform tile) {
		WB2AnswerTileController ctrl = tile.gameObject.GetComponent<WB2AnswerTileController>();
		if (ctrl != null) 
		{
			ctrl.ShowLetter (show);
		}
	}

	/// <summary>
	/// Picks the unfinished word with the fewest hints that still has hidden letters; the strict
	/// comparison sends ties to the earlier word, and -1 means none qualifies.
	/// </summary>
	public int NextWordToHint()
	{
		int wordIndex = -1;
		int minNumHints = int.MaxValue;
		for (int i = 0; i < words.Count; i++) 
		{
			if (!boardController.HasCompletedWord(words[i]) && wordHints[i] < words[i].Length && wordHints[i] < minNumHints) 
			{
				wordIndex = i;
				minNumHints = wordHints[i];
			}
		}
		return wordIndex;
	}

	public bool UseHint ()
	{
		bool hintResult = false;

		int nextWordToHint = NextWordToHint();
		if (nextWordToHint != -1)
		{
			// The shuffle entry at index wordHints gives the first letter not yet revealed.
			WB2AnswerTileController tile = GetTile(nextWordToHint,shuffledWordIndexes[nextWordToHint][wordHints[nextWordToHint]]);
			
			if (tile != null) 
			{
				// The count goes up only when the manager grants the hint.
				if (hintResult = hintsManager.UseHint(level,nextWordToHint,words.Count))
				{
					wordHints[nextWordToHint]++;
					RectTransform tileTransform = tile.transform as RectTransform;
					AnimateHint (true, tileTransform);
				}
			}
		}
		return hintResult;
	}
	
	
	WB2AnswerTileController GetTile (int wordIndex, int letterIndex) 
	{
		WB2AnswerTileController tileController = null;
		
		System.Collections.ArrayList transforms = wordTransforms[words[wordIndex]].GetTransforms();
		if (transforms != null && transforms.Count >= letterIndex-1) 
		{
			RectTransform rectTransform = transforms[letterIndex] as RectTransform;
			if (rectTransform != null) 
			{
				WB2AnswerTileController answerTile = rectTransform.gameObject.GetComponent<WB2AnswerTileController>();
				if (answerTile != null) 
				{
					tileController = answerTile;
				}
			}
		}
		return tileController;
	}

	public void Reset ()
	{
		if (answerTilesList == null)
		{
			return;
		}

		// ResetHighlighting runs before the tiles are destroyed because it reaches them through
		// wordTransforms.
		ResetHighlighting();

		PlayerPrefs.SetString("nextword", String.Empty);	

		foreach(GameObject tile in answerTilesList)
		{
			WB2AnswerTileController tileController = tile.gameObject.GetComponent<WB2AnswerTileController> ();
			if (tileController != null)
			{
				tileController.KillTweens();
			}
			Destroy(tile.gameObject);
		}

		foreach (GameObject tile in numberTilesList)
		{
			WB2AnswerTileController tileController = tile.gameObject.GetComponent<WB2AnswerTileController> ();
			if (tileController != null)
			{
				tileController.KillTweens();
			}
			Destroy(tile.gameObject);
		}

		// Nulling answerTilesList makes a repeated Reset return early.
		wordTransforms = null;
		answerTilesList = null;
		numberTilesList = null;
	}
	
	/// <summary>
	/// Reuses the existing tiles: reactivates them, restores the highlight and reapplies the stored
	/// hints; an earlier Init is required.
	/// </summary>
	public void ReInit ()
	{
		foreach(GameObject tile in answerTilesList)
			tile.gameObject.SetActive(true);
		ResetHighlighting ();
		LoadHints ();
	}


	/// <summary>
	/// Walks words in order, unhighlighting completed ones, then highlights the first uncompleted
	/// word and stops; later words keep their state, and nothing is highlighted when all are done.
	/// </summary>
	public void HighlightNext ()
	{
		for (int i = 0; i < words.Count; i++) 
		{
			if (boardController.GetBoard().HasCompletedWord(words[i]))
			{
				HighlightWord (i, false);
			} 
			else 
			{
				HighlightWord (i, true);
				break;
			}
		}
	}
	
	
	void HighlightWord (int index, bool highlight)
	{
		// This is set even when unhighlighting, so DeHighlightAll leaves it at the last index;
		// ResetHighlighting then sets it back to 0.
		currentlyHighlightedWord = index;

		System.Collections.ArrayList transforms = wordTransforms[words[index]].GetTransforms();

		if (transforms != null) 
		{
			foreach (Transform t in transforms) 
			{
				WB2AnswerTileController tileCtrl = t.gameObject.GetComponent<WB2AnswerTileController>();
				tileCtrl.Highlight(highlight);
			}
		}

		if (words != null && words.Count > index)
		{
			var nextWord = words[index];
			// Written on every call, including unhighlights, so the pref ends up holding the last
			// word passed.
			PlayerPrefs.SetString("nextword", nextWord);	
		}

		Debug.Log("+ +++ highlight word " + index + ", hl = " + highlight);

		// Badge order matches words because rows are filled in word order.
		if (numberTilesList != null && numberTilesList.Count > index)
		{
			var numberListItem = numberTilesList[index];
			WordNumberTile wordNumberTile = numberListItem.GetComponent<WordNumberTile>();
			if (wordNumberTile != null)
			{
				if (highlight)
				{
					wordNumberTile.SetState(WordNumberTile.State.Current);
				}
				else 
				{
					if (boardController.GetBoard().HasCompletedWord(words[index]))
					{
						wordNumberTile.SetState(WordNumberTile.State.Completed);
					}
					else
					{	
						wordNumberTile.SetState(WordNumberTile.State.Waiting);
					}
				}
			}
		}
	}

	public void DeHighlightAll()
	{
		for (int i = 0; i < words.Count; i++) 
		{
			HighlightWord(i, false);
		}
	}

	public void ResetHighlighting()
	{
		DeHighlightAll();
		currentlyHighlightedWord = 0;
		HighlightNext();
	}


	
	/// <summary>
	/// Bobs the tile at position swipedLetterCount-1 of the highlighted word; for example, 3 bobs
	/// the third tile and 0 bobs none.
	/// </summary>
	public void BobTile (int swipedLetterCount)
	{
		System.Collections.ArrayList transforms = wordTransforms[words[currentlyHighlightedWord]].GetTransforms();
		if (transforms != null && transforms.Count >= swipedLetterCount) 
		{
			int i = 0;
			foreach(Transform t in transforms)
			{	
				WB2AnswerTileController ctrl = t.gameObject.GetComponent<WB2AnswerTileController>();
				if (i == swipedLetterCount-1)
					ctrl.Bob();
				i++;
			}
		}
	}

	/// <summary>
	/// Shows every letter of the word through ShowLetter without changing wordHints.
	/// </summary>
	public void DisplayDiscoveredWord (int wordIndex)
	{
		if (words.Count < wordIndex || wordCompleted.Length < wordIndex) 
		{
			Debug.LogError("Tried to display discovered word with out of bound index");
			return;
		}
		
		System.Collections.ArrayList transforms = wordTransforms[words[wordIndex]].GetTransforms();
		if (transforms != null) 
		{
			foreach(Transform t in transforms)
			{	
				this.AnimateHint(true, (RectTransform)t);
			}
		}

	}
}
