// The engine's part, not the game's: builds in code the scene that the engine would load (every object,
// component and serialized reference the scripts read), wires the buttons' saved listeners, runs the
// frames and turns typed commands into the touches they stand for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using CnControls;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets._2D;

/// <summary>
/// Holds one built scene and the handles that commands need. Run finds buttons and input fields by
/// name in these tables. Reachable decides from drawing order and the covering panels whether a
/// touch would land. Scene.Start is the only place that builds one.
/// </summary>
public class Scene
{
    /// <summary>
    /// The length of one frame in seconds. "hook" and "back" each step exactly one frame of this
    /// length, and Start steps one after loading. "wait" passes it to EngineLoop.Run together with
    /// the requested seconds.
    /// </summary>
    public const float Dt = 1f / 60f;

    /// <summary>
    /// Set by Load before any command runs. Run, Screen and the skin and shop wiring all read it.
    /// </summary>
    public GameManager gm;
    public GameObject player;
    /// <summary>
    /// Screen reads it for the hook size it prints.
    /// </summary>
    Hook playerHook;
    /// <summary>
    /// These are assigned in BuildGameScreen, which runs inside BuildUi. BuildWorld reads them
    /// later, so BuildUi must come first in Load.
    /// </summary>
    public SimpleJoystick joystick;
    public GameObject hookButton, boostButton;
    /// <summary>
    /// One name can hold several buttons: "play" on the entry screen and twice on home, "tutorial"
    /// twice, and "collect" twice on each end screen. Buttons are listed in creation order, and
    /// "click" takes the first one that is reachable and interactable.
    /// </summary>
    public readonly Dictionary<string, List<Button>> buttons = new Dictionary<string, List<Button>>();
    /// <summary>
    /// Keyed by field name. A second Field with the same name would replace the first, but the two
    /// names used here ("name" and "homeName") differ.
    /// </summary>
    public readonly Dictionary<string, InputField> inputs = new Dictionary<string, InputField>();
    /// <summary>
    /// Keyed by the buy button's name ("buySmall", "buyMedium", "buyLarge"). The premium skin
    /// buttons "buy10" to "buy20" are only in buttons, not here.
    /// </summary>
    public readonly Dictionary<string, CoinPackStore> stores = new Dictionary<string, CoinPackStore>();
    /// <summary>
    /// Every object made through Panel, in creation order. Screen lists the active ones, and Load
    /// derives covers from it.
    /// </summary>
    readonly List<GameObject> panels = new List<GameObject>();
    // The open ones among these take the touches meant for what is drawn before them.
    List<GameObject> covers;
    /// <summary>
    /// Every Label, in creation order. Screen prints the shown ones in this order.
    /// </summary>
    readonly List<Text> texts = new List<Text>();
    /// <summary>
    /// The root of all UI. Reachable walks it to get the drawing order.
    /// </summary>
    Transform canvas;

    /// <summary>Starts the game as the engine would: a fresh world, the scene loaded, GameManager woken first, one frame run.</summary>
    public static Scene Start()
    {
        // The world is reset before the singletons are cleared and the scene is built, so nothing
        // from an earlier Start survives into this one.
        EngineLoop.Reset();
        // A new process starts with no singletons; tests start many worlds in one process.
        GameManager.Instance = null;
        PoolManager.Instance = null;
        AIManager.Instance = null;
        Utils.instance = null;
        SocialPlatformsManager.instance = null;
        CaptureScreenshot.instance = null;
        // Set before Load, so any code that reads the platform while the scene is being built or
        // on the first frame already sees Android.
        Application.platform = RuntimePlatform.Android;
        var scene = new Scene();
        // Load builds every object between BeginLoad and EndLoad. EndLoad is handed gm, and then
        // one frame is stepped, so the first frame has already run when Start returns.
        EngineLoop.BeginLoad();
        scene.Load();
        EngineLoop.EndLoad(scene.gm);
        EngineLoop.Step(Dt);
        return scene;
    }

    // ---------- building blocks ----------

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        // Parenting with worldPositionStays false keeps the child's local position at zero under
        // its parent. With no parent the object becomes a scene root, as the pool prefabs and Blob
        // templates do.
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        // The active flag is set after parenting. With false, the object and everything later put
        // under it stay out of the hierarchy until something turns it on.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Every UI object gets a RectTransform at creation. The parent is required: a null parent
    /// throws when its transform is read.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Panels start hidden unless active is true. Registering them in panels makes each one a cover
    /// unless Load excludes it by reference.
    /// </summary>
    GameObject Panel(string name, GameObject parent, bool active = false)
    {
        var go = Ui(name, parent, active);
        panels.Add(go);
        return go;
    }

    Text Label(string name, GameObject parent, string text = "")
    {
        // The Text is registered so Screen can print it. An empty text is skipped there, so labels
        // filled in later only appear once they have content.
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        texts.Add(t);
        return t;
    }

