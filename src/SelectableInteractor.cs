/*
 * Handles highlight and selection of a scene interactor. Highlighting swaps every listed renderer
 * to the selected material, shows an optional highlight object and passes an icon material to
 * GameInstance, and unhighlighting reverses this. Selecting reports to GameInstance and, on the
 * first selection only, plays the configured animations and sound and disables a collider. Each
 * handler returns early when a waypoint requirement is set and the player stands at another
 * waypoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectableInteractor : MonoBehaviour, ISelectable {
    //UI Icons dont translate well using screenspace
    [SerializeField] private Material _IconSelectionMaterial;
    [SerializeField] private Material _IconHighlightedMaterial;

	[SerializeField] protected Material _DefaultMaterial;
	[SerializeField] protected Material _SelectedMaterial;
	[SerializeField] protected GameObject _OnHighlightGameObject;
	[SerializeField] protected bool _HasPlayedAnim = false;
	[SerializeField] protected Collider _ColliderToDisableOnSelection;
	[SerializeField] protected AudioSource _OnAnimationAudioSource;
	/// <summary>
	/// When set, every handler does nothing unless the current player's waypoint is this one.
	/// </summary>
	[SerializeField] protected Waypoint _OptionalWaypointRequirement;

    [SerializeField] protected List<Renderer> _Renderers = new List<Renderer>();
	[SerializeField] protected List<Animation> _OnSelectedAnimations = new List<Animation>();

    public virtual void OnSelected() {
		if (_OptionalWaypointRequirement != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _OptionalWaypointRequirement) {
			return;
		} 

        GameInstance.Instance.HandleInteractorSelected(_IconSelectionMaterial);

		// _HasPlayedAnim makes the animations, sound and collider disabling a one-time effect;
		// later selections only notify GameInstance.
		if (!_HasPlayedAnim) {
			foreach (var anim in _OnSelectedAnimations) {
				anim.Play();
			}

			if (_OnAnimationAudioSource != null) {
				_OnAnimationAudioSource.Play();
			}

			_HasPlayedAnim = true;

			if (_ColliderToDisableOnSelection != null) {
				_ColliderToDisableOnSelection.enabled = false;
			}
		}
    }

    public virtual void WhileSelected() {
    }

    public virtual void OnUnSelected() {
		if (_OptionalWaypointRequirement != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _OptionalWaypointRequirement) {
			return;
		}

        GameInstance.Instance.HandleInteractorUnSelected(_IconHighlightedMaterial);
    }

    public virtual void OnHighlighted() {
		if (_OptionalWaypointRequirement != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _OptionalWaypointRequirement) {
			return;
		} 

		foreach (var ren in _Renderers) {
			ren.material = _SelectedMaterial;
		}

		GameInstance.Instance.HandleInteractorHighlighted(_IconHighlightedMaterial);

		// Once the selection animation has played, highlighting no longer shows this object.
		if (_OnHighlightGameObject != null && !_HasPlayedAnim) {
			_OnHighlightGameObject.SetActive(true);
		}
    }

    public virtual void WhileHighlighted() {
    }

    public virtual void OnUnHighlighted() {
		if (_OptionalWaypointRequirement != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _OptionalWaypointRequirement) {
			return;
		} 

		foreach (var ren in _Renderers) {
			ren.material = _DefaultMaterial;
		}

        GameInstance.Instance.HandleInteractorUnHighlighted();


		if (_OnHighlightGameObject != null) {
			_OnHighlightGameObject.SetActive(false);
		}

    }

	public SelectableObject ParentObject{
		get; set;
	}
}
