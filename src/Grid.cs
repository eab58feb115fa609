using UnityEngine;

// This grid is simply a multi directional array that assigns the neighbours for each element in the initialization process
public class Grid{
	
	// The one empty tile there is only one element for this symbol because we
	// dont do searches on empty tiles
	public static readonly char EmptyTile = '_';

	/// <summary>
	/// One cell; neighbours holds 8 slots, null at the border.
	/// </summary>
	public class GridElement{
		public char value;
		public Point point;
		public GridElement[] neighbours;
		
		public GridElement()
		{
			// Does not contain a value
			this.neighbours = new GridElement[8]; 
			value = EmptyTile;
		}
	}

	public int width, height;
	public GridElement[,] grid;

	// Keeps track of the tiles that are already used for the sequence for the DFS search	
	protected GridElement[] usedTiles;

	public Grid(int width, int height)
	{
		this.width = width;
		this.height = height;
		
		grid = new GridElement[width, height];

		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				grid[j, i] = new GridElement();
				grid[j, i].point = new Point(j, i);
			}
		}


		/// Assigns all the neightbours to the fields depending on their position
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				// all nulls if the element is initialized with empty fields
				
				// Directions are clockwise starting at the top left counterclockwise
				grid[j, i].neighbours[0] = j > 0 && i > 0 ? grid[j - 1, i - 1] : null;
				grid[j, i].neighbours[1] = i > 0 ? grid[j, i - 1] : null;
				grid[j, i].neighbours[2] = j < width - 1 && i > 0 ? grid[j + 1, i - 1] : null;
				grid[j, i].neighbours[3] = j < width - 1 ? grid[j + 1, i] : null;
				grid[j, i].neighbours[4] = j < width - 1 && i < height - 1 ? grid[j + 1, i + 1] : null;
				grid[j, i].neighbours[5] = i < height - 1 ? grid[j, i + 1] : null;
				grid[j, i].neighbours[6] = j > 0 && i < height - 1 ? grid[j - 1, i + 1] : null;
				grid[j, i].neighbours[7] = j > 0 ? grid[j - 1, i] : null;
			}
		}
		
	}
	
	public char this[int x, int y]
	{
		get { return grid[x, y].value; }
		set { grid[x, y].value = value; }
    }

    /// <summary>
    /// Expects a string of at least width*height characters laid out by GetIndexForCoordinate.
    /// </summary>
    public void FillBoard(string board)
	{
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				grid[x,y].value = board.Substring( GetIndexForCoordinate( x, y ), 1 ).ToCharArray()[ 0 ];
			}
		}
	}
	
	public void Reset()
	{
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				grid[j, i].value = EmptyTile;
			}
		}
	}
	
	// This method performs a DFS for a sequence of characters within the grid
	public bool ContainsSequence( string sequence )
	{
		// Throws for an empty sequence.
		char seq = sequence.ToCharArray()[ 0 ];
		
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				// Fresh per start cell; slot 0 marks the start so the path cannot loop back to it.
				usedTiles = new GridElement[sequence.Length];
				usedTiles[0] = grid[x, y];
				if (grid[x, y].value == seq && ContainsSequenceReq(grid[x, y], sequence.Substring(1), 1))
				{
					return true;
				}
			}
		}	
		return false;
	}
	
	// This is the function performing the actual DFS, keeping record of the used fields
	private bool ContainsSequenceReq(GridElement elem, string sequence, int depth)
	{
		if (sequence.Length == 0) {
			return true;
		}
		
		char seq = sequence.ToCharArray()[ 0 ];
		foreach (GridElement neighbour in elem.neighbours) {
			
			if (neighbour != null && 
				neighbour.value == seq && 
				!ArrayContainsElement(neighbour, usedTiles, depth)) {
				
				usedTiles[depth] = neighbour;
				if (ContainsSequenceReq(neighbour, sequence.Substring(1), depth + 1)) {
					return true;
				}
			}
		}
		// Clears this depth on backtrack so a later branch can reuse the tile.
		usedTiles[depth] = null;
		return false;
	}
	
	// This function removed the very inconvenient workload in java. There are so many
	// libraries for this kind of task in java it is just ridiculous!
	protected bool ArrayContainsElement(GridElement element, GridElement[] array, int depth)
	{
		// Checks slots 0 through depth of the current path.
		if (array.Length > depth)
		{
			for (int i = 0; i < depth + 1; i++)
			{
				if (element == array[i])
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public int GetIndexForCoordinate(int x, int y)
	{
		// start top left, only y is inverted as x
		y = height-1-y;
		// Rows are stored top row first; the row stride is height, so this assumes a square grid.
		// E.g. height 4, (1,3) gives index 1.
		return height * y + x;
	}
	
	public void PrintBoard()
	{
		string line = string.Empty;

		// Prints the top row first to match the string layout.
		for (int i = height - 1; i >= 0; i--)
		{
			for (int j = 0; j < width; j++)
			{
				line = string.Concat(line, grid[j, i].value);
				line = string.Concat(line, " ");
			}
			line += System.Environment.NewLine;
		}

		Debug.LogError(line);
	}
}
