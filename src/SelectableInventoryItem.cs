/*
 * Lets the player pick up a world object into the inventory in two steps. The first selection, if
 * the waypoint, parent-object and inspection checks pass, detaches the object, shows a subtitle
 * and starts a transition that Update uses to lerp position and scale toward the player's
 * inspection point. After the transition, a controller click or mouse press tells the spawner not
 * to respawn it, destroys it, notifies GameInstance and adds the prefab name to the Inventory.
 * Highlight handlers show an optional highlight object and forward an icon material.
 */
using UnityEngine;
using TMPro;

public class SelectableInventoryItem : MonoBehaviour, IFromSpawner, ISelectable {

    [SerializeField] private TextMeshPro _TapToAddText;
    [SerializeField] private Material _IconHighlightedMaterial;
    [SerializeField] private GameObject _OnHighlightedGameObject;
    [SerializeField] private Transform _CustomSubtitleLocation;

	[SerializeField] private Waypoint _AssociatedWaypoint;

    [SerializeField] private string _InInventoryPrefabName = string.Empty;

	[SerializeField] private float _InpectionTransitionTime = 1.5f;
    [SerializeField] private float _InspectionScale = 1.0f;

	[SerializeField] private string _InpectionSubtitleKey = string.Empty;

	[SerializeField] private string _WaypointName = string.Empty;

    [SerializeField] private bool _CanRotateHorizontal = true;
    [SerializeField] private bool _CanRotateVertical = false;

    [SerializeField] private string _SelectableObjectParentName = string.Empty;
    [SerializeField] private GameObject _ObjectToRotate;

    private Vector2[] _TouchPosTracking = new Vector2[2];
    private bool _WasTouching;
    private bool _IsRotating;

    private float _RotationSpeedPerSecond = 6500;
    private float _LocalObjectRotation = 0;
    private float _TransitionStartTime = 0.0f;

    /// <summary>
    /// Cleared on selection and set again by Update once the transition ends, so no click can add
    /// the item before it arrives.
    /// </summary>
    private bool isSelectionAvailable = true;

    private Vector3 _StartPosition = Vector3.zero;
    private Vector3 _OriginalScale = Vector3.one;
    private Vector3 _InspectionLocation = Vector3.zero;

    private ObjectStatePrefabSpawner _PrefabSpawner;

    public enum State {
        Unselected,
        Selected,
        AddedToInventory
    };

	private State _CurrentState = State.Unselected;
	
    void Start() {
		WaypointActivator waypointActivator = FindObjectOfType<WaypointActivator>();
		// Overwrites the serialized waypoint by name lookup; a null result lets the item respond
		// at any waypoint.
		_AssociatedWaypoint = waypointActivator.FindWaypointByName(_WaypointName);

		_OriginalScale = transform.localScale;

        _TapToAddText.enabled = false;
    }


	/// <summary>
	/// The stored spawner is told later not to respawn this item; its subtitle location, when
	/// present, replaces the serialized one.
	/// </summary>
	public void SetSpawnedFrom(ObjectStatePrefabSpawner inSpawner) {
		_PrefabSpawner = inSpawner;

        if (inSpawner.SubtitleLocation != null)
        {
            _CustomSubtitleLocation = inSpawner.SubtitleLocation;
        }
	}


	/// <summary>
	/// Subscription happens on selection; removing a handler that was never added is harmless.
	/// </summary>
	private void OnDestroy() {
		GameInstance.Instance.ControllerSwipeEvent -= ControllerSwipeEvent;
	}


	// Update is called once per frame
	void Update () {
        switch (_CurrentState) {
		case State.Selected:
            // Example: with a 1.5 s transition, 0.75 s after selection the fraction is 0.5, so
            // position and scale are halfway.
            float fraction = (Time.time - _TransitionStartTime) / _InpectionTransitionTime;
			if (fraction <= 1.0f) {
				transform.position = Vector3.Lerp(_StartPosition, _InspectionLocation, fraction);
				transform.localScale = Vector3.Lerp(_OriginalScale, _OriginalScale * _InspectionScale, fraction);
                // _FaceDilate goes from -1 to 0 across the transition.
                _TapToAddText.renderer.material.SetFloat("_FaceDilate", fraction-1);
			}
			else {
				isSelectionAvailable = true;
                fraction = 1.0f;
			}

			if (isSelectionAvailable) {
				if (GvrController.ClickButtonDown || Input.GetMouseButtonDown(0)) {
                    _CurrentState = State.AddedToInventory;
					_PrefabSpawner.UpdateState(ObjectStatePrefabSpawner.State.DontSpawn);
					// Destroy is deferred to the end of the frame, so the calls below still run.
					Destroy(gameObject);

					if (GameInstance.Instance.HandleInventoryObjectAdded != null) {
				        GameInstance.Instance.HandleInventoryObjectAdded(_InInventoryPrefabName);
					}

                    GameInstance.Instance.CurrentPlayer.PlayAddToInventorySound();
                    Inventory.Instance.AddToInventory(_InInventoryPrefabName);
					GameInstance.Instance.Subtitles.StartFadeout();
				}
			}

			break;
		}
	}

