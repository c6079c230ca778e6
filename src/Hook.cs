/*
 * Moves a hook object through a throw-and-pull cycle that is tracked by HookState. A caller starts
 * ReleaseHook as a coroutine. It detaches the hook from the owner captured in OnEnable and runs
 * Throw outward until a stop condition is met. Pull then reels the hook back and it is reparented.
 * The owner's PudgeController.canHook is false for the whole cycle. Player owners have their
 * button sprite swapped, and Brain owners get AI updates. Update keeps the LineRenderer chain
 * stretched between owner and hook every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hook : MonoBehaviour
{
    public Image buttonImage;
    public Sprite buttonSprite;
    public Sprite buttonCancelSprite;
    public enum HookState
    {
        Ready,
        Throwing,
        PullingPudge,
        PullingNone
    }

    // Hook Stats
    [SerializeField] private float hookRange;
    [SerializeField] private float hookSpeed;
    [SerializeField] private float returnHookSpeedRatio;
    [SerializeField]   public Vector3 hookSize;

    public HookState State;
    public bool signal;
    private Transform owner;
    private LineRenderer chain;
    private Renderer sprt;

    void Awake()
    {
        // These sprites are loaded from Resources and replace any that were assigned in the
        // inspector.
        buttonSprite = Resources.Load<Sprite>("Sprites/hookButton");
        buttonCancelSprite = Resources.Load<Sprite>("Sprites/hookCancelButton");
        sprt = GetComponentInChildren<Renderer>();
        chain = GetComponentInChildren<LineRenderer>();
        GameManager.Instance.hookCancelCount = 0;
    }

    void OnEnable()
    {
        State = HookState.Ready;
        // The owner is the parent at enable time, captured before ReleaseHook detaches the hook.
        // Update and ReleaseHook compare the parent against it to tell when the hook is home.
        owner = transform.parent;
    }

    void Update()
    {
        // A third child is kept only while PullingPudge, and in every other state it is returned
        // to PoolManager each frame.
        if (State != HookState.PullingPudge)
            if (transform.childCount == 3)
                PoolManager.Instance.Despawn(transform.GetChild(2).gameObject);
        // Nothing in this class sets PullingPudge. It is reset to Ready here once the hook is back
        // under its owner.
        if (transform.parent == owner && State == HookState.PullingPudge)
            State = HookState.Ready;
        // Vector3.forward adds 1 to z, so an owner at (2,3,0) anchors the chain at (2,3,1).
        chain.SetPosition(0, owner.transform.position + Vector3.forward);
        chain.SetPosition(1, transform.position + Vector3.forward);
    }

    public IEnumerator ReleaseHook(Vector2 direction)
    {
        if (owner.GetComponent<PlayerController>() != null)
            buttonImage.sprite = buttonCancelSprite;
        var velocity = direction * hookSpeed;
        State = HookState.Throwing;
        owner.GetComponent<PudgeController>().canHook = false;
        // Once unparented, the hook no longer follows the owner's movement during the throw.
        transform.SetParent(null);

        // Throw Hook
        yield return Throw(velocity);
        // Clearing signal here keeps a stale signal from ending the next throw at once.
        signal = false;

        // Catch Pudge
        if (State != HookState.PullingPudge)
        {
            State = HookState.PullingNone;
            // AI
            if (owner.GetComponent<Brain>() != null)
            {
                Brain brain = owner.GetComponent<Brain>();
                brain.MovementAI();
            }
        }
        // If caught player
        else
        {
            // AI
            if (owner.GetComponent<Brain>() != null)
            {
                Brain brain = owner.GetComponent<Brain>();
                // For an AI owner that caught something, direction (0,1) and movementSpeed 5 give
                // a Brain velocity of (0,5).
                brain.direction = direction;
                brain.velocity = direction * brain.movementSpeed;
                brain.lastDirection = direction;
            }
        }

        // Pull Hook
        yield return Pull();
        if (owner.GetComponent<PlayerController>() != null)
            buttonImage.sprite = buttonSprite;
        // The hook is reparented before canHook is restored, so a new throw cannot start while it
        // is still detached.
        transform.SetParent(owner);
        owner.GetComponent<PudgeController>().canHook = true;
        State = HookState.Ready;
    }

    private IEnumerator Throw(Vector2 velocity)
    {
        // The loop stops at hookRange (for example once the hook is 8 units from the owner when
        // hookRange is 8), on PullingPudge, on a Jump cancel, or on signal. The checks come after
        // the yield, so the hook always moves for at least one frame.
        while (Vector2.Distance(transform.position, owner.position) < hookRange && State != HookState.PullingPudge)
        {
            transform.Translate(velocity * Time.deltaTime, Space.World);
            yield return null;
            if (owner.GetComponent<Brain>() == null)
            {
                // Only non-Brain owners can cancel, and each cancel increments
                // GameManager.hookCancelCount.
                if (CnControls.CnInputManager.GetButtonDown("Jump"))
                {
                    GameManager.Instance.hookCancelCount++;
                    break;
                }
            }
            if (signal)
            {
                break;
            }
        }
    }

    private IEnumerator Pull()
    {

        // With hookSpeed 20 and a ratio of 1.5, the hook returns at 30 units per second.
        float returnHookSpeed = hookSpeed * returnHookSpeedRatio;
        // The hook stops at hookSize.x * 0.15 + 1.1 from the owner, which is 1.4 units when
        // hookSize.x is 2.
        while (Vector2.Distance(transform.position, owner.position) > hookSize.x * 0.15f + 1.1f)
        {
            transform.position = Vector2.MoveTowards(transform.position, owner.position, returnHookSpeed * Time.deltaTime);
            yield return null;
        }
    }

    public Transform GetOwner()
    {
        return owner;
    }

    public float GetHookSpeed()
    {
        return hookSpeed;
    }
    public float GetHookRange()
    {
        return hookRange;
    }
}
