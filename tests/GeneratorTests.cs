using Xunit;

public class GeneratorTests
{
	// Index step of each direction on a board 7 wide: UP, RIGHT, DOWN, LEFT.
	static readonly int[] Steps = { 7, 1, -7, -1 };

	[Fact]
	public void SameSeedGivesSameWallsAndEveryOpeningIsOpenFromBothCells()
	{
		MazeGenerator.Cell[] maze = new MazeGenerator().GetMaze(42, new Point(7, 5));
		MazeGenerator.Cell[] again = new MazeGenerator().GetMaze(42, new Point(7, 5));

		for (int i = 0; i < maze.Length; i++)
		{
			Assert.Equal(maze[i].wall, again[i].wall);
			for (int dir = 0; dir < 4; dir++)
			{
				if (maze[i].wall[dir] == 0)
					Assert.Equal(0, maze[i + Steps[dir]].wall[Maze.GetOppositeDir(dir)]);
			}
		}
	}

	[Fact]
	public void MazeInfosPathStepsOnlyThroughOpenWalls()
	{
		MazeGenerator generator = new MazeGenerator();
		MazeGenerator.Cell[] maze = generator.GetMaze(3, new Point(7, 7));

		MazeGenerator.Info info = generator.GetMazeInfos(3, new Point(7, 7), maze);

		Assert.Equal(info.path.Count, info.maxDistance);
		for (int i = 1; i < info.path.Count; i++)
		{
			int dir = System.Array.IndexOf(Steps, info.path[i].index - info.path[i - 1].index);
			Assert.Equal(0, info.path[i - 1].wall[dir]);
		}
	}

	[Fact]
	public void ConvertStringToCellsReadsTwoDigitsACellMostSignificantBitFirst()
	{
		MazeGenerator.Cell[] cells = MazeGenerator.ConvertStringToCells("0512");

		Assert.Equal(new[] { 0, 1, 0, 1 }, cells[0].wall);
		Assert.Equal(new[] { 1, 1, 0, 0 }, cells[1].wall);
		Assert.Equal(1, cells[1].index);
	}
}
