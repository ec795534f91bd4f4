/*
 * Builds and analyses grid mazes held as row-major arrays of MazeGenerator.Cell, index = x + y *
 * width, with 1 for a closed wall and 0 for an open one. Both GetMaze overloads carve passages
 * from a seeded MSRandom by a walk that backtracks only to cells where it turned; one also jumps
 * between held cells to spread branches. GetMazeInfos clears the visited flags, follows open
 * passages from a random start, collects every route to a dead end and reports the longest.
 * ConvertStringToCells rebuilds wall arrays from two-digit numbers.
 */
using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;

public class MazeGenerator 
{
	#region Public
	/// <summary>
	/// Carves in place on fresh all-walled cells; the loop stops once every cell is on the path or
	/// the backtrack stack runs empty.
	/// </summary>
	public MazeGenerator.Cell[] GetMaze(int seed, Point size, int averageBranchGap)
	{
		MazeGenerator.Cell[] grid = new MazeGenerator.Cell[size.x * size.y];
		List<MazeGenerator.Cell> path = new List<MazeGenerator.Cell>();
		List<int> stackForBackTracking = new List<int>();
		List<int> holdIndexes = new List<int>();
		MSRandom rand = new MSRandom(seed);

		#region Create Grid 배열
		List<MazeGenerator.Cell> temp = new List<MazeGenerator.Cell>();
		for (int y = 0; y < size.y; ++y)
		{
			for (int x = 0; x < size.x; ++x)
			{
				MazeGenerator.Cell cell = new MazeGenerator.Cell(x + (y * size.x));
				temp.Add(cell);
			}
		}
		grid = temp.ToArray();
		#endregion

		// Half the cell count, truncated: a 5x5 grid starts at index 12, a 4x4 grid at index 8.
		int currentGridIndex = (int)((size.x * size.y) * 0.5f); //시작점, 반가운 위치로 바꿀 수 있음
		int prevDirection = 0;
		int branchCount = 0;

		grid[currentGridIndex].didUse = true;
		path.Add(grid[currentGridIndex]);
		#region WHILE
		while (path.Count < grid.Length)
		{
			List<int> availableDirections = this.GetAvailableDirections(currentGridIndex, path, grid, size);

			if (availableDirections.Count <= 0)
			{
				// Dead end: the cell leaves both lists and the walk resumes at the most recent
				// turn cell; with none left, carving ends.
				stackForBackTracking.Remove(currentGridIndex);
				holdIndexes.Remove(currentGridIndex);
				if (stackForBackTracking.Count <= 0)
					break;
				else
					currentGridIndex = stackForBackTracking[stackForBackTracking.Count - 1];
				continue;
			}

			// After more carve steps than the gap plus a random draw bounded by twice the gap, the
			// walk jumps to a random held cell, which is added to the list again; with none held,
			// the current cell becomes the first. With gap 3 and draw 2 the threshold is 5, so the
			// jump comes after six carves.
			if (branchCount > (averageBranchGap + rand.Next(averageBranchGap * 2)))
			{
				if (holdIndexes.Count > 0)
				{
					int holdIndex = rand.Next(holdIndexes.Count);
					currentGridIndex = holdIndexes[holdIndex];
				}
				holdIndexes.Add(currentGridIndex);
				branchCount = 0;
				continue;
			}

			int direction = availableDirections[rand.Next(availableDirections.Count)];
			if (path.Count <= 0)
			{
				prevDirection = direction;
			}

			int nextGridIndex = this.GetNextGridIndexWithDirection(size, currentGridIndex, direction);
			// Opens the shared side from both cells so the passage reads the same from either one.
			grid[currentGridIndex].wall[direction] = 0;
			grid[nextGridIndex].wall[Maze.GetOppositeDir(direction)] = 0;
			grid[nextGridIndex].didUse = true;
			path.Add(grid[nextGridIndex]);
			// The cell just left is flagged as a turn when the direction changed, and only such
			// cells are pushed, so backtracking resumes only at turns; the start counts as one
			// unless the first move has value 0.
			path[path.Count - 2].didTurn = ((prevDirection != direction));
			if (prevDirection != direction)
				stackForBackTracking.Add(path[path.Count - 2].index);

			currentGridIndex = nextGridIndex;
			prevDirection = direction;

			branchCount++;
		}
		#endregion
		return grid;
	}

