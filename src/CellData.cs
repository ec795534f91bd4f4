/// <summary>
/// Plain record of one cell's index, coordinate, wall states and type, in Cell.Init's argument
/// order.
/// </summary>
public class CellData
{
	public int index;
	public Point coordinate;
	public Cell.WALL[] wallStates;
	public Cell.TYPE type;

	public CellData(int _index, Point _coordinate, Cell.WALL[] _wallStates, Cell.TYPE _type)
	{
		this.index = _index;
		this.coordinate = _coordinate;
		this.type = _type;
		this.wallStates = _wallStates;
	}
}
