/// <summary>
/// Holds a tile's letter and x, y position. Every setter, the constructor included, sets isDirty,
/// and nothing in this class clears it.
/// </summary>
public class WB2TileData
{
	public string letter;
	public int x;
	public int y;
	public bool isDirty;
    public bool isRemovedFromBoard;
	
	public WB2TileData(string letter, int x, int y)
	{
		SetLetter(letter);
		SetCoordinate(x, y);
	}
	
	public void SetLetter(string letter) {
		this.letter = letter;
		this.isDirty = true;
	}
	
	public void SetCoordinate(int x, int y) {
		this.x = x;
		this.y = y;
		this.isDirty = true;
	}
}
