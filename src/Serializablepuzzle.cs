/*
 * Captures a puzzle's state and name at construction, as plain public fields for saving.
 */
using UnityEngine;

public class SerializablePuzzle
{
    public PuzzleState PuzzleState;
    public string Name;

    public SerializablePuzzle(IPuzzle inPuzzleToSave)
    {
        PuzzleState = inPuzzleToSave.GetCurrentState();
        Name = inPuzzleToSave.GetName();
    }
}
