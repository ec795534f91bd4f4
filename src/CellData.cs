/// <summary>
/// Plain data for one board cell. The wall array is stored as given, not copied.
/// </summary>
public class CellData
{
	public int index;
	public Point cooldinate;
	public Cell.WALL[] wallStates;
	public Cell.TYPE type;

	public CellData(int _index, Point _cooldinate, Cell.WALL[] _wallStates, Cell.TYPE _type)
	{
		this.index = _index;
		this.cooldinate = _cooldinate;
		this.type = _type;
		this.wallStates = _wallStates;
	}
}
