using UnityEngine;

/// <summary>
/// Pieces are drawn toward colliders tagged Magnet by Piece.OnTriggerStay2D, not by this class.
/// </summary>
public class Magnet : MonoBehaviour {
    Rigidbody2D rb2D;
    bool magni = false;
    // Use this for initialization
    void Start () {
    }
}
