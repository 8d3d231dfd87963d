/*
 * Tracks which selectable the player's ray points at and forwards highlight and click events to
 * it. Each frame in StartMenu or Selection state, the ray from the IRayGiver on _MenuInteractor is
 * cast and the hit object's ISelectable becomes the current item; a change of target unhighlights
 * the old item before highlighting the new one. Clicks from the controller, left mouse or Space
 * then go to the current item. Selecting an object stores the previous state, and the exit action
 * restores it.
 */
using System;
using UnityEngine;


public class InterrogationRoom_Player : MonoBehaviour
{
	public enum State
	{
		StartMenu,
		Listening,
		Selection,
	}

	/// <summary>
	/// Multicast action: Start adds the handler that restores the previous state, and a selectable
	/// that reaches its inspected pose adds its own, so one invocation updates both.
	/// </summary>
	public Action HandleTryingToExitSelectionItem = null;
    public bool BlockRayCast = false;

    /// <summary>
    /// Defaults to StartMenu, the first enum value; no ray is cast in Listening.
    /// </summary>
    private State _CurrentState;
    private State _PreviousState;
    private ISelectable _CurrentlySelectedItem = null;
    private InterrogationRoom_SelectableObject _InterrogationRoomSelectable = null;

    private IRayGiver _RayGiver;

    public bool CanExitObject = true;

    [SerializeField] private GameObject _MenuInteractor = null;

    [SerializeField] private MeshRenderer _CursorRenderer = null;
    [SerializeField] private Material _ExitInspectionCursor = null;
    [SerializeField] private Material _DefaultInspectionCursor = null;

    private bool _CursorVisible = true;
    public bool CursorVisible
    {
        get { return _CursorVisible; }
        // The setter also toggles the cursor renderer, so the two stay in step.
        set { _CursorVisible = value; _CursorRenderer.enabled = _CursorVisible; }
    }

	// Use this for initialization
	void Start ()
    {
        _RayGiver = _MenuInteractor.GetComponent(typeof(IRayGiver)) as IRayGiver;
        HandleTryingToExitSelectionItem += InternalHandleTryingToExitSelectionItem;
        _CursorRenderer.material = _DefaultInspectionCursor;
	}

	private void InternalHandleTryingToExitSelectionItem()
	{
		_CurrentState = _PreviousState;
	}

    void Update ()
    {
        switch (_CurrentState)
        {
            case State.StartMenu:
                UpdateSelectableHandling(_RayGiver.GetRay());
                break;

            case State.Selection:
                UpdateSelectableHandling(_RayGiver.GetRay());
                break;

        }

		// allow for a windows controller like interface
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}
    }

    /// <summary>
    /// Records the state to return to; a second call while already in Selection would store
    /// Selection as the previous state.
    /// </summary>
    public void HandleObjectSelected()
    {
        _PreviousState = _CurrentState;
        _CurrentState = State.Selection;
    }

    private void UpdateSelectableHandling(Ray inSelectionRay)
    {
        // While BlockRayCast is set, the current item is dropped without an OnUnHighlighted call.
        if (!BlockRayCast)
        {
            RaycastHit hit;

            if (Physics.Raycast(inSelectionRay, out hit))
            {
                if (hit.collider && hit.collider.gameObject)
                {
                    ISelectable selectable = hit.collider.gameObject.GetComponent(typeof(ISelectable)) as ISelectable;
                    InterrogationRoom_SelectableObject interrogationRoomSelectable = hit.collider.gameObject.GetComponent(typeof(InterrogationRoom_SelectableObject)) as InterrogationRoom_SelectableObject;

                    if (selectable != null)
                    {
                        if (_CurrentlySelectedItem == null)
                        {
                            _CurrentlySelectedItem = selectable;
                            _CurrentlySelectedItem.OnHighlighted();
                        }
                        else if (_CurrentlySelectedItem != null)
                        {
                            // On repeated frames over the same item, WhileHighlighted runs only
                            // while the controller click is not held.
                            if (selectable == _CurrentlySelectedItem && GvrController.ClickButton == false)
                            {
                                _CurrentlySelectedItem.WhileHighlighted();
                            }
                            else if (selectable != _CurrentlySelectedItem)
                            {
                                _CurrentlySelectedItem.OnUnHighlighted();
                                _CurrentlySelectedItem = selectable;
                                _CurrentlySelectedItem.OnHighlighted();
                            }
                        }
                    }
                    else if (_CurrentlySelectedItem != null)
                    {
                        _CurrentlySelectedItem.OnUnHighlighted();
                        _CurrentlySelectedItem = null;
                    }
                }
                else if (_CurrentlySelectedItem != null)
                {
                    _CurrentlySelectedItem.OnUnHighlighted();
                    _CurrentlySelectedItem = null;
                }
            }
            else if (_CurrentlySelectedItem != null)
            {
                _CurrentlySelectedItem.OnUnHighlighted();
                _CurrentlySelectedItem = null;
            }
        }
        else
        {
            _CurrentlySelectedItem = null;
        }

        // The three input checks are independent, so on the frame a click begins both OnSelected
        // and WhileSelected run.
        if (_CurrentlySelectedItem != null)
        {
            if (GvrController.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                _CurrentlySelectedItem.OnSelected();
            }

            if (GvrController.ClickButtonUp || Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space))
            {
                _CurrentlySelectedItem.OnUnSelected();
            }

            if (GvrController.ClickButton || Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space))
            {
                _CurrentlySelectedItem.WhileSelected();
            }
        }
    }
}
