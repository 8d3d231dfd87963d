/// <summary>
/// Ordered: callers compare with >= Started. NotStarted is the saved Unstarted under another name.
/// </summary>
public enum PuzzleState
{
    Unstarted,
    NotStarted = Unstarted,
    Started,
    Completed
}
