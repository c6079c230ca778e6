using UnityEngine;

/// <summary>
/// A bonus coin on the map. Pudge returns it to its pool on contact; this counts the ones the
/// player takes (paid at 10 each by CalculateCoins).
/// </summary>
public class Coin : MonoBehaviour
{
    public Transform poolHolder;

    void Start()
    {
        poolHolder = transform.parent;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only the player's own body collider counts, not its hook or magnet children.
        if (other.GetComponent<PlayerController>() != null)
        {
            GameManager.Instance.bonusCoin++;
            GameManager.Instance.coinsup();
        }
    }
}
