using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game: a stored classic level when dataPath is set, else a board carved from seed.
/// </summary>
public class MazeGame : MonoBehaviour
{
	public Maze maze;
	public string dataPath;
	public Maze.MODE mode;
	public int package;
	public int level;
	public int seed;
	public Point size;

	void Start()
	{
		if (!string.IsNullOrEmpty(this.dataPath))
		{
			using (FileStream stream = File.OpenRead(this.dataPath))
			{
				Data.Root.Data = (Data.Root)new DataBuilder().Deserialize(stream, null, typeof(Data.Root));
			}
			this.maze.NewGame(Data.Root.Data.classic[this.package].mazes[this.level], this.mode);
		}
		else
		{
			this.maze.NewGame(this.seed, this.size, this.mode);
		}
	}
}
