/*
 * An inventory wheel item that enlarges and spins its display object while highlighted and returns
 * it to its starting scale when unhighlighted; clicks do nothing.
 */
using UnityEngine;

public class InventoryMenuItem : MonoBehaviour, ISelectable
{
	enum State
	{
		Stationary,
		Highlighted,
		UnHighlighted
	}

    enum Type
    {
        Loot, 
        Puzzle
    }

	State _State;

    [SerializeField] Type _Type;
    [SerializeField] GameObject _ObjectToRotate = null;
	[SerializeField] private float _HighlightScale = 2.5f;
    [SerializeField] private float _RotationRate = 80f;

	private Vector3 _OriginalScale = Vector3.one;

    public void OnSelected()
    {
    }
    public void WhileSelected()
    {
    }
    public void OnUnSelected()
    {
    }
    public void OnHighlighted()
    {
		_State = State.Highlighted;
    }
    public void WhileHighlighted()
    {
		// Scale is set from the size captured in Start on each highlighted frame, so it stays at
		// 2.5 times the original instead of compounding.
		_ObjectToRotate.transform.localScale = _OriginalScale * _HighlightScale;
        // A zero or negative rate leaves the object unrotated.
        if (_RotationRate > 0.0f)
        {
            _ObjectToRotate.transform.Rotate(0, (_RotationRate * Time.deltaTime), 0);
        }
    }
    public void OnUnHighlighted()
    {
        _State = State.UnHighlighted;
        _ObjectToRotate.transform.localScale = _OriginalScale;
    }

    public void Start()
    {
		_OriginalScale = _ObjectToRotate.transform.localScale;
    }

    public void Update()
    {
    }
}
