/*
 * Acts as a menu button that resumes play: selecting it calls the start menu's continue action.
 * Highlighting it enlarges it to 1.25 times the scale captured in Start, and unhighlighting
 * restores that scale.
 */
using UnityEngine;

public class ContinueGame : MonoBehaviour, ISelectable {
    [SerializeField]
    private StartMenu _StartMenu;

    Vector3 _LocalScale = Vector3.one;
    // Use this for initialization
    void Start() {
        _LocalScale = transform.localScale;
    }


    public void OnSelected() {
        _StartMenu.ContinueGame();
    }

    public void WhileSelected() {
    }

    public void OnUnSelected() {
    }

    public void OnHighlighted() {
        transform.localScale = _LocalScale * 1.25f;
    }

    public void WhileHighlighted() {
    }

    public void OnUnHighlighted() {
        transform.localScale = _LocalScale;
    }
}
