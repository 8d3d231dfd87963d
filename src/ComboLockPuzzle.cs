/*
 * A combination lock made of several wheels; each wheel's rotation is turned into a digit by
 * looking up its rounded Euler angles. After each move, the wheel digits are compared in order
 * with _WinningValues, and a full match saves the puzzle as Completed. The win plays out through
 * GameInstance events: the completed event for its SelectableObject plays the win audio and leaves
 * the item. When the item is back at its origin, the listed colliders are turned off and the win
 * object is selected. A lock already solved when the scene loads gets its colliders turned off and
 * the win object's collider turned on right away.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboLockPuzzle : MonoBehaviour, IPuzzle
{
	#region Editor Properties
	[SerializeField]
	private string						_UniqueName = string.Empty;

	[SerializeField]
	private List<ComboLockPuzzleWheel>	_Wheels = new List<ComboLockPuzzleWheel>();

	[SerializeField]
	private List<int>					_WinningValues = new List<int>();

	[SerializeField]
	private SelectableObject			_SelectableObject;

	[SerializeField]
	private SelectableObject			_ObjectToSelectOnWin;

	[SerializeField]
	private List<Collider>				_CollidersToDisableOnVictory = new List<Collider>();
	#endregion

	#region Private Variables
	PuzzleState							_CurrentState;
	Dictionary<Vector3, int> 			_WheelRotationValueLookup = new Dictionary<Vector3, int>();
	#endregion

	#region IPuzzle implemenation functions

	public PuzzleState GetCurrentState()
	{
		return _CurrentState;
	}

	public string GetName()
	{
		return _UniqueName;
	}

	#endregion

	#region Unity Callbacks
	void Start () 
	{
		_WheelRotationValueLookup.Clear();
		// Ten keys, one per digit, in 36° steps. Keys with y and z at 180 are how Euler angles
		// report an X tilt past 90°; for example, (36,180,180) is the same pose as X = 144. Digit
		// 1 is (36,180,180).
		_WheelRotationValueLookup.Add(new Vector3(0, 180, 180), 0);
		_WheelRotationValueLookup.Add(new Vector3(36, 180, 180), 1);
		_WheelRotationValueLookup.Add(new Vector3(72, 180, 180), 2);
		_WheelRotationValueLookup.Add(new Vector3(72, 0, 0), 3);
		_WheelRotationValueLookup.Add(new Vector3(36, 0, 0), 4);
		_WheelRotationValueLookup.Add(new Vector3(0, 0, 0), 5);
		_WheelRotationValueLookup.Add(new Vector3(324, 0, 0), 6);
		_WheelRotationValueLookup.Add(new Vector3(288, 0, 0), 7);
		_WheelRotationValueLookup.Add(new Vector3(288, 180, 180), 8);
		_WheelRotationValueLookup.Add(new Vector3(324, 180, 180), 9);		

		// The wheels only get their PuzzleParent when the saved state is not Completed.
		_CurrentState = PersistentData.Instance.GetPuzzleState(this);

		if(GetCurrentState() == PuzzleState.Completed)
		{
			// disable colliders
			foreach (Collider item in _CollidersToDisableOnVictory)
			{
				item.enabled = false;
			}

			// activate bookshelf
			_ObjectToSelectOnWin.GetComponent<Collider>().enabled = true;
		}
		else
		{
			GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
			foreach (ComboLockPuzzleWheel item in _Wheels)
			{
				item.PuzzleParent = this;
			}
		}
	}

	public void HandleMoveMade()
	{
		bool isMatch = true;
		for (int i=0; i < _Wheels.Count; ++i)
		{
			// _WinningValues is read by wheel index, so it needs at least as many entries as
			// _Wheels.
			if(_Wheels[i].CurrentValue != _WinningValues[i])
			{
				isMatch = false;
			}
		}

		// Nothing here sets the state back, so once solved the lock stays Completed.
		if(isMatch)
		{
			_CurrentState = PuzzleState.Completed;
        	PersistentData.Instance.UpdatePuzzle(this);
		}
	}

	public void HandlePuzzlesCompleted(string inObjectName)
	{
        if (_SelectableObject && _SelectableObject.UniqueName == inObjectName)
		{
			GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
			GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
			GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
			GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
		}
	}

	void WinningTransitionComplete(string inSelectableObjectName)
	{
		if(_SelectableObject.UniqueName == inSelectableObjectName)
		{
			// Removed as soon as it fires, so later trips of this object back to its origin do
			// nothing.
			GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
			PerformCompleteActions();
		}
	}

	void PerformCompleteActions()
	{
		// disable colliders
		foreach (Collider item in _CollidersToDisableOnVictory)
		{
			item.enabled = false;
		}

		// The colliders are turned off before the win object is selected.
		_ObjectToSelectOnWin.OnSelected();
		
	}
	
	void Update () 
	{
		
	}
	#endregion

	#region Public Functions

	public int GetValueForRotation(Vector3 inRotation)
	{
		// Rounding absorbs float error, so 35.9998 matches the key 36. The rounded vector must
		// still equal a key exactly, so 360 does not match 0.
		Vector3 newRotation = new Vector3(Mathf.Round(inRotation.x), Mathf.Round(inRotation.y), Mathf.Round(inRotation.z));
		int newValue;
		if(_WheelRotationValueLookup.TryGetValue(newRotation, out newValue))
		{
			return newValue;
		}
		else
		{
			Debug.LogError("Unsupported combo Lock Puzzle Rotation: " +  inRotation);
			// -1 is returned for any pose not in the table, so it never matches a digit in
			// _WinningValues.
			return -1;
		}
	}

	#endregion
}
