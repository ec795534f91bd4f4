/*
 * Subclass of Maze with no members of its own; all its behaviour comes from Maze.
 */
using UnityEngine;

public class MazeClassic : Maze
{
    
}