	/// <summary>
	/// Same carving walk without branch jumps, starting from a random cell drawn with bound cell
	/// count minus one.
	/// </summary>
	public MazeGenerator.Cell[] GetMaze(int seed, Point size)
	{
		MazeGenerator.Cell[] grid = new MazeGenerator.Cell[size.x * size.y];
		List<MazeGenerator.Cell> path = new List<MazeGenerator.Cell>();
		List<int> stackForBackTracking = new List<int>();
		MSRandom rand = new MSRandom(seed);

		#region Create Grid 배열
		List<MazeGenerator.Cell> temp = new List<MazeGenerator.Cell>();
		for (int y = 0; y < size.y; ++y)
		{
			for (int x = 0; x < size.x; ++x)
			{
				MazeGenerator.Cell cell = new MazeGenerator.Cell(x + (y * size.x));
				temp.Add(cell);
			}
		}
		grid = temp.ToArray();
		#endregion

		int currentGridIndex = rand.Next((size.x * size.y) - 1); //시작점, 반가운 위치로 바꿀 수 있음
		int prevDirection = 0;

		grid[currentGridIndex].didUse = true;
		path.Add(grid[currentGridIndex]);
		#region WHILE
		while (path.Count < grid.Length)
		{
			List<int> availableDirections = this.GetAvailableDirections(currentGridIndex, path, grid, size);

			if (availableDirections.Count <= 0)
			{
				stackForBackTracking.Remove(currentGridIndex);
				if (stackForBackTracking.Count <= 0)
					break;
				currentGridIndex = stackForBackTracking[stackForBackTracking.Count - 1];
				continue;
			}

			int direction = availableDirections[rand.Next(availableDirections.Count)];
			if (path.Count <= 0)
			{
				prevDirection = direction;
			}

			int nextGridIndex = this.GetNextGridIndexWithDirection(size, currentGridIndex, direction);
			grid[currentGridIndex].wall[direction] = 0;
			grid[nextGridIndex].wall[Maze.GetOppositeDir(direction)] = 0;
			grid[nextGridIndex].didUse = true;
			path.Add(grid[nextGridIndex]);
			path[path.Count - 2].didTurn = ((prevDirection != direction));
			if (prevDirection != direction)
				stackForBackTracking.Add(path[path.Count - 2].index);

			currentGridIndex = nextGridIndex;
			prevDirection = direction;
		}
		#endregion
		return grid;
	}

	/// <summary>
	/// Row-major neighbour with no bounds check; callers pass only directions from
	/// GetAvailableDirections. On a 4-wide grid, UP from 5 is 9.
	/// </summary>
	private int GetNextGridIndexWithDirection(Point size, int index, int direction)
	{
		switch (direction)
		{
		case (int)Maze.DIR.UP:
			return index + size.x;
		case (int)Maze.DIR.RIGHT:
			return index + 1;
		case (int)Maze.DIR.DOWN:
			return index - size.x;
		case (int)Maze.DIR.LEFT:
			return index - 1;
		default:
			Debugger.Assert(false, "Maze.GetNextGridIndexWithDirection : Wrong direction.");
			return -1;
		}
	}

