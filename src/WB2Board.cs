/*
 * Models the square letter board: it builds tiles from level.board, checks swiped tiles against
 * level.words, removes matched tiles and lets the rest fall, and tracks completed words and
 * whether the board is empty. Tiles live in a flat array indexed through GetIndexForCoordinate,
 * where y=0 is the bottom row. boardGrid mirrors the current letters for HasPossibleSolution.
 * InitWithBoard must run first.
 */
using UnityEngine;
using System;
using Fenlera;
using System.Collections.Generic;

public class WB2Board
{
	/// <summary>
	/// Next and NotNext apply only to two-word levels and say whether the first found word is
	/// level.words[0]; other accepted guesses give Unknown, and unlisted or repeated words give
	/// Wrong.
	/// </summary>
	public enum GuessResult {
		Wrong,
		Next,
		NotNext,
		Unknown
	}
	
	WB2TileData[] tiles;
	
	public int boardWidth;
	public int boardHeight;
	/// <summary>
	/// One less than boardWidth when any "_" cell is present.
	/// </summary>
	public int visibleBoardWidth;
	
	Dictionary<string,bool> completedWords;
	
	Level level;
	
	bool completed;
	
	private Grid boardGrid;
	
	public void InitWithBoard (Level level) 
	{
		completed = false;
		completedWords = new Dictionary<string, bool>();
		
		this.level = level;
		
		// The side is the square root of the board length, truncated; 16 letters give 4×4.
		this.visibleBoardWidth = this.boardWidth = this.boardHeight = (int)Mathf.Sqrt(level.board.Length);

		if (this.boardGrid != null && this.boardGrid.width == this.boardWidth)
		{
			this.boardGrid.Reset();
		} 
		else 
		{
			this.boardGrid = new Grid(this.boardWidth, this.boardWidth);
		}

		
		tiles = new WB2TileData[level.board.Length];
		bool foundAnEmpty = false;
	
		for (int y = 0; y < boardHeight; y++)
		{
			for (int x = 0; x < boardWidth; x++)
			{
				int index = GetIndexForCoordinate(x, y, boardWidth);
				
				string letter = level.board.Substring (index, 1).ToLower ();
				boardGrid[ x, y] = letter.ToCharArray()[0];

				
				
				// "_" marks an empty cell, which stays null in tiles.
				if (letter != "_") {
					tiles[index] = new WB2TileData(letter, x, y);
				} else {
					foundAnEmpty = true;
				}
			}
		}
		
		if (foundAnEmpty)
		{
			this.visibleBoardWidth = this.boardWidth - 1;
		}
	}
	
	public bool IsBoardCompleted ()
	{
		return this.completed;
	}
	
	public int NumSwipedWords ()
	{
		return completedWords.Count;
	}
	
	public bool HasPossibleSolution()
	{
		foreach  (string word in level.words)
		{
			if (completedWords.ContainsKey (word.ToLower ())) {
				continue;
			}
			if (boardGrid.ContainsSequence(word.ToLower()))
			{
				return true;
			}
		}
		

		return false;
	}
	
	public GuessResult GuessWord (WB2TileData[] tileDataArray, Action<string> OnDiscoveredNewWord)
	{
		string swipedWord = GetWordInTileDataArray(tileDataArray);
		// Matching ignores case, and a word already completed counts as Wrong.
		if (HasWord(swipedWord) && !HasCompletedWord(swipedWord))
		{
			var discoveredNewWord = DiscoveredWordsController.Instance.TryDiscoverWord (swipedWord, level.words, level.packId, level.levelId);
			if (discoveredNewWord)
				OnDiscoveredNewWord (swipedWord);

			GuessResult result = GuessResult.Unknown;
			// Stored lowercase so that HasCompletedWord ignores case.
			completedWords[swipedWord.ToLower()] = true;

			if (level.words.Length == 2)
			{
				if (completedWords.Keys.Count == 1 && level.words[0] == swipedWord) 
				{
					result = GuessResult.Next;	
				} 
				else if (completedWords.Keys.Count == 1 && level.words[0] != swipedWord) 
				{
					result = GuessResult.NotNext;	
				}
			}
			RemoveTiles (tileDataArray);

			return result;
		}
		
		return GuessResult.Wrong; 
	}
	
