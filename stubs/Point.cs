// Stand-in for the maker's Point: a pair of int coordinates.
public struct Point
{
	public int x;
	public int y;

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
