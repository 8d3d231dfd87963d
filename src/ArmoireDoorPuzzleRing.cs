/*
 * While highlighted, turns one door-puzzle ring about local X by the parent's degree interval on
 * each horizontal swipe, then asks the parent to check for a solve.
 */
using UnityEngine;

public class ArmoireDoorPuzzleRing : SelectableInteractor
{
    private float _LocalRot = 0;
    [SerializeField] private ArmoireDoorPuzzle _PuzzleParent;
    [SerializeField] private float _StartRotation = 0;

    public override void OnHighlighted()
    {
        base.OnHighlighted();

        GameInstance.Instance.ControllerSwipeEvent += HandleControllerSwipe;
    }

    public override void OnUnHighlighted()
    {
        base.OnUnHighlighted();

        GameInstance.Instance.ControllerSwipeEvent -= HandleControllerSwipe;
    }

    public override void OnSelected()
    {
        base.OnSelected();
    }

    public override void OnUnSelected()
    {
        base.OnUnSelected();
    }


    public void HandleControllerSwipe(SwipeType inSwipeType)
    {
        if (inSwipeType == SwipeType.HorizontalNegative)
        {
            float newRot = _LocalRot - _PuzzleParent.WheelDegreeInterval;
            if (newRot > 360)
            {
                newRot = _PuzzleParent.WheelDegreeInterval;
            }
            else if (newRot < 0)
            {
                newRot = 360 + newRot;
            }
            _LocalRot = newRot;
            transform.localRotation = Quaternion.Euler(new Vector3(_LocalRot, 0, 0));
        }
        else if (inSwipeType == SwipeType.HorizontalPositive)
        {
            float newRot = _LocalRot + _PuzzleParent.WheelDegreeInterval;
            // Wrap with a 20 degree step: 340 + 20 stays at 360, and the next step, 380, becomes
            // 20. In the other direction, 0 - 20 becomes 340.
            if (newRot > 360)
            {
                newRot = _PuzzleParent.WheelDegreeInterval;
            }
            else if (newRot < 0)
            {
                newRot = 360 + newRot;
            }
            _LocalRot = newRot;
            transform.localRotation = Quaternion.Euler(new Vector3(_LocalRot, 0, 0));
        }
        // Runs after any swipe type, including ones that did not turn the ring.
        _PuzzleParent.HandleMoveMade();
    }

    void Start()
    {
        // Both the transform and _LocalRot start from _StartRotation, so swipes step from the
        // placed angle.
        transform.localRotation = Quaternion.Euler(new Vector3(_StartRotation, 0, 0));
        _LocalRot = _StartRotation;
    }
}
