/*
 * Scene component for one maze cell: Init stores its index, grid coordinate, type and four wall
 * states, then toggles the wall sprites. Movement code asks WillStuck whether a side is walled and
 * GetNextPoint for the neighbouring coordinate, where UP is +y and RIGHT is +x.
 */
using System;
using UnityEngine;

public class Cell : MonoBehaviour
{
	public const int MAX_WALL_COUNT = 4;

	public enum TYPE
	{
		BEGIN = 0,
		END,
		NONE,
		MAX_COUNT,
	}

	public enum WALL
	{
		OFF = 0,
		ON,
		NOT_SET
	}

	public int Index { get; private set; }
	public Point Coordinate { get; private set; }
	public Cell.TYPE Type { get; protected set; }
	public Cell.WALL[] WallStates
	{
		get
		{
			return this.wallStates;
		}
		private set
		{
			this.wallStates = value;
		}
	}
	public int WallCount
	{
		get
		{
			// Counts only ON; NOT_SET and OFF sides both count as open here.
			int count = 0;
			for (int i = 0; i < this.wallStates.Length; ++i)
			{
				if (this.wallStates[i] == Cell.WALL.ON)
					++count;
			}
			return count;
		}
	}
	public bool DidUse { get; set; }

	public tk2dBaseSprite[] walls;

	private Cell.TYPE type = Cell.TYPE.NONE;
	private Cell.WALL[] wallStates = new Cell.WALL[MAX_WALL_COUNT];

	public void Init(int _index, Point _coordinate, Cell.WALL[] _wallState, Cell.TYPE _type)
	{
		this.Index = _index;
		this.Coordinate = _coordinate;
		this.Type = _type;

		this.UpdateWalls(_wallState);
		this.UpdateWallImage(_wallState, _type);
	}

	public Point GetNextPoint(Maze.DIR dir)
	{
		Point p = new Point(0, 0);
		switch (dir)
		{
			case Maze.DIR.UP:
				p = new Point(0, 1);
				break;
			case Maze.DIR.RIGHT:
				p = new Point(1, 0);
				break;
			case Maze.DIR.DOWN:
				p = new Point(0, -1);
				break;
			case Maze.DIR.LEFT:
				p = new Point(-1, 0);
				break;
		}

		return new Point(this.Coordinate.x + p.x, this.Coordinate.y + p.y);
	}

	public bool WillStuck(Maze.DIR dir)
	{
		// The direction's numeric value indexes wallStates, so Maze.DIR order must match the wall
		// order passed to Init.
		return (this.WallStates[(int)dir] == Cell.WALL.ON);
	}

	protected void UpdateWallImage(Cell.WALL[] _wallState, Cell.TYPE _type)
	{
		for (int i = 0; i < this.walls.Length; ++i)
		{
			// Only sprites 0 and 1 can ever be shown; any further sprite stays hidden whatever its
			// state.
			walls[i].gameObject.SetActive(i < 2 && _wallState[i] == Cell.WALL.ON);
		}
	}

	protected void UpdateWalls(Cell.WALL[] _wallState)
	{
		// An array not exactly four long is ignored, leaving the earlier states, which are OFF on
		// a fresh cell.
		if (_wallState.Length != MAX_WALL_COUNT)
		{
			return;
		}

		for (int i = 0; i < MAX_WALL_COUNT; ++i)
		{
			this.wallStates[i] = _wallState[i];
		}
	}

	private string ConvertWallStateToString(Cell.WALL[] wallState)
	{
		string str = string.Empty;

		for (int i = 0; i < wallState.Length; ++i)
		{
			str += ((int)wallState[i]).ToString();
		}

		return str;
	}
}
