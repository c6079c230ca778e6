using UnityEngine;

/// <summary>
/// The big piece a hooked blob leaves behind. divideIntoPieces sets its score from the victim's
/// hook size and Pudge adds it when eating it. Pudge widens its collider for the hook that pulls
/// it, so each time the pool hands it out it starts again from the radius it was made with.
/// </summary>
public class BigPiece : MonoBehaviour
{
    public float pieceScore;

    private float radius;

    void Awake()
    {
        radius = GetComponent<CircleCollider2D>().radius;
    }

    void OnEnable()
    {
        GetComponent<CircleCollider2D>().radius = radius;
    }
}