	/// <summary>
	/// Lists unvisited in-bounds neighbours in UP, RIGHT, DOWN, LEFT order, ignoring walls. On a
	/// 4-wide grid, index 7 has 7 % 4 = 3 so no RIGHT, and index 4 has 0 so no LEFT.
	/// </summary>
	private List<int> GetAvailableDirections(int index, List<MazeGenerator.Cell> path, MazeGenerator.Cell[] grid, Point size)
	{
		List<int> directions = new List<int>();
		if ((index + size.x) < (size.x * size.y) && !grid[index + size.x].didUse)
		{
			directions.Add((int)Maze.DIR.UP);
		}
		if ((index % size.x) != size.x - 1 && !grid[index + 1].didUse)
		{
			directions.Add((int)Maze.DIR.RIGHT);
		}
		if ((index - size.x) >= 0 && !grid[index - size.x].didUse)
		{
			directions.Add((int)Maze.DIR.DOWN);
		}
		if ((index % size.x) != 0 && !grid[index - 1].didUse)
		{
			directions.Add((int)Maze.DIR.LEFT);
		}
		return directions;
	}
	#endregion

	#region FindPath
	/// <summary>
	/// Clears every didUse flag first, since carving left them all set and no neighbour would be
	/// available.
	/// </summary>
	public MazeGenerator.Info GetMazeInfos(int seed, Point size, MazeGenerator.Cell[] cells)
	{
		MSRandom rand = new MSRandom(seed);
		int currentGridIndex = rand.Next((size.x * size.y) - 1); //시작점, 반가운 위치로 바꿀 수 있음
		int prevDirection = -1;

		List<List<MazeGenerator.Cell>> wholePaths = new List<List<MazeGenerator.Cell>>();
		List<MazeGenerator.Cell> path = new List<MazeGenerator.Cell>();

		for (int i = 0; i < cells.Length; ++i)
		{
			cells[i].didUse = false;
		}
		cells[currentGridIndex].didUse = true;
		path.Add(cells[currentGridIndex]);

		this.ExploreMaze(size, cells, currentGridIndex, prevDirection, path, wholePaths);


		List<MazeGenerator.Cell> longestPath = this.GetLongestPath(wholePaths);
		// Cells on the longest route with at most one closed side become the Info branch count;
		// the route length becomes the maximum distance.
		int directionCount = 0;
		for (int i = 0; i < longestPath.Count; ++i)
		{
			if (longestPath[i].WallCount <= 1)
			{
				++directionCount;
			}
		}


		MazeGenerator.Info info = new MazeGenerator.Info(longestPath, longestPath.Count, directionCount);

		return info;
	}

	/// <summary>
	/// Keeps only unvisited exits whose wall is open. One exit extends path in place; at a fork
	/// each exit gets a copy of path and a recursive call, then the loop stops; no exit records
	/// path. didUse is shared, so a cell taken by an earlier branch is closed to later ones.
	/// </summary>
	private void ExploreMaze(Point size, MazeGenerator.Cell[] cells, int currentGridIndex, int prevDirection, List<MazeGenerator.Cell> path, List<List<MazeGenerator.Cell>> wholePaths)
	{
		while (true)
		{
			List<int> availableDirections = this.GetAvailableDirections(currentGridIndex, path, cells, size);
			for (var i = availableDirections.Count - 1; i >= 0; --i)
			{
				if (cells[currentGridIndex].wall[availableDirections[i]] == 1)
				{
					availableDirections.RemoveAt(i);
				}
			}

			if (availableDirections.Count <= 0)
			{
				wholePaths.Add(path);
				break;
			}
			else if (availableDirections.Count == 1)
			{
				int gridIndex = this.GetNextGridIndexWithDirection(size, currentGridIndex, availableDirections[0]);
				
				path.Add(cells[gridIndex]);
				cells[gridIndex].didUse = true;
				currentGridIndex = gridIndex;
				prevDirection = availableDirections[0];
			}
			else if (availableDirections.Count >= 2)
			{
				int holdGridIndex = currentGridIndex;
				for (int i = 0; i < availableDirections.Count; ++i)
				{
					List<MazeGenerator.Cell> nextPath = new List<MazeGenerator.Cell>(path);
					int gridIndex = this.GetNextGridIndexWithDirection(size, holdGridIndex, availableDirections[i]);
					prevDirection = availableDirections[i];
					nextPath.Add(cells[gridIndex]);
					cells[gridIndex].didUse = true;

					prevDirection = availableDirections[i];
					this.ExploreMaze(size, cells, gridIndex, prevDirection, nextPath, wholePaths);
				}
				break;
			}
		}
	}


