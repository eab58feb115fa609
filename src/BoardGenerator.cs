using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Static generator that places words as chains of touching tiles; every generate call reseeds the
/// shared random.
/// </summary>
public class BoardGenerator{

	public static System.Random random = new System.Random();

	public static Board generate( int width, int height, int customSeed, int extraSeed, bool preventSameDirection, params string[] words )
	{

		// If the seed has not been assigned a custom value we seed it from the words
		int seed = customSeed;
		if (seed == 0)
		{
			// With no custom seed the same word list always yields the same seed, so the same
			// board, within one runtime.
			seed = string.Join("", words).GetHashCode();
		}
		seed += extraSeed;

		// Reseeding here makes the board reproducible from the seed plus extraSeed.
		random = new System.Random(seed);
		int size = height;
		Board result;
		int tries = 10000;
		do
		{
			result = new Board( width, height );
			
			// Make sure the words fit in the field
			int requiredFields = 0;
			foreach( string word in words ) requiredFields += word.Length;
			// The fit check uses height squared, not width times height, so non-square boards are
			// measured by height only.
			if( requiredFields > size*size ){
				return null;
			}
			
			// START at the last word as it is the hardest to place
			for (int i = words.Length - 1; i >= 0; i--)
			{
				string word = words[i];
	
				// try to deploy the word
				result = deploy( word, result, preventSameDirection );
				
				if( result == null ){
					break;
				}
			}
			
		} while( tries-->0 && result == null );
		
		// might fail with some chance, but enough dice assuming
		// that the size contraint can be fulfilled
		if( result != null ){
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// Square board variant; returns the board's kernal string, or null when the letters exceed
	/// size*size or all tries fail.
	/// </summary>
	public static string generate( int size, params string[] words )
	{
		Board result;
		int tries = 10000;
		do
		{
			result = new Board( size );
			
			// Make sure the words fit in the field
			int requiredFields = 0;
			foreach( string word in words ) requiredFields += word.Length;
			if( requiredFields > size*size ){
				return null;
			}
			
			// START at the last word as it is the hardest to place
			for (int i = words.Length - 1; i >= 0; i--)
			{
				string word = words[i];
				
				// try to deploy the word
				result = deploy( word, result );
				
				if( result == null ){
					break;
				}
			}
			
		} while( tries-->0 && result == null );
		
		// might fail with some chance, but enough dice assuming
		// that the size contraint can be fulfilled
		if( result != null ){
			return result.getKernal();
		}
		return null;
	}
	
	/// <summary>
	/// Places one word on a copy of the board and returns that copy, or null after 25 failed
	/// attempts or too few free fields.
	/// </summary>
	private static Board deploy( string word, Board board, bool preventSameDirection = false)
	{
		// The number of tries to prevent same direction for deploying each word
		int numTries = 25;

		List<Brick> swipe = new List<Brick>();

		// cannot place a word into a board with insufficient fields
		if( word.Length > board.getFreeSize() ){
			return null;
		}
		
		Board candidate;
		do
		{
			candidate = new Board( board );
			// The swipe list is shared with the source board, not copied, so a successful add is
			// seen by every board built from it.
			candidate.swipes = board.swipes == null ? new List<string>() : board.swipes;

			bool deployFailed = false;
			
			// start with no neighbours
			Point lastPos = null;
			for( int i=0; i<word.Length; i++ ){
				
				// create brick
				char c = word[i];
				
				// pos for the brick
				Point point = candidate.getRandomNewFreePos( lastPos, preventSameDirection );
				
				if( point == null ){
					
					deployFailed = true;
					break;
				}
				
				// Each brick holds one letter as a string.
				Brick brick = new Brick( "" + c, point );
				candidate.addBrick( brick );
				
				// deploy again if the brick is somehow unswipable (no available neighbour fields everywhere )
				swipe.Add( brick );

                // Consecutive bricks must be Chebyshev neighbours; a failure restarts the whole
                // word on a fresh copy.
                if (!isDeploymentSwipable(swipe))
                {

	                deployFailed = true;	
					
	                break;
	            }
	            else
	            {
		            lastPos = point;
	            }
			}

			if (!deployFailed)
			{
				candidate.swipes.Add(GetSwipeString(swipe));
				return candidate;
			}
			
			// Cleared so the next attempt's chain is checked from its first brick.
			swipe.Clear();

			numTries--;
		} while( numTries > 0 );
		
		return null;
	}

	/// <summary>
	/// Builds "x,y-x,y-..." in swipe order, e.g. bricks at (0,0),(1,1) give "0,0-1,1".
	/// </summary>
	static string GetSwipeString(List<Brick> swipe)
	{
		string ret = GetBrickPositionString(swipe[0]);

		for (int i = 1; i < swipe.Count; i++)
		{
			ret += "-" + GetBrickPositionString(swipe[i]);
		}

		return ret;
	}

	static string GetBrickPositionString(Brick brick)
	{
		return "" + brick.pos.x + "," + brick.pos.y;
	}

	/// <summary>
	/// True when every step is to one of the 8 surrounding cells; a repeated cell (distance 0)
	/// fails.
	/// </summary>
	static bool isDeploymentSwipable(List<Brick> swipe)
	{
		for (int i = 1; i < swipe.Count; i++)
		{
			Brick first = swipe[i - 1];
			Brick second = swipe[i];

			int x1 = first.pos.x;
			int x2 = second.pos.x;
			int y1 = first.pos.y;
			int y2 = second.pos.y;

			int xDist = x1 - x2;
			int yDist = y1 - y2;

			int mDist = Math.Max(Math.Abs(xDist), Math.Abs(yDist));

			// If the tiles are farther away than 1 unit or if they are just on top off each other then this swipe is not possible
			if (mDist > 1 || mDist == 0)
				return false;
		}

		return true;
	}
}
