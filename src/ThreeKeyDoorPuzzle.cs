using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The final door's three locks; each is solved when its ring is turned to its winning rotation,
/// and each solved lock starts the next stage of the hallway scare.
/// </summary>
public class ThreeKeyDoorPuzzle : MonoBehaviour, IPuzzle
{
    [System.Serializable]
    public class LockAndWinningRotation
    {
        public FinalDoorLock Lock;
        public float WinningRotation;
    }

    #region Editor Properties

    [SerializeField] private string _UniqueName = string.Empty;
    [SerializeField] private List<LockAndWinningRotation> _Locks = new List<LockAndWinningRotation>();
    [SerializeField] private float _LockRotationInterval = 45.0f;
    [SerializeField] private SelectableObject _SelectableObjectParent;
    [SerializeField] private FinalDoorScare _FinalDoorScare;

    #endregion

    #region Private Variables

    private PuzzleState _CurrentState;
    private int _LocksSolved = 0;

    #endregion

    #region Unity Callbacks

    /// <summary>
    /// Restores the saved keys; the index of a lock in the list is the index of its key.
    /// </summary>
    private void Start()
    {
        _CurrentState = PersistentData.Instance.GetPuzzleState(this);
        bool[] keysUsed = PersistentData.Instance.GetFinalKeysUsed();
        for (int i = 0; i < _Locks.Count; i++)
        {
            if (keysUsed[i])
            {
                _Locks[i].Lock.Solved = true;
                _LocksSolved++;
            }
        }

        if (_CurrentState != PuzzleState.Completed)
        {
            GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
        }
    }

    #endregion

    public void HandlePuzzlesCompleted(string inObjectName)
    {
        if (_SelectableObjectParent && _SelectableObjectParent.UniqueName == inObjectName)
        {
            GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
            GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
            GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
            GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
        }
    }

    private void WinningTransitionComplete(string inSelectableObjectName)
    {
        if (_SelectableObjectParent.UniqueName == inSelectableObjectName)
        {
            GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
            _FinalDoorScare.PuzzleReturnedToDoor();
        }
    }

    /// <summary>
    /// Called by a lock when the player lets go of it. Exact float comparison: the winning rotation
    /// must lie on the lock's grid of intervals.
    /// </summary>
    public void HandleMoveMade()
    {
        for (int i = 0; i < _Locks.Count; i++)
        {
            FinalDoorLock doorLock = _Locks[i].Lock;
            if (!doorLock.Solved && doorLock.LocalRot == _Locks[i].WinningRotation)
            {
                doorLock.Solved = true;
                PersistentData.Instance.SetFinalKeyUsed(i);
                // The first solved lock starts the hallway scare.
                if (_LocksSolved == 0)
                {
                    _FinalDoorScare.FinalDoorStarted();
                }
                _FinalDoorScare.HandleLockCompleted(_LocksSolved);
                _LocksSolved++;
            }
        }

        if (_LocksSolved == _Locks.Count && _CurrentState != PuzzleState.Completed)
        {
            _CurrentState = PuzzleState.Completed;
            PersistentData.Instance.UpdatePuzzle(this);
        }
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

    /// <summary>
    /// Shared by the locks so only one is held at a time.
    /// </summary>
    public bool LockSelected
    {
        get;
        set;
    }

    public float LockRotationInterval
    {
        get { return _LockRotationInterval; }
    }

    #endregion
}
