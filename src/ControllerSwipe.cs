/*
 * Turns touch-pad drags into one-shot swipe events on the shared game instance. The first touching
 * frame stores a start point, and later frames measure from it. Once the drag exceeds 0.1, one of
 * four directions fires and the state resets, so a held finger that keeps moving can fire again
 * from a new start. Lifting the finger, or the event having no listeners, clears the state.
 */
using UnityEngine;

public class ControllerSwipe : MonoBehaviour {
    enum TouchState {
        NotTouching,
        HasTouched
    };

    TouchState _State;
    Vector2 FirstTouchPos = new Vector2();

    void ResetState() {
        FirstTouchPos = Vector2.zero;
        _State = TouchState.NotTouching;
    }

    void Update() {
        if (GvrController.IsTouching && GameInstance.Instance.ControllerSwipeEvent != null) {
            if (_State == TouchState.HasTouched) {
                Vector2 CurrentTouchPos = GvrController.TouchPos;
                Vector2 MovementVector = CurrentTouchPos - FirstTouchPos;

                // Drags shorter than 0.1 are ignored but keep the start point, so slow movement
                // adds up until it passes the threshold.
                if (MovementVector.magnitude < 0.1f)
                    return;

                // The larger axis wins, and ties go vertical: from (0.5, 0.5) to (0.7, 0.55) the
                // offset (0.2, 0.05) has length about 0.21, so HorizontalPositive fires.
                if (Mathf.Abs(MovementVector.x) > Mathf.Abs(MovementVector.y)) {
                    float Sign = Mathf.Sign(MovementVector.x);
                    if (Sign > 0.0f) {
                        GameInstance.Instance.ControllerSwipeEvent.Invoke(SwipeType.HorizontalPositive);
                        ResetState();
                        return;
                    } else {
                        GameInstance.Instance.ControllerSwipeEvent.Invoke(SwipeType.HorizontalNegative);
                        ResetState();
                        return;
                    }
                } else {
                    float Sign = Mathf.Sign(MovementVector.y);
                    if (Sign > 0.0f) {
                        GameInstance.Instance.ControllerSwipeEvent.Invoke(SwipeType.VertivalPositive);
                        ResetState();
                        return;
                    } else {
                        GameInstance.Instance.ControllerSwipeEvent.Invoke(SwipeType.VerticalNegative);
                        ResetState();
                        return;
                    }
                }
            } else {
                FirstTouchPos = GvrController.TouchPos;
                _State = TouchState.HasTouched;
                return;
            }
        } else
            ResetState();
    }
}
