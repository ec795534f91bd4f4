using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game through the example's scene and MazeGame's Start.
/// </summary>
public class GameTests
{
	static readonly string LevelsFile = Path.Combine(AppContext.BaseDirectory, "levels.bytes");

	static Maze StartStoredLevel()
	{
		return Program.BuildScene(new[] { LevelsFile, "0", "0" });
	}

	static Maze.DIR OpenDirection(Cell cell, bool open = true)
	{
		Maze.DIR dir = Maze.DIR.UP;
		while (cell.WillStuck(dir) == open)
			dir++;
		return dir;
	}

	static Cell Next(Maze maze, Cell cell, Maze.DIR dir)
	{
		Point point = cell.GetNextPoint(dir);
		return maze.Cells[point.y * maze.Size.x + point.x];
	}

	/// <summary>
	/// At each stop, moves toward the cell one step nearer the goal. With stopOnGoalRoute it
	/// returns as soon as the route to the goal is queued.
	/// </summary>
	static void PlayToGoal(Maze maze, bool stopOnGoalRoute = false)
	{
		Dictionary<Cell, int> distance = new Dictionary<Cell, int> { { maze.Cells[maze.LevelData.endIndex], 0 } };
		Queue<Cell> queue = new Queue<Cell>(distance.Keys);
		while (queue.Count > 0)
		{
			Cell cell = queue.Dequeue();
			for (Maze.DIR dir = Maze.DIR.UP; dir < Maze.DIR.MAX_COUNT; dir++)
			{
				if (!cell.WillStuck(dir) && distance.TryAdd(Next(maze, cell, dir), distance[cell] + 1))
					queue.Enqueue(Next(maze, cell, dir));
			}
		}
		for (int move = 0; move < 100 && maze.State == Maze.STATE.PLAYING; move++)
		{
			Cell ball = Program.BallCell(maze);
			for (Maze.DIR dir = Maze.DIR.UP; dir < Maze.DIR.MAX_COUNT; dir++)
			{
				if (!ball.WillStuck(dir) && distance[Next(maze, ball, dir)] < distance[ball])
					maze.MoveBallWithDirection(dir);
			}
			if (stopOnGoalRoute && maze.State == Maze.STATE.FINISHING)
				return;
			Program.PlayUntilRest(maze);
		}
	}

