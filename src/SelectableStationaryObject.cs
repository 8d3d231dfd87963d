/*
 * Hides its highlight and shows a subtitle on a TextMeshPro object when selected, without moving.
 * Selection and highlighting both need the player at the associated waypoint with no object
 * selected. The first selection shows the initial subtitle key and later ones show the secondary
 * key; seenOnce is set only when a secondary key exists, so without one the initial subtitle
 * repeats.
 */
using TMPro;
using UnityEngine;

public class SelectableStationaryObject : MonoBehaviour, ISelectable
{
    [SerializeField] private TextMeshPro _CustomSubtitleObject = null;
    [SerializeField] private Waypoint _AssociatedWaypoint = null;
    [SerializeField] private GameObject _OnHighlightedInWorldObject = null;
    [SerializeField] private string _OnInitialInspectionSubtitle = string.Empty;
    [SerializeField] private string _OnSecondaryInspectionSubtitle = string.Empty;
    /// <summary>
    /// Set after the first selection that has both keys non-empty, even when no subtitle object is
    /// assigned.
    /// </summary>
    private bool seenOnce = false;
    // Use this for initialization
    public void Start ()
    {
        if (_CustomSubtitleObject != null)
        {
            _CustomSubtitleObject.gameObject.SetActive(false);
        }
	}

    public void OnSelected()
    {
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint || GameInstance.Instance.CurrenlySelectedObject != null)
            return;
        if (_OnHighlightedInWorldObject != null)
        {
            _OnHighlightedInWorldObject.SetActive(false);
        }

        // If the initial key is empty and seenOnce is false, nothing is shown, since the else
        // branch needs seenOnce.
        if (!seenOnce && _OnInitialInspectionSubtitle != string.Empty)
        {
            if (_CustomSubtitleObject != null)
            {
                _CustomSubtitleObject.gameObject.SetActive(true);
                GameInstance.Instance.Subtitles.TryShowCustomSubtitleObject(_OnInitialInspectionSubtitle,  2.0f, _CustomSubtitleObject);
            }
            if (_OnSecondaryInspectionSubtitle != string.Empty)
            {
                seenOnce = true;
            }
        }
        else if (seenOnce && _OnSecondaryInspectionSubtitle != string.Empty)
        {
            if (_CustomSubtitleObject != null)
            {
                _CustomSubtitleObject.gameObject.SetActive(true);
                GameInstance.Instance.Subtitles.TryShowCustomSubtitleObject(_OnSecondaryInspectionSubtitle, 2.0f, _CustomSubtitleObject);
            }
        }
    }

    public void WhileHighlighted()
    {
    }

    public void OnUnSelected()
    {
    }

    public void WhileSelected()
    {
    }

    public void OnHighlighted()
    {
        if (_OnHighlightedInWorldObject == null)
        {
            return;
        }

        if ((GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint) || (GameInstance.Instance.CurrenlySelectedObject != null))
        {
            return;
        }

        _OnHighlightedInWorldObject.SetActive(true);
    }

    public void OnUnHighlighted()
    {
        // Hiding needs no waypoint or selection checks, unlike showing.
        if (_OnHighlightedInWorldObject != null)
        {
            _OnHighlightedInWorldObject.SetActive(false);
        }
    }
}
