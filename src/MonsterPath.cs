/*
 * Holds a list of cells and a matching list of Maze.DIR values, with accessors for the first, last
 * and second-to-last cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterPath
{
	public List<Cell> cells = new List<Cell>();
	public List<Maze.DIR> directions = new List<Maze.DIR>();

	public MonsterPath(List<Cell> _cells, List<Maze.DIR> _directions)
	{
		cells = _cells;
		directions = _directions;
	}

	public Cell LastCell
	{
		get { return cells[cells.Count - 1]; }
	}
	/// <summary>
	/// Needs at least two cells in the list.
	/// </summary>
	public Cell LastBeforeCell
	{
		get { return cells[cells.Count - 2]; }
	}
	public Cell FirstCell
	{
		get { return cells[0]; }
	}
}