	public bool HasCompletedWord(string word) {
		return completedWords.ContainsKey(word.ToLower());
	}
	
	public int[] GetPositionsForSolution ()
	{
		var usedPositions = new Dictionary<int, int> ();
		// One position per letter; positions are indexes into the board string.
		var positions = new int[level.words[0].Length];
		string word = level.words[0];
		string board = level.board;
		for (int i = 0; i < word.Length; i++) 
		{
			// Each letter takes its first occurrence in the board string, stepping past used
			// positions; for a board of "abca" and the word "aa", this gives 0 and then 3.
			var position = board.IndexOf(word.Substring(i,1));
			for (int j = 0; j < 3; j++)
			{
				if (usedPositions.ContainsKey(position))
				{
					position = board.IndexOf(word.Substring(i,1),position+1);
				}
				else 
				{
					usedPositions[position] = 1;
					break;
				}
			}
			positions[i] = position;
		}
		return positions;
	}
	
	void RemoveTiles (WB2TileData[] tileDataArray)
	{
		for (int i = 0; i < tileDataArray.Length; ++i)
		{
			WB2TileData tileData = tileDataArray[i];
			tileData.isRemovedFromBoard = true;
			// The cells are cleared first, so UpdateBoard can drop tiles into them.
			tiles[GetIndexForCoordinate(tileData.x, tileData.y, boardWidth)] = null;
		}
		UpdateBoard();
	}
	
	void UpdateBoard () 
	{
		this.boardGrid.Reset();

		int tilesLeft = 0;
		// Each column is scanned bottom to top, so lower tiles settle before the tiles above them
		// fall.
		for (int x = 0; x < boardWidth; ++x)
		{
			for (int y = 0; y < boardHeight; ++y)
			{
				WB2TileData tileData = tiles[GetIndexForCoordinate(x, y, boardWidth)];
				if (tileData != null) 
				{
					tilesLeft++;
					
					CheckDrop(tileData);
					boardGrid[tileData.x, tileData.y] = tileData.letter.ToLower().ToCharArray()[0];
				} 
			}
		}
		// The board counts as completed once no tiles remain.
		completed = tilesLeft == 0;
	}
	
	void CheckDrop (WB2TileData tileData) 
	{
		if (TileCanDrop(tileData))
		{
			// We remove the tiledata from it's current position
			tiles[GetIndexForCoordinate(tileData.x, tileData.y, boardWidth)] = null;
			
			// Now we move it one spot down
			tileData.SetCoordinate(tileData.x, tileData.y - 1);
			tiles[GetIndexForCoordinate(tileData.x, tileData.y, boardWidth)] = tileData;
			
			// Recursive to ensure the tileData will fall until it hits something
			CheckDrop(tileData);
		}
	}
	
	bool TileCanDrop (WB2TileData tileData)
	{
		int newY = tileData.y - 1;
		// A tile falls until row 0 or an occupied cell.
		return newY >= 0 && tiles[GetIndexForCoordinate(tileData.x, newY, boardWidth)] == null;
	}
	
	bool HasWord (string word) {
		for (int i = 0; i < level.words.Length; i++)
		{
			if (level.words[i].Equals(word, System.StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}
	
	string GetWordInTileDataArray (WB2TileData[] tileDataArray)
	{
		string word = string.Empty;
		for (int i = 0; i < tileDataArray.Length; i++)
		{
			word += tileDataArray[i].letter;
		}
		return word;
	}
	
	public bool IsNeighbours(WB2TileData tileData1, WB2TileData tileData2) {
		int xDiff = Mathf.Abs(tileData1.x - tileData2.x);
		int yDiff = Mathf.Abs(tileData1.y - tileData2.y);
		// True for the eight surrounding cells, including diagonals, but not for the same cell.
		return xDiff < 2 && yDiff < 2 && xDiff + yDiff != 0;
	}
	
	public WB2TileData[] GetTiles()
	{
		return tiles;
	}
	
	public int GetIndexForCoordinate (int x, int y, int width)
	{
		// Flips y so that y=0 is the last row of the board string; on a 4×4 board, (1,0) maps to
		// 4×3+1 = 13.
		y = boardHeight - 1 - y;
		return width * y + x;
	}
}
