/*
 * A pooled collectible with a score. On enable it gets a random color from GameManager unless
 * fromExplosion is set. While it overlaps a "Magnet" trigger it is pulled toward that trigger.
 * Every 10 s it despawns through PoolManager if it came from an explosion and is off-screen.
 */
using UnityEngine;

public class Piece : MonoBehaviour {
	public float pieceScore;
	private SpriteRenderer sprt;
	public bool fromExplosion;
    public float timer;
	public bool isVis;
	public bool drawn;
	public Rigidbody2D rb2D;
	public Transform poolHolder;
	public Transform drawnObject;

    void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();
        drawn = false;
        fromExplosion = false;
    }
    // Use this for initialization
    void Start () {
		sprt = GetComponentInChildren<SpriteRenderer>();
		poolHolder = transform.parent;
	}

	void OnEnable ()
	{
		// fromExplosion is read at enable time, so it must be set before the object is activated.
		if (!fromExplosion)
			GetComponentInChildren<SpriteRenderer>().color = GameManager.Instance.getRandomColor();
	}

	void OnDisable ()
	{
		drawn = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		isVis = sprt.isVisible;
	    timer += Time.deltaTime;

        // When timer reaches, for example, 10.02 it resets to 0, so a piece that is visible
        // survives another 10 s.
        if (timer > 10)
		{
			timer = 0;
			if (!sprt.isVisible && fromExplosion)
				PoolManager.Instance.Despawn(gameObject);
		}
	}

	void OnTriggerStay2D (Collider2D other)
	{
		if (other.CompareTag("Magnet"))
		{
			// The pull is 8 units per second of frame time while the overlap lasts.
			this.transform.position = Vector3.MoveTowards(this.transform.position, other.transform.position, Time.deltaTime * 8);
		}
	}
}