	[Fact]
	public void StoredLevelStartsWithBallOnBeginAndGoalOnEnd()
	{
		Maze maze = StartStoredLevel();

		Data.Level level;
		using (FileStream stream = File.OpenRead(LevelsFile))
			level = ((Data.Root)new DataBuilder().Deserialize(stream, null, typeof(Data.Root))).classic[0].mazes[0];
		Transform goal = (Transform)typeof(Maze).GetField("goal", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(maze);
		Assert.Equal(new Point(level.width, level.mazeStr.Length / 2 / level.width), maze.Size);
		Assert.Equal(level.beginIndex, Program.BallCell(maze).Index);
		Assert.True(Vector2.Distance(goal.position, maze.Cells[level.endIndex].transform.position) < 1e-4f);
		Assert.Equal(Cell.TYPE.END, maze.Cells[level.endIndex].Type);
	}

	[Fact]
	public void MoveRunsToTheNextBranchAndAMoveIntoAWallQueuesNothing()
	{
		Maze maze = StartStoredLevel();

		maze.MoveBallWithDirection(OpenDirection(Program.BallCell(maze)));
		Program.PlayUntilRest(maze);

		BallPath path = maze.LastPath;
		Assert.Same(path.LastCell, Program.BallCell(maze));
		Assert.NotEqual(2, path.LastCell.WallCount);
		Assert.All(path.cells.GetRange(1, path.cells.Count - 2), cell => Assert.Equal(2, cell.WallCount));
		for (Maze.DIR dir = Maze.DIR.UP; dir < Maze.DIR.MAX_COUNT; dir++)
			Assert.Equal(!path.LastCell.WillStuck(dir), maze.ball.arrows[(int)dir].gameObject.activeSelf);
		maze.MoveBallWithDirection(OpenDirection(path.LastCell, false));
		Assert.Same(path, maze.LastPath);
	}

	[Fact]
	public void MovesToTheGoalWin()
	{
		Maze maze = StartStoredLevel();
		int wins = 0;
		Maze.OnDidWin = () => wins++;

		PlayToGoal(maze);

		Maze.OnDidWin = null;
		Assert.Equal(1, wins);
		Assert.Equal(Maze.STATE.FINISHED, maze.State);
		Assert.Equal(maze.LevelData.endIndex, Program.BallCell(maze).Index);
	}

	[Fact]
	public void BackWalksTheBallToWhereItsRouteBegan()
	{
		Maze maze = StartStoredLevel();
		Cell begin = Program.BallCell(maze);
		maze.MoveBallWithDirection(OpenDirection(begin));
		Program.PlayUntilRest(maze);
		Assert.NotSame(begin, Program.BallCell(maze));

		maze.ReturnToPreviousBranchRoad();
		Program.PlayUntilRest(maze);

		Assert.Same(begin, Program.BallCell(maze));
		Assert.Null(maze.LastPath);
	}

	[Fact]
	public void BackOnTheGoalRouteCancelsItOrWalksItBackAndPlayGoesOn()
	{
		Maze maze = StartStoredLevel();
		PlayToGoal(maze, true);
		Cell branch = Program.BallCell(maze);

		maze.ReturnToPreviousBranchRoad();
		Assert.Equal(Maze.STATE.PLAYING, maze.State);
		PlayToGoal(maze, true);
		MonoBehaviour.PlayFrame();
		MonoBehaviour.PlayFrame();
		Assert.Equal(BallPath.STATE.PASSING, maze.LastPath.State);
		maze.ReturnToPreviousBranchRoad();
		Program.PlayUntilRest(maze);
		Assert.Equal(Maze.STATE.PLAYING, maze.State);
		Assert.Same(branch, Program.BallCell(maze));

		PlayToGoal(maze);
		Assert.Equal(Maze.STATE.FINISHED, maze.State);
	}

	[Fact]
	public void HintsRiseToTheAllowanceThenShowHintReturnsFalse()
	{
		Maze maze = StartStoredLevel();

		for (int i = 1; i <= Maze.MAX_HINT_COUNT; i++)
		{
			Assert.True(maze.ShowHint());
			Assert.Equal(i, maze.HintUsedCount);
		}
		Assert.False(maze.ShowHint());
	}

	[Fact]
	public void EnableSolidLineHidesAndShowsTheLinesOfPassedRoutes()
	{
		Maze maze = StartStoredLevel();
		maze.MoveBallWithDirection(OpenDirection(Program.BallCell(maze)));
		Program.PlayUntilRest(maze);
		GameObject line = maze.LastPath.solidLine.gameObject;
		Assert.True(line.activeSelf);

		maze.EnableSolidLine(false);
		Assert.False(line.activeSelf);
		maze.EnableSolidLine(true);
		Assert.True(line.activeSelf);
	}

	[Fact]
	public void InputIsIgnoredAndTheBallWaitsWhilePaused()
	{
		Maze maze = StartStoredLevel();
		Cell begin = Program.BallCell(maze);

		maze.NeedPause = true;
		maze.MoveBallWithDirection(OpenDirection(begin));
		Assert.Null(maze.LastPath);

		maze.NeedPause = false;
		maze.MoveBallWithDirection(OpenDirection(begin));
		maze.NeedPause = true;
		for (int frame = 0; frame < 100; frame++)
			MonoBehaviour.PlayFrame();
		Assert.Same(begin, Program.BallCell(maze));
	}

	[Fact]
	public void MovesDoNothingAfterForceToFinish()
	{
		Maze maze = StartStoredLevel();

		maze.ForceToFinish();
		maze.MoveBallWithDirection(OpenDirection(Program.BallCell(maze)));

		Assert.Null(maze.LastPath);
		Assert.Equal(Maze.STATE.FINISHED, maze.State);
	}

	[Fact]
	public void ReversingInAdventureQueuesANewRoute()
	{
		Maze maze = Program.BuildScene(new[] { "ADVENTURE", "7", "6", "4" });
		maze.MoveBallWithDirection(OpenDirection(Program.BallCell(maze)));
		Program.PlayUntilRest(maze);
		BallPath first = maze.LastPath;

		maze.MoveBallWithDirection((Maze.DIR)Maze.GetOppositeDir((int)first.directions[first.directions.Count - 1]));

		Assert.NotSame(first, maze.LastPath);
		Assert.Equal(BallPath.STATE.DID_PASS, first.State);
		Assert.Same(first.LastCell, maze.LastPath.FirstCell);
	}

	[Fact]
	public void SeedGameBeginsAndEndsOnTheEndsOfTheMazeInfosPath()
	{
		int seed = 0;
		Point size = new Point();
		Maze.OnWillBeginGameForSeed = (s, p) => { seed = s; size = p; };

		Maze maze = Program.BuildScene(new[] { "CLASSIC", "9", "7", "5" });

		Maze.OnWillBeginGameForSeed = null;
		Assert.Equal(9, seed);
		Assert.Equal(new Point(7, 5), size);
		MazeGenerator generator = new MazeGenerator();
		List<MazeGenerator.Cell> path = generator.GetMazeInfos(9, size, generator.GetMaze(9, size)).path;
		Assert.Equal(path[0].index, Program.BallCell(maze).Index);
		Assert.Equal(Cell.TYPE.END, maze.Cells[path[path.Count - 1].index].Type);
	}
}