	/// <summary>
	/// Returns a copy of the first route with the greatest count; equal later routes are ignored,
	/// and no routes give an empty list.
	/// </summary>
	private List<MazeGenerator.Cell> GetLongestPath(List<List<MazeGenerator.Cell>> wholePaths)
	{
		List<MazeGenerator.Cell> longestPath = new List<MazeGenerator.Cell>();
		for (int i = 0; i < wholePaths.Count; ++i)
		{
			if (wholePaths[i].Count > longestPath.Count)
			{
				longestPath = new List<MazeGenerator.Cell>(wholePaths[i]);
			}
		}
		return longestPath;
	}

	/// <summary>
	/// Every two characters make one cell, indexed in string order, so the length must be even or
	/// Substring throws on the last character.
	/// </summary>
	public static MazeGenerator.Cell[] ConvertStringToCells(string mazeStr)
	{
		List<string> decimalWallStateStrings = new List<string>();
		for (int i = 0; i < mazeStr.Length; i += 2)
		{
			decimalWallStateStrings.Add(mazeStr.Substring(i, 2));
		}


		List<MazeGenerator.Cell> convertedCells = new List<MazeGenerator.Cell>();
		for (int i = 0; i < decimalWallStateStrings.Count; ++i)
		{
			MazeGenerator.Cell newCell = new MazeGenerator.Cell(i);

			List<int> wallStatesInTwo = MazeGenerator.ConvertDecimalStringToWallStates(decimalWallStateStrings[i]);

			for (int j = 0; j < newCell.wall.Length; ++j)
			{
				newCell.wall[j] = wallStatesInTwo[j];
			}

			convertedCells.Add(newCell);
		}

		return convertedCells.ToArray();
	}

	/// <summary>
	/// Reads the low four bits of the decimal pair, most significant first, with 0 for missing high
	/// bits. For "05": 5 is binary 101, giving [0, 1, 0, 1], so wall[1] and wall[3] are closed.
	/// </summary>
	public static List<int> ConvertDecimalStringToWallStates(string decimalStr)
	{
		List<int> wallStates = new List<int>();

		for (int i = 1; i <= 4; ++i)
		{
			string binaryStr = Convert.ToString(Convert.ToInt32(decimalStr), 2);
			int splitedWallState = 0;
			if ((binaryStr.Length - i) >= 0)
			{
				splitedWallState = Convert.ToInt32(binaryStr[(binaryStr.Length - i)].ToString());
			}
			
			wallStates.Insert(0, splitedWallState);
		}

		return wallStates;
	}

	#endregion

	#region Class
	/// <summary>
	/// Carving and search state for one position; wall order follows Maze.DIR values and starts
	/// fully closed.
	/// </summary>
	public class Cell
	{
		public int index;
		public bool didTurn;
		public int[] wall;
		public bool didUse;

		public Cell(int _index)
		{
			this.index = _index;
			this.didTurn = false;
			this.wall = new int[] { 1, 1, 1, 1 };
			this.didUse = false;
		}

		public int WallCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < this.wall.Length; ++i)
				{
					if (this.wall[i] == 1)
					{
						++count;
					}
				}
				return count;
			}
		}
	}

	/// <summary>
	/// Result of GetMazeInfos: the longest route, its length and its open-cell count.
	/// </summary>
	public class Info
	{
		public List<MazeGenerator.Cell> path;
		public int maxDistance;
		public int branchCount;

		public Info(List<MazeGenerator.Cell> _path, int _maxDistance, int _branchCount)
		{
			this.path = _path;
			this.maxDistance = _maxDistance;
			this.branchCount = _branchCount;
		}
	}

	#endregion
}
