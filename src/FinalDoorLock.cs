/*
 * A rotating lock ring that the player selects, turns by swipes in steps of the puzzle's
 * LockRotationInterval, and leaves with the app button, which reports the move to
 * ThreeKeyDoorPuzzle. While the puzzle's LockSelected flag is set, no lock that checks it can be
 * highlighted or selected. A solved lock ignores both highlighting and selection.
 */
using UnityEngine;

public class FinalDoorLock : SelectableInteractor
{
	#region Inspector Variables

	[SerializeField]
    private ThreeKeyDoorPuzzle _PuzzleParent;
	
	[SerializeField]
	private SelectableObject _SelectableObjectParent;
	
	[SerializeField]
	private float _StartRotation;
	
	[SerializeField]
	private Renderer _OuterRingRenderer;
	
	[SerializeField]
	private Renderer _InnerRingRenderer;
	
	[SerializeField]
	private Material _HighlightOuterRingMaterial;
	
	[SerializeField]
	private Material _DefaultOuterRingMaterial;
	
	[SerializeField]
	private GameObject _OuterRing;
	
	#endregion
	
	#region Hidden Variables
	
	private bool _IsSelected;
	
	private float _LocalRot;
	
	private bool _Solved;
	
	#endregion

	#region Getters/Setters
	
	public bool Solved
	{
		get { return _Solved; }
		set { _Solved = value; }
	}
	
	public float LocalRot
	{
		get { return _LocalRot; }
	}
	#endregion
	
    public override void OnHighlighted() 
	{
        if(!_PuzzleParent.LockSelected && !_Solved)
		{
            base.OnHighlighted();
            _OuterRingRenderer.material = _HighlightOuterRingMaterial;
            _InnerRingRenderer.material = _HighlightOuterRingMaterial;
		}
    }

    public override void OnUnHighlighted() 
	{
        if(!_PuzzleParent.LockSelected && !_Solved)
		{
            base.OnUnHighlighted();
            _OuterRingRenderer.material = _DefaultOuterRingMaterial;
            _InnerRingRenderer.material = _DefaultOuterRingMaterial;
		}
    }

	public override void WhileHighlighted() 
	{
        if(!_PuzzleParent.LockSelected && !_Solved)
		{
            _OuterRingRenderer.material = _HighlightOuterRingMaterial;
            _InnerRingRenderer.material = _HighlightOuterRingMaterial;
		}
	}

    public override void OnSelected()
    {
        // The _IsSelected check stops a second swipe subscription, which would turn the ring twice
        // per swipe, and Update removes the handler on exit.
        if(!_IsSelected && !_Solved && !_PuzzleParent.LockSelected)
		{
            base.OnSelected();
          
		  	_IsSelected = true;
            _OuterRingRenderer.material = _HighlightOuterRingMaterial;
            _InnerRingRenderer.material = _DefaultOuterRingMaterial;
            
			GameInstance.Instance.ControllerSwipeEvent += HandleControllerSwipe;
			
            _SelectableObjectParent.TransitionToChildObjectNoRotate();
			_PuzzleParent.LockSelected = true;
		}
    }

    public override void OnUnSelected() {
        base.OnUnSelected();
    }
	
	public void HandleControllerSwipe(SwipeType inSwipeType)
	{
		if(inSwipeType == SwipeType.HorizontalNegative)
		{
			float tempRot = _LocalRot + _PuzzleParent.LockRotationInterval;
			
			// A full turn wraps back: with an interval of 45, 315 becomes 0 again.
			if(tempRot >= 360)
			{
				tempRot = tempRot - 360;
			}
			else if(tempRot < 0)
			{
				tempRot = 360 + tempRot;
			}
			
			_LocalRot = tempRot;
			
			Debug.Log("Local Rot is " + _LocalRot);
		}
		else if(inSwipeType == SwipeType.HorizontalPositive)
		{
			// Turning the other way: with interval 45, 0 minus 45 gives -45, which wraps to 315.
			float tempRot = _LocalRot - _PuzzleParent.LockRotationInterval;
			
			if(tempRot > 360)
			{
				tempRot = _PuzzleParent.LockRotationInterval;
			}
			else if(tempRot < 0)
			{
				tempRot = 360 + tempRot;
			}
			
			_LocalRot = tempRot;
		}
		
		// The ring turns about its local x axis, and any other swipe type leaves _LocalRot as it
		// is.
		_OuterRing.transform.localRotation = Quaternion.Euler(new Vector3(_LocalRot, 0f, 0f));
	}
	
	private void Start()
	{
		// Ring and stored angle are set together, so LocalRot matches the shown angle from the
		// first frame.
		_OuterRing.transform.localRotation = Quaternion.Euler(new Vector3(_StartRotation, 0f, 0f));
		_LocalRot = _StartRotation;
	}
	
	private void Update()
	{
		// The app button is the exit: the handler is removed, the player leaves the item, the
		// material is reset and LockSelected is cleared before the puzzle's HandleMoveMade runs.
		if(_IsSelected && GvrController.AppButtonDown)
		{
			_IsSelected = false;
			
			GameInstance.Instance.ControllerSwipeEvent -= HandleControllerSwipe;
			GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
			
			_OuterRingRenderer.material = _DefaultOuterRingMaterial;
			
			_PuzzleParent.LockSelected = false;
			
			_PuzzleParent.HandleMoveMade();
		}
	}
}