	public string InInventoryPrefabName {
		get { return _InInventoryPrefabName; }
	}

	public void ControllerSwipeEvent(SwipeType inSwipeType) {
		switch (inSwipeType) {
		case SwipeType.HorizontalNegative:
			if (_CanRotateHorizontal && !_IsRotating) {
			}
			break;

		case SwipeType.HorizontalPositive:
			if (_CanRotateHorizontal && !_IsRotating) {
			}
			break;
		}
	}

	public void OnSelected() {
		if (_AssociatedWaypoint != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint) {
			return;
		}

		// While another object is selected, the item responds only if that object's unique name
		// matches its parent name; an empty parent name never matches.
		if (GameInstance.Instance.CurrenlySelectedObject) {
			if (GameInstance.Instance.CurrenlySelectedObject.UniqueName != _SelectableObjectParentName || string.IsNullOrEmpty(_SelectableObjectParentName)) {
				return;
			}
		}

		if (string.IsNullOrEmpty (GameInstance.Instance.CurrentlyInspectedInventoryItem) == false) {
			return;
		}

		if (isSelectionAvailable) {
            switch (_CurrentState) 
            {
                // Only Unselected reacts, so further selections during or after inspection do
                // nothing.
                case State.Unselected:
                {
                    if(_OnHighlightedGameObject != null)
                    {
                        _OnHighlightedGameObject.SetActive(false);
                    }
                    _TapToAddText.enabled = true;
                    // Detaching keeps the parent's transform from affecting the world-space lerp.
                    transform.parent = null;
				    _StartPosition = transform.position;
				    _TransitionStartTime = Time.time;
				    _CurrentState = State.Selected;
				    GameInstance.Instance.ControllerSwipeEvent += ControllerSwipeEvent;
				    isSelectionAvailable = false;
                    // Sampled once; the lerp target does not follow later movement of the point.
                    _InspectionLocation = GameInstance.Instance.CurrentPlayer.InventoryItemInspectionPoint.position;

                    if (GameInstance.Instance.HandleInventoryObjectBeingExamined != null) {
				        GameInstance.Instance.HandleInventoryObjectBeingExamined(_InInventoryPrefabName);
				    }

					GameInstance.Instance.Subtitles.TryShowSubtitle(_InpectionSubtitleKey, 0.0f, null, false);
                }
                break;
            }
			
		}
	}

	public void WhileSelected() {
	}

	public void OnUnSelected() {
	}

	public void OnHighlighted() {
		if (_AssociatedWaypoint != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint) {
			return;
		}

		if (GameInstance.Instance.CurrenlySelectedObject) {
			if (GameInstance.Instance.CurrenlySelectedObject.UniqueName != _SelectableObjectParentName || string.IsNullOrEmpty(_SelectableObjectParentName)) {
				return;
			}
		}

		if (string.IsNullOrEmpty (GameInstance.Instance.CurrentlyInspectedInventoryItem) == false) {
			return;
		}

        // Highlight and unhighlight are reported only when an icon material is set, keeping the
        // calls paired.
        if (_IconHighlightedMaterial != null)
            GameInstance.Instance.HandleInteractorHighlighted(_IconHighlightedMaterial);

        if(_CurrentState == State.Unselected && _OnHighlightedGameObject != null)
        {
            _OnHighlightedGameObject.SetActive(true);
        }
	}

	public void WhileHighlighted() {
	}

	/// <summary>
	/// Unhighlight skips the parent and inspection checks, so the highlight object is hidden
	/// whenever the waypoint check passes.
	/// </summary>
	public void OnUnHighlighted() {
		if (_AssociatedWaypoint != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint) {
			return;
		}

        if(_IconHighlightedMaterial != null)
            GameInstance.Instance.HandleInteractorUnHighlighted();

        if(_OnHighlightedGameObject != null)
        {
            _OnHighlightedGameObject.SetActive(false);
        }
	}
}
