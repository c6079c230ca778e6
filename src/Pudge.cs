/*
 * Runs one pudge, either the human player or an AI, from spawn to despawn. Each enable picks a
 * skin or colour, resets hook size and score, and in CLASSIC mode may make the pudge uncatchable
 * while its sprites pulse before turning it back on. Three staggered coroutines report the
 * position to AIManager and ask it for the nearest pudge and piece, handing decisions to Brain.
 * Update derives hook collider size and sprite scale from hook.hookSize. OnTriggerEnter2D sorts
 * contacts by tag: being hooked or touching a pudge returns this pudge to PoolManager and respawns
 * an AI replacement, while pieces grow hookSize and score, and in TEAM_DEATHMATCH also team
 * totals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expects a Hook on a child, a PudgeController on the same object, a collider on child index 1 and
/// an assigned playerName, since Awake reads all of them.
/// </summary>
public class Pudge : MonoBehaviour
{
    [HideInInspector] public Hook hook;                             // Reference to the hook script
    private Brain brain;                                            // Reference to the players brain script, used for AI in the single player mode
    [HideInInspector] public Collider2D magnet;                     // Reference to the magnet's collider script, used for having a bigger area for checking whether there are pieces in the direction
    private Transform poolHolder;                                   // Reference to the pool holder that the pudge is in if it's disabled

    [HideInInspector] public Transform nearestPudge;                // Used for checking whether the nearest pudge is close, so the pudge attacks it or runs away
    [HideInInspector] public Transform nearestPiece;                // Used for checking whether the nearest piece is close, so the pudge runs towards it
    /// <summary>
    /// Awake sets this when a PlayerController is present, and Start sets it for every pudge. Unity
    /// calls Start only after the first OnEnable, so an AI pudge's first enable sees false and
    /// skips the flash, while each later enable from the pool sees true.
    /// </summary>
    [HideInInspector] public bool initialPudges;                    // Used for checking whether the pudge is the initial pudge spawned in the beginning of the game
    /// <summary>
    /// FlashPlayer sets this to true and FlashComponents sets it back to false when the pulse ends.
    /// </summary>
    [HideInInspector] public bool isDead;                           // Used for checking whether the pudge is dead (valid for the single player mode). If the pudge is the first pudge in the first stage it is used for checking
    [HideInInspector] public bool showTargetScore;                  // Used for showing the pudge's target score of 100, which is in GameManager
    [HideInInspector] public bool isSkinEquipped;                   // Used for checking whether the pudge has skin or not
    private PudgeController pudgeController;                        // Reference to the pudge controller

    [HideInInspector] public GameObject pudgeSkin;                  // Reference to the pudge's skin object
    [HideInInspector] public GameObject hookSkin;                   // Refernce to the pudge's hook skin object 
    /// <summary>
    /// On spawn paths this is set to (int)(hookSize.x * 100). For example, a hook of 2.5 gives a
    /// score of 250.
    /// </summary>
    [HideInInspector] public int score;                             // Pudge's score
    public int targetScore;                                         // Pudge's target score
    [HideInInspector] public TextMesh playerName;                   // Reference to the pudge's name

    [HideInInspector] public Color teamColor;                       // Reference to the pudge's team color
    /// <summary>
    /// Also reused as scratch space when picking the spawn point of a replacement pudge in
    /// OnTriggerEnter2D.
    /// </summary>
    [HideInInspector] public float x;                               // Used for setting the position of the pudge if it's spawned outside the camera
    [HideInInspector] public float y;                               // Used for setting the position of the pudge if it's spawned outside the camera
    /// <summary>
    /// OnTriggerEnter2D also overwrites this when it sizes a replacement pudge, so it holds the
    /// last random scale used, not necessarily this pudge's own.
    /// </summary>
    [HideInInspector] public float randomScale;                     // Used for setting a random scale for the pudge's hook based on the magnitude of the pudge's position
    [HideInInspector] public float bigPieceBonus;                   // The pudge's score if it picks up a BigPiece
    /// <summary>
    /// A hook of 3 on each axis maps to a score of 300 through the hookSize.x * 100 rule.
    /// </summary>
    [HideInInspector] public Vector3 bigVector;                     // Used for defining a size to the pudge's hook if it's the lucky pudge in normal mode
    /// <summary>
    /// Each Piece adds 0.04 to every hook axis and (int)(0.04 * 75), about 3 points after
    /// truncation, to the score.
    /// </summary>
    [HideInInspector] public Vector3 additionToHookVector;          // Used for checking how much the score will be incremented by if a piece is collected
    [HideInInspector] public float idleTimer = 0f;                  // Used for checking how long a pudge is idle, so in the single player mode
                                                                    // a player who is idle because of the netural pieces doesn't grow by itself

    [HideInInspector] public int randomSkinNo;
    /// <summary>
    /// Cached in Awake. A non-null value marks the human-controlled pudge and gates player-only
    /// behaviour such as idle shrinking and the boost glow.
    /// </summary>
    private PlayerController playerController;
    /// <summary>
    /// Every BoxCollider2D on the hook, cached once so Update can resize them each frame without
    /// looking them up.
    /// </summary>
    private BoxCollider2D[] hookColliders;
    /// <summary>
    /// Unnormalised offset from this pudge to the nearest piece. Its length grows with distance,
    /// and it is passed as is to Brain.RunToPieces.
    /// </summary>
    private Vector2 pieceDirection;

    /// <summary>
    /// Unity runs Awake before OnEnable, so the references cached here are ready when OnEnable
    /// first uses hook and playerController.
    /// </summary>
    private void Awake()
    {
        #region AWAKE METHOD
        // GetComponentInParent also searches this object itself, so a Brain on the same object is
        // found too.
        brain = GetComponentInParent<Brain>();
        additionToHookVector = new Vector3(0.04f, 0.04f, 0.04f);
        bigVector = new Vector3(3f, 3f, 3f);
        isDead = false;
        hook = GetComponentInChildren<Hook>();
        // Depends on child order: the magnet collider must be the second child. Reordering the
        // hierarchy would pick up a different object.
        magnet = transform.GetChild(1).GetComponent<Collider2D>();
        hookColliders = hook.GetComponents<BoxCollider2D>();
        // A higher sorting order draws the name label above sprites with lower orders on the same
        // sorting layer.
        playerName.GetComponent<MeshRenderer>().sortingOrder = 15;
        if (GetComponent<PlayerController>() != null)
        {
            initialPudges = true;
        }
        pudgeController = GetComponent<PudgeController>();
        playerController = GetComponent<PlayerController>();
        #endregion
    }

    /// <summary>
    /// Colours and sprites come from two tables offset by one: skinColors[skinId - 1] and skinsHead
    /// child skinId. For example, skinId 4 reads skinColors[3] and skinsHead child 4. skinId must
    /// therefore be at least 1 and valid for both tables. Both branches assign the same three
    /// sprites; hasTwoPart only adds the per-skin offset of the second part.
    /// </summary>
    public void equipSkin(int skinId, bool hasTwoPart)
    {
        randomSkinNo = skinId;
        isSkinEquipped = true;
        if (hasTwoPart)
        {
            teamColor = GameManager.Instance.skinColors[skinId - 1];
            pudgeSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = (GameManager.Instance.skinsHead.transform.GetChild(skinId).GetComponent<SkinController>().skinSprite);
            pudgeSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = (GameManager.Instance.skinsHead.transform.GetChild(skinId).GetComponent<SkinController>().skinSprite1);
            hookSkin.GetComponent<SpriteRenderer>().sprite = (GameManager.Instance.skinsHead.transform.GetChild(skinId).GetComponent<SkinController>().skinSpriteHook);
            // Per-skin local offsets for the second sprite part, so that it lines up with the head
            // for these particular skins.
            if (skinId == 4)
            {
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(-0.05f, 0.2f, 0f);
            }
            else if (skinId == 2)
            {
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0f, -0.5f, 0f);
            }
            else if (skinId == 8)
            {
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0f, 0.1f, 0f);
            }
            else if (skinId == 10)
            {
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0f, 0.65f, 0f);
            }
            else if (skinId == 11 || skinId == 14)
            {
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0f, -0.1f, 0f);
            }
            else if (skinId == 13)
            {
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0f, 0.2f, 0f);
            }
            else
            {
                // Other two-part skins go back to zero. Without this, a pooled pudge would keep
                // the offset of a skin it wore earlier.
                pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0f, 0.0f, 0f);
            }
        }
        else
        {
            teamColor = GameManager.Instance.skinColors[skinId - 1];
            pudgeSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = (GameManager.Instance.skinsHead.transform.GetChild(skinId).GetComponent<SkinController>().skinSprite);
            pudgeSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = (GameManager.Instance.skinsHead.transform.GetChild(skinId).GetComponent<SkinController>().skinSprite1);
            hookSkin.GetComponent<SpriteRenderer>().sprite = (GameManager.Instance.skinsHead.transform.GetChild(skinId).GetComponent<SkinController>().skinSpriteHook);
        }
    }

    /// <summary>
    /// Starts the AI courutines after X seconds, so the pudges doesn't run everywhere at the same time, it scatters
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator courutineStarter(float time)
    {
        // Unity stops a GameObject's coroutines when it is deactivated, so OnEnable restarts these
        // loops through this method. The random 0–2 s delay and the 0.1 s gaps keep pudges from
        // querying AIManager on the same frame.
        yield return new WaitForSeconds(time);
        StartCoroutine(updatePositionRoutine());
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(getNearestPudge());
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(getNearestPiece());
    }

    // Use this for initialization
    void Start()
    {
        // The parent at Start is remembered as the pool holder. The "Pudge" contact branch in
        // OnTriggerEnter2D reparents this object back to it.
        poolHolder = transform.parent;
        initialPudges = true;
    }

    /// <summary>
    /// Resets the pudge and it's hook and it's score by whether an ad was watched.
    /// </summary>
    private void reset()
    {
        //we are deactivating the red exlosive trail effect
        transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
        // Called from both enable paths. Clearing the idle time stops Update from shrinking a
        // freshly enabled player hook right away.
        idleTimer = 0f;
        hook.State = Hook.HookState.Ready;
        // Only the player's reset depends on the ad flags; every AI pudge takes the baseline
        // branch below. When advUsed is true but isAdvWatched is false, none of the three branches
        // match, so score and hook size keep their current values.
        if (GetComponent<PlayerController>() != null)
        {
            if (!GameManager.Instance.isAdvWatched && !GameManager.Instance.advUsed)
            {
                score = 0;
                // Baseline hook of 1. Update then rewrites the collider to 0.35 + 1 / 10 = 0.45
                // and the sprite scale to 1 + 1 = 2, which matches the scale set here.
                hook.hookSize = new Vector3(1f, 1f, 1f);
                hook.GetComponent<BoxCollider2D>().size = new Vector2(0.35f, 0.35f);
                GetComponent<CircleCollider2D>().radius = 0.8f;
                hook.transform.GetChild(0).localScale = new Vector3(2f, 2f, 2f);
            }
            else if (GameManager.Instance.isAdvWatched && GameManager.Instance.advUsed)
            {
                // Ad reward start: hook 3 with score 200. Clearing advUsed means the next reset no
                // longer matches this branch. The collider size is left to Update, which sets it
                // to 0.35 + 0.3 = 0.65.
                score = 200;
                hook.hookSize = new Vector3(3f, 3f, 3f);
                GetComponent<CircleCollider2D>().radius = 0.8f;
                hook.transform.GetChild(0).localScale = new Vector3(4f, 4f, 4f);
                GameManager.Instance.advUsed = false;
            }
            else if (GameManager.Instance.isAdvWatched && !GameManager.Instance.advUsed)
            {
                score = 0;
                hook.hookSize = new Vector3(1f, 1f, 1f);
                hook.GetComponent<BoxCollider2D>().size = new Vector2(0.35f, 0.35f);
                GetComponent<CircleCollider2D>().radius = 0.8f;
                hook.transform.GetChild(0).localScale = new Vector3(2f, 2f, 2f);
            }
        }
        else
        {
            score = 0;
            hook.hookSize = new Vector3(1f, 1f, 1f);
            hook.GetComponent<BoxCollider2D>().size = new Vector2(0.35f, 0.35f);
            GetComponent<CircleCollider2D>().radius = 0.8f;
            hook.transform.GetChild(0).localScale = new Vector3(2f, 2f, 2f);
        }
    }

    /// <summary>
    /// The method that is called everytime a pudge is enabled, in our case it is used after the pudge is despawned. A pudge is despawned/destroyed
    /// when it is hooked by another pudge except the first pudge of the initial stressed pudges in the beginning of the game, in that case, it
    /// goes behind the scene until the end of the stage, and after the stage restarts, it is enabled and behaves normally.
    /// </summary>
    private void OnEnable()
    {
        // Coroutines were stopped when the object was disabled, so every enable starts them again
        // through the staggered starter.
        StartCoroutine(courutineStarter(Random.Range(0f, 2f)));
        hook.State = Hook.HookState.Ready;
        // Only AI pudges choose skin and colour here; the player pudge keeps its current teamColor
        // for the tint loop below.
        if (playerController == null)
        {
            // normal
            if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC && GetComponent<PlayerController>() == null)
            {
                // In CLASSIC mode the skin depends on the pudge's sibling index under its parent.
                // Indices above 19 get a random skin with probability 7 in 10, because the integer
                // Random.Range(0, 10) returns 0 to 9.
                if (transform.GetSiblingIndex() > 19)
                {
                    //rastgele random
                    if (Random.Range(0, 10) < 7)
                    {
                        // Nothing in this class sets isSkinEquipped back to false. A pooled pudge
                        // that once wore a skin is therefore still treated as skinned on a later
                        // enable that picks none.
                        GameManager.Instance.getRandomSkin(this);
                    }
                }
                else if (transform.GetSiblingIndex() < 2)
                {
                    // Indices 0–12 and 15–19 map to fixed skins. Some are two-part (offset table
                    // in equipSkin) and some are single-part.
                    equipSkin(4, true);
                }
                else if (transform.GetSiblingIndex() >= 2 && transform.GetSiblingIndex() < 4)
                {
                    equipSkin(5, false);
                }
                else if (transform.GetSiblingIndex() >= 4 && transform.GetSiblingIndex() < 6)
                {
                    equipSkin(6, false);
                }
                else if (transform.GetSiblingIndex() >= 6 && transform.GetSiblingIndex() < 8)
                {
                    equipSkin(7, false);
                }
                else if (transform.GetSiblingIndex() == 8)
                {
                    equipSkin(9, true);
                }
                else if (transform.GetSiblingIndex() == 9)
                {
                    equipSkin(8, true);
                }
                else if (transform.GetSiblingIndex() == 10)
                {
                    equipSkin(11, false);
                }
                else if (transform.GetSiblingIndex() == 11)
                {
                    equipSkin(12, true);
                }
                else if (transform.GetSiblingIndex() == 12)
                {
                    equipSkin(13, true);
                }
                else if (transform.GetSiblingIndex() >= 13 && transform.GetSiblingIndex() < 15)
                {
                    // Indices 13 and 14 take one of two coin flips with a 20% chance each time.
                    // This gives a 10% chance of skin 10, a 10% chance of skin 11 and an 80%
                    // chance of no skin from this block.
                    if (Random.Range(0.0f, 1f) < 0.5f)
                    {
                        if (Random.Range(0.0f, 1f) < 0.2f)
                        {
                            equipSkin(10, true);
                        }
                    }
                    else
                    {
                        if (Random.Range(0.0f, 1f) < 0.2f)
                        {
                            equipSkin(11, true);
                        }
                    }
                }
                else if (transform.GetSiblingIndex() == 15)
                {
                    equipSkin(16, true);
                }
                else if (transform.GetSiblingIndex() == 16)
                {
                    equipSkin(17, true);
                }
                else if (transform.GetSiblingIndex() == 17)
                {
                    equipSkin(18, true);
                }
                else if (transform.GetSiblingIndex() == 18)
                {
                    equipSkin(19, true);
                }
                else if (transform.GetSiblingIndex() == 19)
                {
                    equipSkin(21, true);
                }
            }

            if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
            {
                //if the pudge doesn't have skin, we are applying a random color
                if (!isSkinEquipped)
                {
                    // Unskinned pudges get a random colour. Skinned ones take the colour entry
                    // matching randomSkinNo, using the same minus-one index as equipSkin.
                    teamColor = GameManager.Instance.getRandomColor();
                }
                else
                {
                    pudgeSkin.SetActive(true);
                    hookSkin.SetActive(true);
                    teamColor = GameManager.Instance.skinColors[randomSkinNo - 1];
                }
            }
            else if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
            {
                // Team mode re-enables hooking, reattaches the hook to the transform its owner
                // reports, takes a colour from the overload that receives this pudge, and hides
                // both skin objects.
                GetComponent<PudgeController>().canHook = true;
                hook.transform.parent = hook.GetOwner();
                teamColor = GameManager.Instance.getRandomColor(this);
                pudgeSkin.SetActive(false);
                hookSkin.SetActive(false);
            }
        }

        // GetComponentsInChildren without includeInactive skips renderers on inactive objects, so
        // skin sprites just deactivated in team mode are not tinted.
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            // && binds tighter than ||, so a renderer is tinted when its name is neither "Stroke"
            // nor "1stPlace", or when the name contains "Skin". For example, "Stroke" keeps its
            // colour, while any name containing "Skin" is always tinted.
            if ((spriteRenderers[i].name != "Stroke") && (spriteRenderers[i].name != "1stPlace") || (spriteRenderers[i].name.Contains("Skin")))
                spriteRenderers[i].color = teamColor;
        }

        // Runs after tinting, so the hook state, score and sizes are reset whatever colour branch
        // was taken.
        reset();

        if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            if (initialPudges)
            {
                // While the flash runs, the body and hook colliders are off, so the pudge cannot
                // be hooked or collect anything. FlashComponents turns them back on when the pulse
                // ends.
                GetComponent<Collider2D>().enabled = false;
                Collider2D[] hookCols = hook.GetComponents<Collider2D>();
                for (int i = 0; i < hookCols.Length; i++)
                {
                    hookCols[i].enabled = false;
                }

                FlashPlayer();
            }
            else
            {
                // A pudge that does not flash gets its skin sprites set back to white, undoing the
                // team tint the loop applied, so each skin draws in its own colours.
                pudgeSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
                pudgeSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().color = Color.white;
                hookSkin.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Same as the OnEnable method without the skin assignment, used for triggering hook for the pudges because of the piece rush event
    /// </summary>
    public void onEnable1()
    {
        // Follows the same steps as OnEnable from the coroutine start onward, leaving out only the
        // sibling-index skin choice. It is called explicitly on an already enabled pudge rather
        // than by Unity.
        StartCoroutine(courutineStarter(Random.Range(0f, 2f)));
        hook.State = Hook.HookState.Ready;
        if (playerController == null)
        {
            if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
            {
                //if the pudge doesn't have skin, we are applying a random color
                if (!isSkinEquipped)
                {
                    teamColor = GameManager.Instance.getRandomColor();
                }
                else
                {
                    pudgeSkin.SetActive(true);
                    hookSkin.SetActive(true);
                    teamColor = GameManager.Instance.skinColors[randomSkinNo - 1];
                }
            }
            else if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
            {
                GetComponent<PudgeController>().canHook = true;
                hook.transform.parent = hook.GetOwner();
                teamColor = GameManager.Instance.getRandomColor(this);
                pudgeSkin.SetActive(false);
                hookSkin.SetActive(false);
            }
        }

        // The same && / || precedence applies here as in OnEnable: names containing "Skin" are
        // tinted even if they also match the excluded names.
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if ((spriteRenderers[i].name != "Stroke") && (spriteRenderers[i].name != "1stPlace") || (spriteRenderers[i].name.Contains("Skin")))
                spriteRenderers[i].color = teamColor;
        }

        reset();

        if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            if (initialPudges)
            {
                GetComponent<Collider2D>().enabled = false;
                Collider2D[] hookCols = hook.GetComponents<Collider2D>();
                for (int i = 0; i < hookCols.Length; i++)
                {
                    hookCols[i].enabled = false;
                }

                FlashPlayer();
            }
            else
            {
                pudgeSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
                pudgeSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().color = Color.white;
                hookSkin.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Every frame: keep the boost particle colour matched to teamColor, shrink an idle player's
    /// hook, and derive the hook collider size and sprite scale from hookSize.
    /// </summary>
    void Update()
    {
        if (pudgeController.boostParticle.startColor != teamColor)
        {
            pudgeController.boostParticle.startColor = teamColor;
        }

        // Pickups in OnTriggerEnter2D and reset() set this back to zero. Any other stretch of time
        // counts as idle.
        idleTimer += Time.deltaTime;
        // The player's hook loses 0.005 per frame once idle for over 5 s, but only while above 1
        // and not while the button is held. The rate depends on frame rate: going from 3 down to 1
        // takes 400 frames.
        if (playerController != null && idleTimer > 5f && hook.hookSize.x > 1 && !pudgeController.buttonClicked)
        {
            hook.hookSize -= Vector3.one * 0.005f;
        }

        if (hookColliders[0] != null)
        {
            // hookSize.x * 100 < 1000 means hookSize.x < 10. From 10 upward, collider size and
            // sprite scale stop following the hook's growth.
            if (hook.hookSize.x * 100 < 1000)
            {
                for (int i = 0; i < hookColliders.Length; i++)
                {
                    // Collider side = 0.35 + hookSize.x / 10. For example, a size of 3 gives 0.65
                    // and a size of 1 gives 0.45.
                    hookColliders[i].size = (Vector2.one * 0.35f + Vector2.one * (hook.hookSize.x / 10f));
                }
                // Sprite scale = 1 + hookSize.x. A size of 1 gives 2 and a size of 3 gives 4,
                // matching the scales reset() writes for those sizes.
                hook.transform.GetChild(0).localScale = (Vector3.one + Vector3.one * hook.hookSize.x);
            }
        }
    }

    /// <summary>
    /// Updates the current pudge's position in AIManager, so that the nearest pudges work properly. 
    /// </summary>
    /// <returns></returns>
    IEnumerator updatePositionRoutine()
    {

        // Runs until Unity stops it when the pudge is disabled. Reporting every 0.2 s keeps
        // AIManager's position data fresh enough for the nearest-pudge queries.
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            AIManager.Instance.updatePosition(transform);
        }
    }

    /// <summary>
    /// Every 0.5 s an AI pudge reacts to its nearest pudge. In CLASSIC mode it acts within an
    /// 8-unit box: 25% of the time it signals a throwing hook or sets a 15 s boost, otherwise it
    /// attempts a hook through Brain. TEAM_DEATHMATCH uses a 12-unit box and a 10% / 90% split, and
    /// acts only on other teams.
    /// </summary>
    IEnumerator getNearestPudge()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            nearestPudge = AIManager.Instance.requestCloserPudge(gameObject);
            // The player pudge queries AIManager too but never acts on the result; only AI pudges
            // go on, and only when the target is active.
            if (GetComponent<PlayerController>() == null && nearestPudge.gameObject.activeInHierarchy)
            {
                if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
                {
                    float rndm = Random.value;


                    if (rndm < 0.25f)
                    {
                        // The range test checks each axis separately, so it is a square, not a
                        // circle. For example, dx = 7 and dy = 7 passes although the straight-line
                        // distance is about 9.9.
                        if (Mathf.Abs(nearestPudge.transform.position.x - transform.position.x) < 8f)
                        {
                            if (Mathf.Abs(nearestPudge.transform.position.y - transform.position.y) < 8f)
                            {
                                if (hook.State == Hook.HookState.Throwing)
                                {
                                    hook.signal = true;
                                }
                                else
                                {
                                    brain.boostTimer = 15f;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Brain.canHook and buttonClicked gate the hook attempt, so an AI pudge
                        // already throwing or on cooldown is not sent a new target.
                        if (brain.canHook && !brain.buttonClicked)
                        {
                            if (Mathf.Abs(nearestPudge.transform.position.x - transform.position.x) < 8f)
                            {
                                if (Mathf.Abs(nearestPudge.transform.position.y - transform.position.y) < 8f)
                                {
                                    brain.HookAI(nearestPudge.GetComponent<PudgeController>());
                                }
                            }
                        }
                    }
                }
                else if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
                {
                    float rndm = Random.value;
                    // Team membership is decided purely by teamColor equality, so same-coloured
                    // pudges never target each other.
                    if (teamColor != nearestPudge.GetComponent<Pudge>().teamColor)
                    {
                        if (rndm < 0.1f)
                        {
                            if (Mathf.Abs(nearestPudge.transform.position.x - transform.position.x) < 12f)
                            {
                                if (Mathf.Abs(nearestPudge.transform.position.y - transform.position.y) < 12f)
                                {
                                    if (hook.State == Hook.HookState.Throwing)
                                    {
                                        hook.signal = true;
                                    }
                                    else
                                    {
                                        brain.boostTimer = 15f;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (brain.canHook && !brain.buttonClicked)
                            {
                                if (Mathf.Abs(nearestPudge.transform.position.x - transform.position.x) < 12f)
                                {
                                    if (Mathf.Abs(nearestPudge.transform.position.y - transform.position.y) < 12f)
                                    {
                                        brain.HookAI(nearestPudge.GetComponent<PudgeController>());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every 2 s the nearest piece is fetched. If it lies within 8 units on both axes, an AI pudge
    /// is steered toward it.
    /// </summary>
    IEnumerator getNearestPiece()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);
            //get nearest piece
            nearestPiece = AIManager.Instance.requestClosestPiece(gameObject);
            // The direction is computed for the player too, but only AI pudges pass it to Brain
            // below.
            pieceDirection = nearestPiece.position - transform.position;
            if (Mathf.Abs(transform.position.x - nearestPiece.position.x) < 8f && Mathf.Abs(transform.position.y - nearestPiece.position.y) < 8f)
            {
                if (GetComponent<PlayerController>() == null)
                {
                    // collect closest piece
                    brain.RunToPieces(pieceDirection);
                }
            }
        }
    }

    /// <summary>
    /// Sets the pudge's name.
    /// </summary>
    /// <param name="pudgeName"></param>
    public void SetName(string pudgeName)
    {
        // Renames the GameObject itself as well as the TextMesh label above the pudge.
        name = pudgeName;
        playerName.text = pudgeName;
    }

    /// <summary>
    /// Used for flashing a pudge's sprites if it's first level because it has an get over effect.
    /// </summary>
    private void FlashPlayer()
    {
        // Makes the pudge transparent and inert, then starts one FlashComponents pulse per visible
        // renderer. The pulses restore play when they finish. Outside CLASSIC mode, everything is
        // re-enabled at once instead.
        if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            // Transparent white, used to hide the base body and hook sprites when a skin is worn.
            Color targetClr = Color.white;
            targetClr.a = 0f;
            GetComponent<PudgeController>().canHook = false;
            // isDead stays true until a FlashComponents pulse completes.
            isDead = true; // just for showing the first pudge while flashing for tutorial
            hook.State = Hook.HookState.Ready;
            magnet.enabled = false;
            // GetComponentInChildren ignores inactive objects. If no LineRenderer is found, hook
            // child 1 is activated first so the next line can find the renderer there.
            if(GetComponentInChildren<LineRenderer>() == null)
            {
                hook.transform.GetChild(1).gameObject.SetActive(true);
            }
            GetComponentInChildren<LineRenderer>().enabled = false;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (GetComponent<PlayerController>() != null)
                {
                    // The player checks GameManager's global isSkinEquipped, while AI pudges check
                    // their own field. With a skin, "spr_Pudge" and "spr_Hook" are hidden and
                    // everything else pulses; without one, every renderer pulses.
                    if (((GameManager.Instance.isSkinEquipped && (renderers[i].name != "spr_Pudge" && renderers[i].name != "spr_Hook")) || !GameManager.Instance.isSkinEquipped))
                    {
                        StartCoroutine(FlashComponents(renderers[i]));
                    }
                    else
                    {
                        // Hidden base sprites stay transparent after the flash, because each
                        // FlashComponents call restores only the renderer it was given.
                        renderers[i].color = targetClr;
                    }
                }
                else
                {
                    if ((isSkinEquipped && (renderers[i].name != "spr_Pudge" && renderers[i].name != "spr_Hook")) || !isSkinEquipped)
                    {
                        StartCoroutine(FlashComponents(renderers[i]));
                    }
                    else
                    {
                        renderers[i].color = targetClr;
                    }
                }
            }
        }
        else
        {
            // Non-CLASSIC path: collider, hook colliders, line, magnet and hooking are restored
            // immediately and isDead is cleared, with no pulse.
            GetComponent<Collider2D>().enabled = true;
            Collider2D[] hookCols = hook.GetComponents<Collider2D>();
            for (int i = 0; i < hookCols.Length; i++)
            {
                hookCols[i].enabled = true;
            }
            GetComponentInChildren<LineRenderer>().enabled = true;
            magnet.enabled = true;
            GetComponent<PudgeController>().canHook = true;
            isDead = false;
        }
    }

    /// <summary>
    /// Flashes the sprite renderers
    /// </summary>
    /// <param name="rend"></param>
    private IEnumerator FlashComponents(SpriteRenderer rend)
    {
        // Both targets are copies, so the alpha changes below do not touch teamColor until the
        // explicit assignment after the loop.
        Color targetColor = teamColor;
        Color targetSkinColor = Color.white;

        // Three pulses. Each fades toward alpha 0.3 while timer rises 0→1 at 4× deltaTime (about
        // 0.25 s), then toward alpha 0.5 while it falls back. Six phases take roughly 1.5 s in
        // total.
        for (int j = 0; j < 3; j++)
        {
            float timer = 0f;
            targetColor.a = 0.3f;
            targetSkinColor.a = 0.3f;
            while (timer < 1f)
            {

                // "Stroke", "Crown" and skin renderers pulse on a white base; all others pulse on
                // the team colour.
                if ((rend.name == "Stroke") || (rend.name == "Crown") || (rend.name.Contains("Skin")))
                {
                    rend.color = Color.Lerp(rend.color, targetSkinColor, timer);
                }
                else
                {
                    rend.color = Color.Lerp(rend.color, targetColor, timer);
                }
                timer += Time.deltaTime * 4f;
                yield return null;
            }

            targetColor.a = 0.5f;
            targetSkinColor.a = 0.5f;
            while (timer > 0)
            {
                if ((rend.name == "Stroke") || (rend.name == "Crown") || (rend.name.Contains("Skin")))
                {
                    // Arguments are reversed compared with the rising phase. As timer falls to 0,
                    // the lerp result moves fully onto the 0.5-alpha target.
                    rend.color = Color.Lerp(targetSkinColor, rend.color, timer);
                }
                else
                {
                    rend.color = Color.Lerp(targetColor, rend.color, timer);
                }
                timer -= Time.deltaTime * 4f;
                yield return null;
            }
        }

        // Each pulse started by FlashPlayer reaches this point, so the re-enable runs once per
        // pulsing renderer. Every run writes the same values, so the last one to finish leaves the
        // same state.
        GetComponent<Collider2D>().enabled = true;
        Collider2D[] hookCols = hook.GetComponents<Collider2D>();
        for (int i = 0; i < hookCols.Length; i++)
        {
            hookCols[i].enabled = true;
        }
        GetComponentInChildren<LineRenderer>().enabled = true;
        magnet.enabled = true;
        GetComponent<PudgeController>().canHook = true;
        isDead = false;

        // Forces teamColor opaque so the final tint below, and later uses of teamColor, are not
        // left translucent.
        teamColor.a = 1f;
        if ((rend.name == "Stroke") || (rend.name == "Crown") || (rend.name.Contains("Skin")))
        {
            rend.color = Color.white;
        }
        else
        {
            rend.color = teamColor;
        }
        if (GetComponent<PlayerController>() != null)
        {
            // For the player, the hook button image is reloaded from Resources at
            // "Sprites/hookButton" and GameManager's player skin sprites are set back to white.
            GameManager.Instance.gameScreen.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprites/hookButton");
            GameManager.Instance.playerSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
            GameManager.Instance.hookSkin.GetComponent<SpriteRenderer>().color = Color.white;
        }
        else
        {
            pudgeSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
            pudgeSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().color = Color.white;
            hookSkin.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    /// <summary>
    /// Scales the hook.
    /// </summary>
    /// <param name="hook">Hook.</param>
    /// <param name="targetSize">Target size.</param>
    public IEnumerator ScaleHook(Hook hook, Vector3 targetSize)
    {
        // Two phases of 14 frames each. The loop bound is (1.5 − 1) × 3 / 0.1 = 15, so frames 1–14
        // run. Lerp t = frame / 6, and Vector3.Lerp clamps t at 1, so hookSize reaches targetSize
        // × 1.5 by frame 6, then returns to targetSize by frame 6 of the second phase.
        int frame = 1;
        float bigRatio = 1.5f;
        float smallRatio = 0.9f;
        float stepRatio = 0.1f;
        float currentRatio = 1f;
        float frameCount = 3f;

        while (frame < (bigRatio - currentRatio) * frameCount / stepRatio)
        {
            // Overshoot step. For example, a hook of 2 with a target of 2.5 peaks at 3.75 before
            // settling back at 2.5.
            hook.hookSize = Vector3.Lerp(hook.hookSize, targetSize * bigRatio, (0.5f / frameCount * frame));
            frame++;
            yield return null;
        }
        currentRatio = bigRatio;

        // second step
        frame = 1;
        // While this runs, hookSize is written every frame, so other changes in that span (Piece
        // growth, idle shrink) are pulled back toward targetSize.
        while (frame < (currentRatio - 1f) * frameCount / stepRatio)
        {
            hook.hookSize = Vector3.Lerp(hook.hookSize, targetSize, (0.5f / frameCount * frame));
            frame++;
            yield return null;
        }
    }

    /// <summary>
    /// Used for starting a pudge bigger than other pudges of game rather than being small at the beginning of the stage
    /// </summary>
    public void startPudgeBigger()
    {
        // Random.Range with floats includes both ends, so the hook starts between 1 and 3. The
        // score follows hookSize.x * 100, so 2.37 gives 237.
        randomScale = Random.Range(1f, 3f);
        brain.hook.hookSize = new Vector3(randomScale, randomScale, randomScale);
        score = (int)(brain.hook.hookSize.x * 100);
    }

    /// <summary>
    /// Detects the other objects by their tags to apply the right thing such as if it hits a pudge, it means the pudge wants to hook, so logic
    /// is in hook's trigger enter.
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Handles everything this pudge's trigger touches, split first by game mode and then by
        // the other collider's tag.
        if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            if (other.CompareTag("Hook"))
            {
                Hook otherHook = other.GetComponent<Hook>();
                // A pudge's own hook passing over it is ignored; only another pudge's hook catches
                // it.
                if (otherHook.GetOwner() != transform)
                {
                    otherHook.State = Hook.HookState.PullingPudge;
                    // Hooked pudge: the other hook switches to pulling, this pudge goes back to
                    // the pool, and its own hook is reattached and centred so it travels with it.
                    PoolManager.Instance.Despawn(gameObject);
                    hook.transform.SetParent(transform);
                    hook.transform.position = transform.position;

                    GameObject hooked = GameManager.Instance.divideIntoPieces(gameObject, other.gameObject);
                    hooked.transform.SetParent(otherHook.transform);
                    // The object returned by divideIntoPieces rides on the catching hook. Its
                    // collider radius grows by 0.1 per unit of that hook's size, for example +0.3
                    // for size 3.
                    hooked.GetComponent<CircleCollider2D>().radius += otherHook.hookSize.x * 0.1f;
                    if (GetComponent<PlayerController>() == null)
                    {
                        if (other.GetComponent<Hook>().GetOwner().GetComponent<PlayerController>() != null)
                        {
                            // A kill is counted only when an AI pudge is caught by the player's
                            // hook.
                            GameManager.Instance.killCount += 1;
                        }
                        Vector2 pos = Vector2.zero;
                        x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                        y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);

                        // Positions are redrawn while the point lies within 15 units of the player
                        // on both axes. A point 15 or more away on just one axis is accepted, so
                        // replacements do not appear right next to the player.
                        while (Mathf.Abs(GameManager.Instance.player.transform.position.x - x) < 15f && Mathf.Abs(GameManager.Instance.player.transform.position.y - y) < 15f)
                        {
                            x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                            y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);
                        }

                        pos = new Vector3(x, y, 0);

                        GameObject newPudge = PoolManager.Instance.Spawn("Pudges", pos, Quaternion.identity);
                        Brain newPudgeBrain = newPudge.GetComponent<Brain>();
                        // With a 15% chance, and never at Easy difficulty, the replacement starts
                        // at bigVector (score 300). Otherwise it draws a size from 1–5 with a
                        // matching score, for example 4.2 → 420.
                        if (Random.value <= 0.15f && newPudgeBrain.difficulty != Brain.Difficulty.Easy)
                        {
                            newPudgeBrain.hook.hookSize = bigVector;
                            newPudge.GetComponent<Pudge>().score = (int)(newPudgeBrain.hook.hookSize.x * 100);
                        }
                        else
                        {
                            randomScale = Random.Range(1f, 5f);
                            newPudgeBrain.hook.hookSize = new Vector3(randomScale, randomScale, randomScale);
                            newPudge.GetComponent<Pudge>().score = (int)(newPudgeBrain.hook.hookSize.x * 100);
                        }
                    }
                    if (hook.State == Hook.HookState.PullingPudge)
                    {
                        // If this pudge's own hook was dragging another pudge, the hook's last
                        // child (the object being pulled) is returned to the pool as well.
                        PoolManager.Instance.Despawn(hook.transform.GetChild(hook.transform.childCount - 1).gameObject);
                    }
                }
            }

            else if (other.CompareTag("Pudge"))
            {
                // Touching another pudge's body also removes this pudge. The pool holder recorded
                // in Start becomes its parent again and its hook is reattached before an AI
                // replacement is spawned as above.
                PoolManager.Instance.Despawn(gameObject);
                GameManager.Instance.pudgesDivided(gameObject, hook.gameObject);

                transform.SetParent(poolHolder);
                hook.transform.SetParent(transform);
                hook.transform.position = transform.position;
                if (GetComponent<PlayerController>() == null)
                {
                    Vector2 pos = Vector2.zero;
                    x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                    y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);

                    while (Mathf.Abs(GameManager.Instance.player.transform.position.x - x) < 15f && Mathf.Abs(GameManager.Instance.player.transform.position.y - y) < 15f)
                    {
                        x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                        y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);

                    }

                    pos = new Vector3(x, y, 0);

                    GameObject newPudge = PoolManager.Instance.Spawn("Pudges", pos, Quaternion.identity);
                    Brain newPudgeBrain = newPudge.GetComponent<Brain>();
                    if (Random.value <= 0.15f && newPudgeBrain.difficulty != Brain.Difficulty.Easy)
                    {
                        newPudgeBrain.hook.hookSize = bigVector;
                        newPudge.GetComponent<Pudge>().score = (int)(newPudgeBrain.hook.hookSize.x * 100);
                    }
                    else
                    {
                        randomScale = Random.Range(1f, 5f);
                        newPudgeBrain.hook.hookSize = new Vector3(randomScale, randomScale, randomScale);
                        newPudge.GetComponent<Pudge>().score = (int)(newPudgeBrain.hook.hookSize.x * 100);
                    }
                }
            }

            else if (other.CompareTag("BigPiece"))
            {
                // bigPieceBonus sets both the growth (0.01 per point per axis) and the score gain.
                // For example, a pieceScore of 50 adds 0.5 to the hook and about 50 to the score
                // after int truncation.
                GameManager.Instance.setKillAchievements();
                idleTimer = 0f;
                bigPieceBonus = other.GetComponent<BigPiece>().pieceScore;
                Vector3 additionToHook = new Vector3(0.01f * bigPieceBonus, 0.01f * bigPieceBonus, 0.01f * bigPieceBonus);
                // Growth is animated by ScaleHook instead of being added at once, with an
                // overshoot before settling.
                StartCoroutine(ScaleHook(hook, hook.hookSize + additionToHook));

                score += (int)(additionToHook.x * 100);
                PoolManager.Instance.Despawn(other.gameObject);
            }

            else if (other.CompareTag("Coin"))
            {
                idleTimer = 0f;
                PoolManager.Instance.Despawn(other.gameObject);
                // After despawning, the coin is moved under the pool holder stored on its Coin
                // component.
                other.transform.SetParent(other.GetComponent<Coin>().poolHolder);
            }

            else if (other.CompareTag("Piece"))
            {
                idleTimer = 0f;
                hook.hookSize += additionToHookVector;
                score += (int)(additionToHookVector.x * 75f);
                PoolManager.Instance.Despawn(other.gameObject);
                // Natural pieces are replaced with a new spawn between MIN_VECTOR and MAX_VECTOR,
                // so their count stays level. Pieces that came from an explosion are not replaced.
                if (!other.GetComponent<Piece>().fromExplosion)
                {
                    PoolManager.Instance.Spawn("NaturalPieces", GameManager.Instance.MIN_VECTOR, GameManager.Instance.MAX_VECTOR, Quaternion.identity);
                }
            }

            else if (other.CompareTag("Boost Piece"))
            {
                // Each boost piece adds 2 boost points, capped at 10, so five pieces fill the bar
                // from empty.
                pudgeController.boostPoint += 2f;
                if (pudgeController.boostPoint > 10f)
                {
                    pudgeController.boostPoint = 10f;
                }

                // The glow appears only for the player, and only while the boost button is not
                // held.
                if (playerController != null && !pudgeController.buttonClicked)
                {
                    StartCoroutine(glowEffect(playerController));
                }

                PoolManager.Instance.Despawn(other.gameObject);
                // The collected boost piece is immediately replaced by another between MIN_VECTOR
                // and MAX_VECTOR.
                PoolManager.Instance.Spawn("BoostPieces", GameManager.Instance.MIN_VECTOR, GameManager.Instance.MAX_VECTOR, Quaternion.identity);
            }
        }
        else if (GameManager.Instance.gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            // Team mode follows the same contact rules as CLASSIC, with team filtering and team
            // counters. A caught player restarts through startGame rather than being respawned,
            // and replacements are spawned with no size or score setup.
            if (other.CompareTag("Hook"))
            {
                Hook otherHook = other.GetComponent<Hook>();

                // A hook from the same colour team is ignored, so teammates cannot catch each
                // other.
                if (otherHook.GetOwner() != transform && otherHook.GetOwner().GetComponent<Pudge>().teamColor != teamColor)
                {
                    // Credit goes to the catcher's colour: colorList[4] counts as Blue and
                    // colorList[0] as Red. A catcher of any other colour changes neither kill
                    // counter.
                    if (otherHook.GetOwner().GetComponent<Pudge>().teamColor == GameManager.Instance.colorList[4])
                    {
                        GameManager.Instance.BlueTeamKills++;
                        if (otherHook.GetOwner().GetComponent<Pudge>().playerController != null)
                        {
                            GameManager.Instance.playerContributionKill += 1;
                        }
                    }
                    else if (otherHook.GetOwner().GetComponent<Pudge>().teamColor == GameManager.Instance.colorList[0])
                    {
                        GameManager.Instance.RedTeamKills++;
                        if (otherHook.GetOwner().GetComponent<Pudge>().playerController != null)
                        {
                            GameManager.Instance.playerContributionKill += 1;
                        }
                    }
                    otherHook.State = Hook.HookState.PullingPudge;
                    PoolManager.Instance.Despawn(gameObject);
                    hook.transform.SetParent(transform);
                    hook.transform.position = transform.position;

                    GameObject hooked = GameManager.Instance.divideIntoPieces(gameObject, other.gameObject);
                    hooked.transform.SetParent(otherHook.transform);
                    hooked.GetComponent<CircleCollider2D>().radius += otherHook.hookSize.x * 0.1f;
                    if (GetComponent<PlayerController>() == null)
                    {
                        if (other.GetComponent<Hook>().GetOwner().GetComponent<PlayerController>() != null)
                        {
                            GameManager.Instance.killCount += 1;
                        }
                        Vector2 pos = Vector2.zero;
                        x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                        y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);

                        while (Mathf.Abs(GameManager.Instance.player.transform.position.x - x) < 15f && Mathf.Abs(GameManager.Instance.player.transform.position.y - y) < 15f)
                        {
                            x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                            y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);
                        }

                        pos = new Vector3(x, y, 0);

                        PoolManager.Instance.Spawn("Pudges", pos, Quaternion.identity);
                    }
                    else
                    {
                        // When the caught pudge is the player, the game is restarted through
                        // GameManager.startGame instead of respawning a replacement.
                        GameManager.Instance.startGame(gameObject, false);
                    }
                    if (hook.State == Hook.HookState.PullingPudge)
                    {
                        PoolManager.Instance.Despawn(hook.transform.GetChild(hook.transform.childCount - 1).gameObject);
                    }
                }
            }

            else if (other.CompareTag("Pudge"))
            {
                // Same body-contact handling as CLASSIC, except that a player pudge restarts the
                // game instead of being left in the pool.
                PoolManager.Instance.Despawn(gameObject);
                GameManager.Instance.pudgesDivided(gameObject, hook.gameObject);

                transform.SetParent(poolHolder);
                hook.transform.SetParent(transform);
                hook.transform.position = transform.position;
                if (GetComponent<PlayerController>() == null)
                {
                    Vector2 pos = Vector2.zero;
                    x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                    y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);

                    while (Mathf.Abs(GameManager.Instance.player.transform.position.x - x) < 15f && Mathf.Abs(GameManager.Instance.player.transform.position.y - y) < 15f)
                    {
                        x = Random.Range(GameManager.Instance.MIN_VECTOR.x, GameManager.Instance.MAX_VECTOR.x);
                        y = Random.Range(GameManager.Instance.MIN_VECTOR.y, GameManager.Instance.MAX_VECTOR.y);

                    }

                    pos = new Vector3(x, y, 0);

                    PoolManager.Instance.Spawn("Pudges", pos, Quaternion.identity);
                }
                else
                    GameManager.Instance.startGame(gameObject, false);
            }

            else if (other.CompareTag("BigPiece"))
            {
                // Uses the same growth and score rule as CLASSIC, with the gain also added to the
                // team matching this pudge's colour and, for the player, to the player's
                // contribution.
                GameManager.Instance.setKillAchievements();
                idleTimer = 0f;
                bigPieceBonus = other.GetComponent<BigPiece>().pieceScore;
                Vector3 additionToHook = new Vector3(0.01f * bigPieceBonus, 0.01f * bigPieceBonus, 0.01f * bigPieceBonus);
                StartCoroutine(ScaleHook(hook, hook.hookSize + additionToHook));

                score += (int)(additionToHook.x * 100);
                if (teamColor == GameManager.Instance.colorList[4])
                {
                    GameManager.Instance.BlueTeamScore += (int)(additionToHook.x * 100f);
                    if (playerController != null)
                    {
                        GameManager.Instance.playerContributionScore += (int)(additionToHook.x * 100f);
                    }
                }
                else if (teamColor == GameManager.Instance.colorList[0])
                {
                    GameManager.Instance.RedTeamScore += (int)(additionToHook.x * 100f);
                    if (playerController != null)
                    {
                        GameManager.Instance.playerContributionScore += (int)(additionToHook.x * 100f);
                    }
                }

                PoolManager.Instance.Despawn(other.gameObject);
            }

            else if (other.CompareTag("Piece"))
            {
                // Each piece's gain of (int)(0.04 × 75), about 3 points, goes to the pudge, its
                // team total and, for the player, the contribution score.
                idleTimer = 0f;
                hook.hookSize += additionToHookVector;
                score += (int)(additionToHookVector.x * 75f);
                if (teamColor == GameManager.Instance.colorList[4])
                {
                    GameManager.Instance.BlueTeamScore += (int)(additionToHookVector.x * 75f);
                    if (playerController != null)
                    {
                        GameManager.Instance.playerContributionScore += (int)(additionToHookVector.x * 75f);
                    }
                }
                else if (teamColor == GameManager.Instance.colorList[0])
                {
                    GameManager.Instance.RedTeamScore += (int)(additionToHookVector.x * 75f);
                    if (playerController != null)
                    {
                        GameManager.Instance.playerContributionScore += (int)(additionToHookVector.x * 75f);
                    }
                }
                PoolManager.Instance.Despawn(other.gameObject);
                if (!other.GetComponent<Piece>().fromExplosion)
                {
                    PoolManager.Instance.Spawn("NaturalPieces", GameManager.Instance.MIN_VECTOR, GameManager.Instance.MAX_VECTOR, Quaternion.identity);
                }
            }

            else if (other.CompareTag("Boost Piece"))
            {
                // Same boost rules as CLASSIC: +2 per piece up to 10, a glow for the player when
                // not boosting, and an immediate replacement spawn.
                pudgeController.boostPoint += 2f;
                if (pudgeController.boostPoint > 10f)
                {
                    pudgeController.boostPoint = 10f;
                }

                if (playerController != null && !pudgeController.buttonClicked)
                {
                    StartCoroutine(glowEffect(playerController));
                }

                PoolManager.Instance.Despawn(other.gameObject);
                PoolManager.Instance.Spawn("BoostPieces", GameManager.Instance.MIN_VECTOR, GameManager.Instance.MAX_VECTOR, Quaternion.identity);
            }
            else if (other.CompareTag("Coin"))
            {
                // In team mode, picking up a coin does not reset idleTimer, unlike in CLASSIC.
                PoolManager.Instance.Despawn(other.gameObject);
                other.transform.SetParent(other.GetComponent<Coin>().poolHolder);
            }
        }
    }

    /// <summary>
    /// Shows the player's boost bar glow for half a second after a boost piece is collected.
    /// </summary>
    private IEnumerator glowEffect(PlayerController pc)
    {
        pc.boostBarGlow.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        pc.boostBarGlow.gameObject.SetActive(false);
    }
}
