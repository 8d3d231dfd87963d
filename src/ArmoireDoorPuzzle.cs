/*
 * Runs a ring puzzle whose state persists through PersistentData. Start restores the state,
 * StartPuzzle moves it to Started and shows ring 1, and each ring move calls HandleMoveMade, which
 * marks it Completed once every ring sits near zero. The win effects wait on two events: a
 * matching puzzles-completed notice exits the current selection and subscribes to the
 * return-to-origin event. Only that event runs PerformCompleteActions.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmoireDoorPuzzle : MonoBehaviour, IPuzzle
{
    private PuzzleState _CurrentState;
    private bool _HasGivenHint = false;
    [SerializeField] private string _UniqueName = string.Empty;
    [SerializeField] private List<ArmoireDoorPuzzleRing> _PuzzleRings = new List<ArmoireDoorPuzzleRing>();
    [SerializeField] private List<Animation> _OnWinAnimations = new List<Animation>();
    [SerializeField] private AudioSource _OnWinAudioSource;
    [SerializeField] private SelectableObject _SelectableObjectParent;
    [SerializeField] private List<Collider> _CollidersToDisableOnVictory = new List<Collider>();
    [SerializeField] private Transform _DoorParent;
    [SerializeField] private Transform _CustomSubtitlePosition;
    [SerializeField] private Transform _InUseSubtitlePosition;
    [SerializeField] private GameObject _RandomArmoireSFX;
    /// <summary>
    /// Degrees a ring turns per swipe; with 20, eighteen steps make a full turn.
    /// </summary>
    [SerializeField] private float _DegreeInterval = 20;
  
    public void StartPuzzle()
    {
        _CurrentState = PuzzleState.Started;
        // Ring 1 stays hidden until the puzzle starts, either here or on load in Start.
        _PuzzleRings[1].gameObject.SetActive(true);
        PersistentData.Instance.UpdatePuzzle(this);

       GameInstance.Instance.Subtitles.TryShowSubtitle("MissingArmoireLockPlaced", 3, _CustomSubtitlePosition, false);

        // Only this event is added here. The examine-hint handler was already subscribed in Start
        // while the puzzle had not started.
        GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
    }

    private void HandleObjectBeingExamined(string inExaminedObjectName)
    {
        if (inExaminedObjectName == _SelectableObjectParent.UniqueName)
        {
            GameInstance.Instance.Subtitles.TryShowSubtitle("ArmoireLockHint", 0, _InUseSubtitlePosition, true);
        }
    }

    private void Start()
    {
        // A Completed state replays the win effects at once. Any other state keeps the examine
        // hint subscribed.
        _CurrentState = PersistentData.Instance.GetPuzzleState(this);
        if (GetCurrentState() == PuzzleState.Completed)
        {
            PerformCompleteActions();
        }
        else if (GetCurrentState() == PuzzleState.Started)
        {
            _PuzzleRings[1].gameObject.SetActive(true);
            GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
            GameInstance.Instance.HandleObjectBeingExamined += HandleObjectBeingExamined;
        }
        else
        {
            _PuzzleRings[1].gameObject.SetActive(false);
            GameInstance.Instance.HandleObjectBeingExamined += HandleObjectBeingExamined;
        }
    }

    public void HandlePuzzlesCompleted(string inObjectName)
    {
        // The parent is null-checked before its name is compared, so a puzzle without a parent
        // ignores the notice.
        if (_SelectableObjectParent && _SelectableObjectParent.UniqueName == inObjectName)
        {
            GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
            GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
            GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
            // The win effects are deferred until a return-to-origin event with the parent's name
            // arrives.
            GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
        }
    }

    private void WinningTransitionComplete(string inSelectableObjectName)
    {
        if (_SelectableObjectParent.UniqueName == inSelectableObjectName)
        {
            GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
            PerformCompleteActions();
        }
    }

    private void PerformCompleteActions()
    {
        // After this, the object follows _DoorParent.
        transform.parent = _DoorParent;

        foreach (Collider col in _CollidersToDisableOnVictory)
        {
            col.enabled = false;
        }

        foreach (Animation animation in _OnWinAnimations)
        {
            animation.Play();
        }
        // Destroys the object holding the random armoire sounds before the win sound plays.
        Destroy(_RandomArmoireSFX);
        _OnWinAudioSource.Play();
    }

    public void HandleMoveMade()
    {
        bool isComplete = true;
        foreach (ArmoireDoorPuzzleRing ring in _PuzzleRings)
        {
            // eulerAngles gives 0 to 360, so the < -1 branch never fires and about 359 counts as
            // unsolved; a ring must land near 0. A half turn reads back as (0, 180, 180).
            Vector3 ringRot = ring.transform.localRotation.eulerAngles;
            if (ringRot.x > 1 || ringRot.x < -1 || ringRot.y > 1 || ringRot.z > 1)
            {
                isComplete = false;
                break;
            }
        }

        // Completion is only recorded here. The visible win effects come later, through
        // HandlePuzzlesCompleted.
        if (isComplete)
        {
            GameInstance.Instance.Subtitles.ImmediateFadeOut();
            _CurrentState = PuzzleState.Completed;
            PersistentData.Instance.UpdatePuzzle(this);
        }
    }

    void Update()
    {
    }

    public float GetClosestValidDegree(float inDegree)
    {
        // Snaps to the nearest multiple of 30, not of _DegreeInterval. For example, 44 gives 30,
        // 346 gives 360, which becomes 0, and 15 gives 0, because Mathf.Round sends halves to the
        // even integer.
        float newDegree = Mathf.Round(inDegree / 30) * 30;
        if (newDegree == 360)
        {
            newDegree = 0;
        }
        return newDegree;
    }

    public bool RingSelected
    {
        get;
        set;
    }

    public float WheelDegreeInterval
    {
        get { return _DegreeInterval; }
    }

    public SelectableObject SelectableObjectParent
    {
        get { return _SelectableObjectParent; }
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
