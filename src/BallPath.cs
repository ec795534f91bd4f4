/*
 * Holds one ball route as parallel lists of cells and the directions between them, plus a pass
 * state and a line renderer that can be shown, hidden or passed to Alpha.GOPool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallPath
{
	public enum STATE
	{
		DID_PASS = 0,
		PASSING,
		RETURN,
		WILL_PASS,
	}
	public List<Cell> cells;
	public List<Maze.DIR> directions;
	public CurveLineRenderer solidLine;

	public BallPath(List<Cell> _cells, List<Maze.DIR> _directions)
	{
		this.cells = _cells;
		this.directions = _directions;
	}

	public BallPath.STATE State { get; set; }

	public Cell LastCell
	{
		get
		{
			return cells[cells.Count - 1];
		}
	}

	public Cell LastBeforeCell
	{
		get
		{
			// Needs at least two cells; with fewer the index is out of range.
			return cells[cells.Count - 2];
		}
	}

	public Cell FirstCell
	{
		get
		{
			return cells[0];
		}
	}

	public void SetActiveSolidLine(bool active)
	{
		this.solidLine.gameObject.SetActive(active);
	}

	public void AbandonSolidLine()
	{
		this.solidLine.gameObject.SetActive(false);
		Alpha.GOPool.Abandon(this.solidLine.gameObject);
	}
}
