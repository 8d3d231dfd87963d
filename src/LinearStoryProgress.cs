/// <summary>
/// Saved by member name; the order matters to the ordered compares of its callers.
/// </summary>
public enum LinearStoryProgress
{
    None,
    TutorialComplete,
    IntroVOComplete,
    PostBathroomScare,
    SecondInterrogationComplete
}
