using UnityEngine;

public class SelectableInspector : SelectableInteractor {

	[SerializeField] private SelectableObject _ParentSelectableObject;
	[SerializeField] private Collider _SelectableCollider;
	[SerializeField] private Vector3 _ParentObjectRotation;

	public override void OnSelected() {
		base.OnSelected();
		if (_OptionalWaypointRequirement != null && GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _OptionalWaypointRequirement) {
			return;
		}
		// The parent object receives the inspector and the rotation it should take.
		_ParentSelectableObject.HandleInspectorSelected(this, _ParentObjectRotation);
	}

	//use to renable this, is set to false when selection is highlighted and set it true when the window to select the object closes
	public void Activate(){
		// The collider is turned off while the selection is highlighted and turned back on when
		// the selection window closes.
		_SelectableCollider.enabled = true;
	}

	public void DeActivate(){
		_SelectableCollider.enabled = false;
	}
}
