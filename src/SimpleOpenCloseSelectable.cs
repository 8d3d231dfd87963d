/*
 * Toggles between Closed and Open on each selection, playing the matching sound, setting the
 * Animator's "Open" bool and playing the optional Animation component. Highlighting shows the
 * highlight object for the current state, and unhighlighting hides both. The empty Start and
 * Update do nothing.
 */
using UnityEngine;

public class SimpleOpenCloseSelectable : MonoBehaviour, ISelectable
{

    private enum State
    {
        Closed,
        Open
    }

    [SerializeField] private Animator _Animator = null;
    [SerializeField] private Animation _OpenAnimation = null;
    [SerializeField] private Animation _CloseAnimation = null;
    [SerializeField] private AudioClip _OpenSound = null;
    [SerializeField] private AudioClip _CloseSound= null;
    [SerializeField] private AudioSource _AudioSource = null;
    [SerializeField] private GameObject _ClosedHighlightGameObject = null;
    [SerializeField] private GameObject _OpenHighlightGameObject = null;

    private State _State = State.Closed;

    /// <summary>
    /// Each call flips the state, so two selections return it to Closed; no waypoint or selection
    /// checks apply.
    /// </summary>
    public void OnSelected()
    {
        if (_State == State.Closed)
        {
            if (_OpenSound != null)
            {
                // _AudioSource must be assigned whenever either sound is set.
                _AudioSource.clip = _OpenSound;
                _AudioSource.Play();
            }
            
            // The Animator is driven on every toggle, so it must be assigned; the Animation
            // components are optional.
            _Animator.SetBool("Open", true);
            if (_OpenAnimation != null)
            {
                _OpenAnimation.Play();
            }
            _State = State.Open;
        }
        else
        {
            if (_CloseSound != null)
            {
                _AudioSource.clip = _CloseSound;
                _AudioSource.Play();
            }
            
            _Animator.SetBool("Open", false);
            if (_CloseAnimation != null)
            {
                _CloseAnimation.Play();
            }
            _State = State.Closed;
        }
    }

    public void WhileSelected()
    {
    }

    public void OnUnSelected()
    {
    }

    public void OnHighlighted()
    {
        // Only the highlight for the current state is turned on; leaving turns both off.
        if (_State == State.Closed)
        {
            if (_ClosedHighlightGameObject != null)
            {
                _ClosedHighlightGameObject.SetActive(true);
            }
        }
        else
        {
            if (_OpenHighlightGameObject != null)
            {
                _OpenHighlightGameObject.SetActive(true);
            }
        }
    }

    public void WhileHighlighted()
    {
    }

    public void OnUnHighlighted()
    {
        if (_ClosedHighlightGameObject != null)
        {
            _ClosedHighlightGameObject.SetActive(false);
        }
        if (_OpenHighlightGameObject != null)
        {
            _OpenHighlightGameObject.SetActive(false);
        }
    }

    

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
