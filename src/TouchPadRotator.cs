using UnityEngine;

/// <summary>
/// While enabled, turns its transform about local X by the touch pad's vertical movement.
/// </summary>
public class TouchPadRotator : MonoBehaviour
{
    [SerializeField] private float _RotationSpeed = 360.0f;

    private bool _WasTouching = false;
    private Vector2 _LastTouchPos = Vector2.zero;

    private void OnEnable()
    {
        // A touch already under way when the rotator turns on starts from where it is now.
        _WasTouching = false;
    }

    private void Update()
    {
        if (!GvrController.IsTouching)
        {
            _WasTouching = false;
        }
        else if (!_WasTouching)
        {
            // The first touching frame only records the position, so a new touch does not jump.
            _LastTouchPos = GvrController.TouchPos;
            _WasTouching = true;
        }
        else
        {
            float yTouch = GvrController.TouchPos.y - _LastTouchPos.y;
            transform.Rotate(yTouch * _RotationSpeed, 0.0f, 0.0f);
            _LastTouchPos = GvrController.TouchPos;
        }
    }
}
