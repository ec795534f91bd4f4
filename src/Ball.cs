using UnityEngine;

/// <summary>
/// The player's ball, with one arrow sprite per direction, indexed by Maze.DIR.
/// </summary>
public class Ball : MonoBehaviour
{
	public tk2dBaseSprite[] arrows;

	/// <summary>
	/// Puts the ball on the cell at z -3, the depth it moves at.
	/// </summary>
	public void SetPosition(Cell cell)
	{
		Vector3 cellPos = cell.transform.position;
		this.transform.position = new Vector3(cellPos.x, cellPos.y, -3.0f);
	}

	/// <summary>
	/// Shows the arrows of the open sides and hides the others.
	/// </summary>
	public void ShowArrows(Cell.WALL[] wallStates)
	{
		for (int i = 0; i < this.arrows.Length; ++i)
		{
			this.arrows[i].gameObject.SetActive(wallStates[i] == Cell.WALL.OFF);
		}
	}

	public void HideArrows()
	{
		for (int i = 0; i < this.arrows.Length; ++i)
		{
			this.arrows[i].gameObject.SetActive(false);
		}
	}
}
