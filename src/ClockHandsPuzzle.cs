/*
 * A puzzle that checks two ClockHand angles against winning values and saves its state through
 * PersistentData. Each move reported by a hand marks the puzzle Started and, on an exact match,
 * Completed. The win plays out through GameInstance events. When the completed event names this
 * puzzle's SelectableObject, it plays the win audio, leaves the item and waits for the item to
 * return to its origin. Then it selects the gem drawer and reapplies the saved state, which turns
 * off the colliders.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClockHandsPuzzle : MonoBehaviour, IPuzzle
{
    #region Editor Properties

    [SerializeField]
    private string              _UniqueName = string.Empty;
	[SerializeField]
	private float 				_WinningMinuteHandRotation = 0;

	[SerializeField]
	private float 				_WinningHourHandRotation = 0;

	[SerializeField]
	private ClockHand			_MinuteHand;

	[SerializeField]
	private ClockHand			_HourHand;		

    [SerializeField]
    private Transform           _CustomSubtitlePosition;

    [SerializeField]
    private float               _DegreeInterval = 20f;

	[SerializeField]
	private SelectableObject	_SelectableObjectParent;

	[SerializeField]
	private SelectableObject    _GemDrawer;

    [SerializeField]
    private Collider            _GemDrawerBlocker;

    [SerializeField]
	private List<Collider>		_PostWinCollidersToDisable = new List<Collider>();
    #endregion

    #region Private Variables

	/// <summary>
	/// Shared with both ClockHand instances so only one hand is selected at a time.
	/// </summary>
	public bool			HandSelected = false;

    PuzzleState			_CurrentState;


    #endregion

    #region Unity Callbacks
    void Start()
	{
		HandlePuzzleState();
	}

	void Update () 
	{
		
	}
    #endregion

	void HandlePuzzleState()
	{
		// Reads the saved state again on every call, so when it runs after a win it sees Completed
		// and takes the collider-disabling branch.
		PuzzleState savedState = PersistentData.Instance.GetPuzzleState(this);
		_CurrentState = savedState;
		if(savedState == PuzzleState.Completed)
		{
			foreach (Collider item in _PostWinCollidersToDisable)
			{
				item.enabled = false;
			}
            _GemDrawerBlocker.enabled = false;
		}
		else
		{
			// The listener is added only while the puzzle is unsolved, and it is removed when the
			// matching event arrives.
			GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
		}
	}

	public void HandlePuzzlesCompleted(string inObjectName)
	{
        // Events for any other object are ignored.
        if (_SelectableObjectParent && _SelectableObjectParent.UniqueName == inObjectName)
		{
			GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
			GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
			GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
			// Unsubscribed in WinningTransitionComplete once the matching object arrives at its
			// origin.
			GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
		}
	}
	private void WinningTransitionComplete(string inSelectableObjectName)
	{
		if(_SelectableObjectParent.UniqueName == inSelectableObjectName)
		{
			GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
			// The drawer is opened first, then HandlePuzzleState turns off the post-win colliders
			// and the drawer blocker.
			_GemDrawer.OnSelected();
			HandlePuzzleState();
		}
	}

	public void HandleMoveMade()
	{
		// Only the first move moves the state off Unstarted.
		if(_CurrentState == PuzzleState.Unstarted)
		{
			_CurrentState = PuzzleState.Started;
			PersistentData.Instance.UpdatePuzzle(this);
		}

		bool allWon = false;

		Debug.Log("Hour Rot: " + _HourHand.LocalRotation);
		Debug.Log("Min Rot: " + _MinuteHand.LocalRotation);
		// Exact float equality works only if the winning angles lie on a hand's stepping grid.
		// With start 0 and interval 20, a hand can only reach 0, 20, …, 340.
		if(_HourHand.LocalRotation == _WinningHourHandRotation && _MinuteHand.LocalRotation == _WinningMinuteHandRotation)
		{
			allWon = true;
		}

		if(allWon)
		{
			_CurrentState = PuzzleState.Completed;
			PersistentData.Instance.UpdatePuzzle(this);
		}
		else
		{
		}
	}

    /// <summary>
    /// The step size each ClockHand uses per swipe.
    /// </summary>
    public float WheelDegreeInterval
    {
        get { return _DegreeInterval; }
    }


	#region IPuzzle implemenation
	public PuzzleState GetCurrentState()
	{
		return _CurrentState;
	}
	public string GetName()
	{
		return _UniqueName;
	}

	#endregion

    #region Public Properties
    public Transform SubtitlePosition
    {
        get { return _CustomSubtitlePosition; }
    }
    #endregion
}
