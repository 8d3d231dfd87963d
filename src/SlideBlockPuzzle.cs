/*
 * Keeps a sliding-block board as a flat list of occupied flags sized width times height, checks
 * whether a piece's swipe fits, and detects the winning slide. Start either restores a completed
 * puzzle, parking the winner piece and playing the lock animation, or marks every piece's cells
 * and links each piece back here. Pieces call IsMoveAvailable before moving, update their cells
 * through SetPuzzlePosStatus, then report through HandleMoveCompleted, which recomputes
 * IsWinnerInCorrectSpot. PuzzlePos holds one integer cell that pieces change in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlideBlockPuzzle : MonoBehaviour, IPuzzle {
	
	[SerializeField] private SlideBlockPuzzlePiece _WinnerPiece;
	[SerializeField] private string _PuzzleName;
	[SerializeField] private SelectableObject _ParentObject;
	/// <summary>
	/// Local position under WinnerPieceParent, used when Start restores a completed puzzle.
	/// </summary>
	[SerializeField] private Vector3 _WinningPieceLocalPosition = Vector3.zero;
	
	/// <summary>
	/// Every listed cell must be covered by the winner piece for IsWinnerInCorrectSpot to hold.
	/// </summary>
	[SerializeField] private List<Vector2> _WinnerPieceLocation = new List<Vector2>();
	
	/// <summary>
	/// With the defaults the board has 5 * 4 = 20 cells.
	/// </summary>
	[SerializeField] private int _BoardWidth = 5;
	[SerializeField] private int _BoardHeight = 4;
	
	[SerializeField] private List<SlideBlockPuzzlePiece> _PuzzlePieces = new List<SlideBlockPuzzlePiece>();
	[SerializeField] private List<AudioClip> _PuzzlePieceMoveAudioClips = new List<AudioClip>();
	[SerializeField] private AudioSource _PuzzlePieceMoveAudioSource;
	[SerializeField] private Transform _CustomSubtitlePosition;
	[SerializeField] private Animation _LockAnimation;
	[SerializeField] private AudioSource _WinAudio;
	
	[SerializeField] private GameObject _WinnerPieceParent;

    /// <summary>
    /// True means occupied; it is filled only in the non-completed branch of Start.
    /// </summary>
    private List<bool> _BoardState = new List<bool>();
	private PuzzleState _PuzzleState;
	
	void Start()
	{
		_PuzzleState = PersistentData.Instance.GetPuzzleState(this);
		
		if(_PuzzleState == PuzzleState.Completed)
		{
			// A completed puzzle is rebuilt directly: the winner piece goes to its final spot and
			// the board state is never built.
			_WinnerPiece.transform.parent = WinnerPieceParent.transform;
			_WinnerPiece.transform.localPosition = _WinningPieceLocalPosition;
			_LockAnimation.Play();
			DisableAllColliders();
		}
		else
		{
	        // Clearing first keeps the list length at exactly width * height, which the range
	        // checks compare against Count.
	        _BoardState.Clear();
	        // Filling array with falses manually
	        for(int i = 0; i < _BoardWidth * _BoardHeight; ++i)
	        {
				_BoardState.Add(false);
	        }
	
	        foreach(SlideBlockPuzzlePiece piece in _PuzzlePieces)
	        {
				foreach(PuzzlePos pos in piece.CurrentPositions)
				{
					// An overlap is only logged; the cell is still marked occupied.
					if(GetPuzzlePosStatus(pos))
					{
						Debug.LogError("Puzzle Piece is overlapping @ X: " + pos.X + " Y: " + pos.Y);
					}
					SetPuzzlePosStatus(pos, true);
				}
				
				// Pieces read PuzzleParent in their highlight and select handlers, so this link
				// must exist before any interaction.
				piece.PuzzleParent = this;
			}	
		}	
	}
	
	void Update()
	{
		// Pressing P calls HandleWin directly, which completes and saves the puzzle without any
		// move.
		if(Input.GetKeyDown(KeyCode.P))
		{
			HandleWin();
		}
	}
	
	public void DisableAllColliders()
	{
		// Turning off the board's own collider and each piece's collider stops further raycast
		// interaction.
		Collider collider = GetComponent<Collider>();
		collider.enabled = false;
		
		foreach(SlideBlockPuzzlePiece piece in _PuzzlePieces)
		{
			Collider pieceCollider = piece.GetComponent<Collider>();
			pieceCollider.enabled = false;
		}
	}
	
	public void HandleWin()
	{
		_PuzzleState = PuzzleState.Completed;
		PersistentData.Instance.UpdatePuzzle(this);
		GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
		DisableAllColliders();
		
		if(_WinAudio != null)
		{
			_WinAudio.Play();
		}
		
		GameInstance.Instance.CurrentPlayer.BlockRayCast = false;
		// Subscribing before the transition starts puts the handler in place even if the event is
		// raised inside TransitionToOriginalRotation.
		GameInstance.Instance.HandleObjectReturnedToOriginalRotation += HandlePostWinRotation;
		_ParentObject.TransitionToOriginalRotation(SelectableObject.State.InUse);
	}
	
	private void HandlePostWinRotation()
	{
		_LockAnimation.Play();
		// Unsubscribing here makes the lock animation play once per win.
		GameInstance.Instance.HandleObjectReturnedToOriginalRotation -= HandlePostWinRotation;
	}
	
	public void HandleMoveCompleted(bool inIsWinningMove)
	{
		if(inIsWinningMove)
		{
			HandleWin();
		}
		else
		{
			if(_PuzzleState == PuzzleState.NotStarted)
			{
				// The first non-winning move shows this subtitle; Started is held in memory only,
				// since UpdatePuzzle is not called here.
				GameInstance.Instance.CurrentPlayer.Subtitles.TryShowSubtitle("FirstJewelBoxPuzzleInteraction", 4.0f, _CustomSubtitlePosition);
				_PuzzleState = PuzzleState.Started;
			}
		
			// Starts true and drops to false as soon as any target cell is uncovered; an empty
			// target list leaves it true. It is recomputed only after non-winning moves, so the
			// winning slide needs at least one earlier move.
			IsWinnerInCorrectSpot = true;
			for(int i = 0; i < _WinnerPieceLocation.Count; ++i)
			{
				bool isCurrentSpotMatch = false;
				foreach(PuzzlePos pos in _WinnerPiece.CurrentPositions)
				{
					if(pos.IsEqual(_WinnerPieceLocation[i]))
					{
						isCurrentSpotMatch = true;
					}
				}
			
				if(!isCurrentSpotMatch)
				{
					IsWinnerInCorrectSpot = false;
					break;
				}
			}
		}
	}
	
	public void SetPuzzlePosStatus(PuzzlePos inPuzzlePos, bool inValue)
	{
		// Writes the flag at the flattened index and does no range check of its own.
		_BoardState[Utils.ConvertXYTo1DIndex(inPuzzlePos.X, inPuzzlePos.Y, _BoardWidth)] = inValue;
	}
	
	private bool IsPuzzlePosInRange(PuzzlePos inPuzzlePos)
	{
		// A cell is in range only when its flattened index lies within the list and X lies in
		// 0..width-1; both conditions are required.
		int index = Utils.ConvertXYTo1DIndex(inPuzzlePos.X, inPuzzlePos.Y, _BoardWidth);
		
		//making sure its not <0 or > size of list
		if(index >= 0 && index < _BoardState.Count && inPuzzlePos.X >= 0 && inPuzzlePos.X < _BoardWidth)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Takes the board to read, so IsMoveAvailable can test against a copy with the moving piece's
	/// own cells cleared.
	/// </summary>
	private bool GetPuzzlePosStatus(PuzzlePos inPuzzlePos, List<bool> inBoardState)
	{
		int index = Utils.ConvertXYTo1DIndex(inPuzzlePos.X, inPuzzlePos.Y, _BoardWidth);
		return inBoardState[index];
	}
	
	private bool GetPuzzlePosStatus(PuzzlePos inPuzzlePos)
	{
		return GetPuzzlePosStatus(inPuzzlePos, _BoardState);
	}
	
	/// <summary>
	/// Reads the live board, so every needed cell, including any that the calling piece itself
	/// holds, must be free.
	/// </summary>
	public bool IsMoveAvailable(List<PuzzlePos> inPositionsNeeded)
	{		
		//check if all are in range,  check if all are false
		foreach(PuzzlePos pos in inPositionsNeeded)
		{
			if(!IsPuzzlePosInRange(pos) || GetPuzzlePosStatus(pos))
			{
				return false;
			}
		}
		
		//otherwise it is available
		return true;
	}
	
	public bool IsWinnerInCorrectSpot { get; private set; }
	
	public GameObject WinnerPieceParent
	{
		get
		{
			return _WinnerPieceParent;
		}
	}
	
	/// <summary>
	/// If IsWinnerInCorrectSpot is true and the winner piece slides down, the move wins at once and
	/// skips the board checks.
	/// </summary>
	public bool IsMoveAvailable(SwipeType inSwipeType, SlideBlockPuzzlePiece inPieceToMove, out bool isWinningMove)
	{		
		List<PuzzlePos> positionsNeeded = new List<PuzzlePos>();
		List<PuzzlePos> currPositions = inPieceToMove.CurrentPositions;
		
		//If winning down
		if(IsWinnerInCorrectSpot && inPieceToMove == _WinnerPiece && inSwipeType == SwipeType.VerticalNegative)
		{
			isWinningMove = true;
			return true;
		}
		
		isWinningMove = false;
			
		//populate with what they need
		switch(inSwipeType)
		{
		// Each case shifts every current cell one step in the swipe direction; a swipe type not
		// handled here leaves the list empty, so the checks below pass.
		case SwipeType.HorizontalNegative:
			foreach(PuzzlePos pos in currPositions)
			{
				Debug.Log("Pos Check: " + pos.X + "," + pos.Y);
				positionsNeeded.Add(new PuzzlePos(new Vector2(pos.X - 1, pos.Y)));
			}
			break;
		case SwipeType.HorizontalPositive:
			foreach(PuzzlePos pos in currPositions)
			{
				Debug.Log("Pos Check: " + pos.X + "," + pos.Y);
				positionsNeeded.Add(new PuzzlePos(new Vector2(pos.X + 1, pos.Y)));
			}
			break;
		case SwipeType.VerticalNegative:
			Debug.Log ("VerticalNegative");
			foreach(PuzzlePos pos in currPositions)
			{
				Debug.Log("Pos Check: " + pos.X + "," + pos.Y);
				positionsNeeded.Add(new PuzzlePos(new Vector2(pos.X, pos.Y - 1)));
			}
			break;
		case SwipeType.VertivalPositive:
			Debug.Log ("VerticalPositive");
			foreach(PuzzlePos pos in currPositions)
			{
				Debug.Log("Pos Check: " + pos.X + "," + pos.Y);
				positionsNeeded.Add(new PuzzlePos(new Vector2(pos.X, pos.Y + 1)));
			}
			break;
		}
		
		foreach(PuzzlePos pos in positionsNeeded)
		{
			Debug.Log("Converted Index is: " + Utils.ConvertXYTo1DIndex(pos.X, pos.Y, _BoardWidth));
		}
		
		//set to false all spots we currently occupy, then do check, or else we will collide with ourselves
		List<bool> currentBoardState = GetBoardStateCopy();
		// Clearing its own cells in a copy stops a piece from blocking itself: a vertical piece at
		// (0,1),(0,2) moving down needs (0,0) and (0,1), and (0,1) is its own.
		foreach(PuzzlePos pos in currPositions)
		{
			currentBoardState[Utils.ConvertXYTo1DIndex(pos.X, pos.Y, _BoardWidth)] = false;
		}
		
		//use the positions we need to look in array to see if its open or false - return that
		foreach(PuzzlePos pos in positionsNeeded)
		{
			// Any needed cell that is off the board or held by another piece rejects the move.
			if(!IsPuzzlePosInRange(pos) || GetPuzzlePosStatus(pos, currentBoardState))
			{
				return false;
			}
		}
		
		// The integer Random.Range excludes the upper bound, so any clip in the list can be
		// picked; sound plays only for allowed moves.
		int i = Random.Range(0, _PuzzlePieceMoveAudioClips.Count);
		_PuzzlePieceMoveAudioSource.clip = _PuzzlePieceMoveAudioClips[i];
		_PuzzlePieceMoveAudioSource.Play();
		
		return true;
							
	}
	
	/// <summary>
	/// Returns a new list, so callers can change flags without touching _BoardState.
	/// </summary>
	public List<bool> GetBoardStateCopy()
	{
		List<bool> copyBoard = new List<bool>();
		
		foreach(bool status in _BoardState)
		{
			copyBoard.Add(status);
		}
		
		return copyBoard;
	}
	
	public PuzzleState GetCurrentState()
	{
		return _PuzzleState;
	}
	
	public string GetName()
	{
		return _PuzzleName;
	}
}

/// <summary>
/// A reference type; pieces hold these objects and change them in place.
/// </summary>
public class PuzzlePos
{
	public PuzzlePos(Vector2 inVector2)
	{
		// The int cast truncates toward zero, so (2.9, -0.5) becomes (2, 0).
		X = (int)inVector2.x;
		Y = (int)inVector2.y;
	}
	
	public void UpdatePos(int inXOffset, int inYOffset)
	{
		X += inXOffset;
		Y += inYOffset;
	}
	
	/// <summary>
	/// Runs the vector through the same truncation before comparing, so (1.4, 3) equals cell (1,
	/// 3).
	/// </summary>
	public bool IsEqual(Vector2 inVector2)
	{
		PuzzlePos pos = new PuzzlePos(inVector2);
	
		return pos.X == X && pos.Y == Y;
	}
	
	public int X {get;set;}
	public int Y {get;set;}
}
