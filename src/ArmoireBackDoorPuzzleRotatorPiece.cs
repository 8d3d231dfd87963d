/*
 * Marks a puzzle piece with one of four colours, set in the inspector and read through PieceColor.
 */
using UnityEngine;

public class ArmoireBackDoorPuzzleRotatorPiece : MonoBehaviour
{
    public enum Color
    {
        Red,
        Green,
        Blue,
        Yellow
    }
    [SerializeField] private Color _Color;

    void Start()
    {

    }

    void Update()
    {

    }

    public Color PieceColor
    {
        get { return _Color; }
    }
}
