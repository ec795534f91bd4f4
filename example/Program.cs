// The example host: it plays the engine's part, builds what the scene and the prefabs would hold,
// starts MazeGame, and turns each line of standard input into the call a swipe or button makes.
using System;
using System.Reflection;
using System.Text;
using Alpha;
using UnityEngine;

public static class Program
{
	const string Usage = "usage: DATAFILE [PACKAGE LEVEL]  or  MODE SEED WIDTH HEIGHT  (MODE: CLASSIC, TIME, DARK or ADVENTURE)";
	const string Commands = "commands: up, right, down, left, back, hint, lines on|off, pause on|off, finish";
	const int FrameCap = 10000;
	static readonly string[] Directions = { "up", "right", "down", "left" };

	public static int Main(string[] args)
	{
		Maze maze = args.Length == 0 ? null : BuildScene(args);
		if (maze == null)
		{
			Console.WriteLine(Usage);
			return 1;
		}
		Maze.OnDidWin = () => Console.WriteLine("win");

		Console.WriteLine("size {0}x{1}, ball at {2}, goal at {3}", maze.Size.x, maze.Size.y, Name(BallCell(maze)), Name(maze.Cells[maze.LevelData.endIndex]));
		Draw(maze);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string command = words.Length == 0 ? "" : words[0];
			bool on = words.Length > 1 && words[1] == "on";
			if (Array.IndexOf(Directions, command) >= 0)
				maze.MoveBallWithDirection((Maze.DIR)Array.IndexOf(Directions, command));
			else if (command == "back")
				maze.ReturnToPreviousBranchRoad();
			else if (command == "hint")
				Console.WriteLine(maze.ShowHint() ? "hint " + maze.HintUsedCount : "no hint left");
			else if (command == "lines" && words.Length > 1)
				maze.EnableSolidLine(on);
			else if (command == "pause" && words.Length > 1)
				maze.NeedPause = on;
			else if (command == "finish")
				maze.ForceToFinish();
			else
				Console.WriteLine(Commands);

			PlayUntilRest(maze);
			Console.WriteLine("ball at {0}, {1}", Name(BallCell(maze)), maze.State);
			Draw(maze);
		}
		return 0;
	}

	/// <summary>
	/// Builds what the scene and the prefabs hold, adds MazeGame with the settings the arguments
	/// give, and plays the first frame, which starts the game. Null when the arguments don't fit.
	/// </summary>
	public static Maze BuildScene(string[] args)
	{
		Maze.MODE mode = Maze.MODE.CLASSIC;
		bool seedGame = args.Length == 4 && Array.IndexOf(Enum.GetNames(typeof(Maze.MODE)), args[0]) >= 0;
		if (seedGame)
			mode = (Maze.MODE)Enum.Parse(typeof(Maze.MODE), args[0]);
		else if (args.Length != 1 && args.Length != 3)
			return null;

		GameObject root = new GameObject("Maze");
		Maze maze = mode == Maze.MODE.ADVENTURE ? (Maze)root.AddComponent<MazeAdventure>() : root.AddComponent<MazeClassic>();
		maze.ball = Child("Ball", root.transform).AddComponent<Ball>();
		maze.ball.arrows = Sprites(maze.ball.transform);
		SetField(maze, "goal", Child("Goal", root.transform).transform);
		SetField(maze, "cellContainer", Child("Cells", root.transform).transform);
		SetField(maze, "lineContainer", Child("Lines", root.transform).transform);

		GOPool.Register("Cell", () =>
		{
			GameObject go = new GameObject("Cell");
			go.AddComponent<Renderer>();
			go.AddComponent<Cell>().walls = Sprites(go.transform);
			return go;
		});
		GOPool.Register("SolidLine", Line);
		GOPool.Register("HintLine", Line);

		MazeGame game = root.AddComponent<MazeGame>();
		game.maze = maze;
		game.mode = mode;
		if (seedGame)
		{
			game.seed = int.Parse(args[1]);
			game.size = new Point(int.Parse(args[2]), int.Parse(args[3]));
		}
		else
		{
			game.dataPath = args[0];
			game.package = args.Length == 3 ? int.Parse(args[1]) : 0;
			game.level = args.Length == 3 ? int.Parse(args[2]) : 0;
		}

		MonoBehaviour.PlayFrame();
		return maze;
	}

	/// <summary>
	/// Plays frames until every queued route is passed, or for at most FrameCap frames.
	/// </summary>
	public static void PlayUntilRest(Maze maze)
	{
		MonoBehaviour.PlayFrame();
		for (int frame = 1; frame < FrameCap && maze.LastPath != null && maze.LastPath.State != BallPath.STATE.DID_PASS; frame++)
			MonoBehaviour.PlayFrame();
	}

	/// <summary>
	/// The cell nearest to the ball.
	/// </summary>
	public static Cell BallCell(Maze maze)
	{
		Cell nearest = null;
		foreach (Cell cell in maze.Cells)
		{
			if (nearest == null || Vector2.Distance(cell.transform.position, maze.ball.transform.position) < Vector2.Distance(nearest.transform.position, maze.ball.transform.position))
				nearest = cell;
		}
		return nearest;
	}

	static string Name(Cell cell)
	{
		return cell.Coordinate.x + "," + cell.Coordinate.y;
	}

	/// <summary>
	/// Draws the walls row by row from the top, with the ball as o and the goal as G.
	/// </summary>
	static void Draw(Maze maze)
	{
		Cell ballCell = BallCell(maze);
		StringBuilder text = new StringBuilder();
		for (int y = maze.Size.y - 1; y >= 0; y--)
		{
			StringBuilder top = new StringBuilder("+"), middle = new StringBuilder();
			for (int x = 0; x < maze.Size.x; x++)
			{
				Cell cell = maze.Cells[y * maze.Size.x + x];
				top.Append(cell.WillStuck(Maze.DIR.UP) ? "---+" : "   +");
				middle.Append(cell.WillStuck(Maze.DIR.LEFT) ? "|" : " ");
				middle.Append(cell == ballCell ? " o " : cell.Type == Cell.TYPE.END ? " G " : "   ");
			}
			middle.Append(maze.Cells[y * maze.Size.x + maze.Size.x - 1].WillStuck(Maze.DIR.RIGHT) ? "|" : " ");
			text.AppendLine(top.ToString()).AppendLine(middle.ToString());
		}
		text.Append("+");
		for (int x = 0; x < maze.Size.x; x++)
			text.Append(maze.Cells[x].WillStuck(Maze.DIR.DOWN) ? "---+" : "   +");
		Console.WriteLine(text);
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// One sprite per direction, as a cell's walls and the ball's arrows.
	/// </summary>
	static tk2dBaseSprite[] Sprites(Transform parent)
	{
		tk2dBaseSprite[] sprites = new tk2dBaseSprite[Maze.MAX_DIR_COUNT];
		for (int i = 0; i < sprites.Length; i++)
			sprites[i] = Child(((Maze.DIR)i).ToString(), parent).AddComponent<tk2dBaseSprite>();
		return sprites;
	}

	static GameObject Line()
	{
		GameObject go = new GameObject();
		go.AddComponent<Renderer>();
		go.AddComponent<CurveLineRenderer>();
		return go;
	}

	/// <summary>
	/// Sets a [SerializeField] field, as Unity's loader does.
	/// </summary>
	static void SetField(Maze maze, string name, object value)
	{
		typeof(Maze).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(maze, value);
	}
}
