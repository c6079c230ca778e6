/*
 * Controls the player pudge each frame. It reads CnControls input for movement, boost ("Fire3")
 * and the hook ("Jump"), updates the boost bar and camera zoom, and writes the velocity to the
 * Rigidbody2D. boostPoint refills toward 10 when not boosting and drains while boost is held. The
 * hook child is aimed along the line between hook and player and parked in front of lastDirection
 * while Ready. It is launched through Hook.ReleaseHook. Hook.State decides whether movement input
 * applies.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Random = System.Random;

public class PlayerController : PudgeController
{
    public GameObject Camera;
    private Hook         hook;
    /// <summary>
    /// The default (0,1) places the hook above the player before any input.
    /// </summary>
    private Vector2      lastDirection = new Vector2(0, 1);
    [SerializeField] private float movementSpeed;
    [SerializeField] private float zoom;
    [SerializeField]     private float angle;

    public UIButtonInputer boostButton;

    private Vector2       velocity;
    private Rigidbody2D   rb2D;
    public  Vector3       cross;
    public RectTransform speedButton;
    public RectTransform boostBarGlow;
    public RectTransform boostBarCursor;
    private Image         speedButtonImage;
    private Color         lowAlphaWhite;
    private float         clickedBoostTimer = 0;

    public  Pudge   ownerPudge;
    private Vector2 lineDirection;
    private float   y;

    void Awake()
    {
        hook = GetComponentInChildren<Hook>();
        rb2D = GetComponent<Rigidbody2D>();
        GameManager.Instance.hookCount = 0;
        speedButtonImage = speedButton.GetComponent<Image>();

        lowAlphaWhite = new Color(1, 1, 1, 0.5f);
        ownerPudge    = GetComponent<Pudge>();
    }

    void OnEnable()
    {
        // Each enable starts with a full bar of 10 points.
        boostPoint               = 10;
        GameManager.Instance.dieTime = 0;
        // The offset is 0.9 + 0.15 * child scale, so a scale of 2 places the hook 1.2 units along
        // lastDirection.
        hook.transform.position = transform.position +
                               new Vector3(
                                      lastDirection.x * (0.9f + 0.15f * hook.transform.GetChild(0).localScale.x),
                                      lastDirection.y * (0.9f + 0.15f * hook.transform.GetChild(0).localScale.y), 0);
        velocity = Vector2.zero;
        direction = Vector2.zero;
        // In CLASSIC mode the hook starts disabled.
        if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
            canHook = false;
    }

    void Update()
    {
        if (boostPoint <= 10 && !buttonClicked)
        {
            // The refill rate is 0.4 points per second, so 0 to 10 takes 25 s. The check comes
            // before the add, so the value can end slightly above 10. The bar is 20 units tall per
            // point and 33 wide.
            boostPoint += Time.deltaTime * 0.4f;
            boostBarCursor.sizeDelta = Vector2.up * 20 * boostPoint + Vector2.right * 33f;
        }
        GameManager.Instance.dieTime += Time.deltaTime;

        // A hookSize.x of 3 gives a zoom of 0.2.
        zoom = (hook.hookSize.x - 1) / 10f;

        // The button is full white above 2 points. At 2 or below it dims only when boost is not
        // engaged.
        if (boostPoint > 2)
            speedButtonImage.color = Color.white;
        else if (!buttonClicked)
            speedButtonImage.color = lowAlphaWhite;
        // If click boost
        if (CnControls.CnInputManager.GetButton("Fire3") && boostPoint > 0)
        {
            // Boost can only start with more than 2 points. buttonClicked makes the doubling of
            // movementSpeed happen once per press.
            if (boostPoint > 2 && !buttonClicked)
            {
                boostBarGlow.gameObject.SetActive(true);
                buttonClicked = true;
                movementSpeed *= 2;
                boostParticle.time = 0;
                boostParticle.Play();
                speedButton.localScale = Vector3.one;
            }

            clickedBoostTimer += Time.deltaTime;
            // Draining at 4 points per second takes 10 points to 0 in 2.5 s. Once buttonClicked is
            // set the dim branch is skipped, so a held boost keeps draining to zero.
            if (speedButtonImage.color != lowAlphaWhite)
            {
                boostBarCursor.sizeDelta = Vector2.up * 20 * boostPoint + Vector2.right * 33f;
                boostPoint -= Time.deltaTime * 4f;
            }
        }
        else // if not click or not enough boostpoint to boost
        {
            if (buttonClicked)
                boostBarGlow.gameObject.SetActive(false);
            buttonClicked = false;
            boostParticle.Stop();
            speedButton.localScale = Vector3.one * 0.8f;
            // This resets speed every frame without boost, which undoes the doubling. A hookSize.x
            // of 3 gives 6 - 0.2 = 5.8, and 10 or more gives a fixed 5.
            if (hook.hookSize.x * 100 < 1000)
                movementSpeed = 6 - zoom;
            else
                movementSpeed = 5;
        }
        // A hookSize.x of 3 gives a ZoomFactor of 0.56. At 10 or more the zoom is left unchanged.
        if (hook.hookSize.x * 100 < 1000)
            Camera.GetComponent<tk2dCamera>().ZoomFactor = 0.6f - zoom / 5f;
        
        lineDirection = transform.position - hook.transform.position;
        cross         = Vector3.Cross(new Vector2(1, 0), lineDirection);
        angle         = Vector2.Angle(new Vector2(1, 0), lineDirection);
        // Vector2.Angle returns only 0 to 180, and the sign of cross.z extends it to 0 to 360.
        // With the hook directly above, lineDirection is (0,-1), cross.z is -1 and the angle
        // becomes 270. Adding 180 gives 450, which is 90°, pointing away from the player.
        if (cross.z < 0) angle = 360.0f - angle;
        angle += 180;
        hook.transform.rotation = Quaternion.Euler(0, 0, angle);
        switch (hook.State)
        {
            case Hook.HookState.Ready:
                MovementInput();
                HookInput();
                hook.transform.position = transform.position +
                                       new Vector3(
                                              lastDirection.x *
                                              (0.9f + 0.15f * hook.transform.GetChild(0).localScale.x),
                                              lastDirection.y * (0.9f + 0.15f * hook.transform.GetChild(0).localScale.y),
                                              0);
                break;
            // While the hook is thrown the player is held still.
            case Hook.HookState.Throwing:
                direction = Vector2.zero;
                velocity  = Vector2.zero;
                break;
            case Hook.HookState.PullingPudge:
                MovementInput();
                break;
            case Hook.HookState.PullingNone:
                MovementInput();
                break;
        }
        // The velocity is written every frame, so it replaces whatever the physics set.
        rb2D.velocity = velocity;
    }

    private void MovementInput()
    {
        float moveHorizontal = CnControls.CnInputManager.GetAxisRaw("Horizontal");
        float moveVertical   = CnControls.CnInputManager.GetAxisRaw("Vertical");
        direction = new Vector2(moveHorizontal, moveVertical);
        // Normalizing keeps diagonal speed equal, so (1,1) becomes (0.707,0.707).
        direction.Normalize();
        // With no input lastDirection is kept, so the hook holds its last aim.
        if (direction != Vector2.zero)
            lastDirection = direction;
        velocity = direction * movementSpeed;
    }

    private void HookInput()
    {
        if (CnControls.CnInputManager.GetButtonDown("Jump") && canHook)
        {
            // Hook.Throw checks Jump only after its first yield, so the press that launches the
            // hook does not also cancel it. hookCount counts launches.
            StartCoroutine(hook.ReleaseHook(lastDirection));
            GameManager.Instance.hookCount++;
        }
    }
}
