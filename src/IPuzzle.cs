/// <summary>
/// A puzzle saved by name through PersistentData.
/// </summary>
public interface IPuzzle
{
    PuzzleState GetCurrentState();
    string GetName();
}
