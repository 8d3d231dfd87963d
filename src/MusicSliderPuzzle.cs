/*
 * Checks a row of slider knobs against a winning pattern of position indexes and saves completion
 * through PersistentData. Once the completion event and the return transition for its object
 * arrive, it disables the listed colliders and plays the open animation. A puzzle already saved as
 * completed does those last steps at Start instead of subscribing. Knobs use
 * GetClosestKnobPositions and the KnobMin and KnobMax bounds, all read from one ordered list of
 * heights.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicSliderPuzzle : MonoBehaviour, IPuzzle
{
    private PuzzleState _CurrentState;
    [SerializeField]
    private Animation _OpenAnimation;
    [SerializeField]
    private SelectableObject _SelecteableObjectParent;
    [SerializeField]
    private List<Collider> _CollidersToDisableOnVictory = new List<Collider>();
    [SerializeField]
    private string _UniqueName = string.Empty;
    [SerializeField]
    private List<MusicSliderKnob> _SliderKnobs = new List<MusicSliderKnob>();
    [SerializeField]
    private List<int> _WinningPositionsIndex = new List<int>();
    /// <summary>
    /// Heights are ordered from highest at index 0 to lowest at the end, as KnobMax and KnobMin
    /// assume, and the list must not be empty.
    /// </summary>
    [SerializeField]
    private List<float> _KnobPositions = new List<float>();

    // Use this for initialization
    void Start ()
    {
        _CurrentState = PersistentData.Instance.GetPuzzleState(this);
        // HandleMoveMade reads one winning index per knob, so the two counts need to match.
        if(_SliderKnobs.Count != _WinningPositionsIndex.Count)
        {
            Debug.LogError("Music Slider Puzzle has mismatched winning positions and knobs m8");
        }

        if(GetCurrentState() == PuzzleState.Completed)
        {
            PerformCompleteActions();
        }
        else
        {
            GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
        }
    }

    public void HandlePuzzlesCompleted(string inObjectName)
    {
        if (_SelecteableObjectParent && _SelecteableObjectParent.UniqueName == inObjectName)
        {
            GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
            GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
            GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
            GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
        }
    }

    private void PerformCompleteActions()
    {
        foreach (Collider col in _CollidersToDisableOnVictory)
        {
            col.enabled = false;
        }
        _OpenAnimation.Play();
    }

    private void WinningTransitionComplete(string inSelectableObjectName)
    {
        if (_SelecteableObjectParent.UniqueName == inSelectableObjectName)
        {
            GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
            PerformCompleteActions();
        }
    }

    //Check current locations against win locations
    public void HandleMoveMade()
    {
        _CurrentState = PuzzleState.Started;
        bool hasWon = true;

        for(int i = 0; i < _SliderKnobs.Count; i++)
        {
            // Example: with heights [0.3, 0.1, -0.1] and a winning index of 1, that knob must sit
            // at exactly 0.1.
            float winningPosition = _KnobPositions[_WinningPositionsIndex[i]];
            if (_SliderKnobs[i].transform.localPosition.y != winningPosition)
            {
                hasWon = false;
            }
        }

        if(hasWon)
        {
            _CurrentState = PuzzleState.Completed;
            PersistentData.Instance.UpdatePuzzle(this);
        }
    }

    public float GetClosestKnobPositions(float inYPosition)
    {
        float curClosestPosition = _KnobPositions[0];
        float curClosestDelta = float.MaxValue;
        foreach (float position in _KnobPositions)
        {
            float dif = Mathf.Abs(inYPosition - position);
            // Strict less-than keeps the earlier entry on a tie. Example: 0.15 against [0.3, 0.1,
            // -0.1] gives differences of 0.15, 0.05 and 0.25, so 0.1 is returned.
            if (dif < curClosestDelta)
            {
                curClosestDelta = dif;
                curClosestPosition = position;
            }
        }
        return curClosestPosition;
    }

    public float KnobMax { get { return _KnobPositions[0]; } }
    public float KnobMin
    {
        get { return _KnobPositions[_KnobPositions.Count - 1]; }
    }

    // Update is called once per frame
    void Update () {}

    public PuzzleState GetCurrentState()
    {
        return _CurrentState;
    }

    public string GetName()
    {
        return _UniqueName;
    }
}
