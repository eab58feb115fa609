/// <summary>
/// A labelled tile with an optional grid position; it compares itself with another placed brick by
/// Chebyshev distance, so diagonal steps count as neighbours.
/// </summary>
public class Brick
{
    public string label;
    public Point pos;

    /// <summary>
    /// Copies the position into a new Point, so moving the copy leaves the source brick's position
    /// alone; b.pos must be set.
    /// </summary>
    public Brick( Brick b )
	{
		this.label = b.label;
        this.pos = new Point( b.pos );
	}
	
	public Brick( string label, Point pos )
	{
		this.label = label;
		this.pos = pos;
	}
	
	public Brick( string label )
	{
		this.label = label;
	}
	
	public string toString(){
		if( pos == null ) return string.Format( "[{0}]", label );
		return string.Format( "[{0}:{1} {2}]", pos.x, pos.y, label );
	}
	
	/// <summary>
	/// For (2,3) and (3,4), max(1,1)=1 gives true; two bricks on the same cell give 0 and throw.
	/// </summary>
	public bool reachableFrom( Brick that )
	{
		// chebishev distance as manhattan would not allow diagonals
		int dist = System.Math.Max( System.Math.Abs( pos.x-that.pos.x ), System.Math.Abs( pos.y - that.pos.y ) );
		
		// neighbouring
		if( dist == 1 ) return true;
		
		// number of neighbours is either 0 or 1 
		if( dist > 1 ) return false;
		
		throw new System.ArgumentException( "Odd manhattan distance between " + this + " and " + that + " of " + dist );
	}

	public static Brick UNKNOWN = new Brick("?");
	
}
