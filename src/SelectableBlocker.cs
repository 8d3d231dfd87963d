/*
 * Implements ISelectable with empty handlers except highlighting, which reports an unhighlight to
 * GameInstance.
 */
using UnityEngine;



public class SelectableBlocker : MonoBehaviour, ISelectable {



	public void OnSelected() { }



	public void WhileSelected() { }



	public void OnUnSelected() { }



	public void OnHighlighted() {

		GameInstance.Instance.HandleInteractorUnHighlighted();

	}



	public void WhileHighlighted() { }



	public void OnUnHighlighted() { }

}
