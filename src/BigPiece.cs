using UnityEngine;

/// <summary>
/// The big piece a hooked blob leaves behind. divideIntoPieces sets its score from the victim's
/// hook size and Pudge adds it when eating it.
/// </summary>
public class BigPiece : MonoBehaviour
{
    public float pieceScore;
}