    Button Btn(string name, GameObject parent, params UnityAction[] listeners)
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        // The listeners are added in the order given, and onClick runs them in that order. For
        // example, "rateYes" calls rateApp, then hides the rate panel, then shows home.
        var b = go.AddComponent<Button>();
        foreach (var l in listeners)
            b.onClick.AddListener(l);
        // The first button with a name creates the list. Later ones are appended, which keeps
        // creation order for "click".
        if (!buttons.TryGetValue(name, out var list))
            buttons[name] = list = new List<Button>();
        list.Add(b);
        return b;
    }

    InputField Field(string name, GameObject parent)
    {
        var f = Ui(name, parent).AddComponent<InputField>();
        inputs[name] = f;
        return f;
    }

    /// <summary>
    /// An 8 by 8 texture sprite with its pivot at the centre. It is used wherever a script reads a
    /// sprite but no image matters.
    /// </summary>
    static Sprite NewSprite(int w = 8, int h = 8)
    {
        return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Sets a serialized field, private ones too, as the scene file would.</summary>
    static void Set(object target, string field, object value)
    {
        // The field is looked up on the object's runtime type, public or not. A name with no
        // matching field leaves GetField returning null, and the call then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Returns a listener rather than acting now. The object is fixed when the listener is made, so
    /// the object must already exist at that point: the rate panel's Show(gm.deadScreen, true)
    /// depends on BuildHome having run first.
    /// </summary>
    UnityAction Show(GameObject go, bool on) => () => go.SetActive(on);

    // ---------- the scene ----------

    void Load()
    {
        // The GameManager object is the first one created, so gm exists before BuildUi and
        // BuildWorld assign its many fields and read constants from it.
        var gmObj = Obj("GameManager");
        gm = gmObj.AddComponent<GameManager>();
        gmObj.AddComponent<ShowToast>();
        gm.eventSystem = Obj("EventSystem").AddComponent<EventSystem>();

        var cam = Obj("Main Camera");
        // The camera gets the MainCamera tag and sits at z = -10, so the 2D world at z = 0 lies in
        // front of it.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<tk2dCamera>();
        cam.AddComponent<Follow2DCamera>();
        // The same camera object is later given to the player's controller in BuildWorld through
        // gm.Cameraobject.
        gm.Cameraobject = cam;
        gm.background = Obj("Background");

        // The canvas is built directly as a root, not through Ui, because Ui needs a parent.
        canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        BuildUi(canvas.gameObject);
        BuildWorld();
        // Screens and panels that open over another one; the home, entry and game screens and the
        // in-game boards cover nothing. The unlock panel is drawn last within the home screen.
        covers = panels.Except(new[] { gm.entryScreen, gm.deadScreen, gm.gameScreen, gm.TDTeamsBoard, gm.scoreBoard }).ToList();
        // The unlock panel is created inside home before the shop and coin-pack buttons are added
        // to home. Without this move, those later siblings would be drawn after the open panel and
        // would still count as reachable.
        gm.TeamModeUnlockPanel.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Builds one inactive pudge at the root, used for both the player and the bots' pool prefab.
    /// Its direct children are, in order: spr_Pudge, Magnet, Hook, Skin, Name and BoostParticle.
    /// BuildWorld relies on these positions by index.
    /// </summary>
    GameObject Blob(string name, bool isPlayer)
    {
        var b = Obj(name, null, false);
        b.tag = "Pudge";
        b.AddComponent<Rigidbody2D>();
        b.AddComponent<CircleCollider2D>().radius = 0.8f;
        var body = Obj("spr_Pudge", b);
        body.AddComponent<SpriteRenderer>();
        Obj("Stroke", body).AddComponent<SpriteRenderer>();
        Obj("Eyes", body).AddComponent<SpriteRenderer>();
        Obj("Crown", body, false).AddComponent<SpriteRenderer>();
        var magnet = Obj("Magnet", b);
        magnet.tag = "Magnet";
        // The magnet collider (radius 2.5) is much larger than the body collider (0.8) and sits on
        // its own tagged child object.
        magnet.AddComponent<CircleCollider2D>().radius = 2.5f;
        magnet.AddComponent<Magnet>();
        var hookObj = Obj("Hook", b);
        hookObj.tag = "Hook";
        hookObj.AddComponent<BoxCollider2D>().size = new Vector2(0.45f, 0.45f);
        var hookSprite = Obj("spr_Hook", hookObj);
        hookSprite.AddComponent<SpriteRenderer>();
        hookSprite.transform.localScale = Vector3.one * 2;
        Obj("Chain", hookObj).AddComponent<LineRenderer>();
        var hookSkin = Obj("HookSkin", hookSprite);
        hookSkin.AddComponent<SpriteRenderer>();
        var hook = hookObj.AddComponent<Hook>();
        // These three values go in by reflection through Set, so private serialized fields can be
        // filled without any public setter.
        Set(hook, "hookRange", 8f);
        Set(hook, "hookSpeed", 16f);
        Set(hook, "returnHookSpeedRatio", 1.5f);
        hook.hookSize = Vector3.one;
        var skin = Obj("Skin", b);
        Obj("Skin0", skin).AddComponent<SpriteRenderer>();
        Obj("Skin1", skin).AddComponent<SpriteRenderer>();
        var nameObj = Obj("Name", b);
        var nameText = nameObj.AddComponent<TextMesh>();
        nameObj.AddComponent<MeshRenderer>();
        var boost = Obj("BoostParticle", b).AddComponent<ParticleSystem>();
        PudgeController controller;
        // Only the player gets PlayerController; pool pudges get a Brain at Medium difficulty.
        // Both are held as PudgeController, so the boost particle is set the same way for either.
        if (isPlayer)
            controller = b.AddComponent<PlayerController>();
        else
        {
            var brain = b.AddComponent<Brain>();
            brain.difficulty = Brain.Difficulty.Medium;
            controller = brain;
        }
        controller.boostParticle = boost;
        var pudge = b.AddComponent<Pudge>();
        pudge.pudgeSkin = skin;
        pudge.hookSkin = hookSkin;
        pudge.playerName = nameText;
        pudge.targetScore = 100;
        return b;
    }

    /// <summary>
    /// A pool template: inactive, tagged, with one sprite child and a circle collider. Only pieces
    /// also get a Rigidbody2D with drag 4 and a Piece component. BigPiece and Coin add their own
    /// component afterwards.
    /// </summary>
    GameObject Prefab(string name, string tag, bool isPiece, float radius)
    {
        var p = Obj(name, null, false);
        p.tag = tag;
        Obj("Sprite", p).AddComponent<SpriteRenderer>();
        p.AddComponent<CircleCollider2D>().radius = radius;
        if (isPiece)
        {
            p.AddComponent<Rigidbody2D>().drag = 4;
            p.AddComponent<Piece>();
        }
        return p;
    }

    void BuildWorld()
    {
        var managers = Obj("Managers");
        // The pools listed below are added to this PoolManager's list. It is given no other setup
        // here.
        var pools = managers.AddComponent<PoolManager>();
        managers.AddComponent<AIManager>();
        managers.AddComponent<Utils>();
        managers.AddComponent<SocialPlatformsManager>();
        managers.AddComponent<CaptureScreenshot>().logo = new Texture2D(96, 48);

        var bigPiece = Prefab("BigPiece", "BigPiece", false, 0.5f);
        bigPiece.AddComponent<BigPiece>();
        var coin = Prefab("CoinPudge", "Coin", false, 0.8f);
        coin.AddComponent<Coin>();
        // Each row is a pool name, its template and its count. Three counts come from gm's
        // INITIAL_ constants. "NaturalPieces" and "Pieces" share the "Piece" tag but are separate
        // pools with separate templates.
        var table = new (string name, GameObject prefab, int count)[]
        {
            ("Pudges", Blob("Pudge", false), gm.INITIAL_PUDGE_COUNT),
            ("CoinPudges", coin, 2),
            ("BoostPieces", Prefab("BoostPiece", "Boost Piece", false, 0.35f), gm.INITIAL_BOOST_PIECE_COUNT),
            ("NaturalPieces", Prefab("Piece", "Piece", true, 0.3f), gm.INITIAL_PIECE_COUNT),
            ("Pieces", Prefab("BurstPiece", "Piece", true, 0.3f), 60),
            ("BigPieces", bigPiece, 10),
        };
        foreach (var (name, prefab, count) in table)
            pools.pools.Add(new PoolManager.Pool { name = name, prefab = prefab, holder = Obj(name).transform, count = count });

        // The player is built by the same Blob as the bots, so it starts inactive too. Screen
        // reports "not playing" until something activates it.
        player = Blob("Player", true);
        gm.player = player;
        var pc = player.GetComponent<PlayerController>();
        pc.Camera = gm.Cameraobject;
        Set(pc, "movementSpeed", 6f);
        // The boost button's children 0 and 1 are BoostBarGlow and BoostBarCursor, in the order
        // BuildGameScreen creates them. Swapping those two lines there would swap glow and cursor
        // here.
        pc.boostButton = boostButton.GetComponent<UIButtonInputer>();
        pc.speedButton = boostButton.GetComponent<RectTransform>();
        pc.boostBarGlow = boostButton.transform.GetChild(0).GetComponent<RectTransform>();
        pc.boostBarCursor = boostButton.transform.GetChild(1).GetComponent<RectTransform>();
        // Read here: a thrown hook leaves the player's hierarchy.
        playerHook = player.GetComponentInChildren<Hook>(true);
        // Child 0 of the hook button is its Image object, made in BuildGameScreen.
        playerHook.buttonImage = hookButton.transform.GetChild(0).GetComponent<Image>();
        // By Blob's child order, index 3 is Skin. Hook, then spr_Hook, then HookSkin is the path
        // 2, 0, 0. Adding or reordering children in Blob changes what these indices reach.
        gm.playerSkin = player.transform.GetChild(3).gameObject;
        gm.hookSkin = player.transform.GetChild(2).GetChild(0).GetChild(0).gameObject;
        // Added after the indexed lookups as the player's seventh child, so it does not shift any
        // index used above.
        var coinsUp = Obj("CoinsUp", player, false);
        coinsUp.AddComponent<TextMesh>().text = "+1";
        coinsUp.AddComponent<MeshRenderer>();
        gm.CoinsUp = coinsUp;
    }

    void BuildUi(GameObject c)
    {
        // The coin label sits in a TopBar that is neither a panel nor a cover.
        gm.UICoins = Label("Coins", Ui("TopBar", c));
        gm.tips = new[] { "Boost to run away from big hooks!", "Eat boost pieces to refill your boost.", "Bigger hooks reach further." };

        // Entry screen (first start)
        var entry = gm.entryScreen = Panel("EntryScreen", c, true);
        gm.inputField = Ui("NameInput", entry);
        Field("name", gm.inputField);
        Btn("play", entry, () => gm.startGame(gm.player));
        // Entry passes 0 to getTutorialScene and home passes 1. Both then open the tutorial screen
        // and its objects.
        Btn("tutorial", entry, () => gm.getTutorialScene(0), OpenTutorial);

        BuildHome(c);
        BuildGameScreen(c);
        BuildTutorial(c);
        BuildEndScreens(c);
        BuildShop(c);
        BuildCoinPacks(c);

        // Each of these screens is a Panel made after home, so while one is open it blocks home's
        // buttons, which are drawn before it.
        gm.screenShotScreen = Panel("ScreenshotScreen", c);
        gm.screenshotImage = Ui("Screenshot", gm.screenShotScreen).AddComponent<RawImage>();
        Btn("shareFacebook", gm.screenShotScreen, gm.shareScreenShotFacebook);
        Btn("shareTwitter", gm.screenShotScreen, gm.shareScreenShotTwitter);
        Btn("closeShot", gm.screenShotScreen, Show(gm.screenShotScreen, false));

        gm.ratePanel = Panel("RatePanel", c);
        // Both answers close the rate panel and bring home back. They differ only in the first
        // call: rateApp or setRateButtonPressed.
        Btn("rateYes", gm.ratePanel, gm.rateApp, Show(gm.ratePanel, false), Show(gm.deadScreen, true));
        Btn("rateNo", gm.ratePanel, gm.setRateButtonPressed, Show(gm.ratePanel, false), Show(gm.deadScreen, true));

        gm.skinUnlockedScreen = Panel("SkinUnlockedScreen", c);
        gm.skinImage = Ui("SkinImage", gm.skinUnlockedScreen).AddComponent<RawImage>();
        Btn("shareSkinFacebook", gm.skinUnlockedScreen, gm.shareSkinShotFacebook);
        Btn("shareSkinTwitter", gm.skinUnlockedScreen, gm.shareSkinShotTwitter);
        Btn("closeUnlocked", gm.skinUnlockedScreen, Show(gm.skinUnlockedScreen, false));
        gm.skinUnlockedScreenKill = Panel("SkinUnlockedScreenKill", c);
        gm.skinImage1 = Ui("SkinImage", gm.skinUnlockedScreenKill).AddComponent<RawImage>();
        Btn("closeUnlockedKill", gm.skinUnlockedScreenKill, Show(gm.skinUnlockedScreenKill, false));

        gm.OldUserFreeCoinsScreen = Panel("FreeCoinsScreen", c);
        // ShowIncentivizedAd is called with 2 here, 0 from "startBigger" and 1 from "doubleCoins".
        // These calls are the only link from the button to the reward.
        Btn("freeCoins", gm.OldUserFreeCoinsScreen, () => gm.ShowIncentivizedAd(2), Show(gm.OldUserFreeCoinsScreen, false));
        Btn("closeFreeCoins", gm.OldUserFreeCoinsScreen, Show(gm.OldUserFreeCoinsScreen, false));
    }

    void BuildHome(GameObject c)
    {
        // The home screen is the object gm calls deadScreen. Everything later that shows or hides
        // home uses this reference.
        var home = gm.deadScreen = Panel("HomeScreen", c, true);
        gm.deadInputField = Ui("NameInput", home);
        Field("homeName", gm.deadInputField);
        // The Play buttons clear the last round's ad flags, then leave the home screen for the round.
        gm.bigPlayButton = Btn("play", home, gm.normalPlayPressed, gm.resetAdv, () => gm.startGame(gm.player), Show(home, false));
        // Both Play buttons carry the same listeners under the same name, so "click play" runs the
        // big one whenever it is reachable.
        gm.littlePlayButton = Btn("play", home, gm.smallPlayPressed, gm.resetAdv, () => gm.startGame(gm.player), Show(home, false));
        // This button hides home but does not call startGame itself. What follows depends on
        // ShowIncentivizedAd(0).
        gm.startBiggerButton = Btn("startBigger", home, () => gm.ShowIncentivizedAd(0), Show(home, false));
        Btn("tutorial", home, () => gm.getTutorialScene(1), OpenTutorial);
        Btn("leaderboard", home, gm.getLeaderboard);
        gm.facebookButton = Btn("like", home, gm.likeFacebook, () => gm.setButtonPref(1)).gameObject;
        gm.twitterButton = Btn("follow", home, gm.postTwitter).gameObject;
        gm.rateButton = Btn("rate", home, gm.rateApp).gameObject;
        // Hidden from the start, so "rate" is not listed and cannot be clicked until something
        // turns it on.
        gm.rateButton.SetActive(false);
        gm.CrossPromotion = Ui("CrossPromotion", home);
        gm.tipText = Label("Tip", home);

        // The results blocks are plain UI objects, not panels, so they never cover anything and
        // are not listed as screens.
        var results = gm.MatchResultsPanel = Ui("MatchResults", home);
        gm.lastPlayerScore = Label("LastScore", results).gameObject;
        gm.bestPlayerScore = Label("BestScore", results).gameObject;
        gm.lastKill = Label("LastKills", results).gameObject;
        gm.bestKill = Label("BestKills", results).gameObject;
        var tdResults = gm.MatchResultsPanelTD = Ui("MatchResultsTD", home, false);
        gm.TDBestScore = Label("TDBestScore", tdResults);
        gm.TDBestKill = Label("TDBestKills", tdResults);
        gm.TDMatchesWon = Label("TDMatchesWon", tdResults);

        var selector = Ui("GameModeSelection", home).AddComponent<GameModeSelection>();
        // Two modes, Classic first and Team Deathmatch locked. Their order in GameModes is the
        // order that modeNext and modePrev step through.
        foreach (var (name, locked) in new[] { ("Classic", false), ("Team Deathmatch", true) })
        {
            var mode = Ui(name, selector.gameObject, false).AddComponent<GameMode>();
            mode.isLocked = locked;
            mode.Name = Label("ModeName", mode.gameObject, name);
            mode.lockImage = Ui("Lock", mode.gameObject).AddComponent<Image>();
            selector.GameModes.Add(mode.gameObject);
        }
        Btn("modeNext", selector.gameObject, selector.getNextGameMode);
        Btn("modePrev", selector.gameObject, selector.getPrevGameMode);

        var unlock = gm.TeamModeUnlockPanel = Panel("TeamModeUnlockPanel", home);
        gm.NotEnoughCoins = Label("NotEnoughCoins", unlock, "Not enough coins: team mode costs 5000").gameObject;
        // Unlocking runs UnlockTeamMode, then hides both the unlock panel and home. Closing
        // instead resets the selector with setToZero and hides only the panel.
        gm.TeamModeUnlockPanelButton = Btn("unlockTeam", unlock, gm.UnlockTeamMode, Show(unlock, false), Show(home, false));
        Btn("closeUnlock", unlock, selector.setToZero, Show(unlock, false));
    }

    void BuildGameScreen(GameObject c)
    {
        // The game screen is a hidden Panel excluded from covers, so its own controls only depend
        // on it being shown.
        var game = gm.gameScreen = Panel("GameScreen", c);
        joystick = Ui("Joystick", game).AddComponent<SimpleJoystick>();
        Ui("Base", joystick.gameObject);
        Ui("Stick", joystick.gameObject);
        gm.joyStick = joystick;
        hookButton = Ui("HookButton", game);
        // The hook and boost objects receive pointer events directly from "hook" and "boost".
        // Their SimpleButton names are "Jump" and "Fire3".
        hookButton.AddComponent<SimpleButton>().ButtonName = "Jump";
        Ui("Image", hookButton).AddComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/hookButton");
        boostButton = Ui("BoostButton", game);
        boostButton.AddComponent<Image>();
        gm.boostButtone = boostButton.AddComponent<SimpleButton>();
        gm.boostButtone.ButtonName = "Fire3";
        boostButton.AddComponent<UIButtonInputer>();
        Ui("BoostBarGlow", boostButton, false);
        Ui("BoostBarCursor", boostButton);

        var stats = Ui("Stats", game);
        Ui("StatsBackground", stats).AddComponent<Image>();
        // Each value label is a child of its caption label, so Screen prints it as, for example,
        // "RankLabel/Rank".
        gm.playerScore = Label("Rank", Label("RankLabel", stats, "Rank: ").gameObject).gameObject;
        gm.playerScoreNumber = Label("Score", Label("ScoreLabel", stats, "Score: ").gameObject).gameObject;
        gm.playerKillCount = Label("Kills", Label("KillsLabel", stats, "Kills: ").gameObject).gameObject;
        // The game screen's "quit" button is also kept as gm.pauseButton. It calls
        // QuitTeamDeathmatch.
        gm.pauseButton = Btn("quit", game, gm.QuitTeamDeathmatch).gameObject;

        var board = gm.TDTeamsBoard = Panel("TeamsBoard", game);
        gm.blueBarHolder = Ui("BlueBarHolder", board);
        gm.blueBar = Ui("BlueBar", gm.blueBarHolder);
        gm.TDBlueTeamScoreText = Label("BlueScore", gm.blueBarHolder);
        gm.TDBlueTeamKillText = Label("BlueKills", gm.blueBarHolder);
        gm.redBarHolder = Ui("RedBarHolder", board);
        // swapTeamBars keeps red in its own slot when red leads, so red's slot is the top one.
        gm.redBarHolder.transform.localPosition = new Vector3(0, 40, 0);
        gm.redBar = Ui("RedBar", gm.redBarHolder);
        gm.TDRedTeamScoreText = Label("RedScore", gm.redBarHolder);
        gm.TDRedTeamKillText = Label("RedKills", gm.redBarHolder);
        gm.TDCountdown = Label("Countdown", game);
        gm.TDCountdown.gameObject.SetActive(false);
        gm.TDMatchTimerTEXT = Label("MatchTimer", game);
        gm.TDMatchTimerTEXT.gameObject.SetActive(false);

        // The score board is parented to the canvas, not to the game screen, and is excluded from
        // covers. Each row prints as "Row1/Score" through "Row5/Score".
        gm.scoreBoard = Panel("ScoreBoard", c);
        for (int i = 0; i < 5; i++)
            Label("Score", Label("Row" + (i + 1), gm.scoreBoard).gameObject);
    }

    void OpenTutorial()
    {
        // The tutorial objects are built hidden inside the tutorial screen, so both must be
        // switched on for the animation to be shown.
        gm.tutorialScreen.SetActive(true);
        gm.tutorialObjects.SetActive(true);
    }

    void BuildTutorial(GameObject c)
    {
        var screen = gm.tutorialScreen = Panel("TutorialScreen", c);
        Btn("closeTutorial", screen, gm.CloseTutorial);
        gm.tutorialObjects = Ui("TutorialObjects", screen, false);
        gm.tutorial = Ui("TutorialAnimation", gm.tutorialObjects);
        // Track 0 of the freshly added skeleton is given an end time of 6.
        gm.tutorial.AddComponent<SkeletonAnimation>().state.GetCurrent(0).EndTime = 6f;
        gm.tutorial.AddComponent<MeshRenderer>();
        gm.tutorialParticle = Ui("TutorialParticle", gm.tutorialObjects).AddComponent<ParticleSystem>();
        Label("TutorialText", screen);
    }

    /// <summary>An end screen whose panels pop in; its exit and double-coin buttons close it.</summary>
    PanelAnimations EndScreen(GameObject c, string name, out GameObject screen, params string[] panelNames)
    {
        // Needs at least two panel names: Panel3 is left null when only two are given. The three
        // buttons share the names "collect" and "doubleCoins" with the other end screens, so
        // "click" reaches whichever reachable screen was built first.
        var s = screen = Panel(name, c);
        var anim = s.AddComponent<PanelAnimations>();
        var made = panelNames.Select(p => Ui(p, s, false)).ToArray();
        anim.Panel1 = made[0];
        anim.Panel2 = made[1];
        anim.Panel3 = made.Length > 2 ? made[2] : null;
        // Every exit resets the animation before hiding the screen. The buttons add it last, after
        // their own calls (AcquireCoins and the particle effect, or the ad).
        UnityAction close = () => { anim.reset(); s.SetActive(false); };
        anim.BigExit = Btn("collect", s, gm.AcquireCoins, anim.particleFunc, close).gameObject;
        anim.SmallExit = Btn("collect", s, gm.AcquireCoins, anim.particleFunc, close).gameObject;
        anim.DoubleCoin = Btn("doubleCoins", s, anim.doubleParticleFunc, () => gm.ShowIncentivizedAd(1), close).gameObject;
        anim.reset();
        anim.ps = Ui("Particles", s).AddComponent<ParticleSystem>();
        anim.ps2 = Ui("Particles2", s).AddComponent<ParticleSystem>();
        return anim;
    }

    void BuildEndScreens(GameObject c)
    {
        // Only the classic screen has three panels, so it is the only one whose Panel3 labels are
        // filled.
        gm.panelManager1 = EndScreen(c, "ClassicEndScreen", out var classic, "ScorePanel", "KillPanel", "BonusPanel");
        gm.ClassicEndScreen = classic;
        var p = gm.panelManager1;
        gm.ClassicMatchResultsScoreNumber = Label("ScoreNumber", p.Panel1);
        gm.ClassicMatchResultsScoreCoin = Label("ScoreCoins", p.Panel1);
        gm.ClassicMatchResultsKillNumber = Label("KillNumber", p.Panel2);
        gm.ClassicMatchResultsKillCoin = Label("KillCoins", p.Panel2);
        gm.ClassicMatchResultsBonusNumber = Label("BonusNumber", p.Panel3);
        gm.ClassicMatchResultsBonusCoin = Label("BonusCoins", p.Panel3);
        gm.ClassicMatchResultsTotalCoin = Label("TotalCoins", classic);

        gm.panelManager2 = EndScreen(c, "TeamEndScreen", out var td, "TeamPanel", "YouPanel");
        gm.TDEndScreen = td;
        p = gm.panelManager2;
        gm.TDTeamReward = Label("TeamReward", p.Panel1);
        gm.TDCrown = Ui("Crown", p.Panel1);
        Ui("BlueWon", gm.TDCrown);
        Ui("RedWon", gm.TDCrown);
        gm.TDYourScore = Label("YourScore", p.Panel2);
        gm.TDYourKills = Label("YourKills", p.Panel2);
        gm.TDBonusCoins = Label("BonusCoins", p.Panel2);
        gm.TDTotalCoins = Label("TotalCoins", td);

        gm.panelManager3 = EndScreen(c, "TeamQuitScreen", out var quit, "TeamPanel", "YouPanel");
        gm.TDQuitScreen = quit;
        p = gm.panelManager3;
        gm.TDQuitScreenScore = Label("Score", p.Panel1);
        gm.TDQuitScreenKill = Label("Kills", p.Panel1);
        gm.TDQuitScreenYourScore = Label("YourScore", p.Panel2);
        gm.TDQuitScreenYourKill = Label("YourKills", p.Panel2);
        gm.TDQuitScreenTotalCoins = Label("TotalCoins", quit);
    }

    void OpenShop()
    {
        gm.ShopPanel.SetActive(true);
        gm.ShopButton.SetActive(false);
        gm.CrossPromotion.SetActive(false);
        gm.threshold200();
        gm.ShowClassicShopTab();
    }

    void BuildShop(GameObject c)
    {
        var shop = gm.ShopPanel = Panel("ShopPanel", c);
        // The shop button is placed on home, which BuildHome has already made. Load later keeps it
        // drawn before the unlock panel.
        gm.ShopButton = Btn("shop", gm.deadScreen, OpenShop).gameObject;
        gm.shopButtonImage = Ui("Picture", gm.ShopButton);
        gm.shopButtonImage.AddComponent<Image>();
        Btn("closeShop", shop, Show(shop, false), Show(gm.ShopButton, true), Show(gm.CrossPromotion, true), gm.threshold15);
        var tabs = Ui("Tabs", shop);
        // Each tab gets Back, Selected and Title children. The title is "Classic" only for
        // "classicTab"; any other name gets "Premium".
        Button Tab(string name, UnityAction onClick)
        {
            var tab = Btn(name, tabs, onClick);
            Ui("Back", tab.gameObject).AddComponent<Image>();
            Ui("Selected", tab.gameObject);
            Label("Title", tab.gameObject, name == "classicTab" ? "Classic" : "Premium");
            return tab;
        }
        gm.classicTabButton = Tab("classicTab", gm.ShowClassicShopTab);
        gm.premiumTabButton = Tab("premiumTab", gm.ShowPremiumShopTab);

        var head = Ui("SkinsHead", Ui("Viewport", Ui("Scroll", shop)));
        gm.skinsHead = head;
        // How each skin is earned; requiredKill shows the kill progress on the locked panel.
        var skins = new (string name, string howToUnlock, int requiredKill)[]
        {
            ("Default", "", 0), ("FiftyKill", "Kill 50 in one game", 0), ("HundredKill", "Kill 250 in total", 250),
            ("TotalKill500", "Kill 500 in total", 500), ("BestScore1000", "Score 1000", 0), ("FacebookLike", "Like us", 0),
            ("ShareFacebook", "Share on Facebook", 0), ("ShareTwitter", "Share on Twitter", 0), ("Kill300", "Kill 300 in one game", 0),
            ("BestScore5000", "Score 5000", 0), ("Bat", "50000 coins", 0), ("Dog1", "5000 coins", 0), ("Dog2", "5000 coins", 0),
            ("Sabertooth", "10000 coins", 0), ("Beaver", "25000 coins", 0), ("Leprechaun", "50000 coins", 0), ("Bear", "30000 coins", 0),
            ("Cowboy", "30000 coins", 0), ("Ladybug", "25000 coins", 0), ("Fallout", "40000 coins", 0), ("Pirate", "40000 coins", 0),
            // Bots wear skin 21 (Pudge.OnEnable), so the shop holds it too; nothing unlocks it for the player.
            ("FirstPlace", "Finish first", 0),
        };
        var controllers = new List<SkinController>();
        for (int i = 0; i < skins.Length; i++)
        {
            // The buy listener captures n, a copy made in each iteration. Capturing the shared
            // loop variable i would make every button pass 22, the value i ends at.
            int n = i;
            var go = Ui(skins[i].name + "Skin", head);
            var skin = go.AddComponent<SkinController>();
            Ui("Frame", go).AddComponent<Image>();
            Ui("Picture", go).AddComponent<Image>().sprite = NewSprite();
            skin.skinSprite = NewSprite();
            skin.skinSprite1 = NewSprite();
            skin.skinSpriteHook = NewSprite();
            // Only skin 0 starts default, unlocked and equipped. Every other skin starts locked.
            skin.isDefault = i == 0;
            skin.isLocked = i != 0;
            skin.isEquipped = i == 0;
            skin.requiredKill = skins[i].requiredKill;
            // Per-skin button names carry the index, such as "skin3", "unequip3" and "locked3", so
            // each name maps to exactly one button.
            skin.standartButton = Btn("skin" + n, go, skin.equip).gameObject;
            skin.equippedButton = Btn("unequip" + n, go, skin.unEquip).gameObject;
            skin.lockedPanel = Btn("locked" + n, go, skin.openAreYourSure).gameObject;
            skin.achivementText = Label("Achievement", skin.lockedPanel, skins[i].howToUnlock);
            skin.defaultAchievementText = skins[i].howToUnlock;
            skin.areYouSure = Ui("AreYouSure", go, false);
            // Only indices 10 to 20, Bat through Pirate, get a "buyN" button inside their
            // confirmation object. It calls UnlockPremiumSkin with that index.
            if (n >= 10 && n <= 20)
                Btn("buy" + n, skin.areYouSure, () => gm.UnlockPremiumSkin(n));
            controllers.Add(skin);
        }
        // The share and like buttons sit in the confirmation objects of skins 6, 7 and 5:
        // ShareFacebook, ShareTwitter and FacebookLike.
        Btn("shareSkinFacebookFromShop", controllers[6].areYouSure, gm.shareScreenShotFacebookFromShop);
        Btn("shareSkinTwitterFromShop", controllers[7].areYouSure, gm.shareScreenShotTwitterFromShop);
        Btn("likeFromShop", controllers[5].areYouSure, gm.likeFacebook);

        // Skins 0 and 21 get no gm field; the other indices map one to one.
        GameObject S(int i) => controllers[i].gameObject;
        gm.fiftyKillSkin = S(1);
        gm.hundredKillSkin = S(2);
        gm.totalKill500Skin = S(3);
        gm.bestScore1000Skin = S(4);
        gm.facebookLikeSkin = S(5);
        gm.shareFacebookSkin = S(6);
        gm.shareTwitterSkin = S(7);
        gm.oneGame300KillSkin = S(8);
        gm.bestScore5000Skin = S(9);
        gm.batSkin = S(10);
        gm.dog1Skin = S(11);
        gm.dog2Skin = S(12);
        gm.sabertoothSkin = S(13);
        gm.beaverSkin = S(14);
        gm.leprechaunSkin = S(15);
        gm.bearSkin = S(16);
        gm.cowboySkin = S(17);
        gm.ladybugSkin = S(18);
        gm.falloutSkin = S(19);
        gm.pirateSkin = S(20);
        // There is one colour for each of the 21 skins before the last. The fraction i / 22 runs
        // from 0 to about 0.91, so the pure blue end is never reached. For example, i = 11 gives
        // 0.5, the colour (0.6, 0.35, 0.625).
        for (int i = 0; i < skins.Length - 1; i++)
            gm.skinColors.Add(Color.Lerp(new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.4f, 0.95f), i / (float)skins.Length));
        // Eight classic images cover indices 0 to 7, and the premium list covers 8 to 21, which is
        // 14 images.
        for (int i = 0; i < 8; i++)
            gm.classicSkinsButtonImages.Add(NewSprite());
        for (int i = 8; i < skins.Length; i++)
            gm.premiumSkinsButtonImages.Add(NewSprite());
    }

    void BuildCoinPacks(GameObject c)
    {
        var panel = gm.InAppPurchasePanel = Panel("CoinPackPanel", c);
        var shop = panel.AddComponent<InAppController>();
        shop.isPopular = true;
        Label("Title", panel, "Coin packs");
        var coinLabels = new Text[3];
        // Pack n fills coinLabels[n - 1]. Its buy button is named "buySmall", "buyMedium" or
        // "buyLarge" for packs 1 to 3.
        foreach (var (n, price) in new[] { (1, "$0.99"), (2, "$2.99"), (3, "$5.99") })
        {
            var pack = Ui("Pack" + n, panel);
            coinLabels[n - 1] = Label("Coins", pack);
            Label("Price", pack, price);
            // The buy button is made with no listeners, so store.Buy, added just below, is its
            // only one. A completed purchase is reported through gm.PurchaseItem.
            var buy = Btn("buy" + (n == 1 ? "Small" : n == 2 ? "Medium" : "Large"), pack);
            var store = buy.gameObject.AddComponent<CoinPackStore>();
            store.pack = n;
            store.onPurchaseComplete = gm.PurchaseItem;
            buy.onClick.AddListener(store.Buy);
            stores[buy.name] = store;
            Ui("Popular", pack, false);
        }
        shop.FirstItemCoins = coinLabels[0];
        shop.SecondItemCoins = coinLabels[1];
        shop.ThirdItemCoins = coinLabels[2];
        // The "coins" button lives on home. It calls inAppOpened and setFromShop(false) before
        // showing the pack panel.
        Btn("coins", gm.deadScreen, gm.inAppOpened, () => gm.setFromShop(false), Show(panel, true));
        Btn("closeCoins", panel, gm.CloseInAppPanel, Show(panel, false));
        gm.ps1 = Ui("Particles1", panel).AddComponent<ParticleSystem>();
        gm.ps2 = Ui("Particles2", panel).AddComponent<ParticleSystem>();
        gm.ps3 = Ui("Particles3", panel).AddComponent<ParticleSystem>();
    }

    // ---------- the commands ----------

    /// <summary>Runs one typed command; returns what it printed.</summary>
    public string Run(string line)
    {
        // Blank lines and lines starting with "#" return an empty string and print nothing.
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return "";
        // Splits into at most three parts, so the third keeps its spaces. For example, "type
        // homeName Big Pudge" gives the field "homeName" the text "Big Pudge".
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1] : null;
        switch (parts[0])
        {
            case "click":
                if (arg == null || !buttons.TryGetValue(arg, out var list))
                    return Say("no button named '" + arg + "'");
                // Buttons are tried in creation order; hidden, covered or non-interactable ones
                // are skipped.
                var button = list.FirstOrDefault(b => Reachable(b.gameObject) && b.interactable);
                if (button == null)
                    return Say("button '" + arg + "' is not on the screen");
                // The listeners run right away without stepping a frame. Anything driven by frames
                // only shows after a later "wait", "hook" or "back".
                button.onClick.Invoke();
                return "";
            case "type":
                if (arg == null || !inputs.TryGetValue(arg, out var field))
                    return Say("no input field named '" + arg + "'");
                if (!Reachable(field.gameObject))
                    return Say("input field '" + arg + "' is not on the screen");
                // Sets the text property directly. A missing text sets the field to an empty
                // string.
                field.text = parts.Length > 2 ? parts[2] : "";
                return "";
            case "move":
                // The line is split again without a limit, so exactly two numbers are required:
                // "move 1 2 3" is rejected.
                var xy = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (xy.Length != 3 || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                    || !float.TryParse(xy[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                    return Say("usage: move X Y");
                if (!Reachable(joystick.gameObject))
                    return Say("the joystick is not on the screen");
                // Each axis is clamped to [-1, 1]; for example, "move 3 -0.5" sets 1 and -0.5. The
                // values are only assigned, so "move 0 0" is the way to set both back to zero.
                joystick.HorizintalAxis.Value = Mathf.Clamp(x, -1, 1);
                joystick.VerticalAxis.Value = Mathf.Clamp(y, -1, 1);
                return "";
            case "hook":
                if (!Reachable(hookButton))
                    return Say("the hook button is not on the screen");
                // Down, one frame, then up: the hook button is held for exactly one frame.
                Pointer(hookButton, true);
                EngineLoop.Step(Dt);
                Pointer(hookButton, false);
                return "";
            case "boost":
                if (arg != "on" && arg != "off")
                    return Say("usage: boost on|off");
                if (!Reachable(boostButton))
                    return Say("the boost button is not on the screen");
                // Only the down or up event is sent, with no frame stepped. The button stays down
                // from this code's side until "boost off".
                Pointer(boostButton, arg == "on");
                return "";
            case "back":
                // Unlike the touch commands, "back" checks no screen state. It presses Escape and
                // steps one frame.
                Input.PressKey(KeyCode.Escape);
                EngineLoop.Step(Dt);
                return "";
            case "wait":
                // Zero is accepted and negative values are refused. The time is handed to
                // EngineLoop.Run in frames of Dt.
                if (arg == null || !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    return Say("usage: wait SECONDS");
                EngineLoop.Run(seconds, Dt);
                return "";
            case "show":
                return Say(Screen());
            default:
                return Say("unknown command '" + parts[0] + "' (click, type, move, hook, boost, back, wait, show)");
        }
    }

    /// <summary>Whether a touch reaches the object: it is shown and no open covering panel is drawn after it.</summary>
    bool Reachable(GameObject target)
    {
        // The drawing order is rebuilt on every call, so changes in sibling order or new objects
        // count right away.
        var drawn = Drawn(canvas, new List<Transform>());
        // A cover blocks the target only if the cover is open and comes later in drawing order. A
        // target inside the cover comes after it, so it is never blocked by that cover. For
        // example, with the unlock panel open, home's "shop" is blocked while "closeUnlock" is
        // not.
        return target.activeInHierarchy && !covers.Any(p => p.activeInHierarchy && drawn.IndexOf(p.transform) > drawn.IndexOf(target.transform));
    }

    /// <summary>The canvas in drawing order: each object before its children, siblings in order.</summary>
    static List<Transform> Drawn(Transform t, List<Transform> list)
    {
        // A depth-first walk: the parent is added first, then each child subtree in sibling order.
        // Inactive objects are included, so positions do not depend on visibility.
        list.Add(t);
        for (int i = 0; i < t.childCount; i++)
            Drawn(t.GetChild(i), list);
        return list;
    }

    static void Pointer(GameObject target, bool down)
    {
        // The event goes only to handlers on the target object itself, using the current
        // EventSystem.
        var data = new PointerEventData(EventSystem.current);
        if (down)
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        else
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
    }

    static string Say(string text)
    {
        // Prints the message and also returns it, so a caller of Run gets the same text that went
        // to the console.
        Console.WriteLine(text);
        return text;
    }

    /// <summary>What the screen shows: open screens and panels, buttons, texts, and the player.</summary>
    public string Screen()
    {
        var sb = new StringBuilder();
        // Lists every active panel, nested ones included, in creation order.
        sb.AppendLine("screens: " + string.Join(", ", panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
        // A name is listed if any button under it is reachable. Unlike "click", this does not
        // check interactable, so a listed name can still be refused by "click".
        sb.AppendLine("buttons: " + string.Join(", ", buttons.Where(kv => kv.Value.Any(b => Reachable(b.gameObject))).Select(kv => kv.Key)));
        // Only texts that are shown, enabled and non-empty are printed, in creation order.
        foreach (var t in texts)
            if (t.gameObject.activeInHierarchy && t.enabled && !string.IsNullOrEmpty(t.text))
                sb.AppendLine("  " + Path(t.transform) + ": " + t.text);
        var pudge = player.GetComponent<Pudge>();
        var pos = player.transform.position;
        // Formatted with the invariant culture, so decimals always use a point. The hook size uses
        // its x component to two places, and the position is shown to one place. The coins come
        // from ZPlayerPrefs under "Total Coins".
        sb.Append(string.Format(CultureInfo.InvariantCulture, "player '{0}': {1}, score {2}, hook size {3:0.00}, position ({4:0.0}, {5:0.0}), coins {6}",
            player.name, player.activeInHierarchy ? "playing" : "not playing", pudge.score, playerHook.hookSize.x, pos.x, pos.y, ZPlayerPrefs.GetInt("Total Coins")));
        return sb.ToString();
    }

    static string Path(Transform t)
    {
        // The parent gives context, e.g. "Row1/Score".
        return t.parent != null ? t.parent.name + "/" + t.name : t.name;
    }
}
