using UnityEngine;

/// <summary>
/// What every blob's driver shares: PlayerController for the player, Brain for the bots. Hook,
/// Pudge and GameManager reach it through GetComponent<PudgeController>().
/// </summary>
public class PudgeController : MonoBehaviour
{
    // Cleared by the hook for its whole throw and pull, and during the spawn flash.
    public bool canHook = true;
    // Boost meter, 0 to 10; boost pieces add 2.
    public float boostPoint;
    // True while boosting.
    public bool buttonClicked;
    public ParticleSystem boostParticle;
    public Vector2 direction;
}
