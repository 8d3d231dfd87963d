using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colour wheels on the armoire's back door; it is solved when every listed wheel holds only its
/// winning colour. The gem inserter starts it.
/// </summary>
public class ArmoireBackDoorPuzzle : MonoBehaviour, IPuzzle
{
    private PuzzleState _CurrentState;
    [SerializeField] private string _UniqueName = string.Empty;
    [SerializeField] private List<ArmoireBackDoorPuzzleRotator> _Rotators = new List<ArmoireBackDoorPuzzleRotator>();
    [SerializeField] private List<Animation> _OnWinAnimations = new List<Animation>();
    [SerializeField] private SelectableObject _SelectableObjectParent;
    [SerializeField] private List<Collider> _CollidersToDisableOnVictory = new List<Collider>();
    [SerializeField] private Transform _CustomSubtitlePosition;
    [SerializeField] private Material _PieceSelectedMaterial;
    [SerializeField] private Material _DefaultMaterial;

    /// <summary>
    /// Raised once the won puzzle's object is back at its origin and the door is opening.
    /// </summary>
    public Action OnWinningTransitionComplete;

    public void StartPuzzle()
    {
        _CurrentState = PuzzleState.Started;
        PersistentData.Instance.UpdatePuzzle(this);
        GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
    }

    /// <summary>
    /// A completed puzzle is restored by DeadBodyGhostScare, which calls PerformCompleteActions.
    /// </summary>
    private void Start()
    {
        _CurrentState = PersistentData.Instance.GetPuzzleState(this);
        if (GetCurrentState() == PuzzleState.Started)
        {
            GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
        }
    }

    public void HandlePuzzlesCompleted(string inObjectName)
    {
        if (_SelectableObjectParent && _SelectableObjectParent.UniqueName == inObjectName)
        {
            GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
            GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
            GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
            // The door opens once the examined object has gone back to its place.
            GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
        }
    }

    private void WinningTransitionComplete(string inSelectableObjectName)
    {
        if (_SelectableObjectParent.UniqueName == inSelectableObjectName)
        {
            GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
            // Saved only now, so a restart before the door opens finds the puzzle Started.
            PersistentData.Instance.UpdatePuzzle(this);
            PerformCompleteActions();
            if (OnWinningTransitionComplete != null)
            {
                OnWinningTransitionComplete();
            }
        }
    }

    /// <summary>
    /// Turns the listed colliders off and opens the back door.
    /// </summary>
    public void PerformCompleteActions()
    {
        foreach (Collider col in _CollidersToDisableOnVictory)
        {
            col.enabled = false;
        }

        foreach (Animation animation in _OnWinAnimations)
        {
            animation.Play();
        }
    }

    /// <summary>
    /// Called by a wheel when its turn ends.
    /// </summary>
    public void HandleMoveFinished()
    {
        foreach (ArmoireBackDoorPuzzleRotator rotator in _Rotators)
        {
            if (!rotator.HasWinningPieces)
            {
                return;
            }
        }

        _CurrentState = PuzzleState.Completed;
    }

    /// <summary>
    /// Shared by every wheel, so only one turns at a time.
    /// </summary>
    public bool IsWheelRotating
    {
        get;
        set;
    }

    public Material PieceSelectedMaterial
    {
        get { return _PieceSelectedMaterial; }
    }

    public Material DefaultMaterial
    {
        get { return _DefaultMaterial; }
    }

    public PuzzleState GetCurrentState()
    {
        return _CurrentState;
    }

    public string GetName()
    {
        return _UniqueName;
    }

    public Transform SubtitlePosition
    {
        get { return _CustomSubtitlePosition; }
    }
}
