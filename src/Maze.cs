/*
 * Runs one maze board. NewGame builds pooled cell objects from a Level, aligns them and puts the
 * ball on the begin cell; the Level is either carved from a seed or loaded from stored data.
 * MoveBallWithDirection turns each input into a BallPath that runs to the next branch and queues
 * it in ballPaths as WILL_PASS. The CoManagingBallPath coroutine plays those paths in order,
 * moving the ball cell by cell and revealing each path's line through a shader progress value.
 * Turning back either drops a queued path or marks the last one RETURN for rollback. Reaching the
 * END cell sets FINISHED and raises OnDidWin, and ShowHint reveals part of a searched route each
 * time it is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using BMCommon;
using Alpha;

public class Maze : MonoBehaviour
{
	/// <summary>
	/// Sizes the per-cell wall arrays, one slot for each DIR value before MAX_COUNT.
	/// </summary>
	public const int			MAX_DIR_COUNT = 4;
	public const int			MAX_HINT_COUNT = 3;

	public enum 				MODE { CLASSIC, TIME, DARK, ADVENTURE }
	public enum 				STATE { READY, PLAYING, FINISHING, FINISHED }
	/// <summary>
	/// Wall arrays are indexed in this order. GetNextCellIndexWithDirection treats UP as the next
	/// row (index plus width), so row 0 is the bottom of the board.
	/// </summary>
	public enum 				DIR { UP, RIGHT, DOWN, LEFT, MAX_COUNT }

	public const float			BALL_SPEED = 10;
	public const float			TOP_BAR_OFFSET_Y = 0.2f;
	public const float			GOAL_POSZ = -2.5f;
	public const float			LINE_WIDTH_FOR_ONE_CELL = 1.0f;

	/// <summary>
	/// These events are static, so every subscriber hears every Maze instance. Each one is
	/// null-checked before it is raised.
	/// </summary>
	public static System.Action OnDidWin = null;
	public static System.Action OnWillBeginGame = null;
	public static System.Action OnWillBallBeginMoving = null;
	public static System.Action OnDidBeginGame = null;
	public static System.Action OnDidBallStopMoving = null;
	public static System.Action OnDidBallArriveAtBranch = null;
	public static System.Action<int,Point> OnWillBeginGameForSeed = null;
	public static System.Action OnDidBeginGameForSeed = null;

	/// <summary>
	/// Cells are stored row-major: cell (x, y) sits at maze[y * width + x]. beginIndex and endIndex
	/// index into that array.
	/// </summary>
	public class Level
	{
		public CellData[]		maze;
		public int				seed;
		public Point			size;
		public int				beginIndex;
		public int				endIndex;
		public MODE				mode;

		public Level(CellData[] _maze, int _seed, Point _size, int _beginIndex, int _endIndex, MODE _mode)
		{
			maze = _maze;
			seed = _seed;
			size = _size;
			beginIndex = _beginIndex;
			endIndex = _endIndex;
			mode = _mode;
		}
	}

	public int					Seed { get; private set; }
	public Level				LevelData { get; private set; }
	public List<Cell>			Cells { get { return cells; } }
	public Point				Size { get; private set; }
	public Ball					ball = null;
	public STATE				State { get; private set; }

	[SerializeField] 
	Transform					goal = null;
	[SerializeField]
	Transform					cellContainer = null;
	[SerializeField]
	Transform					lineContainer = null;

	/// <summary>
	/// Row-major like Level.maze, so GetCellWithPoint can index it directly. GenerateMaze fills it
	/// and ResetAllCells returns its items to the pool.
	/// </summary>
	List<Cell>					cells = new List<Cell>();
	/// <summary>
	/// Cached hint route from the begin cell to the END cell. It is computed on the first ShowHint
	/// of a game and cleared by ResetHint.
	/// </summary>
	List<Cell>					wayToGoalCells = new List<Cell>();
	MazeGenerator				generator = null;
	CurveLineRenderer			hintLine = null;
	BallPath					currentBallPath = null;
	/// <summary>
	/// Every solid line created this game, kept even after its path leaves ballPaths, so
	/// ResetAllSolidLines can return each one to the pool.
	/// </summary>
	List<CurveLineRenderer>		allSolidLines = new List<CurveLineRenderer>();

	/// <summary>
	/// Path segments in input order. Their states go WILL_PASS (queued), PASSING (moving), RETURN
	/// (rolling back) and DID_PASS (done).
	/// </summary>
	List<BallPath> 				ballPaths = new List<BallPath>();

	public float				CellScale { get; set; }
	public BallPath				LastPath { get { return ( ballPaths.Count == 0 ) ? null : ballPaths[ ballPaths.Count - 1 ]; } }
	public bool					NeedPause { get; set; }
	public int					HintUsedCount { get; private set; }

	/// <summary>
	/// Shared by the recursive FindThePathToEnd calls, so a route found deep in the search stops
	/// the sibling branches above it.
	/// </summary>
	bool						didFindGoal = false;

	void Awake()
	{
		generator = new MazeGenerator();
	}

	/// <summary>
	/// The order is required: ResetMaze stops coroutines and frees pooled objects, InitializeMaze
	/// sets the Size and CellScale that GenerateMaze uses, and AlignMaze needs the cells in place.
	/// State must be PLAYING before the coroutine starts, or its loop ends at once.
	/// </summary>
	public void NewGame(Level level)
	{
			
		if( OnWillBeginGame != null )
			OnWillBeginGame();

		State = STATE.READY;
		{
			ResetMaze();

			InitializeMaze(level);

			GenerateMaze(level);
	
			AlignMaze();

			ForceMoveBallToBeginCell();
		}
		State = STATE.PLAYING;

		// Started by name so ResetMaze can stop it with the same string.
		StartCoroutine( "CoManagingBallPath" );

		if( OnDidBeginGame != null )
			OnDidBeginGame();


	}

	/// <summary>
	/// Carves a board from the seed. The ball begins where the carving began and the goal is the
	/// far end of the longest route from there.
	/// </summary>
	public void NewGame(int seed, Point size, MODE mode)
	{
		if( OnWillBeginGameForSeed != null )
			OnWillBeginGameForSeed( seed, size );

		MazeGenerator.Cell[] maze = generator.GetMaze( seed, size );
		MazeGenerator.Info info = generator.GetMazeInfos( seed, size, maze );
		// The first and last entries of the generator's path give the begin and end cells.
		int beginIndex = info.path[ 0 ].index;
		int endIndex = info.path[ info.path.Count - 1 ].index;

		NewGame( new Level( ConvertToCellDatas( maze, size.x ), seed, size, beginIndex, endIndex, mode ) );

		if( OnDidBeginGameForSeed != null )
			OnDidBeginGameForSeed();
	}

	/// <summary>
	/// Starts a stored level; its height is the cell count divided by its width.
	/// </summary>
	public void NewGame(Data.Level level, MODE mode)
	{
		MazeGenerator.Cell[] maze = MazeGenerator.ConvertStringToCells( level.mazeStr );
		// The height comes from integer division, so 200 cells at width 10 give a 10 by 20 board.
		Point size = new Point( level.width, maze.Length / level.width );

		NewGame( new Level( ConvertToCellDatas( maze, level.width ), level.seed, size, level.beginIndex, level.endIndex, mode ) );
	}

	/// <summary>
	/// Copies the four wall values of each cell, cast to Cell.WALL, and derives its point as (i %
	/// width, i / width). For example, i = 23 at width 10 gives (3, 2).
	/// </summary>
	CellData[] ConvertToCellDatas(MazeGenerator.Cell[] maze, int width)
	{
		CellData[] result = new CellData[ maze.Length ];

		for (int i = 0; i < maze.Length; i++)
		{
			Cell.WALL[] walls = new Cell.WALL[ MAX_DIR_COUNT ];
			for (int j = 0; j < walls.Length; j++)
			{
				walls[j] = (Cell.WALL)maze[i].wall[j];
			}

			result[i] = new CellData( i, new Point( i % width, i / width ), walls, Cell.TYPE.NONE );
		}

		return result;
	}

	/// <summary>
	/// Input is ignored unless the game is PLAYING, not paused and no path is PASSING. The move
	/// starts at the last cell of the newest path, or at the begin cell if no path exists yet.
	/// </summary>
	public void MoveBallWithDirection(DIR direction)
	{
		// 만약 현재 상태가 플레이 중이 아니면 무시
		if( State != STATE.PLAYING )
		{
			return;
		}

		// 일시정지 중이면 무시
		if( NeedPause )
		{
			return;
		}

		if( IsBallMoving() )
		{
			return;
		}
		

		Cell currentCell;
		if( ballPaths.Count > 0)
		{
			currentCell = LastPath.LastCell;
		}
		else
		{
			currentCell = cells[LevelData.beginIndex];
		}


		// A blocked direction plays the invalid sound and queues nothing.
		if( currentCell.WillStuck(direction) ) 
		{
			BMSoundHelper.Play("invalid", false, 1);
			return;
		}

		// 여기서부터는 새로운 길을 선택한 상황

		if( LastPath != null && LastPath.State == BallPath.STATE.RETURN )
			return;
		
		if( IsBallMoving() == false )
		{
			if( OnWillBallBeginMoving != null )
				OnWillBallBeginMoving();
		}

		// 방향에 따라 몇 번째 칸까지 전진할 것인지 결정
		BallPath ballPath = GetBallPathToGo( currentCell, direction );
		List<Vector3> path = ConvertCellsToPath( ballPath.cells );


		// 마지막 경로의 끝까지 도달했을 때, 이전 경로로 되돌아갈 때가 이 조건문에 포함
		bool isTurnBackOnBranch = ( LastPath != null ) ? ( ballPath.cells[1] == LastPath.LastBeforeCell ) : false;

        // In ADVENTURE mode a reversal never counts as turning back; it is queued as an ordinary
        // new path.
        if (LevelData.mode == MODE.ADVENTURE)
            isTurnBackOnBranch = false;

        // Turning back first undoes the newest queued path that has not started. If there is none,
        // it marks the last path RETURN so the coroutine rolls the ball back along it.
        if ( isTurnBackOnBranch )
		{
			BallPath lastWillPath = GetLastWillPath();
			if( lastWillPath != null )
			{
				lastWillPath.AbandonSolidLine();
				ballPaths.Remove( lastWillPath );
			}
			else
			{
				LastPath.State = BallPath.STATE.RETURN;
			}

		}
		else
		{
			// The new line is created hidden with zero progress; the coroutine shows and fills it
			// when this path plays.
			CurveLineRenderer solidLine = CreateSolidLine( path );
			ballPath.solidLine = solidLine;
			ballPath.State = BallPath.STATE.WILL_PASS;
			ballPaths.Add( ballPath );

			// A queued path that ends on the goal moves State to FINISHING at once. FINISHED is
			// set only when the ball actually arrives.
			if( DidLastPathArrivedAtGoal() )
			{
				State = STATE.FINISHING;
			}
		}
	}

	/// <summary>
	/// Applies the same undo as turning back on a branch. It does nothing if no path exists or a
	/// rollback is already pending. Undoing returns FINISHING to PLAYING, because the path to the
	/// goal may be the one removed.
	/// </summary>
	public void ReturnToPreviousBranchRoad()
	{
		if( ballPaths.Count <= 0 )
			return;

		if( LastPath != null && LastPath.State == BallPath.STATE.RETURN )
			return;

		BallPath lastWillPath = GetLastWillPath();
		if( lastWillPath != null )
		{
			lastWillPath.AbandonSolidLine();
			ballPaths.Remove( lastWillPath );
		}
		else
		{
			LastPath.State = BallPath.STATE.RETURN;
		}

		if( State == STATE.FINISHING )
			State = STATE.PLAYING;
	}

	/// <summary>
	/// Ends the CoManagingBallPath loop at its next check without raising OnDidWin.
	/// </summary>
	public void ForceToFinish()
	{
		State = STATE.FINISHED;
	}

	void ResetMaze()
	{
		// Both coroutines are stopped before cells and lines go back to the pool, so neither moves
		// the ball toward freed objects.
		StopCoroutine( "CoManagingBallPath" );
		StopCoroutine( "CoMoveBallAndDrawLine" );

		ResetAllCells();
		ResetAllSolidLines();

		ballPaths.Clear();
		NeedPause = false;
		ResetHint();
	}

	void InitializeMaze(Level level)
	{
		Seed = level.seed;
		Size = level.size;
		LevelData = level;

		// The board is 11 units wide, so width 22 gives a CellScale of 0.5. The ball and goal are
		// scaled to match one cell.
		CellScale = 11.0f / level.size.x;
		ball.transform.localScale = Vector3.one * CellScale;
		goal.transform.localScale = Vector3.one * CellScale;
	}
	
	/// <summary>
	/// Builds the cells row by row so each index equals y * size.x + x. Positions are local to
	/// cellContainer, with y increasing upward.
	/// </summary>
	void GenerateMaze(Level level)
	{
		Point size = level.size;

		int index = 0;

		for (int y = 0; y < size.y; y++)
		{
			for (int x = 0; x < size.x; x++)
			{
				Cell cell = GOPool.GetItem<Cell>( "Cell", cellContainer );
				
				Cell.WALL[] walls = new Cell.WALL[ MAX_DIR_COUNT ];
				for (int i = 0; i < walls.Length; i++)
				{
					walls[i] = level.maze[index].wallStates[i];
				}
				
				Cell.TYPE cellType = Cell.TYPE.NONE;
				// If beginIndex equals endIndex, the cell is typed BEGIN.
				if (index == level.beginIndex)
					cellType = Cell.TYPE.BEGIN;
				else if (index == level.endIndex)
					cellType = Cell.TYPE.END;

				Vector3 position = new Vector3(x * CellScale, y * CellScale, 0);
				
				cell.Init( index, new Point( x, y ), walls, cellType );
				// Cells on the board's edge have their outer wall objects set active after Init.
				ForceDrawForBorderWall(cell);
				cell.transform.localPosition = position;
				cell.transform.localScale = Vector3.one * CellScale;

				cells.Add(cell);
				index++;
			}
		}
	}

	/// <summary>
	/// Uses half extents from Scene.GetBound for the first cell and for the container. It shifts
	/// the container left by the container's half width less a cell's half width, and down by the
	/// container's full height less a cell's half height plus TOP_BAR_OFFSET_Y.
	/// </summary>
	void AlignMaze()
	{
		float cellPosX = Scene.GetBound( cells[0].gameObject ).extents.x;
		float cellPosY = Scene.GetBound( cells[0].gameObject ).extents.y;

		float cellContainerPosX = Scene.GetBound( cellContainer.gameObject ).extents.x;
		float cellContainerPosY = Scene.GetBound( cellContainer.gameObject ).extents.y;

		float alignPosX = cellContainerPosX - cellPosX;
		float alignPosY = ( cellContainerPosY * 2 ) - cellPosY;

		cellContainer.localPosition = new Vector3( -alignPosX, -alignPosY - TOP_BAR_OFFSET_Y, 0 );

		Vector3 cellOfGoalPos = cells[ LevelData.endIndex ].transform.position;
		// The goal marker sits over the END cell at GOAL_POSZ.
		goal.transform.position = new Vector3( cellOfGoalPos.x, cellOfGoalPos.y, GOAL_POSZ );
	}

	/// <summary>
	/// Called by the coroutine after each path finishes and is marked DID_PASS. It plays the stop
	/// sound only if no other path is PASSING, then checks for the win.
	/// </summary>
	void BallDidArriveAtBranch()
	{
		if( OnDidBallArriveAtBranch != null )
			OnDidBallArriveAtBranch();

		if( IsBallMoving() == false )
		{
			BMSoundHelper.Play("curve", false, 1);

			if( OnDidBallStopMoving != null )
				OnDidBallStopMoving();
		}


		if( DidBallArrivedAtGoal() )
		{
			State = STATE.FINISHED;
			if( OnDidWin != null )
				OnDidWin();
		}
	}

	bool DidLastPathArrivedAtGoal()
	{
		if( LastPath == null )
			return false;

		return LastPath.LastCell.Type == Cell.TYPE.END;
	}

	/// <summary>
	/// Unlike DidLastPathArrivedAtGoal, this needs the path to be DID_PASS, so the ball must have
	/// rolled onto the goal, not just be headed there.
	/// </summary>
	bool DidBallArrivedAtGoal()
	{
		if( LastPath == null )
			return false;

		if( LastPath.State != BallPath.STATE.DID_PASS )
			return false;
		
		return LastPath.LastCell.Type == Cell.TYPE.END;
	}

	void ForceMoveBallToBeginCell()
	{
		Cell cell = cells[LevelData.beginIndex];
		ball.SetPosition( cell );
		ball.ShowArrows( cell.WallStates );
	}

	public static int GetOppositeDir(int dir)
	{
		switch (dir)
		{
		// Any other value asserts and returns -1.
		case (int)Maze.DIR.UP:	 return (int)Maze.DIR.DOWN;	// 0,1,2,3  ->  2,3,0,1
		case (int)Maze.DIR.RIGHT: return (int)Maze.DIR.LEFT;
		case (int)Maze.DIR.DOWN:  return (int)Maze.DIR.UP;
		case (int)Maze.DIR.LEFT:  return (int)Maze.DIR.RIGHT;
			
		}
		Debugger.Assert(false, "Maze.GetOppositeDir : Wrong dir.");
		return -1;
	}

	/// <summary>
	/// Checks once per frame while PLAYING or FINISHING. A RETURN path takes priority: the ball
	/// retraces it from the last cell to the first, then the path and its line are removed and the
	/// arrows show at its first cell.
	/// </summary>
	IEnumerator CoManagingBallPath()
	{
		while( State == STATE.PLAYING || State == STATE.FINISHING )
		{
			yield return null;

			BallPath returnPath = GetReturnPath();
			if( returnPath != null )
			{
				currentBallPath = returnPath;
				ball.HideArrows();

				int currentCellIndex = currentBallPath.cells.Count-1;
				for( int i = currentCellIndex; i >= 0; i-- )
				{
					yield return StartCoroutine( "CoMoveBallAndDrawLine", i );	
				}
				
				DrawSolidLine( currentBallPath.solidLine, currentBallPath.cells.Count * CellScale );

				ballPaths.Remove( currentBallPath );
				currentBallPath.AbandonSolidLine();

				ball.ShowArrows( currentBallPath.FirstCell.WallStates );

				currentBallPath.State = BallPath.STATE.DID_PASS;

				BallDidArriveAtBranch();

			}
			else
			{
				// Otherwise the oldest queued path plays. Marking it PASSING makes IsBallMoving
				// true, which blocks input until it finishes.
				BallPath reservedPath = GetFirstWillPath();
				if( reservedPath != null )
				{
					currentBallPath = reservedPath;
					currentBallPath.State = BallPath.STATE.PASSING;
					// The line becomes visible only when the saved record enables the
					// previous-path display.
					if (Data.Root.Data.data.record.EnablePreviousPath)
					{
						currentBallPath.SetActiveSolidLine( true );
					}

					ball.HideArrows();
					int currentCellIndex = currentBallPath.cells.Count-1;
					for( int i = 0; i < currentBallPath.cells.Count; i++ )
					{
						// Checked before each step, so an undo mid-move stops forward travel.
						// currentCellIndex keeps the last cell reached, and the rollback below
						// starts from there.
						if (currentBallPath.State == BallPath.STATE.RETURN)
							break;
						
						yield return StartCoroutine( "CoMoveBallAndDrawLine", i );
						
						currentCellIndex = i;
					}

					if (currentBallPath.State != BallPath.STATE.RETURN)
						DrawSolidLine( currentBallPath.solidLine, currentBallPath.cells.Count * CellScale );

					if (currentBallPath.State == BallPath.STATE.RETURN)
					{
						for (int i = currentCellIndex; i >= 0; i--)
						{
							yield return StartCoroutine( "CoMoveBallAndDrawLine", i );
						}

						ballPaths.Remove( currentBallPath );
						currentBallPath.AbandonSolidLine();
					}

					DrawSolidLine( currentBallPath.solidLine, currentBallPath.cells.Count * CellScale );

					// After a rollback the arrows show at the path's start. After a normal arrival
					// they show at its end, except while FINISHING.
					if( currentBallPath.State == BallPath.STATE.RETURN )
					{	
						ball.ShowArrows( currentBallPath.FirstCell.WallStates );
					}
					else if ( State != STATE.FINISHING)
					{
						ball.ShowArrows( currentBallPath.LastCell.WallStates );
					}

					currentBallPath.State = BallPath.STATE.DID_PASS;

					BallDidArriveAtBranch();

				}
			}

		}
	}

	/// <summary>
	/// Moves the ball toward cells[index] at z -3, covering BALL_SPEED * CellScale per second, and
	/// sets line progress in world units while it moves. Going forward, progress is (index - 1) *
	/// CellScale plus the fraction covered: with CellScale 0.5, index 3 and halfway there, that is
	/// 1.0 + 0.25 = 1.25. Going back, progress is index * CellScale plus the fraction remaining, so
	/// the line shrinks. While NeedPause is set, the ball waits without moving.
	/// </summary>
	IEnumerator CoMoveBallAndDrawLine(int index)
	{
		Vector3 cellPos = currentBallPath.cells[ index ].transform.position;
		Vector3 targetPos = new Vector3( cellPos.x, cellPos.y, -3.0f );

		float totalDistance = Vector2.Distance( ball.transform.position, targetPos );

		while( ball.transform.position != targetPos )
		{
			if( NeedPause )
			{
				yield return null;
			}
			else
			{
				float step = BALL_SPEED * Time.deltaTime * CellScale;
				ball.transform.position = Vector3.MoveTowards( ball.transform.position, targetPos, step );

				float currentDistance = Vector2.Distance( ball.transform.position, targetPos );
				bool isReturning = currentBallPath.State == BallPath.STATE.RETURN;

				float amount = isReturning ? index * CellScale : ( index - 1 ) * CellScale;
				if( isReturning )
					amount += ( ( currentDistance ) / totalDistance ) * CellScale;
				else
					amount += ( ( totalDistance - currentDistance ) / totalDistance ) * CellScale;

				DrawSolidLine( currentBallPath.solidLine, amount );
					
				yield return null;
			}
		}

		// The turn sound plays only once the ball reaches the cell.
		PlayTurningSound( currentBallPath, index );
	}

	IEnumerator CoMoveBall(Cell target)
	{
		Vector3 cellPos = target.transform.position;
		Vector3 targetPos = new Vector3( cellPos.x, cellPos.y, -3.0f );

		while( ball.transform.position != targetPos )
		{
			if( NeedPause )
			{
				yield return null;
			}
			else
			{
				float step = BALL_SPEED * Time.deltaTime * CellScale;
				ball.transform.position = Vector3.MoveTowards( ball.transform.position, targetPos, step );

				yield return null;
			}
		}
	}

	/// <summary>
	/// Returns the oldest queued path, or null if none.
	/// </summary>
	BallPath GetFirstWillPath()
	{
		for (int i = 0; i < ballPaths.Count; i++)
		{
			if( ballPaths[i].State == BallPath.STATE.WILL_PASS )
				return ballPaths[i];
		}
		
		return null;
	}

	/// <summary>
	/// Returns the newest queued path, the one an undo drops.
	/// </summary>
	BallPath GetLastWillPath()
	{
		for (int i = ballPaths.Count-1; i >= 0; i--)
		{
			if( ballPaths[i].State == BallPath.STATE.WILL_PASS )
				return ballPaths[i];
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first path waiting to roll back, or null.
	/// </summary>
	BallPath GetReturnPath()
	{

		for (int i = 0; i < ballPaths.Count; i++)
		{
			if( ballPaths[i].State == BallPath.STATE.RETURN )
				return ballPaths[i];
		}
		
		return null;
	}

	/// <summary>
	/// Turns cells into their world centres at z -2.9, giving the vertices for a line.
	/// </summary>
	List<Vector3> ConvertCellsToPath(List<Cell> targetCells)
	{
		List<Vector3> result = new List<Vector3>();

		for( int i = 0; i < targetCells.Count; i++ )
		{
			Vector3 cellPos = targetCells[i].transform.position;
			result.Add( new Vector3( cellPos.x, cellPos.y, -2.9f ) );
		}

		return result;
	}

	/// <summary>
	/// Makes this path smooth by making each position not angular but round.
	/// </summary>
	/// <returns>The round path.</returns>
	/// <param name="path">Path.</param>
	List<Vector3> MakeRoundPath( List<Vector3> path )
    {
		// Corner round by this value.
		float diameterLimit = 0.05f;
        Vector3 shortPath1, shortPath2;
        List<Vector3> newPath = new List<Vector3>();
        for ( int i = 0; i < path.Count; i++ )
        {
            int targetA, targetB;
            if ( i == 0 )
            {
                targetA = 0;
                targetB = 1;
            }
            else if ( i == path.Count - 1 )
            {
                targetA = 0;
                targetB = 1;
            }
            else
            {
                targetA = i - 1;
                targetB = i + 1;
            }

            shortPath1 = path[ targetA ] - path[ i ];
            shortPath2 = path[ targetB ] - path[ i ];
            // A dot product near zero means the two neighbours lie at a right angle, so the point
            // is a corner. It is replaced by three points: 0.05 along each leg and a middle point
            // 0.015 along their sum.
            float cross = Vector3.Dot( shortPath1, shortPath2 );
			if ( Mathf.Abs( cross ) < 0.1f )
            {
                //New Position A B C
                newPath.Add( path[ i ] + shortPath1 * diameterLimit );
                newPath.Add( path[ i ] + (shortPath1 + shortPath2) * diameterLimit * 0.3f);
                newPath.Add( path[ i ] + shortPath2 * diameterLimit );
            }
			else
			{
				newPath.Add( path[ i ] );
			}
        }
        return newPath;
    }

	/// <summary>
	/// directions[k] leads from cells[k] to cells[k + 1]. A sound plays only where the direction
	/// into this cell differs from the direction out of it, so the first and last cells never play
	/// one.
	/// </summary>
	void PlayTurningSound(BallPath ballPath, int index)
	{
		if( index >= ballPath.directions.Count || index <= 0 )
			return;
		
		if( ballPath.directions[index] == ballPath.directions[index-1] ) {
			return;
		}

		BMSoundHelper.Play("curve", false, 1);
	}
	
	/// <summary>
	/// Returns every cell to the pool and hides it, then empties the list.
	/// </summary>
	void ResetAllCells()
	{
		for (int i = 0; i < cells.Count; i++)
		{
			GOPool.Abandon(cells[i].gameObject);
			cells[i].gameObject.SetActive(false);
		}
		cells.Clear();
	}
	
	/// <summary>
	/// Steps from the current cell in the given direction and keeps going while each new cell has
	/// Cell.MAX_WALL_COUNT - 2 walls. At each such cell it turns to the open side that is not the
	/// way it came in. It stops at the END cell, a branch or a dead end, and the result always
	/// holds at least two cells.
	/// </summary>
	BallPath GetBallPathToGo(Cell currentCell, DIR direction)
	{
		List<Cell> result = new List<Cell>();
		List<DIR> directions = new List<DIR>();

		Point nextPoint;
		result.Add( currentCell );
		while( true )
		{
			nextPoint = currentCell.GetNextPoint( direction );
			currentCell = GetCellWithPoint( nextPoint );
			result.Add( currentCell );
			directions.Add ( direction );
			if( currentCell.Type == Cell.TYPE.END )
				break;

			if( currentCell.WallCount != ( Cell.MAX_WALL_COUNT - 2 ) )
				break;

			for( int i = 0; i < currentCell.WallStates.Length; i++ )
			{
				if( GetOppositeDir( (int) direction ) != i && currentCell.WallStates[ i ] == Cell.WALL.OFF )
				{
					direction = (DIR) i;
					break;
				}
			}
		}

		return new BallPath( result, directions );
	}
	
	/// <summary>
	/// Row-major lookup with no bounds check. GetNextCellWithDirection checks IsExceedPoint first
	/// and returns null for points off the board.
	/// </summary>
	Cell GetCellWithPoint( Point point )
	{
		return cells[ point.y * Size.x + point.x ];
	}
	
	Cell GetNextCellWithDirection( Cell from, DIR dir )
	{
		Point nextPoint = from.GetNextPoint( dir );
		if( IsExceedPoint( nextPoint ) )
			return null;
		
		return GetCellWithPoint( nextPoint );
	}
	
	bool IsExceedPoint( Point point )
	{
		if( ( point.x < 0 || point.x >= Size.x )
		   || ( point.y < 0 || point.y >= Size.y ) )
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Works out the row and column from Index. For example, on a 5 by 4 board, index 17 is row 3,
	/// column 2, so only its UP wall is forced on.
	/// </summary>
	void ForceDrawForBorderWall( Cell cell )
	{
		if ( cell.Index / Size.x >= Size.y - 1 )
		{
			cell.walls[ (int)DIR.UP ].gameObject.SetActive( true );
		}
		if ( cell.Index % Size.x >= Size.x - 1)
		{
			cell.walls[ (int)DIR.RIGHT ].gameObject.SetActive( true );
		}
		if ( cell.Index / Size.x <= 0)
		{
			cell.walls[ (int)DIR.DOWN ].gameObject.SetActive( true );
		}
		if ( cell.Index % Size.x <= 0 )
		{
			cell.walls[ (int)DIR.LEFT ].gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Only lines of paths that have started, are done or are rolling back are toggled; queued
	/// lines stay hidden.
	/// </summary>
	public void EnableSolidLine( bool enable )
	{
		for( int i = 0; i < ballPaths.Count; i++ )
		{
			bool needToSetup = ballPaths[i].State == BallPath.STATE.DID_PASS 
				|| ballPaths[i].State == BallPath.STATE.PASSING
				|| ballPaths[i].State == BallPath.STATE.RETURN;
			
			if( needToSetup == false )
				continue;
			
			ballPaths[i].SetActiveSolidLine( enable );
		}
	}

	public void EnableDottedLine( bool enable )
	{
	}

	/// <summary>
	/// Takes a line from the pool, sets its progress to 0 and hides it, then registers it in
	/// allSolidLines so a reset can free it.
	/// </summary>
	CurveLineRenderer CreateSolidLine( List<Vector3> path )
	{
		List<Vector3> extended = ExtendLastPositionForSolidLine( path );
		CurveLineRenderer line = GOPool.GetItem<CurveLineRenderer>( "SolidLine", lineContainer );
		DrawSolidLine( line, 0 );
		line.gameObject.SetActive( false );
		line.transform.position = Vector3.forward * 0.5f;
		line.width = GetLineWidth();
		allSolidLines.Add( line );
		line.vertices = new List<Vector3>(extended);
		
		line.Invalidate();
		
		return line;
	}

	/// <summary>
	/// The hint line stays active at z 1.0. It is not in allSolidLines; ResetHint frees it instead.
	/// </summary>
	CurveLineRenderer CreateHintLine( List<Vector3> path )
	{
		List<Vector3> extended = ExtendLastPositionForSolidLine( path );

		CurveLineRenderer line = GOPool.GetItem<CurveLineRenderer>( "HintLine", lineContainer );
		line.transform.position = Vector3.forward * 1.0f;
		DrawSolidLine( line, 0 );
		line.width = GetLineWidth();
		line.vertices = new List<Vector3>(extended);
		
		line.Invalidate();
		
		return line;
	}
	

	DottedLine CreateDottedLine( List<Vector3> path )
	{
		List<Vector3> actualPath = MakeRoundPath( path );

		DottedLine dottedline = GOPool.GetItem<DottedLine>("DottedLine", lineContainer);
		Mesh mesh = BMTool.CreateLineMesh( actualPath.ToArray(), GetLineWidth(), 1.5f * Size.x * 0.1f, false, false, LineOffset.Centered );
        dottedline.GetComponent<MeshFilter>().sharedMesh = mesh;
        dottedline.InitializeCircle( actualPath[ actualPath.Count - 1 ], Vector3.one / Size.x * BALL_SPEED );
        dottedline.transform.localPosition = new Vector3(-300, -10, TOP_BAR_OFFSET_Y);

        return dottedline;
	}
	
	/// <summary>
	/// Sets the material's _Progress value. Callers pass world lengths along the line, CellScale
	/// per cell.
	/// </summary>
	void DrawSolidLine( CurveLineRenderer solidLine, float progress )
	{
		solidLine.GetComponent<Renderer>().material.SetFloat( "_Progress", progress );
	}
	
	void ResetAllSolidLines()
	{
		for (int i = 0; i < allSolidLines.Count; i++)
		{
			GOPool.Abandon(allSolidLines[i].gameObject);
			allSolidLines[i].gameObject.SetActive(false);
		}
		allSolidLines.Clear();
	}
	
	/// <summary>
	/// Pushes the last vertex half a line width further along the last segment's axis, editing the
	/// list in place. For example, points (1, 0) and (2, 0) at width 0.1 end at (2.05, 0). The list
	/// needs at least two points.
	/// </summary>
	List<Vector3> ExtendLastPositionForSolidLine( List<Vector3> roundedPath )
	{
		float extension = GetLineWidth() * 0.5f;
		if( roundedPath[ roundedPath.Count - 1 ].y - roundedPath[ roundedPath.Count - 2 ].y == 0.0f )
		{
			bool toRight = ( (roundedPath[ roundedPath.Count - 1 ].x - roundedPath[ roundedPath.Count - 2 ].x) >= 0.0f );
			Vector3 extended = roundedPath[ roundedPath.Count - 1 ];
			extended.x += extension * ( toRight ? 1.0f : -1.0f );
			roundedPath[ roundedPath.Count - 1 ] = extended;
		}
		else
		{
			bool toUp = ( (roundedPath[ roundedPath.Count - 1 ].y - roundedPath[ roundedPath.Count - 2 ].y) >= 0.0f );
			Vector3 extended = roundedPath[ roundedPath.Count - 1 ];
			extended.y += extension * ( toUp ? 1.0f : -1.0f );
			roundedPath[ roundedPath.Count - 1 ] = extended;
		}
		

		return roundedPath;
	}
	
	bool IsBallMoving()
	{
		for (int i = 0; i < ballPaths.Count; i++)
		{
			if( ballPaths[i].State == BallPath.STATE.PASSING )
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The line width scales with the board: width 10 gives 0.1.
	/// </summary>
	float GetLineWidth()
	{
		return 1.0f / Size.x;
	}
	
	/// <summary>
	/// Returns false once the width-based limit is used up. The first call searches for the route
	/// and builds a hidden-progress hint line. Each call then reveals HintUsedCount / max of the
	/// route. The count first jumps to the player's share of the route already walked: with max 3,
	/// a 30-cell route, 0 hints used and 12 matching cells, 0/3 &lt;= 12/30, so the count becomes
	/// (int)1.2 = 1, then 2, and 20 cells show.
	/// </summary>
	public bool ShowHint()
	{

		int maxHintCount = GetMaxUseableHintCount(Size);
		if(HintUsedCount >= maxHintCount)
			return false;

		if( wayToGoalCells == null || wayToGoalCells.Count <= 0 || hintLine == null )
		{
			List<List<Cell>> willCalculatedCells = new List<List<Cell>>();
			List<Cell> path = new List<Cell>();
			List<Cell> cellCopy = new List<Cell>();
			for( int i = 0; i < cells.Count; i++ )
			{
				cellCopy.Add( cells[i] );
			}

			// The begin cell is marked used so the search never steps back into it. Every flag is
			// cleared after the search.
			cells[LevelData.beginIndex].DidUse = true;
			path.Add ( cells[LevelData.beginIndex] );
			FindThePathToEnd( Size, cellCopy, LevelData.beginIndex, -1, path, willCalculatedCells );

			for( int i = 0; i < cells.Count; i++ )
			{
				cells[i].DidUse = false;
			}

			// The last route the search added is used.
			wayToGoalCells = new List<Cell>( willCalculatedCells[ willCalculatedCells.Count - 1 ] );
			hintLine = CreateHintLine( ConvertCellsToPath( wayToGoalCells ) );
		}
		
		int count = 0;
		bool stoppedMatching = false;
		for (int i = 0; i < ballPaths.Count; i++)
		{
			for (int j = 0; j < ballPaths[i].cells.Count; j++)
			{
				if( count >= wayToGoalCells.Count )
				{
					stoppedMatching = true;
					break;
				}
				if( wayToGoalCells[count].Index != ballPaths[i].cells[j].Index )
				{
					stoppedMatching = true;
					break;
				}
				count++;
			}
			
			if( stoppedMatching )
				break;

			// Each path begins on the previous path's last cell, so that shared cell is counted
			// only once.
			count--;
		}
		
		if((float)HintUsedCount / maxHintCount <= (float)count / wayToGoalCells.Count)
			HintUsedCount = (int)((float)count / wayToGoalCells.Count * maxHintCount);

		HintUsedCount++;
		
		if( hintLine != null )
		{
			float progress = (float)wayToGoalCells.Count * HintUsedCount / maxHintCount;

			DrawSolidLine( hintLine, progress * CellScale );
		}

		return true;
	}
	
	/// <summary>
	/// Zeroes the hint count, clears the cached route and returns the hint line to the pool.
	/// </summary>
	void ResetHint()
	{
		HintUsedCount = 0;
		wayToGoalCells.Clear();
		if ( hintLine != null )
		{
			GOPool.Abandon(hintLine.gameObject);
			hintLine.gameObject.SetActive(false);
			hintLine = null;
		}
	}

	/// <summary>
	/// Depth-first search. It walks forward while exactly one open, unused direction remains,
	/// appending cells to path. At a fork it recurses into each direction with a copy of path and
	/// stops after the first branch that reaches END. A dead end clears path, and every route found
	/// is appended to wholePaths. DidUse flags are not undone when the search backs out of a
	/// branch, so each cell is entered at most once in the whole search.
	/// </summary>
	public void FindThePathToEnd(Point size, List<Cell> _cells, int currentGridIndex, int prevDirection, List<Cell> path, List<List<Cell>> wholePaths)
	{
		didFindGoal = false;
		while (true)
		{
			if( _cells[currentGridIndex].Type == Cell.TYPE.END )
			{
				didFindGoal = true;

				wholePaths.Add( path );
				break;
			}

			List<int> availDirections = new List<int>();
			for( int i = 0; i < _cells[ currentGridIndex ].WallStates.Length; i++ )
			{
				if( _cells[currentGridIndex].WillStuck( (Maze.DIR)i ) )
					continue;

				if( _cells[ GetNextCellIndexWithDirection(size, currentGridIndex, i) ].DidUse )
					continue;

				availDirections.Add( i );
			}

			// Directions whose wall is ON are also removed.
			for( int i = availDirections.Count-1; i >= 0; i-- )
			{
				if( _cells[ currentGridIndex ].WallStates[ availDirections[ i ] ] == Cell.WALL.ON )
				    availDirections.RemoveAt( i  );
			}

			if( _cells[currentGridIndex].Type == Cell.TYPE.END )
			{
				didFindGoal = true;
				break;
			}

			if( availDirections.Count <= 0 )
			{
				path.Clear();
				break;
			}
				
			else if( availDirections.Count == 1 )
			{
				int newIndex = GetNextCellIndexWithDirection( size, currentGridIndex, availDirections[ 0 ] );
				path.Add( _cells[ newIndex ] );
				_cells[ newIndex ].DidUse = true;

				currentGridIndex = newIndex;
				prevDirection = availDirections[ 0 ];
				continue;
			}
			else if( availDirections.Count >= 2 )
			{
				int currentIndex = currentGridIndex;
				for( int i = 0; i < availDirections.Count; i++ )
				{
					List<Cell> copy = new List<Cell>( path );

					int newIndex = GetNextCellIndexWithDirection( size, currentIndex, availDirections[ i ] );
					prevDirection = availDirections[ i ];
					copy.Add( _cells[ newIndex ] );
					_cells[ newIndex ].DidUse = true;

					prevDirection = availDirections[ i ];

					FindThePathToEnd( size, _cells, newIndex, prevDirection, copy, wholePaths );

					if( didFindGoal )
					{
						break;
					}
				}
				break;
			}

			break;
		}
	}

	/// <summary>
	/// UP adds a row and DOWN removes one. For example, at width 8, index 10 goes to 18 (UP), 11
	/// (RIGHT), 2 (DOWN) and 9 (LEFT).
	/// </summary>
	int GetNextCellIndexWithDirection(Point size, int index, int direction){
		switch( direction )
		{
		case (int)Maze.DIR.UP:    return index + size.x;
		case (int)Maze.DIR.RIGHT: return index + 1;
		case (int)Maze.DIR.DOWN:  return index - size.x;
		case (int)Maze.DIR.LEFT:  return index - 1;
		}
		Debugger.Assert(false, "Maze.GetNextCellIndexWithDirection : Wrong direction.");
		
		return -1;
	}
	

	/// <summary>
	/// Under 16 columns allows 3 hints, 16 to 23 allows 4, and wider boards allow 5.
	/// </summary>
	int GetMaxUseableHintCount (Point size)
	{
		if (size.x < 16)
		{
			return 3;
		}
		else if (size.x >= 16 && size.x < 24)
		{
			return 4;
		}
		else
		{
			return 5;
		}
	}
}
