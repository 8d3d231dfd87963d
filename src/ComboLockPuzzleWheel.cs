/*
 * Turns this object into a combination-lock wheel that the touch pad rotates while it is
 * highlighted, and snaps it to the nearest 36-degree step. Snapping happens when the highlight is
 * lost, or when a touch ends while the wheel is highlighted. Each snap plays a click if the angle
 * differs from the previous snap, then always notifies the parent puzzle. The parent puzzle also
 * turns the wheel's angle into its current value.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class ComboLockPuzzleWheel : SelectableInteractor {
    public ComboLockPuzzle PuzzleParent;
    public enum State {
        UnHighlighted,
        Highlighted,
    };
    State _CurrentState;

    private float _OldX;

    [SerializeField]
    TouchPadRotator _Rotator;
    [SerializeField]
    AudioSource _AudioSource;
    [SerializeField]
    AudioClip _AudioClip;

    override public void OnHighlighted() {
        _CurrentState = State.Highlighted;
        _Rotator.enabled = true;
        base.OnHighlighted();
    }

    override public void OnUnHighlighted() {
        _CurrentState = State.UnHighlighted;

        CorrectRotation();
        _Rotator.enabled = false;
        base.OnUnHighlighted();
    }

    void Start() {
    }

    private void CorrectRotation() {
        float newX = GetClosestValidDegree(transform.localRotation.eulerAngles.x);
        if(newX > _OldX || newX < _OldX ) {
            _AudioSource.clip = _AudioClip;
            _AudioSource.Play();
        }

        transform.localRotation = Quaternion.Euler(new Vector3(newX,
            transform.localRotation.eulerAngles.y,
            transform.localRotation.eulerAngles.z));


     
        // Stored after the comparison, so the next snap clicks only if it lands somewhere other
        // than this position.
        _OldX = newX;



        PuzzleParent.HandleMoveMade();
    }


    void Update() {
        if (_CurrentState == State.Highlighted && GvrController.TouchUp) {
            CorrectRotation();
        }
    }
    public float GetClosestValidDegree(float inDegree) {
        // Rounds to the nearest multiple of 36: 50/36 ≈ 1.39 rounds to 1, giving 36, and 70 gives
        // 72. Mathf.Round sends exact halves to the even number, so 18 gives 0 and 54 gives 72.
        float multipleOf = Mathf.Round(inDegree / 36) * 36;
        return multipleOf;
    }

    public int CurrentValue {
        get {
            return PuzzleParent.GetValueForRotation(transform.localRotation.eulerAngles);
        }
    }
}
