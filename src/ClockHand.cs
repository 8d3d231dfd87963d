/*
 * A clock hand the player can select and turn by swiping, as part of ClockHandsPuzzle. Only one
 * hand can be selected at a time, because each one checks and sets the puzzle's shared
 * HandSelected flag. While selected, horizontal swipes turn the hand around its local X axis in
 * steps of the puzzle's WheelDegreeInterval, kept within 0 to 360. Pressing the app button
 * releases the hand, puts back the default material and asks the puzzle to check for a win.
 */
using UnityEngine;

public class ClockHand : SelectableInteractor
{
    #region Editor Properties

    [SerializeField]
    private float               _StartRotation = 0;

    [SerializeField]
    private AudioSource         _AudioSource;
    [SerializeField]
    private AudioClip           _HandMovedClip;

    #endregion

    #region Private Variables

    [SerializeField]
    private ClockHandsPuzzle	_PuzzleParent;

    bool                        _IsSelected;
    #endregion

    #region Unity Callbacks
    [SerializeField]
    private SelectableObject	_SelectableObjectParent;

    public override void OnHighlighted()
    {
        if (!_PuzzleParent.HandSelected)
        {
            base.OnHighlighted();
        }
    }

    public override void OnUnHighlighted()
    {
        if (!_PuzzleParent.HandSelected)
        {
            base.OnUnHighlighted();
        }
    }

    public override void OnSelected()
    {
        // Both checks are needed: _IsSelected blocks selecting this hand twice, and HandSelected
        // blocks selecting it while the other hand is selected.
        if (!_IsSelected && !_PuzzleParent.HandSelected)
        {
            base.OnSelected();
            _PuzzleParent.HandSelected = true;
            // Removed again when the app button releases the hand; without that, later swipes
            // would keep turning it.
            GameInstance.Instance.ControllerSwipeEvent += HandleControllerSwipe;
            
            foreach (Renderer item in _Renderers)
            {
                item.material = _SelectedMaterial;
            }

            _IsSelected = true;
            _SelectableObjectParent.TransitionToChildObjectNoRotate();
        }
    }

    
    void Start()
    {
        transform.localRotation = Quaternion.Euler(new Vector3(_StartRotation, 0, 0));
        // The angle is kept as a float so ClockHandsPuzzle can compare it exactly against the
        // winning angles.
        _LocalRot = _StartRotation;
    }

    float _LocalRot;
    // Update is called once per frame
    void Update()
    {
        if (_IsSelected)
        {
            // The selected material is set again every frame while the hand is selected.
            foreach (Renderer item in _Renderers)
            {
                item.material = _SelectedMaterial;
            }

            // Releasing clears HandSelected before HandleMoveMade runs, so the other hand can be
            // picked up at once.
            if (GvrController.AppButtonDown)
            {
                GameInstance.Instance.ControllerSwipeEvent -= HandleControllerSwipe;
                
                foreach (Renderer item in _Renderers)
                {
                    item.material = _DefaultMaterial;
                }
                _PuzzleParent.HandSelected = false;
                _PuzzleParent.HandleMoveMade();
                _IsSelected = false;
            }
        }
    }
    #endregion

    public void HandleControllerSwipe(SwipeType inSwipeType)
    {
        // Vertical swipes return early, before the sound plays.
        if (inSwipeType != SwipeType.HorizontalNegative && inSwipeType != SwipeType.HorizontalPositive)
        {
            return;
        }
		_AudioSource.clip = _HandMovedClip;
		_AudioSource.Play ();
        if (inSwipeType == SwipeType.HorizontalNegative)
        {
            // Wraps below 0. With interval 20, 0 - 20 = -20 becomes 340, and stepping up from 340
            // gives 0 again.
            float newVal = _LocalRot - _PuzzleParent.WheelDegreeInterval;
            if (newVal > 360)
            {
                newVal = _PuzzleParent.WheelDegreeInterval;
            }
            else if (newVal < 0)
            {
                newVal = 360 + newVal;
            }

            // Only the stored float is changed; the transform is then rebuilt from it rather than
            // read back.
            _LocalRot = newVal;
            transform.localRotation = Quaternion.Euler(new Vector3(_LocalRot, 0, 0));
        }
        else if (inSwipeType == SwipeType.HorizontalPositive)
        {
            float newVal = _LocalRot + _PuzzleParent.WheelDegreeInterval;
            // Wraps at or above 360. With interval 20, 340 + 20 = 360 becomes 0.
            if (newVal >= 360)
            {
                newVal = newVal - 360;
            }
            else if (newVal < 0)
            {
                newVal = 360 + newVal;
            }

            _LocalRot = newVal;
            transform.localRotation = Quaternion.Euler(new Vector3(_LocalRot, 0, 0));
        }
    }

    /// <summary>
    /// Read by ClockHandsPuzzle for its exact-match win check.
    /// </summary>
    public float LocalRotation
    {
        get { return _LocalRot; }
    }
}
