using UnityEngine;

/// <summary>
/// The tutorial InterrogationRoom shows: turning the file's page completes it and the
/// interrogation goes on to the recording.
/// </summary>
public class InterrogationRoom_Tutorial : MonoBehaviour
{
    [SerializeField] private InterrogationRoom_File _File = null;
    [SerializeField] private InterrogationRoom _InterrogationRoom = null;

    private void Start()
    {
        _File.OnPageTurned += HandlePageTurned;
    }

    private void HandlePageTurned()
    {
        PersistentData.Instance.StoryProgress = LinearStoryProgress.TutorialComplete;
        _InterrogationRoom.StartRecording();
    }
}
