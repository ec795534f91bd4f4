/*
 * Subclass of Maze that adds no members, so it behaves exactly like Maze.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class MazeAdventure : Maze
{
}
