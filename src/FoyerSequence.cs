/*
 * Runs the foyer ending. Start checks whether the player begins on the foyer waypoint, whether the
 * final puzzle is already completed, or whether the sequence must wait for the puzzle-completed
 * event. When the final puzzle's object returns to its origin, the foyer waypoint and fog turn on.
 * Reaching the foyer starts loading the credits scene without activating it. Selecting the fake
 * waypoint cues the end doll in FinalDoorScare, and the credits scene activates once its stinger
 * has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoyerSequence : MonoBehaviour
{
    [System.Serializable]
    public class DoorAndOpenRotation
    {
        public GameObject Door;
        public float DoorRotation;
    }

    /// Used to track current state of the sequence
    enum CurrentState
    {
        WaitingForEntrance,
        OnFoyerWaypoint,
        TriedFakeWaypoint,
        SeenGirl,
        FallenDownStairs
    }
    CurrentState _State = CurrentState.WaitingForEntrance;

    /// Waypoint for the foyer
    [SerializeField]
    private Waypoint _FoyerWaypoint;

    /// Waypoint before the foyer, to disable it
    [SerializeField]
    private Waypoint _LastHallwayWaypoint;

    /// Waypoint Object to disable it
    [SerializeField]
    private Waypoint _FakeWaypoint;

    /// Doors that need to be closed
    [SerializeField]
    private List<DoorAndOpenRotation> _DoorRotations = new List<DoorAndOpenRotation>();

    /// The final locked puzzle at the end of the sequence
    [SerializeField]
    private SelectableObject _FinalPuzzleSelectableObject;
    [SerializeField]
    private ThreeKeyDoorPuzzle _FinalPuzzle;

    /// The final door's scare script
    [SerializeField]
    private FinalDoorScare _FinalDoorScare;

    /// Fog outside the foyer window
    [SerializeField]
    private GameObject _FoyerFog;
    AsyncOperation _LevelLoadASync;

    void Start()
    {
        // Starting on the foyer waypoint sets up the end state at once: the hallway behind is
        // closed, the fog is shown, the fake waypoint is hooked, the doors are shut and credits
        // begin loading.
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _FoyerWaypoint)
        {
            _LastHallwayWaypoint.IsEnabled = false;
            _FoyerWaypoint.IsEnabled = true;
            _FoyerFog.SetActive(true);
            _FakeWaypoint.OnWaypointSelected += FakeWaypointSelected;
            _State = CurrentState.OnFoyerWaypoint;
            foreach(DoorAndOpenRotation rot in _DoorRotations)
            {
                // Each door is set to -90 on X and its stored angle on Z.
                rot.Door.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0, rot.DoorRotation));
            }
            // With allowSceneActivation false, the scene loads in the background but does not
            // switch until the flag is set true.
            _LevelLoadASync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Credits");
            _LevelLoadASync.allowSceneActivation = false;
        }
        else if (PersistentData.Instance.GetPuzzleState(_FinalPuzzle) == PuzzleState.Completed)
        {
            _FoyerWaypoint.IsEnabled = true;
            _FoyerFog.SetActive(true);
        }
        else
        {
            // Only this branch listens for puzzle completion; the other two already have the foyer
            // enabled.
            GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
        }
    }

    void FakeWaypointSelected()
    {
        _FakeWaypoint.IsEnabled = false;
        _FakeWaypoint.gameObject.SetActive(false);
        _State = CurrentState.TriedFakeWaypoint;
        _FinalDoorScare.CueEndDoll();
    }

    void Update()
    {
        switch(_State)
        {
            case CurrentState.WaitingForEntrance:
                if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _FoyerWaypoint)
                {
                    _LastHallwayWaypoint.IsEnabled = false;
                    _State = CurrentState.OnFoyerWaypoint;
                    // Moving to OnFoyerWaypoint on this same frame keeps the fake-waypoint handler
                    // from being added twice.
                    _FakeWaypoint.OnWaypointSelected += FakeWaypointSelected;
                    _LevelLoadASync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Credits");
                    _LevelLoadASync.allowSceneActivation = false;
                }
                break;
            case CurrentState.OnFoyerWaypoint:
                break;
            case CurrentState.TriedFakeWaypoint:
                if (_FinalDoorScare.FinalStingerFinished)
                {
                    // The credits scene was preloaded on reaching the foyer, so this only lets it
                    // switch in.
                    _LevelLoadASync.allowSceneActivation = true;
                }
                break;
        }
    }

    public void HandlePuzzlesCompleted(string inObjectName)
    {
        // The null test on the puzzle object comes first, so an unassigned object ignores every
        // event.
        if (_FinalPuzzleSelectableObject && _FinalPuzzleSelectableObject.UniqueName == inObjectName)
        {
            GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
            // The foyer opens only after the winning object has finished moving back to its
            // origin, not on completion itself.
            GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
        }
    }

    void WinningTransitionComplete(string inSelectableObjectName)
    {
        // Unsubscribes before enabling, so later transitions of the same object do nothing more.
        if (_FinalPuzzleSelectableObject.UniqueName == inSelectableObjectName)
        {
            GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
            _FoyerWaypoint.IsEnabled = true;
            _FoyerFog.SetActive(true);
        }
    }
}
