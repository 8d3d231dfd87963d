/*
 * A slider knob that the interaction cursor drags vertically while it is selected. On release it
 * snaps to the nearest allowed height and asks the puzzle to check for a win.
 */
using UnityEngine;

public class MusicSliderKnob : SelectableInteractor
{
    [SerializeField]
    private MusicSliderPuzzle _PuzzleParent;

    private bool _IsSelected;
    private float _LastPosition;

    public override void OnHighlighted()
    {
        base.OnHighlighted();
    }

    public override void OnUnHighlighted()
    {
        base.OnUnHighlighted();
    }

    public override void OnSelected()
    {
        base.OnSelected();
        _IsSelected = true;
    }

    public override void OnUnSelected()
    {
        _IsSelected = false;
        base.OnUnSelected();
        // Snapping to an exact entry of the puzzle's position list is what lets HandleMoveMade
        // compare heights with plain equality.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, _PuzzleParent.GetClosestKnobPositions(this.transform.localPosition.y), this.transform.localPosition.z);
        // Zero marks the start height as not yet recorded for the next drag.
        _LastPosition = 0.0f;
        _PuzzleParent.HandleMoveMade();
    }

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        if(_IsSelected)
        {
            // On the first selected frame only the cursor height is recorded, so the knob moves by
            // the cursor's change rather than jumping.
            if(_LastPosition == 0.0f)
            {
                _LastPosition = GameInstance.Instance.CurrentPlayer.InteractionCursor.transform.position.y;
                return;
            }
            
            float delta = GameInstance.Instance.CurrentPlayer.InteractionCursor.transform.position.y - _LastPosition;
            float newPosition = this.transform.localPosition.y + delta;
            // Clamped between the puzzle's last (lowest) and first (highest) positions; for
            // example, a knob at 0.25 moved by +0.2 with a top of 0.3 stops at 0.3.
            newPosition = Mathf.Max(_PuzzleParent.KnobMin, newPosition);
            newPosition = Mathf.Min(_PuzzleParent.KnobMax, newPosition);
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, newPosition, this.transform.localPosition.z);
            _LastPosition = GameInstance.Instance.CurrentPlayer.InteractionCursor.transform.position.y;
        }
	}
}
