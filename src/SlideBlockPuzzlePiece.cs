/*
 * Drives one sliding piece from the cursor. While the piece is selected, a cursor drift of more
 * than one step along X or Y from the recorded start makes the piece ask its parent puzzle whether
 * that swipe fits. An allowed move shifts the transform one fixed step, updates its grid cells and
 * the parent's board flags, then reports through HandleMoveCompleted. A winning move instead
 * pushes the piece out two steps and reparents it. Once the parent is completed, highlight and
 * selection changes are skipped, and entering either also requires the set waypoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlideBlockPuzzlePiece : SelectableInteractor {	
	private enum State
	    {
	        Stationary = 0,
	        Moving = 1
	    }
	
	[SerializeField] private List<Vector2> _InitialPositions = new List<Vector2>();
	private List<PuzzlePos> _CurrentPositions = new List<PuzzlePos>();
	private bool _IsSelected = false;
	
	/// <summary>
	/// One grid cell in local units; _MoveThreshold uses the same value, so a cursor drift of one
	/// cell triggers a move.
	/// </summary>
	private float _PuzzleMoveAmount = 0.0308f;
	
	private Vector2 _StartPosition = Vector2.zero;
	private float _MoveThreshold = 0.0308f;
	
	public override void OnHighlighted()
	{
		if(PuzzleParent.GetCurrentState() != PuzzleState.Completed && GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _OptionalWaypointRequirement)
		{	
			base.OnHighlighted();
		}
	}
	
	public override void OnUnHighlighted()
	{
		if(PuzzleParent.GetCurrentState() != PuzzleState.Completed)
		{
			base.OnUnHighlighted();
		}
	}
	
	public override void OnSelected()
	{
		if(PuzzleParent.GetCurrentState() != PuzzleState.Completed && GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _OptionalWaypointRequirement)
		{
			base.OnSelected();
			_IsSelected = true;
			// World x and y of the piece at selection; Update measures cursor drift from here.
			_StartPosition = new Vector2(transform.position.x,transform.position.y);
		}
	}
	
	public override void OnUnSelected()
	{
		if(PuzzleParent.GetCurrentState() != PuzzleState.Completed)
		{
			// Releasing the piece clears its highlight as well as its selection.
			base.OnUnHighlighted();
			base.OnUnSelected();
			_IsSelected = false;
			_StartPosition = Vector2.zero;
		}
	}
	
	private void OnPieceMoved(SwipeType inSwipeType)
	{	
	
		//check to see if position is allowed
		//may also move differently dependent on being the winner piece
		bool isWinningMove;
		if(PuzzleParent.GetCurrentState() != PuzzleState.Completed && PuzzleParent.IsMoveAvailable(inSwipeType, this, out isWinningMove))
		{
			if(isWinningMove)
			{
				Vector3 localPos = transform.localPosition;
				// The winning slide pushes the piece two steps along local z, restores the default
				// materials and reparents it under WinnerPieceParent; its grid cells are not
				// updated.
				localPos.z -= (_PuzzleMoveAmount * 2);
				transform.localPosition = localPos;
				foreach(Renderer renderer in _Renderers)
				{
					renderer.material = _DefaultMaterial;
				}

				transform.parent = PuzzleParent.WinnerPieceParent.transform;
			}
			else if(inSwipeType == SwipeType.HorizontalPositive)
			{
				Vector3 localPos = transform.localPosition;
				// Grid X and local x run in opposite directions: HorizontalPositive adds 1 to grid
				// X while lowering local x.
				localPos.x -= _PuzzleMoveAmount;
				transform.localPosition = localPos;
			
				if(!isWinningMove)
				{
					UpdateCurrentPositions(1, 0);
				}
			}
			else if(inSwipeType == SwipeType.HorizontalNegative)
			{
				Vector3 localPos = transform.localPosition;
				localPos.x += _PuzzleMoveAmount;
				transform.localPosition = localPos;
			
				if(!isWinningMove)
				{
					UpdateCurrentPositions(-1, 0);
				}	
			}
			else if(inSwipeType == SwipeType.VerticalNegative)
			{
				//cube is rotated, so we are actually doing z instead of y
				Vector3 localPos = transform.localPosition;
				localPos.z -= _PuzzleMoveAmount;
				transform.localPosition = localPos;
				
				if(!isWinningMove)
				{
					UpdateCurrentPositions(0, -1);
				}			
			}
			else if(inSwipeType == SwipeType.VertivalPositive)
			{
				//cube is rotated, so we are actually doing z instead of y
				Vector3 localPos = transform.localPosition;
				localPos.z += _PuzzleMoveAmount;
				transform.localPosition = localPos;
				
				if(!isWinningMove)
				{
					UpdateCurrentPositions(0, 1);
				}	
			}
				
			// Resetting the start after a move means another full step of drift is needed for the
			// next move; a rejected move leaves the start unchanged, so the check repeats every
			// frame while the cursor stays out.
			_StartPosition = new Vector2(transform.position.x, transform.position.y);
			PuzzleParent.HandleMoveCompleted(isWinningMove);
		}
	}
							
	public List<PuzzlePos> CurrentPositions
	{
		get
		{
			// Built lazily from _InitialPositions on first access, then changed in place by
			// UpdateCurrentPositions.
			if(_CurrentPositions.Count == 0)
			{
				//create 
				foreach(Vector2 pos in _InitialPositions)
				{
					_CurrentPositions.Add(new PuzzlePos(pos));
				}
			}
			
			return _CurrentPositions;
		}
	}
	
	public void Update()
	{
		if(_IsSelected)
		{
			//get pos of puzzle vs. click space - potentially use player's camera
			float currXOffset = GameInstance.Instance.CurrentPlayer.InteractionCursor.transform.position.x - _StartPosition.x;
			float currYOffset = GameInstance.Instance.CurrentPlayer.InteractionCursor.transform.position.y - _StartPosition.y;
			// For example, a cursor 0.05 right of the start exceeds 0.0308 and maps to
			// HorizontalNegative. Both offsets are taken before any move, so when both exceed the
			// threshold the vertical check still uses the old start.
			if(Mathf.Abs(currXOffset) > _MoveThreshold)
			{
				SwipeType swipeType = currXOffset > 0f ? SwipeType.HorizontalNegative : SwipeType.HorizontalPositive;
				OnPieceMoved(swipeType);
			}
					
			if(Mathf.Abs(currYOffset) > _MoveThreshold)
			{
				SwipeType swipeType = currYOffset > 0f ? SwipeType.VertivalPositive : SwipeType.VerticalNegative;
				OnPieceMoved(swipeType);		
			}
		}
	}
	
	private void UpdateCurrentPositions(int inXOffset, int inYOffset)
	{
		//set to false before updating positions
		foreach(PuzzlePos pos in _CurrentPositions)
		{
			// Clearing every old cell before setting any new one matters when a piece moves along
			// its length: moving (1,0),(2,0) by +1 in a single pass would clear (2,0) just after
			// setting it, leaving only (3,0) marked.
			PuzzleParent.SetPuzzlePosStatus(pos, false);
			pos.UpdatePos(inXOffset, inYOffset);
		}
		
		//set to true after you have new numbers
		foreach(PuzzlePos pos in _CurrentPositions)
		{
			PuzzleParent.SetPuzzlePosStatus(pos, true);
		}
	}
	
	public SlideBlockPuzzle PuzzleParent {get;set;}
}
