/// <summary>
/// Mutable integer grid coordinate; the second constructor copies another point's x and y.
/// </summary>
public class Point
{
	
    public int x, y;
	
	public Point( int x, int y )
	{
		this.x = x;
		this.y = y;
	}
	
	public Point( Point p ){
		this.x = p.x;
		this.y = p.y;
	}
}
