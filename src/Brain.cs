using UnityEngine;

/// <summary>
/// The bots' PudgeController: PlayerController's movement, boost meter and hook handling without
/// input. It wanders, and Pudge's AI coroutines steer it through HookAI, RunToPieces and
/// boostTimer; Hook calls MovementAI when a throw comes back empty.
/// </summary>
public class Brain : PudgeController
{
    public enum Difficulty { Easy, Medium, Hard }

    public Difficulty difficulty;
    public Hook hook;
    public float movementSpeed = 5;
    public Vector2 velocity;
    public Vector2 lastDirection = Vector2.up;
    // Pudge sets 15 to make the bot boost away; the boost also ends when the meter runs out.
    public float boostTimer;

    private Rigidbody2D rb2D;
    private Pudge pudge;
    private float wanderTimer;

    void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();
        pudge = GetComponent<Pudge>();
        if (hook == null)
            hook = GetComponentInChildren<Hook>();
    }

    void OnEnable()
    {
        // Full meter and a fresh heading on every spawn.
        boostPoint = 10;
        boostTimer = 0;
        if (buttonClicked && boostParticle != null)
            boostParticle.Stop();
        buttonClicked = false;
        MovementAI();
    }

    void Update()
    {
        UpdateBoost();

        // Wander: a new heading every 2 to 5 s, but not while fleeing or throwing.
        wanderTimer -= Time.deltaTime;
        if (wanderTimer <= 0 && !buttonClicked && hook.State != Hook.HookState.Throwing)
            MovementAI();

        // Turn back at the map's edge.
        Vector2 min = GameManager.Instance.MIN_VECTOR;
        Vector2 max = GameManager.Instance.MAX_VECTOR;
        Vector3 position = transform.position;
        if ((position.x < min.x && direction.x < 0) || (position.x > max.x && direction.x > 0))
            direction.x = -direction.x;
        if ((position.y < min.y && direction.y < 0) || (position.y > max.y && direction.y > 0))
            direction.y = -direction.y;

        // Face the hook away from the body, as PlayerController does.
        Vector2 line = transform.position - hook.transform.position;
        float angle = Vector2.Angle(Vector2.right, line);
        if (line.y < 0)
            angle = 360f - angle;
        hook.transform.rotation = Quaternion.Euler(0, 0, angle + 180f);

        switch (hook.State)
        {
            case Hook.HookState.Ready:
                Move();
                hook.transform.position = transform.position + HookOffset(lastDirection);
                break;
            // The bot stands still while its hook is being thrown.
            case Hook.HookState.Throwing:
                velocity = Vector2.zero;
                break;
            case Hook.HookState.PullingPudge:
            case Hook.HookState.PullingNone:
                Move();
                break;
        }
        rb2D.velocity = velocity;
    }

    private void UpdateBoost()
    {
        // Like the player: a boost starts only above 2 points, then runs down to 0.
        if (boostTimer > 0 && boostPoint > 0 && (buttonClicked || boostPoint > 2))
        {
            if (!buttonClicked)
            {
                buttonClicked = true;
                movementSpeed *= 2;
                boostParticle.time = 0;
                boostParticle.Play();
                Flee();
            }
            boostPoint -= Time.deltaTime * 4f;
            boostTimer -= Time.deltaTime;
        }
        else
        {
            boostTimer = 0;
            if (buttonClicked)
                boostParticle.Stop();
            buttonClicked = false;
            if (boostPoint < 10)
                boostPoint = Mathf.Min(boostPoint + Time.deltaTime * 0.4f, 10f);
            // PlayerController's base speed: 6 - (hookSize.x - 1) / 10 below hook size 10, else 5.
            if (hook.hookSize.x * 100 < 1000)
                movementSpeed = 6 - (hook.hookSize.x - 1) / 10f;
            else
                movementSpeed = 5;
        }
    }

    // A boost asked for by Pudge is a flight from the nearest blob.
    private void Flee()
    {
        Transform threat = pudge != null ? pudge.nearestPudge : null;
        if (threat == null || threat == transform)
            return;
        Vector2 away = transform.position - threat.position;
        if (away != Vector2.zero)
            direction = away.normalized;
    }

    private void Move()
    {
        if (direction != Vector2.zero)
            lastDirection = direction;
        velocity = direction * movementSpeed;
    }

    // Where the Ready hook sits: 0.9 + 0.15 * sprite scale ahead, per axis (PlayerController's formula).
    private Vector3 HookOffset(Vector2 dir)
    {
        Vector3 scale = hook.transform.GetChild(0).localScale;
        return new Vector3(dir.x * (0.9f + 0.15f * scale.x), dir.y * (0.9f + 0.15f * scale.y), 0);
    }

    // Picks a new random heading; also called by Hook when a throw comes back empty.
    public void MovementAI()
    {
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        lastDirection = direction;
        velocity = direction * movementSpeed;
        wanderTimer = Random.Range(2f, 5f);
    }

    // Throws the hook straight at the target when the hook is ready and hooking is allowed.
    public void HookAI(PudgeController target)
    {
        if (!canHook || hook.State != Hook.HookState.Ready)
            return;
        if (target == null || target == this || !target.gameObject.activeInHierarchy)
            return;
        Vector2 aim = target.transform.position - transform.position;
        if (aim == Vector2.zero)
            return;
        aim.Normalize();
        lastDirection = aim;
        hook.transform.position = transform.position + HookOffset(aim);
        StartCoroutine(hook.ReleaseHook(aim));
    }

    // Heads for a piece; pieceDirection is the raw offset to it. Ignored while fleeing.
    public void RunToPieces(Vector2 pieceDirection)
    {
        if (pieceDirection == Vector2.zero || buttonClicked)
            return;
        direction = pieceDirection.normalized;
        lastDirection = direction;
        velocity = direction * movementSpeed;
        // Give the bot time to reach the piece before wandering off.
        wanderTimer = Random.Range(2f, 5f);
    }
}
