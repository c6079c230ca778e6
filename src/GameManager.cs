/*
 * Runs a single-scene arena game in which the player and AI-controlled pudges throw hooks. It
 * spawns and respawns pooled pudges, coin pudges and pieces, tracks scores and team totals, and
 * switches between a classic free-for-all and a timed two-team mode. A run starts through
 * startGame, which is also reached from the rewarded-ad result handler and CloseTutorial. Update
 * then ranks scores every frame and drives the camera and the team-match clock. When the player
 * object goes inactive, Update starts getDeadSceneRoutine, which prices the run with
 * CalculateCoins, updates bests and skin unlocks, and picks the end, rate or screenshot screen.
 * Coins live in ZPlayerPrefs under "Total Coins", mirrored in totalCoins and UICoins; progress
 * flags, bests, the equipped skin index and the last game mode live in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CnControls;
using Spine.Unity;
using System;
using GameAnalyticsSDK;

/// <summary>
/// Awake claims the static Instance. The static events OnGameStart and OnGameEnd are raised from
/// startGame and getDeadSceneRoutine, so listeners hear about every start request and every death.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject shopButtonImage;
    public List<Sprite> classicSkinsButtonImages;
    public List<Sprite> premiumSkinsButtonImages;
    /// <summary>
    /// getDeadSceneRoutine picks one entry at random for tipText each time it opens the dead
    /// screen, so the array must hold at least one entry or the index fails.
    /// </summary>
    public string[] tips;
    public Text tipText;
    public EventSystem eventSystem;
    public GameObject tutorial;
    /// <summary>
    /// startedFirst is true while no run is in progress or while the player is being respawned, and
    /// Update skips death handling while it is set. isAdvWatched and advUsed are set together by
    /// startWithHalfPoints and AcquireDoubleCoins and cleared by resetAdv; getDeadSceneRoutine
    /// reads them to choose which offer buttons appear. startBiggerReady and doubleCoinReady are
    /// mirrored to PlayerPrefs whenever they change. unlockScreenOpened and ratePanelShowed
    /// suppress interstitial ads in AcquireCoins.
    /// </summary>
    public bool startedFirst, unlockScreenOpened, isAdvWatched, advUsed, startBiggerReady, ratePanelShowed, isSkinEquipped, doubleCoinReady;
    /// <summary>
    /// Loaded from "RateNoPressed" in Start and set to 1 by setRateButtonPressed. Once it is 1, a
    /// death shows only the rate button, never the full rate panel.
    /// </summary>
    public int rateNoPressed;
    /// <summary>
    /// Holds a GameConstants.TutorialMode value stored when the tutorial opens. CloseTutorial reads
    /// it to decide whether to return to the entry screen, return to the dead screen, or start the
    /// game.
    /// </summary>
    public int tutorialMode;
    /// <summary>
    /// Holds a GameConstants.GameModes value as an int. setGameMode writes it and persists it as
    /// "Game Mode", and Start restores it for returning players.
    /// </summary>
    public int gameMode;
    /// <summary>
    /// INITIAL_PUDGE_COUNT is the number of AI pudges Start spawns. setGameMode indexes pudges from
    /// 0 up to this count, so the list must hold at least that many entries.
    /// </summary>
    public int INITIAL_TILE_COUNT = 1, INITIAL_PUDGE_COUNT = 40;

    /// <summary>
    /// Counts of natural and boost pieces that Start spawns and setGameMode respawns by index. Both
    /// lists must stay at least this long.
    /// </summary>
    public int INITIAL_PIECE_COUNT = 100, INITIAL_BOOST_PIECE_COUNT = 10;
    /// <summary>
    /// Score a run must reach, with a rewarded ad loaded, to earn the start-bigger or double-coin
    /// offer. Example: a run ending at 100 points qualifies; one ending at 99 points does not,
    /// unless startBiggerReady is already set.
    /// </summary>
    int startBiggerTreshold = 100;
    /// <summary>
    /// Half-width and half-height of the classic arena. Start and setGameMode build MIN_VECTOR and
    /// MAX_VECTOR from these values, and team mode scales both by 0.7.
    /// </summary>
    public float MAX_MAP_X = 65, MAX_MAP_Y = 65;
    public ShowToast st;

    /// <summary>
    /// scores and names are parallel lists. printScores rebuilds them every frame from all pudges
    /// plus the player and sorts them together, so index k of each list describes the same entity.
    /// </summary>
    public List<int> scores = new List<int>();
    public List<string> names = new List<string>();
    public bool dcRotation = true;
    public int pScore;

    /// <summary>
    /// Counted during a run, sent to analytics in getDeadSceneRoutine, and zeroed there.
    /// </summary>
    public int hookCancelCount, hookCount;
    /// <summary>
    /// Corners of the current play area. setGameMode reassigns them per mode, and every spawn and
    /// player start position is drawn between them.
    /// </summary>
    public Vector2 MIN_VECTOR, MAX_VECTOR;
    public GameObject player;
    /// <summary>
    /// 1-based rank from the last classic printScores pass. getDeadSceneRoutine takes a screenshot
    /// and shows the screenshot screen when it is 5 or better.
    /// </summary>
    public int playerRank;
    public int noOfPudgesWithSkin;
    /// <summary>
    /// Coin prices read by UnlockPremiumSkin, one for each premium skin case.
    /// </summary>
    int batSkinCost = 50000, leprechaunSkinCost = 50000, dog1SkinCost = 5000, dog2SkinCost = 5000, sabertoothSkinCost = 10000, beaverSkinCost = 25000, bearSkinCost = 30000, cowboySkinCost = 30000, ladyBugSkinCost = 25000, falloutSkinCost = 40000, pirateSkinCost = 40000;

    public GameObject playerName, CoinsUp;

    public Hashtable scoreBoardHT;
    public GameObject inputField, deadInputField;
    public delegate void GameActions();
    public static event GameActions OnGameStart;
    public static event GameActions OnGameEnd;
    public CnControls.SimpleJoystick joyStick;
    public CnControls.SimpleButton boostButtone;
    /// <summary>
    /// Set to the first GameManager that runs Awake; later copies destroy their own component.
    /// </summary>
    public static GameManager Instance;
    /// <summary>
    /// Shared index of the pudge the spectator camera follows. spectate advances it and wraps it.
    /// </summary>
    public int i = 0;
    /// <summary>
    /// Reset to 0 by each start. On death it is added to "Total Kill Count" and compared against
    /// "Best Kill".
    /// </summary>
    public int killCount = 0;

    public int playCount = 0;
    public int totalCoins;
    /// <summary>
    /// Countdown for the Android double-back-to-quit window; AndroidBack refills it to 2.1 seconds.
    /// </summary>
    float backPressedTimer = 2.1f;
    /// <summary>
    /// Handle to the running tutorial AnimationRoutine, kept so CloseTutorial can stop it.
    /// </summary>
    Coroutine animationRoutine;
    /// <summary>
    /// timer accumulates seconds between spectator camera switches. advTimer only grows in Update.
    /// dieTime is compared against 15 and 20 seconds for the interstitial and rate-panel checks and
    /// is reported as play session time.
    /// </summary>
    public float timer = 0, advTimer = 0, dieTime;
    public Hook hook;
    public GameObject Cameraobject;
    public GameObject tilePrefab;
    /// <summary>
    /// Lists filled by Start with pooled objects. setGameMode, printScores, spectate and the death
    /// and quit paths walk them by index.
    /// </summary>
    public List<GameObject> tiles, pudges, coinPudges, boostPieces, naturalPieces;
    /// <summary>
    /// Nicknames loaded in Start from the "nickNames" text resource, one per non-empty line; pudge
    /// names are picked from it at random.
    /// </summary>
    public List<string> pNames;

    #region Classic Prizes
    public int coinThreshold = 100;

    /// <summary>
    /// Coins deducted by startBiggerSpendCoins.
    /// </summary>
    public int startBiggerCoinUsage = 25;
    #endregion


    #region Team Deathmatch  

    public GameObject TeamModeUnlockPanel;
    public GameObject MatchResultsPanelTD, MatchResultsPanel;
    public GameObject TDEndScreen, ClassicEndScreen;
    public GameObject skinUnlockedScreen, skinUnlockedScreenKill;
    public GameObject ratePanel, rateButton, tutorialObjects;
    public GameObject entryScreen, screenShotScreen, deadScreen, gameScreen, scoreBoard, lastPlayerScore, bestPlayerScore, lastKill, bestKill, playerScore, playerScoreNumber, playerKillCount;
    public GameObject tutorialScreen;
    public Button startBiggerButton, bigPlayButton, littlePlayButton, TeamModeUnlockPanelButton;
    /// <summary>
    /// True from Awake until a run starts, and set true again once getDeadSceneRoutine begins. It
    /// keeps Update from starting the death routine on every frame while the player stays inactive.
    /// </summary>
    private bool deadSceneFlag;
    public List<Color> colorList;
    public List<Color> skinColors;
    public GameObject NotEnoughCoins;
    public GameObject facebookButton, twitterButton;
    public Text UICoins;
    /// <summary>
    /// Seconds left in the current team match. Update counts it down, and ContinueTeamDeathmatch
    /// respawns the player only while more than 4 seconds remain.
    /// </summary>
    public float tdMatchTimer;
    /// <summary>
    /// True while the team-match clock is running. Update sets it false the frame the clock reaches
    /// 0, so EndTeamDeathmatch starts only once.
    /// </summary>
    private bool tdStarted;
    public GameObject background;
    public GameObject pauseButton;

    [Header("Classic Mode End Screen Stats")]
    public Text ClassicMatchResultsScoreCoin;
    public Text ClassicMatchResultsKillCoin, ClassicMatchResultsTotalCoin, ClassicMatchResultsBonusCoin, ClassicMatchResultsScoreNumber, ClassicMatchResultsKillNumber, ClassicMatchResultsBonusNumber;
    /// <summary>
    /// Bonus units earned in the run, worth 10 coins each in CalculateCoins, which also resets the
    /// value to 0.
    /// </summary>
    public int bonusCoin;

    [Header("TD End Screen Stats")]
    public Text TDBestScore;
    public Text TDBestKill, TDMatchesWon, TDTeamReward, TDTeamScore, TDTeamKills, TDYourScore, TDYourKills, TDBonusCoins, TDTotalCoins;
    /// <summary>
    /// Team totals. setGameMode adds pudge scores onto the score totals, so the quit and end paths
    /// zero all four before calling it again.
    /// </summary>
    public int BlueTeamScore, RedTeamScore, BlueTeamKills, RedTeamKills;
    public GameObject TDCrown;
    public Text TDBlueTeamScoreText, TDRedTeamScoreText, TDBlueTeamKillText, TDRedTeamKillText, TDBonusText;


    [Header("Skin Variables")]
    public GameObject bestScore5000Skin;

    public GameObject oneGame300KillSkin, bestScore1000Skin, totalKill500Skin, playerSkin, hookSkin, thousandPointSkin, fiftyKillSkin, facebookLikeSkin, hundredKillSkin, firstPlaceAchievement, shareFacebookSkin, shareTwitterSkin;
    public GameObject skinsHead;
    public bool fromSkinsPanel;
    Text tutorialScreenText;
    public Text TDCountdown;
    public Text TDMatchTimerTEXT;
    SkeletonAnimation tutorialAnimation;
    public RawImage screenshotImage, skinImage, skinImage1;
    public ParticleSystem tutorialParticle;
    public PanelAnimations panelManager1, panelManager2, panelManager3;
    public GameObject ShopPanel, ShopButton, CrossPromotion;

    //Premium Skins
    public GameObject InAppPurchasePanel, batSkin, dog1Skin, dog2Skin, sabertoothSkin, beaverSkin, leprechaunSkin, bearSkin, cowboySkin, ladybugSkin, falloutSkin, pirateSkin;
    public GameObject OldUserFreeCoinsScreen, NewUserFreeCoinsScreen;
    public GameObject redBarHolder, blueBarHolder, redBar, blueBar;
    /// <summary>
    /// Starting screen positions of the red and blue bar holders, captured in Start. swapTeamBars
    /// moves the holders between these two slots so the leading team sits in the red holder's
    /// original slot.
    /// </summary>
    public Vector2 tempVectorRed, tempVectorBlue;
    /// <summary>
    /// The player's own score and kill count in team mode. Update shows them on the HUD and
    /// CalculateCoins turns them into coins, then zeroes them.
    /// </summary>
    public int playerContributionScore, playerContributionKill;

    //QuitTD Stats
    public GameObject TDTeamsBoard;
    public Text TDQuitScreenScore, TDQuitScreenKill, TDQuitScreenYourScore, TDQuitScreenYourKill, TDQuitScreenTotalCoins;
    /// <summary>
    /// The match length rolled in StartTeamDeathmatch, kept so analytics can report the time played
    /// as firstTeamTime minus tdMatchTimer.
    /// </summary>
    private float firstTeamTime;
    #endregion
    /// <summary>
    /// Coin award computed by the last CalculateCoins. AcquireCoins adds it once and
    /// AcquireDoubleCoins adds it twice, and getDeadSceneRoutine opens the end screens only when it
    /// is non-zero.
    /// </summary>
    public int sum;
    private bool pressed;
    /// <summary>
    /// startflag arms the final five-second countdown; Update starts that countdown once and clears
    /// the flag. quitted tells CalculateCoins and getDeadSceneRoutine that the team match was left
    /// early rather than finished.
    /// </summary>
    public bool startflag, quitted;
    public GameObject DoubleCoinPanel, LittleGetItNow, BiggerGetItNow, freeCoinsButton, TDQuitScreen;
    /// <summary>
    /// Length of the tutorial animation's current track, used by AnimationRoutine to turn track
    /// time into a fraction of one loop.
    /// </summary>
    float endTime;

    public void setdcRotation(bool val)
    {
        dcRotation = val;
    }

    //game manager references
    #region Game Manager Reference
    void Awake()
    {
        // ZPlayerPrefs must be initialized before the "Total Coins" read further down in this
        // method.
        ZPlayerPrefs.Initialize("YOUR_PREFS_KEY", "YOUR_PREFS_SALT");

        // Starts true so the inactive player before the first start is not taken for a death by
        // Update.
        deadSceneFlag = true;
        noOfPudgesWithSkin = (INITIAL_PUDGE_COUNT / 100) * 30;
        startBiggerReady = false;
        doubleCoinReady = true;
        hook = player.GetComponent<Hook>();
        // vSync is turned off because Unity ignores targetFrameRate while vSync is on; this lets
        // the 60 fps cap on the next line take effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        st = GetComponent<ShowToast>();
        playCount = 0;
        // Both the entry-screen and dead-screen name fields are prefilled with the saved name,
        // since startGame reads whichever one is visible.
        inputField.GetComponentInChildren<InputField>().text = PlayerPrefs.GetString("Player Name");
        deadInputField.GetComponentInChildren<InputField>().text = PlayerPrefs.GetString("Player Name");
        totalCoins = ZPlayerPrefs.GetInt("Total Coins");
        UICoins.text = "" + totalCoins;
        startedFirst = true;
        advUsed = false;
        // Only the first instance is kept. A later one removes just this component, not its
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
        // Order matters. Index 0 is the red team color and index 4 the blue team color throughout
        // team mode, and the "Player Color" preference indexes straight into this list.
        colorList = new List<Color>();

        colorList.Add(new Color(0.9882353f, 0.4627451f, 0.46666667f));
        colorList.Add(new Color(1.0f, 0.9098039f, 0.4117647f));
        colorList.Add(new Color(0.4862745f, 1.0f, 0.43137255f));
        colorList.Add(new Color(0.4627451f, 0.93333334f, 0.9882353f));
        colorList.Add(new Color(0.5176471f, 0.6431373f, 1.0f));
        colorList.Add(new Color(1.0f, 0.48235294f, 0.84705883f));
        colorList.Add(new Color(0.84705883f, 0.43137255f, 1.0f));
        colorList.Add(new Color(0.9019608f, 0.8117647f, 0.9764706f));
        colorList.Add(new Color(0.92156863f, 0.68235296f, 0.67058825f));
        colorList.Add(new Color(0.078431375f, 0.7411765f, 0.2509804f));
        colorList.Add(new Color(0.7372549f, 0.90588236f, 0.105882354f));
        colorList.Add(new Color(0.52156866f, 0.4392157f, 0.5058824f));
        colorList.Add(new Color(0.9607843f, 0.5764706f, 0.09411765f));
        colorList.Add(new Color(0.78039217f, 0.34117648f, 0.34509805f));
        colorList.Add(new Color(0.36078432f, 0.4509804f, 0.89411765f));
        colorList.Add(new Color(1.0f, 1.0f, 1.0f));
        colorList.Add(new Color(0.99215686f, 0.9372549f, 0.85490197f));
        colorList.Add(new Color(0.27450982f, 0.5921569f, 0.8117647f));
        colorList.Add(new Color(0.41568628f, 0.7647059f, 0.58431375f));
        colorList.Add(new Color(0.5882353f, 0.5882353f, 0.5882353f));
        tutorialAnimation = tutorial.GetComponent<SkeletonAnimation>();
        // The tutorial caption is expected to be child 2 of tutorialScreen.
        tutorialScreenText = tutorialScreen.transform.GetChild(2).GetComponent<Text>();
    }
    #endregion

    #region OnEnable OnDisable
    /// <summary>
    /// Subscribes to AdManager's static ad events while enabled; OnDisable removes the same
    /// handlers so a disabled or destroyed manager is not called.
    /// </summary>
    private void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved += AdManager_OnRewardedAdRemoved;
    }

    /// <summary>
    /// Raised when rewarded ads are no longer offered; the offer buttons and double-coin panels are
    /// taken down.
    /// </summary>
    private void AdManager_OnRewardedAdRemoved()
    {
        removeRewardButtons();
    }

    /// <summary>
    /// Utils.instance.CurrentRewardedMode, set by ShowIncentivizedAd before the ad, tells this
    /// handler which reward the ad was for. The mode is reset to None at the end in every case.
    /// </summary>
    private void AdManager_OnRewardedAdResult(string placementId, FyberPlugin.AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
        {
            // Finished start-bigger ad: both offer flags are cleared and persisted before
            // startWithHalfPoints begins the run.
            if (Utils.instance.CurrentRewardedMode == AdManager.IncentivizedAdType.BiggerBase)
            {

                GameAnalytics.NewDesignEvent("AD_StartBigger_Watched");
                startBiggerReady = false;
                PlayerPrefs.SetInt("StartBiggerReady", 0);
                doubleCoinReady = false;
                PlayerPrefs.SetInt("DoubleCoinReady", 0);
                startWithHalfPoints();
            }
            else if (Utils.instance.CurrentRewardedMode == AdManager.IncentivizedAdType.DoubleCoin)
            {
                GameAnalytics.NewDesignEvent("AD_DoubleCoin_Watched");
                doubleCoinReady = false;
                PlayerPrefs.SetInt("DoubleCoinReady", 0);
                startBiggerReady = false;
                PlayerPrefs.SetInt("StartBiggerReady", 0);

                startBiggerButton.gameObject.SetActive(false);
                littlePlayButton.gameObject.SetActive(false);
                bigPlayButton.gameObject.SetActive(true);
                AcquireDoubleCoins();
            }
        }
        else
        {
            // Ad closed without finishing: the player still gets the plain outcome. A start-bigger
            // request starts a normal game, a double-coin request pays the single sum, and a
            // free-coin request gives nothing.
            if (Utils.instance.CurrentRewardedMode == AdManager.IncentivizedAdType.BiggerBase)
            {
                GameAnalytics.NewDesignEvent("AD_StartBigger_Canceled");
                startGame(player);
            }
            else if (Utils.instance.CurrentRewardedMode == AdManager.IncentivizedAdType.DoubleCoin)
            {
                GameAnalytics.NewDesignEvent("AD_DoubleCoin_Canceled");
                AcquireCoins();
            }
            else if (Utils.instance.CurrentRewardedMode == AdManager.IncentivizedAdType.FreeCoins) { }
        }
        Utils.instance.CurrentRewardedMode = AdManager.IncentivizedAdType.None;
    }

    /// <summary>
    /// Hides the start-bigger and small play buttons, shows the large play button, and closes the
    /// double-coin offer on all three panel managers.
    /// </summary>
    public void removeRewardButtons()
    {
        startBiggerButton.gameObject.SetActive(false);
        littlePlayButton.gameObject.SetActive(false);
        bigPlayButton.gameObject.SetActive(true);
        panelManager1.closeDoubleCoin();
        panelManager2.closeDoubleCoin();
        panelManager3.closeDoubleCoin();
    }


    private void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved -= AdManager_OnRewardedAdRemoved;
    }
    #endregion

    /// <summary>
    /// Shows the floating coin text above the player for 1.3 seconds.
    /// </summary>
    public void coinsup()
    {
        StartCoroutine(Instance.showCoinsUp(1.3f, CoinsUp.GetComponent<TextMesh>(), CoinsUp.transform, false));
    }
    /// <summary>
    /// Always resets the CoinsUp object's position to 2 units up and its color to gold before
    /// fading. fadingText and textTransform should therefore belong to CoinsUp, as coinsup passes
    /// them.
    /// </summary>
    public IEnumerator showCoinsUp(float time, TextMesh fadingText, Transform textTransform, bool bigScore)
    {
        CoinsUp.transform.localPosition = Vector3.up * 2;
        CoinsUp.GetComponent<TextMesh>().color = new Color(1.0f, 0.8352941f, 0.30980393f, 1.0f);
        Color tempColor = fadingText.color;
        textTransform.localPosition = CoinsUp.transform.localPosition;
        textTransform.gameObject.SetActive(true);
        if (bigScore)
        {
            // A big score doubles the fade time, for example from 1.3 to 2.6 seconds.
            time *= 2;
        }
        // Each pass lowers alpha by deltaTime divided by the remaining time, so the fade speeds up
        // toward the end. Example: with 1.3 s left and a 0.016 s frame, the remaining time becomes
        // 1.284 s and alpha drops by about 0.0125. The text also rises 5 units per second.
        while (time > 0 && tempColor.a > 0)
        {
            time -= Time.deltaTime;
            tempColor.a -= Time.deltaTime / time;
            fadingText.color = tempColor;
            textTransform.localPosition += Vector3.up * Time.deltaTime * 5;
            yield return new WaitForSeconds(Time.deltaTime);
        }
        textTransform.gameObject.SetActive(false);
    }

    //unlocking premium skins functions

    public void UnlockPremiumSkin(int skinToUnlock)
    {
        // Cases map to premium skins and costs: 10 bat 50000, 11 dog1 5000, 12 dog2 5000, 13
        // sabertooth 10000, 14 beaver 25000, 15 leprechaun 50000, 16 bear 30000, 17 cowboy 30000,
        // 18 ladybug 25000, 19 fallout 40000, 20 pirate 40000. Any other number does nothing. Each
        // case follows the steps commented on case 10.
        switch (skinToUnlock)
        {
            case 10:
                // The balance check reads the stored total, not the totalCoins field. Example:
                // 60000 stored coins buy the bat skin and leave 10000.
                if (ZPlayerPrefs.GetInt("Total Coins") >= batSkinCost)
                {
                    // Deducts the price, persists the unlock flag that CheckPremiumAchievements
                    // reads on the next launch, then refreshes totalCoins and the coin label from
                    // the stored value.
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - batSkinCost);
                    ZPlayerPrefs.SetInt("Bat Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    batSkin.GetComponent<SkinController>().isEquipped = true;
                    batSkin.GetComponent<SkinController>().isLocked = false;
                    // Only the bought skin stays equipped. Every other child of skinsHead is
                    // unequipped by name comparison, and each child refreshes its display, so skin
                    // object names must be unique.
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != batSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    batSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    // Not enough coins: the in-app purchase panel opens and the shop panel, three
                    // parents above skinsHead, closes. fromSkinsPanel makes CloseInAppPanel return
                    // to the premium shop tab.
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 11:
                if (ZPlayerPrefs.GetInt("Total Coins") >= dog1SkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - dog1SkinCost);
                    ZPlayerPrefs.SetInt("Dog1 Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    dog1Skin.GetComponent<SkinController>().isEquipped = true;
                    dog1Skin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != dog1Skin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    dog1Skin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 12:
                if (ZPlayerPrefs.GetInt("Total Coins") >= dog2SkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - dog2SkinCost);
                    ZPlayerPrefs.SetInt("Dog2 Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    dog2Skin.GetComponent<SkinController>().isEquipped = true;
                    dog2Skin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != dog2Skin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    dog2Skin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 13:
                if (ZPlayerPrefs.GetInt("Total Coins") >= sabertoothSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - sabertoothSkinCost);
                    ZPlayerPrefs.SetInt("Sabertooth Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    sabertoothSkin.GetComponent<SkinController>().isEquipped = true;
                    sabertoothSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != sabertoothSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    sabertoothSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 14:
                if (ZPlayerPrefs.GetInt("Total Coins") >= beaverSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - beaverSkinCost);
                    ZPlayerPrefs.SetInt("Beaver Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    beaverSkin.GetComponent<SkinController>().isEquipped = true;
                    beaverSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != beaverSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    beaverSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 15:
                if (ZPlayerPrefs.GetInt("Total Coins") >= leprechaunSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - leprechaunSkinCost);
                    ZPlayerPrefs.SetInt("Leprechaun Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    leprechaunSkin.GetComponent<SkinController>().isEquipped = true;
                    leprechaunSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != leprechaunSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    leprechaunSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 16:
                if (ZPlayerPrefs.GetInt("Total Coins") >= bearSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - bearSkinCost);
                    ZPlayerPrefs.SetInt("Bear Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    bearSkin.GetComponent<SkinController>().isEquipped = true;
                    bearSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != bearSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    bearSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 17:
                if (ZPlayerPrefs.GetInt("Total Coins") >= cowboySkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - cowboySkinCost);
                    ZPlayerPrefs.SetInt("Cowboy Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    cowboySkin.GetComponent<SkinController>().isEquipped = true;
                    cowboySkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != cowboySkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    cowboySkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 18:
                if (ZPlayerPrefs.GetInt("Total Coins") >= ladyBugSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - ladyBugSkinCost);
                    ZPlayerPrefs.SetInt("Ladybug Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    ladybugSkin.GetComponent<SkinController>().isEquipped = true;
                    ladybugSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != ladybugSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    ladybugSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 19:
                if (ZPlayerPrefs.GetInt("Total Coins") >= falloutSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - falloutSkinCost);
                    ZPlayerPrefs.SetInt("Fallout Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    falloutSkin.GetComponent<SkinController>().isEquipped = true;
                    falloutSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != falloutSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    falloutSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
            case 20:
                if (ZPlayerPrefs.GetInt("Total Coins") >= pirateSkinCost)
                {
                    ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - pirateSkinCost);
                    ZPlayerPrefs.SetInt("Pirate Skin Unlocked", 1);
                    totalCoins = ZPlayerPrefs.GetInt("Total Coins");
                    UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
                    pirateSkin.GetComponent<SkinController>().isEquipped = true;
                    pirateSkin.GetComponent<SkinController>().isLocked = false;
                    for (int i = 0; i < skinsHead.transform.childCount; i++)
                    {
                        if (skinsHead.transform.GetChild(i).name != pirateSkin.name)
                        {
                            skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                        }
                        skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
                    }
                    pirateSkin.GetComponent<SkinController>().equip();
                }
                else
                {
                    fromSkinsPanel = true;
                    InAppPurchasePanel.SetActive(true);
                    skinsHead.transform.parent.parent.parent.gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Lets a button decide whether closing the in-app panel returns to the shop.
    /// </summary>
    public void setFromShop(bool val)
    {
        fromSkinsPanel = val;
    }

    /// <summary>
    /// Coming from the shop, the drag threshold goes to 200 pixels and the premium tab reopens.
    /// Otherwise the threshold goes back to 15 pixels and the shop button and cross-promotion
    /// reappear.
    /// </summary>
    public void CloseInAppPanel()
    {
        if (fromSkinsPanel)
        {
            fromSkinsPanel = false;
            threshold200();
            ShopPanel.SetActive(true);
            ShopButton.SetActive(false);
            ShowPremiumShopTab();
        }
        else
        {
            threshold15();
            ShopButton.SetActive(true);
            CrossPromotion.SetActive(true);
        }
    }
    /// <summary>
    /// totalCoins is set at once, but the stored total is written only when coinTween finishes,
    /// after 10 steps of 0.1 s; until then ZPlayerPrefs still holds the old value.
    /// </summary>
    public void addCoins(int coinsToAdd)
    {
        totalCoins = ZPlayerPrefs.GetInt("Total Coins") + coinsToAdd;
        StartCoroutine(coinTween(UICoins, coinsToAdd, 10));
    }

    /// <summary>
    /// Called from Start. For every premium skin whose persisted flag is 1 and whose controller is
    /// still locked, it unlocks the controller and points skinImage1 at the skin's child 1 image.
    /// When several match, skinImage1 ends on the last one checked.
    /// </summary>
    void CheckPremiumAchievements()
    {
        if (ZPlayerPrefs.GetInt("Bat Skin Unlocked") == 1)
        {
            if (batSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = batSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                batSkin.GetComponent<SkinController>().isLocked = false;
            }
        }

        if (ZPlayerPrefs.GetInt("Leprechaun Skin Unlocked") == 1)
        {
            if (leprechaunSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = leprechaunSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                leprechaunSkin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Dog1 Skin Unlocked") == 1)
        {
            if (dog1Skin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = dog1Skin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                dog1Skin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Dog2 Skin Unlocked") == 1)
        {
            if (dog2Skin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = dog2Skin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                dog2Skin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Sabertooth Skin Unlocked") == 1)
        {
            if (sabertoothSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = sabertoothSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                sabertoothSkin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Beaver Skin Unlocked") == 1)
        {
            if (beaverSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = beaverSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                beaverSkin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Bear Skin Unlocked") == 1)
        {
            if (bearSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = bearSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                bearSkin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Cowboy Skin Unlocked") == 1)
        {
            if (cowboySkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = cowboySkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                cowboySkin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Ladybug Skin Unlocked") == 1)
        {
            if (ladybugSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = ladybugSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                ladybugSkin.GetComponent<SkinController>().isLocked = false;
            }
        }
        if (ZPlayerPrefs.GetInt("Fallout Skin Unlocked") == 1)
        {
            if (falloutSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = falloutSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                falloutSkin.GetComponent<SkinController>().isLocked = false;
            }
        }

        if (ZPlayerPrefs.GetInt("Pirate Skin Unlocked") == 1)
        {
            if (pirateSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage1.texture = pirateSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                pirateSkin.GetComponent<SkinController>().isLocked = false;
            }
        }
    }

    void Start()
    {
        // Premium and earned skin locks are restored from preferences before the equipped skin is
        // applied below.
        CheckPremiumAchievements();

        // The bar holders' starting positions are captured before swapTeamBars ever moves them.
        tempVectorBlue = blueBarHolder.transform.position;
        tempVectorRed = redBarHolder.transform.position;
        checkKillAchievments();
        getLikeButtons();

        // "EquippedSkinNumber" is a child index under skinsHead and reads as 0 when it was never
        // saved. The body, second body and hook sprites all come from that child's SkinController.
        playerSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = skinsHead.transform.GetChild(PlayerPrefs.GetInt("EquippedSkinNumber")).GetComponent<SkinController>().skinSprite;
        playerSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = skinsHead.transform.GetChild(PlayerPrefs.GetInt("EquippedSkinNumber")).GetComponent<SkinController>().skinSprite1;
        hookSkin.GetComponent<SpriteRenderer>().sprite = skinsHead.transform.GetChild(PlayerPrefs.GetInt("EquippedSkinNumber")).GetComponent<SkinController>().skinSpriteHook;
        skinsHead.transform.GetChild(PlayerPrefs.GetInt("EquippedSkinNumber")).GetComponent<SkinController>().equip();
        // A non-default skin keeps its own color in classic mode; startGame then skips the "Player
        // Color" preference.
        if (!skinsHead.transform.GetChild(PlayerPrefs.GetInt("EquippedSkinNumber")).GetComponent<SkinController>().isDefault)
        {
            isSkinEquipped = true;
        }
        else
        {
            isSkinEquipped = false;
        }

        MIN_VECTOR = new Vector2(-MAX_MAP_X, -MAX_MAP_Y);
        MAX_VECTOR = new Vector2(MAX_MAP_X, MAX_MAP_Y);

        //nickname list
        TextAsset nickNames = Resources.Load<TextAsset>("nickNames");
        // Splitting on both CR and LF with empty entries removed handles Windows and Unix line
        // endings alike.
        string[] lines = nickNames.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int j = 0; j < lines.Length; j++)
        {
            pNames.Add(lines[j]);
        }

        // Each pudge's transform and start position are appended to AIManager's parallel pudges
        // and locations lists, so AI index k refers to pudges[k].
        for (int i = 0; i < INITIAL_PUDGE_COUNT; i++)
        {
            pudges.Add(PoolManager.Instance.Spawn("Pudges", MIN_VECTOR, MAX_VECTOR, Quaternion.identity));
            pudges[i].GetComponent<Pudge>().SetName(pNames[UnityEngine.Random.Range(0, pNames.Count)]);
            AIManager.Instance.pudges.Add(pudges[i].transform);
            AIManager.Instance.locations.Add(pudges[i].transform.position);
        }

        // Exactly two coin pudges are created here, and later loops over coinPudges rely on that.
        for (int i = 0; i < 2; i++)
        {
            coinPudges.Add(PoolManager.Instance.Spawn("CoinPudges", MIN_VECTOR, MAX_VECTOR, Quaternion.identity));
        }

        
        for (int i = 0; i < INITIAL_BOOST_PIECE_COUNT; i++)
        {
            boostPieces.Add(PoolManager.Instance.Spawn("BoostPieces", MIN_VECTOR, MAX_VECTOR, Quaternion.identity));
        }
        // The player is added to the AI lists after all AI pudges, so its index there equals
        // INITIAL_PUDGE_COUNT, which is 40 by default.
        AIManager.Instance.pudges.Add(player.transform);
        AIManager.Instance.locations.Add(player.transform.position);
        
         for (int i = 0; i < INITIAL_PIECE_COUNT; i++)
         {
             naturalPieces.Add(PoolManager.Instance.Spawn("NaturalPieces", MIN_VECTOR, MAX_VECTOR, Quaternion.identity));
         }
         
        tutorial.GetComponent<MeshRenderer>().sortingOrder = 42;
        rateNoPressed = PlayerPrefs.GetInt("RateNoPressed");
        // Incremented once per launch; the rate prompt needs 3 or more and the one-time free-coin
        // screen needs more than 3.
        PlayerPrefs.SetInt("Session Number", PlayerPrefs.GetInt("Session Number") + 1);
        lastKill.GetComponent<Text>().text = "" + 0;
        lastPlayerScore.GetComponent<Text>().text = "" + 0;
        bestKill.GetComponent<Text>().text = "" + PlayerPrefs.GetInt("Best Kill");
        bestPlayerScore.GetComponent<Text>().text = "" + PlayerPrefs.GetInt("Best Score");
        TDBestScore.text = "" + PlayerPrefs.GetInt("TD Best Score");
        TDBestKill.text = "" + PlayerPrefs.GetInt("TD Best Kill");
        TDMatchesWon.text = "" + PlayerPrefs.GetInt("TD Matches Won");
        // "Played" is 0 until a first run has reached the dead or screenshot screen. A new player
        // sees the entry screen in classic mode; a returning player lands on the dead screen in
        // the last saved mode with only the large play button.
        if (PlayerPrefs.GetInt("Played") == 0)
        {
            setGameMode((int)GameConstants.GameModes.CLASSIC);
            entryScreen.SetActive(true);
            gameScreen.SetActive(false);
            deadScreen.SetActive(false);
        }
        else
        {
            setGameMode(PlayerPrefs.GetInt("Game Mode"));
            deadScreen.SetActive(true);
            entryScreen.SetActive(false);
            gameScreen.SetActive(false);
            startBiggerButton.gameObject.SetActive(false);
            bigPlayButton.gameObject.SetActive(true);
            littlePlayButton.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so randomNo is 1, 2 or 3. Skins 2
    /// and 3 also move the skin's child 1 down 0.5 units.
    /// </summary>
    public void getRandomSkin(Pudge pudge)
    {
        int randomNo = UnityEngine.Random.Range(1, 4);
        pudge.randomSkinNo = randomNo;
        if (randomNo == 1)
        {
            pudge.equipSkin(1, false);
        }
        else if (randomNo == 2)
        {

            pudge.equipSkin(2, true);
            pudge.pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, -0.5f, 0);
        }
        else if (randomNo == 3)
        {
            pudge.equipSkin(3, true);
            pudge.pudgeSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, -0.5f, 0);
        }
    }

    public Color getRandomColor()
    {
        return colorList[UnityEngine.Random.Range(0, colorList.Count)];
    }

    /// <summary>
    /// AI pudges take a team from their position among siblings: the first half is blue
    /// (colorList[4]) and the rest red (colorList[0]). Example: with 40 siblings, indices 0 to 19
    /// are blue and 20 to 39 red. A pudge with a PlayerController gets a 50/50 coin flip instead.
    /// </summary>
    public Color getRandomColor(Pudge pudge)
    {
        if (pudge.GetComponent<PlayerController>() == null)
        {
            if (pudge.transform.GetSiblingIndex() < (pudge.transform.parent.childCount / 2))
            {
                return colorList[4];
            }
            else
            {
                return colorList[0];
            }
        }
        else
        {
            if (UnityEngine.Random.Range(0, 10) < 5)
            {
                return colorList[4];
            }
            else
            {
                return colorList[0];
            }
        }
    }

    /// <summary>
    /// Persists the mode, then rebuilds the arena for it: play-area bounds, background scale, HUD
    /// labels and results panels, then a despawn and respawn of every boost piece, natural piece
    /// and AI pudge. Start must have filled the object lists first, because they are indexed
    /// directly.
    /// </summary>
    public void setGameMode(int gameModeToAssign)
    {
        gameMode = gameModeToAssign;
        PlayerPrefs.SetInt("Game Mode", gameMode);
        switch (gameMode)
        {
            // Classic uses the full ±MAX_MAP bounds and a background scale of 1.
            case (int)GameConstants.GameModes.CLASSIC:
                MIN_VECTOR = new Vector2(-MAX_MAP_X, -MAX_MAP_Y);
                MAX_VECTOR = new Vector2(MAX_MAP_X, MAX_MAP_Y);
                background.transform.localScale = new Vector3(1, 1, 1);

                playerScore.transform.parent.gameObject.SetActive(true);
                playerScoreNumber.transform.parent.GetComponent<Text>().text = "Score: ";
                playerKillCount.transform.parent.GetComponent<Text>().text = "Kills: ";
                playerScoreNumber.transform.parent.parent.GetChild(0).localScale = new Vector2(1, 1);
                MatchResultsPanelTD.SetActive(false);
                MatchResultsPanel.SetActive(true);
                // A start-bigger offer earned earlier is shown again when switching back to
                // classic.
                if (startBiggerReady)
                {
                    startBiggerButton.gameObject.SetActive(true);
                    littlePlayButton.gameObject.SetActive(true);
                    bigPlayButton.gameObject.SetActive(false);
                }

                for (int i = 0; i < INITIAL_BOOST_PIECE_COUNT; i++)
                {
                    PoolManager.Instance.Despawn(boostPieces[i]);
                    PoolManager.Instance.Spawn("BoostPieces", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);
                }

                for (int i = 0; i < INITIAL_PIECE_COUNT; i++)
                {
                    PoolManager.Instance.Despawn(naturalPieces[i]);
                    PoolManager.Instance.Spawn("NaturalPieces", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);

                }


                // Restores each pudge's skins, reparents and recenters its hook, respawns it with
                // a random nickname, and re-enables its body and hook colliders.
                for (int i = 0; i < INITIAL_PUDGE_COUNT; i++)
                {
                    pudges[i].GetComponent<Pudge>().pudgeSkin.SetActive(true);
                    pudges[i].GetComponent<Pudge>().hookSkin.SetActive(true);
                    pudges[i].GetComponent<Pudge>().hook.transform.SetParent(pudges[i].transform);
                    pudges[i].GetComponent<Pudge>().hook.transform.position = pudges[i].transform.position;

                    PoolManager.Instance.Despawn(pudges[i]);
                    PoolManager.Instance.Spawn("Pudges", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);

                    pudges[i].GetComponent<Pudge>().SetName(pNames[UnityEngine.Random.Range(0, pNames.Count)]);
                    pudges[i].GetComponent<Collider2D>().enabled = true;
                    Collider2D[] hookCollider = pudges[i].GetComponent<Pudge>().hook.GetComponents<Collider2D>();
                    for (int k = 0; k < hookCollider.Length; k++)
                    {
                        hookCollider[k].enabled = true;
                    }

                    playerSkin.SetActive(true);
                    hookSkin.SetActive(true);

                    // Skin 0 uses the red list color. Skin n uses skinColors[n - 1], because a
                    // child's sibling index equals n. Example: skin 3 takes skinColors[2].
                    if (PlayerPrefs.GetInt("EquippedSkinNumber") == 0)
                    {
                        player.GetComponent<Pudge>().teamColor = colorList[0];
                    }
                    else
                    {
                        player.GetComponent<Pudge>().teamColor = skinColors[skinsHead.transform.GetChild(PlayerPrefs.GetInt("EquippedSkinNumber")).GetSiblingIndex() - 1];
                    }
                }
                break;
            // Team mode shrinks the arena to 70 percent. With MAX_MAP_X of 65 the bounds become
            // ±45.5, and the background is scaled to match.
            case (int)GameConstants.GameModes.TEAM_DEATHMATCH:

                MIN_VECTOR = new Vector2(-MAX_MAP_X * 0.7f, -MAX_MAP_Y * 0.7f);
                MAX_VECTOR = new Vector2(MAX_MAP_X * 0.7f, MAX_MAP_Y * 0.7f);
                background.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                playerScore.transform.parent.gameObject.SetActive(false);
                playerScoreNumber.transform.parent.GetComponent<Text>().text = "Your Score: ";
                playerKillCount.transform.parent.GetComponent<Text>().text = "Your Kills: ";
                playerScoreNumber.transform.parent.parent.GetChild(0).localScale = new Vector2(1, 0.7f);
                MatchResultsPanelTD.SetActive(true);
                MatchResultsPanel.SetActive(false);
                // No start-bigger offer in team mode; only the large play button is shown.
                startBiggerButton.gameObject.SetActive(false);
                littlePlayButton.gameObject.SetActive(false);
                bigPlayButton.gameObject.SetActive(true);

                for (int i = 0; i < INITIAL_BOOST_PIECE_COUNT; i++)
                {
                    PoolManager.Instance.Despawn(boostPieces[i]);
                    PoolManager.Instance.Spawn("BoostPieces", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);
                }
                for (int i = 0; i < INITIAL_PIECE_COUNT; i++)
                {
                    PoolManager.Instance.Despawn(naturalPieces[i]);
                    PoolManager.Instance.Spawn("NaturalPieces", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);

                }
                // On roughly 80 percent of calls randomNumber becomes 10, which starts every pudge
                // bigger below. The other branch leaves a value under 8, so all pudges start
                // normal size.
                int randomNumber;
                if (UnityEngine.Random.Range(0f, 1f) < 0.2f)
                {
                    randomNumber = UnityEngine.Random.Range(0, 1);
                    pudges[i].GetComponent<Pudge>().score = 0;
                }
                else
                {
                    randomNumber = 10;
                }


                // Skins are hidden so that team color is what tells pudges apart. Each pudge is
                // revived: hook line, magnet and hooking are re-enabled and isDead is cleared.
                for (int i = 0; i < INITIAL_PUDGE_COUNT; i++)
                {
                    pudges[i].GetComponent<Pudge>().pudgeSkin.SetActive(false);
                    pudges[i].GetComponent<Pudge>().hookSkin.SetActive(false);
                    pudges[i].GetComponent<Pudge>().hook.transform.SetParent(pudges[i].transform);
                    pudges[i].GetComponent<Pudge>().hook.transform.position = pudges[i].transform.position;

                    PoolManager.Instance.Despawn(pudges[i]);
                    PoolManager.Instance.Spawn("Pudges", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);

                    pudges[i].GetComponent<Pudge>().SetName(pNames[UnityEngine.Random.Range(0, pNames.Count)]);
                    pudges[i].GetComponent<Collider2D>().enabled = true;
                    if (randomNumber > 7)
                        pudges[i].GetComponent<Pudge>().startPudgeBigger();
                    Collider2D[] hookCollider = pudges[i].GetComponent<Pudge>().hook.GetComponents<Collider2D>();
                    for (int k = 0; k < hookCollider.Length; k++)
                    {
                        hookCollider[k].enabled = true;
                    }
                    pudges[i].GetComponent<Pudge>().GetComponentInChildren<LineRenderer>().enabled = true;
                    pudges[i].GetComponent<Pudge>().magnet.enabled = true;
                    pudges[i].GetComponent<Pudge>().GetComponent<PudgeController>().canHook = true;
                    pudges[i].GetComponent<Pudge>().isDead = false;
                }

                // The player's skins are hidden too, and its team is rolled with the 50/50 player
                // rule of getRandomColor.
                player.GetComponent<PlayerController>().canHook = true;
                playerSkin.SetActive(false);
                hookSkin.SetActive(false);
                player.GetComponent<Pudge>().teamColor = getRandomColor(player.GetComponent<Pudge>());

                // Team score totals are built by adding each pudge's score by team color. This is
                // why callers zero BlueTeamScore and RedTeamScore before calling setGameMode
                // again.
                for (int i = 0; i < INITIAL_PUDGE_COUNT; i++)
                {
                    if (pudges[i].GetComponent<Pudge>().teamColor == colorList[4])
                    {
                        BlueTeamScore += pudges[i].GetComponent<Pudge>().score;
                    }
                    else if (pudges[i].GetComponent<Pudge>().teamColor == colorList[0])
                    {
                        RedTeamScore += pudges[i].GetComponent<Pudge>().score;
                    }
                }
                // Coin pudges are respawned only when entering team mode.
                for (int i = 0; i < 2; i++)
                {
                    PoolManager.Instance.Despawn(coinPudges[i]);
                    PoolManager.Instance.Spawn("CoinPudges", MIN_VECTOR, MAX_VECTOR, Quaternion.identity);
                }

                break;
        }

    }

    //divides player into pieces
    public GameObject divideIntoPieces(GameObject pudge, GameObject hook)
    {
        // Bursts a hooked pudge into pooled pieces in its team color, spread around the
        // hook-to-pudge direction, and returns one big piece worth the pudge's hook size.
        Vector3 hookPos = hook.transform.position;
        const float separationAngle = 1f; //1 degree
        // The piece count is the pudge's hook width times 1.5, truncated. Example: a hookSize.x of
        // 10 gives 15 pieces.
        int numberOfString = (int)(pudge.GetComponentInChildren<Hook>().hookSize.x * 1.5f / separationAngle);
        GameObject[] pieces = new GameObject[numberOfString];
        // 100 / (numberOfString + 1) is integer division before conversion to float. Example: 15
        // pieces give 100 / 16 = 6 degrees, not 6.25.
        float degree = ((100) / (numberOfString + 1));
        for (int s = 0; s < numberOfString; s++)
        {
            pieces[s] = PoolManager.Instance.Spawn("Pieces", new Vector2(pudge.transform.position.x, pudge.transform.position.y), Quaternion.identity);
            float degree1 = degree * s;
            pieces[s].GetComponent<Piece>().fromExplosion = true;
            pieces[s].transform.GetChild(0).GetComponent<SpriteRenderer>().color = pudge.GetComponent<Pudge>().teamColor;
            Vector3 dir = pieces[s].transform.position - hookPos;
            // Piece s is turned by degree * s with a sign that alternates with s. With a 6-degree
            // step the angles are 0, -6, +12, -18, and so on, fanning pieces to both sides.
            dir = Quaternion.Euler(0, 0, degree1 * Mathf.Pow(-1, s)) * dir;
            // Each piece starts at the pudge, so the push is the pudge-minus-hook vector times 120
            // times 4 or 5; the int Random.Range never returns 6. A pudge farther from the hook
            // gets a stronger push.
            pieces[s].GetComponent<Rigidbody2D>().AddForce(dir * 120f * UnityEngine.Random.Range(4, 6));

        }
        Vector3 pudgeHookDir = pudge.transform.position - hookPos;
        // The big piece appears half a unit past the hook, on the side away from the pudge.
        GameObject bigPiece = PoolManager.Instance.Spawn("BigPieces", new Vector3(hook.transform.position.x, hook.transform.position.y) - pudgeHookDir.normalized / 2f, Quaternion.identity);
        bigPiece.GetComponentInChildren<SpriteRenderer>().color = pudge.GetComponent<Pudge>().teamColor;
        // Score grows with hook width. Example: a hookSize.x of 10 gives a piece worth 120.
        bigPiece.GetComponent<BigPiece>().pieceScore = pudge.GetComponent<Pudge>().hook.hookSize.x * 12;
        return bigPiece;

    }

    /// <summary>
    /// Like divideIntoPieces, but the count comes from the passed hook. Each direction is the piece
    /// position minus a point on a unit circle at the piece's angle. The force is much weaker (×2
    /// instead of ×120), and no big piece is made.
    /// </summary>
    public void pudgesDivided(GameObject pudge, GameObject hook)
    {
        const float separationAngle = 1f; //1 degree
        int numberOfString = (int)(hook.GetComponent<Hook>().hookSize.x * 1.5f / separationAngle);
        GameObject[] pieces = new GameObject[numberOfString];
        const float pieceSize = 1f;
        float degree = ((100) / (numberOfString + 1));
        for (int s = 0; s < numberOfString; s++)
        {
            pieces[s] = PoolManager.Instance.Spawn("Pieces", new Vector2(pudge.transform.position.x, pudge.transform.position.y), Quaternion.identity);
            float degree1 = degree * s;
            pieces[s].GetComponent<Piece>().fromExplosion = true;
            pieces[s].transform.GetChild(0).GetComponent<SpriteRenderer>().color = pudge.GetComponent<Pudge>().teamColor;
            float sinVal = UnityEngine.Mathf.Sin(Mathf.Deg2Rad * degree1) * pieceSize;
            float cosVal = UnityEngine.Mathf.Cos(Mathf.Deg2Rad * degree1) * pieceSize;
            Vector3 dir = pieces[s].transform.position - new Vector3(sinVal, cosVal, 0);
            dir = Quaternion.Euler(0, 0, degree1 * Mathf.Pow(-1, s)) * dir;
            pieces[s].GetComponent<Rigidbody2D>().AddForce(dir * 2f * UnityEngine.Random.Range(4, 6));
        }
    }



    #region Ads Functions

    /// <summary>
    /// Mode 0 asks for a start-bigger ad, 1 for double coins, 2 for free coins. The purpose is
    /// stored before the ad is shown, so AdManager_OnRewardedAdResult can read it back; any other
    /// value does nothing.
    /// </summary>
    public void ShowIncentivizedAd(int adMode)
    {
        if (adMode == 0)
        {
            GameAnalytics.NewDesignEvent("UI_StartBigger_Pressed");
            Utils.instance.CurrentRewardedMode = AdManager.IncentivizedAdType.BiggerBase;
            AdManager.Instance.ShowRewardedAd();
        }
        else if (adMode == 1)
        {
            GameAnalytics.NewDesignEvent("UI_DoubleCoin_Pressed");
            Utils.instance.CurrentRewardedMode = AdManager.IncentivizedAdType.DoubleCoin;
            AdManager.Instance.ShowRewardedAd();
            
        }
        else if (adMode == 2)
        {
            GameAnalytics.NewDesignEvent("UI_FreeCoin_Pressed");
            Utils.instance.CurrentRewardedMode = AdManager.IncentivizedAdType.FreeCoins;
            AdManager.Instance.ShowRewardedAd();
        }
    }

    #endregion

    /// <summary>
    /// Marks the ad as watched and used before starting. Once both flags are set,
    /// getDeadSceneRoutine offers no start-bigger button after this run until resetAdv clears them.
    /// </summary>
    public void startWithHalfPoints()
    {
        GameAnalytics.NewDesignEvent("AD_incentivized");
        GameAnalytics.NewDesignEvent("UI_Button_startBigger");

        isAdvWatched = true;
        advUsed = true;
        startGame(player);
    }

    public void resetAdv()
    {
        isAdvWatched = false;
        advUsed = false;
    }

    #region StartGame Functions and TD Events
    /// <summary>
    /// Both mode branches share the same sequence: reset score, pick color, then either show the
    /// tutorial for a player who has not seen it or set up the HUD, name and spawn. Team mode also
    /// requires "Team Mode Unlocked" to be 1; otherwise no run starts.
    /// </summary>
    public void startGame(GameObject player)
    {
        if (gameMode == (int)GameConstants.GameModes.CLASSIC)
        {

            player.GetComponent<Pudge>().score = 0;
            unlockScreenOpened = false;
            if (gameMode == (int)GameConstants.GameModes.CLASSIC)
            {
                // A player without an equipped skin uses the color index saved under "Player
                // Color".
                if (!isSkinEquipped)
                {
                    player.GetComponent<Pudge>().teamColor = colorList[PlayerPrefs.GetInt("Player Color")];
                }
            }
            else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
            {
                player.GetComponent<Pudge>().teamColor = getRandomColor(player.GetComponent<Pudge>());
            }
            // For a player who has not seen the tutorial, the tutorial plays instead of a run.
            // CloseTutorial, in GAME mode, calls startGame again once "Tutorial Seen" is 1.
            if (PlayerPrefs.GetInt("Tutorial Seen") == 0)
            {
                entryScreen.SetActive(false);
                tutorialScreen.SetActive(true);
                tutorialMode = (int)GameConstants.TutorialMode.GAME;
                tutorialObjects.SetActive(true);
                endTime = tutorialAnimation.state.GetCurrent(0).EndTime;
                tutorialAnimation.state.GetCurrent(0).time = 0;
                animationRoutine = StartCoroutine(AnimationRoutine());
            }
            else
            {
                // Clearing deadSceneFlag re-arms death detection in Update for this run.
                deadSceneFlag = false;
                scoreBoard.SetActive(true);
                killCount = 0;
                gameScreen.SetActive(true);

                entryScreen.SetActive(false);
                // Zeroes the joystick axes and releases boost so input held when the last run
                // ended does not carry over, then places the joystick's child 1 at a fixed
                // anchored position.
                joyStick.VerticalAxis.Value = 0;
                joyStick.HorizintalAxis.Value = 0;
                boostButtone._virtualButton.IsPressed = false;
                joyStick.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-25.00005f, -28.49999f, 0);
                startedFirst = false;
                string nick = string.Empty;
                // The name comes from whichever input field is on screen; an empty field falls
                // back to a fixed default name, which is also saved as "Player Name".
                if (deadScreen.activeInHierarchy)
                {
                    nick = deadInputField.GetComponentInChildren<InputField>().text;
                    if (nick == string.Empty)
                    {
                        nick = "Blobie.io";
                    }
                    player.GetComponent<Pudge>().SetName(nick);
                    PlayerPrefs.SetString("Player Name", nick);
                }
                else
                {
                    nick = inputField.GetComponentInChildren<InputField>().text;
                    if (nick == string.Empty)
                    {
                        nick = "Blobie.io";
                    }
                    player.GetComponent<Pudge>().SetName(nick);
                    PlayerPrefs.SetString("Player Name", nick);
                }

                Vector2 newVector1 = Vector2.zero;
                bool validPositionFlag = false;
                // Classic spawn search: random points kept 10 units inside the bounds are retried
                // until none is within 15 units of any pudge. Example: with ±65 bounds, x and y
                // fall in [-55, 55].
                if (gameMode == (int)GameConstants.GameModes.CLASSIC)
                {
                    while (!validPositionFlag)
                    {
                        validPositionFlag = true;
                        newVector1 = new Vector2(UnityEngine.Random.Range(MIN_VECTOR.x + 10, MAX_VECTOR.x - 10), UnityEngine.Random.Range(MIN_VECTOR.y + 10, MAX_VECTOR.y - 10));
                        for (int i = 0; i < pudges.Count; i++)
                        {
                            if (Vector2.Distance(pudges[i].transform.position, newVector1) < 15)
                            {
                                validPositionFlag = false;
                            }
                        }
                    }
                }
                if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
                {
                    validPositionFlag = true;
                    newVector1 = new Vector2(UnityEngine.Random.Range(MIN_VECTOR.x + 10, MAX_VECTOR.x - 10), UnityEngine.Random.Range(MIN_VECTOR.y + 10, MAX_VECTOR.y - 10));
                    StartCoroutine(StartTeamDeathmatch(newVector1));
                }
                else
                {
                    player.transform.position = newVector1;
                    player.SetActive(true);
                }
                GameAnalytics.NewDesignEvent("UI_Button_play");
            }
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH && PlayerPrefs.GetInt("Team Mode Unlocked") == 1)
        {
            player.GetComponent<Pudge>().score = 0;
            unlockScreenOpened = false;

            if (gameMode == (int)GameConstants.GameModes.CLASSIC)
            {
                if (!isSkinEquipped)
                {
                    player.GetComponent<Pudge>().teamColor = colorList[PlayerPrefs.GetInt("Player Color")];
                }
            }
            else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
            {
                player.GetComponent<Pudge>().teamColor = getRandomColor(player.GetComponent<Pudge>());
            }
            if (PlayerPrefs.GetInt("Tutorial Seen") == 0)
            {
                entryScreen.SetActive(false);
                tutorialScreen.SetActive(true);
                tutorialMode = (int)GameConstants.TutorialMode.GAME;
                tutorialObjects.SetActive(true);
                endTime = tutorialAnimation.state.GetCurrent(0).EndTime;
                tutorialAnimation.state.GetCurrent(0).time = 0;
                animationRoutine = StartCoroutine(AnimationRoutine());
            }
            else
            {
                deadSceneFlag = false;
                scoreBoard.SetActive(true);
                killCount = 0;
                gameScreen.SetActive(true);

                entryScreen.SetActive(false);
                joyStick.VerticalAxis.Value = 0;
                joyStick.HorizintalAxis.Value = 0;
                boostButtone._virtualButton.IsPressed = false;
                joyStick.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-25.00005f, -28.49999f, 0);
                startedFirst = false;
                string nick = string.Empty;
                if (deadScreen.activeInHierarchy)
                {
                    nick = deadInputField.GetComponentInChildren<InputField>().text;
                    if (nick == string.Empty)
                    {
                        nick = "Blobie.io";
                    }
                    player.GetComponent<Pudge>().SetName(nick);
                    PlayerPrefs.SetString("Player Name", nick);
                }
                else
                {
                    nick = inputField.GetComponentInChildren<InputField>().text;
                    if (nick == string.Empty)
                    {
                        nick = "Blobie.io";
                    }
                    player.GetComponent<Pudge>().SetName(nick);
                    PlayerPrefs.SetString("Player Name", nick);
                }

                Vector2 newVector1 = Vector2.zero;
                newVector1 = new Vector2(UnityEngine.Random.Range(MIN_VECTOR.x + 10, MAX_VECTOR.x - 10), UnityEngine.Random.Range(MIN_VECTOR.y + 10, MAX_VECTOR.y - 10));
                if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
                {
                    StartCoroutine(StartTeamDeathmatch(newVector1));
                }
                else
                {
                    player.transform.position = newVector1;
                    player.SetActive(true);
                }
                GameAnalytics.NewDesignEvent("UI_Button_play");
            }
        }
        // Raised on every call, including calls that showed the tutorial or found team mode
        // locked.
        if (OnGameStart != null)
        {
            OnGameStart();
        }
    }

    /// <summary>
    /// The leader's bar is drawn at full length and the other bar is scaled by their score ratio.
    /// Example: red 600 and blue 300 with redOnTop give the blue bar an x scale of 0.5. The
    /// leader's holder goes to the red holder's original slot. A zero leader score skips the update
    /// and avoids dividing by zero.
    /// </summary>
    public void swapTeamBars(bool redOnTop)
    {
        if (redOnTop)
        {
            if (RedTeamScore != 0)
            {
                redBar.transform.localScale = Vector3.one;
                blueBar.transform.localScale = new Vector3((float)BlueTeamScore / RedTeamScore, 1, 1);
                redBarHolder.transform.position = tempVectorRed;
                blueBarHolder.transform.position = tempVectorBlue;
            }
        }
        else
        {
            if (BlueTeamScore != 0)
            {
                blueBar.transform.localScale = Vector3.one;
                redBar.transform.localScale = new Vector3((float)RedTeamScore / BlueTeamScore, 1, 1);

                redBarHolder.transform.position = tempVectorBlue;
                blueBarHolder.transform.position = tempVectorRed;
            }
        }
    }

    /// <summary>
    /// Deducts 5000 stored coins, marks team mode unlocked, then starts the run with the same steps
    /// as startGame.
    /// </summary>
    public void UnlockTeamMode()
    {
        GameAnalytics.NewDesignEvent("GD_Team_Mode_Unlocked");
        PlayerPrefs.SetInt("Team Mode Unlocked", 1);
        ZPlayerPrefs.SetInt("Total Coins", ZPlayerPrefs.GetInt("Total Coins") - 5000);

        totalCoins = ZPlayerPrefs.GetInt("Total Coins");
        UICoins.text = string.Empty + ZPlayerPrefs.GetInt("Total Coins");
        player.GetComponent<Pudge>().score = 0;
        unlockScreenOpened = false;

        if (gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            if (!isSkinEquipped)
            {
                player.GetComponent<Pudge>().teamColor = colorList[PlayerPrefs.GetInt("Player Color")];
            }
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            player.GetComponent<Pudge>().teamColor = getRandomColor(player.GetComponent<Pudge>());
        }
        if (PlayerPrefs.GetInt("Tutorial Seen") == 0)
        {
            entryScreen.SetActive(false);
            tutorialScreen.SetActive(true);
            tutorialMode = (int)GameConstants.TutorialMode.GAME;
            tutorialObjects.SetActive(true);
            endTime = tutorialAnimation.state.GetCurrent(0).EndTime;
            tutorialAnimation.state.GetCurrent(0).time = 0;
            animationRoutine = StartCoroutine(AnimationRoutine());
        }
        else
        {
            deadSceneFlag = false;
            scoreBoard.SetActive(true);
            killCount = 0;
            gameScreen.SetActive(true);

            entryScreen.SetActive(false);
            joyStick.VerticalAxis.Value = 0;
            joyStick.HorizintalAxis.Value = 0;
            boostButtone._virtualButton.IsPressed = false;
            joyStick.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-25.00005f, -28.49999f, 0);
            startedFirst = false;
            string nick = string.Empty;
            if (deadScreen.activeInHierarchy)
            {
                nick = deadInputField.GetComponentInChildren<InputField>().text;
                if (nick == string.Empty)
                {
                    nick = "Blobie.io";
                }
                player.GetComponent<Pudge>().SetName(nick);
                PlayerPrefs.SetString("Player Name", nick);
            }
            else
            {
                nick = inputField.GetComponentInChildren<InputField>().text;
                player.GetComponent<Pudge>().SetName(nick);
                PlayerPrefs.SetString("Player Name", nick);
            }

            Vector2 newVector1 = Vector2.zero;
            newVector1 = new Vector2(UnityEngine.Random.Range(MIN_VECTOR.x + 10, MAX_VECTOR.x - 10), UnityEngine.Random.Range(MIN_VECTOR.y + 10, MAX_VECTOR.y - 10));
            if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
            {
                StartCoroutine(StartTeamDeathmatch(newVector1));
            }
            else
            {
                player.transform.position = newVector1;
                player.SetActive(true);
                GameAnalytics.NewDesignEvent("UI_Button_play");
            }
        }
    }

    /// <summary>
    /// Respawn after a team-mode death runs through ContinueTeamDeathmatch's countdown. In any
    /// other mode the player reappears at once at a random point 10 units inside the bounds.
    /// </summary>
    public void startGame(GameObject player, bool deadFromTD)
    {
        Vector2 newVector1 = Vector2.zero;
        newVector1 = new Vector2(UnityEngine.Random.Range(MIN_VECTOR.x + 10, MAX_VECTOR.x - 10), UnityEngine.Random.Range(MIN_VECTOR.y + 10, MAX_VECTOR.y - 10));
        if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            StartCoroutine(ContinueTeamDeathmatch(newVector1));
        }
        else
        {
            player.transform.position = newVector1;
            player.SetActive(true);
        }
    }

    /// <summary>
    /// Five ticks about 1.1 s apart, each fading the match timer text out over one second.
    /// </summary>
    IEnumerator timeCountdown()
    {
        int timer = 5;
        while (timer > 0)
        {
            StartCoroutine(showCountdowns(1, TDMatchTimerTEXT, TDMatchTimerTEXT.transform, true));
            yield return new WaitForSeconds(1.1f);
            timer--;
        }
    }

    /// <summary>
    /// Runs its whole body in one frame. It shows the team board, places the player on a freshly
    /// rolled team and sets the match length, then starts the clock Update counts down.
    /// </summary>
    IEnumerator StartTeamDeathmatch(Vector2 newVector1)
    {
        GameAnalytics.NewDesignEvent("UI_StartGame_TeamMode");
        TDTeamsBoard.SetActive(true);
        startflag = true;
        // Kills are estimated as one per 100 points of starting team score. Example: a blue team
        // score of 2300 starts at 23 kills.
        BlueTeamKills = BlueTeamScore / 100;
        RedTeamKills = RedTeamScore / 100;
        TDCountdown.gameObject.SetActive(true);
        startedFirst = true;
        player.GetComponent<Pudge>().teamColor = getRandomColor(player.GetComponent<Pudge>());
        player.transform.position = newVector1;
        player.SetActive(true);
        startedFirst = false;
        TDMatchTimerTEXT.gameObject.SetActive(true);
        TDCountdown.gameObject.SetActive(false);
        // Longer matches for lower combined starting scores. Example: a combined 4500 rolls 160 to
        // 180 seconds, 5400 rolls 150 to 170, 6000 rolls 135 to 150, and anything under 4000 rolls
        // 175 to 180.
        if ((BlueTeamScore + RedTeamScore >= 4000) && (BlueTeamScore + RedTeamScore < 5200))
        {
            tdMatchTimer = UnityEngine.Random.Range(160f, 180f);
        }
        else if ((BlueTeamScore + RedTeamScore >= 5200) && (BlueTeamScore + RedTeamScore < 5600))
        {
            tdMatchTimer = UnityEngine.Random.Range(150f, 170f);
        }
        else if (BlueTeamScore + RedTeamScore >= 5600)
        {
            tdMatchTimer = UnityEngine.Random.Range(135f, 150f);
        }
        else
        {
            tdMatchTimer = UnityEngine.Random.Range(175f, 180f);
        }

        firstTeamTime = tdMatchTimer;
        tdStarted = true;
        yield return new WaitForSeconds(0);

    }

    /// <summary>
    /// Fades the given text out over time seconds while moving it up 5 units per second. The text
    /// starts dark gray, or white when bigScore is true, and white is restored at the end of a
    /// bigScore fade.
    /// </summary>
    public IEnumerator showCountdowns(float time, Text fadingText, Transform textTransform, bool bigScore)
    {
        if (!bigScore)
            fadingText.color = new Color(0.19607843f, 0.19607843f, 0.19607843f, 1.0f);
        else
            fadingText.color = new Color(1f, 1f, 1f, 1.0f);
        Color tempColor = fadingText.color;
        textTransform.gameObject.SetActive(true);
        while (time > 0 && tempColor.a > 0)
        {
            time -= Time.deltaTime;
            tempColor.a -= Time.deltaTime / time;
            fadingText.color = tempColor;
            textTransform.transform.localPosition += Vector3.up * Time.deltaTime * 5;
            yield return new WaitForSeconds(Time.deltaTime);
        }
        if (bigScore)
            fadingText.color = new Color(1f, 1f, 1f, 1.0f);
        textTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// startedFirst stays true during the countdown, which keeps Update from running the death
    /// routine again, and the pause button is hidden.
    /// </summary>
    IEnumerator ContinueTeamDeathmatch(Vector2 newVector1)
    {
        startedFirst = true;
        pauseButton.SetActive(false);
        // With 4 seconds or less left, the player is not respawned and stays inactive until
        // EndTeamDeathmatch. Otherwise a 3-step countdown of about 3.3 seconds runs before the
        // player reappears and may hook again.
        if (tdMatchTimer > 4)
        {
            int timer = 3;
            while (timer > 0)
            {
                TDCountdown.text = "Respawning in: " + timer;
                StartCoroutine(showCountdowns(1, TDCountdown, TDCountdown.transform, false));
                yield return new WaitForSeconds(1.1f);
                timer--;
            }
            player.transform.position = newVector1;
            player.SetActive(true);
            player.GetComponent<PudgeController>().canHook = true;
            startedFirst = false;
        }
        pauseButton.SetActive(true);
        TDMatchTimerTEXT.gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaving mid-match sets quitted, so CalculateCoins fills the quit screen. The time played is
    /// logged as firstTeamTime minus the time left.
    /// </summary>
    public void QuitTeamDeathmatch()
    {
        GameAnalytics.NewDesignEvent("UI_Quit_TeamDeathMatch");
        GameAnalytics.NewDesignEvent("GD_TeamMode_PlayTime", firstTeamTime - tdMatchTimer);
        GameAnalytics.NewDesignEvent("GD_TeamMode_Quit_PlayTime", firstTeamTime - tdMatchTimer);
        TDTeamsBoard.SetActive(false);

        sum = 0;
        quitted = true;
        tdStarted = false;
        startedFirst = false;
        // Every pudge and coin pudge is deactivated and its hook reset to Ready.
        // getDeadSceneRoutine, which Update starts once the player is inactive, turns them back
        // on.
        player.SetActive(false);
        scoreBoard.SetActive(false);
        for (int i = 0; i < pudges.Count; i++)
        {
            pudges[i].GetComponent<Pudge>().hook.State = Hook.HookState.Ready;
            pudges[i].SetActive(false);
        }
        player.GetComponent<Pudge>().hook.State = Hook.HookState.Ready;
        player.GetComponent<Pudge>().initialPudges = true;
        for (int i = 0; i < coinPudges.Count; i++)
        {
            coinPudges[i].SetActive(false);
        }

        gameScreen.SetActive(false);
        TDCountdown.gameObject.SetActive(false);
        TDMatchTimerTEXT.gameObject.SetActive(false);
        TDBestScore.text = "" + PlayerPrefs.GetInt("TD Best Score");
        TDBestKill.text = "" + PlayerPrefs.GetInt("TD Best Kill");
        TDMatchesWon.text = "" + PlayerPrefs.GetInt("TD Matches Won");
        // Team totals must be zero before setGameMode, because its team-mode branch adds the
        // respawned pudges' scores onto them.
        BlueTeamScore = 0;
        RedTeamScore = 0;
        RedTeamKills = 0;
        BlueTeamKills = 0;
        setGameMode((int)GameConstants.GameModes.TEAM_DEATHMATCH);
    }

    /// <summary>
    /// Called by Update when the clock runs out. Bests are saved right away; the one-second wait
    /// lets the death routine, started by Update once the player is inactive, run before the arena
    /// is rebuilt.
    /// </summary>
    IEnumerator EndTeamDeathmatch()
    {
        TDTeamsBoard.SetActive(false);
        quitted = false;
        startedFirst = false;
        player.SetActive(false);
        if (player.GetComponent<Pudge>().score > PlayerPrefs.GetInt("TD Best Score"))
        {
            PlayerPrefs.SetInt("TD Best Score", player.GetComponent<Pudge>().score);
            GameAnalytics.NewDesignEvent("GD_TeamMode_Best_Score", player.GetComponent<Pudge>().score);
        }
        if (killCount > PlayerPrefs.GetInt("TD Best Kill"))
        {
            PlayerPrefs.SetInt("TD Best Kill", killCount);
            GameAnalytics.NewDesignEvent("GD_TeamMode_Best_Kill", killCount);
        }
        scoreBoard.SetActive(false);

        for (int i = 0; i < pudges.Count; i++)
        {
            pudges[i].GetComponent<Pudge>().hook.State = Hook.HookState.Ready;
            pudges[i].SetActive(false);
        }
        player.GetComponent<Pudge>().hook.State = Hook.HookState.Ready;
        player.GetComponent<Pudge>().initialPudges = true;
        for (int i = 0; i < coinPudges.Count; i++)
        {
            coinPudges[i].SetActive(false);
        }


        gameScreen.SetActive(false);


        yield return new WaitForSeconds(1);
        TDCountdown.gameObject.SetActive(false);
        TDMatchTimerTEXT.gameObject.SetActive(false);
        TDBestScore.text = "" + PlayerPrefs.GetInt("TD Best Score");
        TDBestKill.text = "" + PlayerPrefs.GetInt("TD Best Kill");
        TDMatchesWon.text = "" + PlayerPrefs.GetInt("TD Matches Won");
        GameAnalytics.NewDesignEvent("GD_TeamMode_Score", player.GetComponent<Pudge>().score);
        GameAnalytics.NewDesignEvent("GD_TeamMode_Kill", killCount);
        GameAnalytics.NewDesignEvent("GD_TeamMode_MatchesWon", PlayerPrefs.GetInt("TD Matches Won"));
        GameAnalytics.NewDesignEvent("GD_TeamMode_PlayTime", firstTeamTime);
        BlueTeamScore = 0;
        RedTeamScore = 0;
        RedTeamKills = 0;
        BlueTeamKills = 0;
        setGameMode((int)GameConstants.GameModes.TEAM_DEATHMATCH);
    }


    #endregion
    /// <summary>
    /// Classic pays score plus 20 per kill plus 10 per bonus unit. Example: 300 points, 4 kills and
    /// 2 bonus give 300 + 80 + 20 = 400. Contributions and bonus are zeroed at the end, so only the
    /// first call after a run carries the full award.
    /// </summary>
    public void CalculateCoins(int gm)
    {
        if (gm == (int)GameConstants.GameModes.CLASSIC)
        {
            ClassicMatchResultsBonusNumber.text = "" + bonusCoin;
            ClassicMatchResultsScoreCoin.text = "" + player.GetComponent<Pudge>().score;
            ClassicMatchResultsKillCoin.text = "" + killCount * 20;
            ClassicMatchResultsBonusCoin.text = "" + bonusCoin * 10;
            int totalCoin = player.GetComponent<Pudge>().score + killCount * 20 + bonusCoin * 10;
            ClassicMatchResultsTotalCoin.text = "" + totalCoin;
            sum = player.GetComponent<Pudge>().score + killCount * 20 + bonusCoin * 10;

        }
        else if (gm == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            // A finished team match adds 500 coins when the player's team scored strictly more. A
            // tie takes the loss branch for both teams.
            if (!quitted)
            {
                if (player.GetComponent<Pudge>().teamColor == colorList[4])
                {
                    // This local sum shadows the field and is copied into it at the end of the
                    // branch.
                    int sum = 0;
                    if (BlueTeamScore > RedTeamScore)
                    {
                        // TDCrown's child 0 marks a blue win and child 1 a red win; in the loss
                        // branches the other team's crown is shown.
                        TDCrown.transform.GetChild(0).gameObject.SetActive(true);
                        TDCrown.transform.GetChild(1).gameObject.SetActive(false);
                        TDTeamReward.text = "" + 500;
                        sum += 500;
                        GameAnalytics.NewDesignEvent("GD_TeamMode_Match_Won");
                        PlayerPrefs.SetInt("TD Matches Won", PlayerPrefs.GetInt("TD Matches Won") + 1);
                        SocialPlatformsManager.instance.SendTeamWin(PlayerPrefs.GetInt("TD Matches Won"));
                    }
                    else
                    {
                        GameAnalytics.NewDesignEvent("GD_TeamMode_Match_Lost");
                        TDCrown.transform.GetChild(0).gameObject.SetActive(false);
                        TDCrown.transform.GetChild(1).gameObject.SetActive(true);
                        TDTeamReward.text = "" + 0;
                    }
                    TDYourScore.text = "" + playerContributionScore;
                    TDYourKills.text = "" + playerContributionKill * 20;
                    TDBonusCoins.text = "" + bonusCoin * 10;
                    sum += playerContributionScore + playerContributionKill * 20 + bonusCoin * 10;
                    TDTotalCoins.text = "" + sum;
                    this.sum = sum;
                }
                else if (player.GetComponent<Pudge>().teamColor == colorList[0])
                {
                    int sum = 0;
                    if (BlueTeamScore < RedTeamScore)
                    {
                        GameAnalytics.NewDesignEvent("GD_TeamMode_Match_Won");
                        PlayerPrefs.SetInt("TD Matches Won", PlayerPrefs.GetInt("TD Matches Won") + 1);
                        SocialPlatformsManager.instance.SendTeamWin(PlayerPrefs.GetInt("TD Matches Won"));
                        sum += 500;
                        TDTeamReward.text = "" + 500;
                        TDCrown.transform.GetChild(0).gameObject.SetActive(false);
                        TDCrown.transform.GetChild(1).gameObject.SetActive(true);
                    }
                    else
                    {
                        GameAnalytics.NewDesignEvent("GD_TeamMode_Match_Lost");
                        TDCrown.transform.GetChild(0).gameObject.SetActive(true);
                        TDCrown.transform.GetChild(1).gameObject.SetActive(false);
                        TDTeamReward.text = "" + 0;
                    }
                    TDYourScore.text = "" + playerContributionScore;
                    TDBonusCoins.text = "" + bonusCoin * 10;
                    TDYourKills.text = "" + playerContributionKill * 20;
                    sum += playerContributionScore + playerContributionKill * 20 + bonusCoin * 10;
                    TDTotalCoins.text = "" + sum;
                    this.sum = sum;
                }
            }
            else
            {
                // A quit match pays no team reward; the quit screen shows the raw kill count and
                // the kill coins separately.
                int sum = 0;
                TDQuitScreenScore.text = "" + playerContributionScore;
                TDQuitScreenKill.text = "" + playerContributionKill;
                TDBonusCoins.text = "" + bonusCoin * 10;
                TDQuitScreenYourScore.text = "" + playerContributionScore;
                TDQuitScreenYourKill.text = "" + playerContributionKill * 20;
                sum += playerContributionScore + playerContributionKill * 20 + bonusCoin * 10;
                TDQuitScreenTotalCoins.text = "" + sum;
                this.sum = sum;
            }
        }

        bonusCoin = 0;
        playerContributionKill = 0;
        playerContributionScore = 0;
    }

    /// <summary>
    /// Adds sum to the stored total through coinTween. An interstitial may follow only when no rate
    /// panel or unlock screen is open: in classic the run must have lasted over 15 seconds, and in
    /// team mode the remaining time must be under 270 seconds.
    /// </summary>
    public void AcquireCoins()
    {
        totalCoins = ZPlayerPrefs.GetInt("Total Coins") + sum;
        StartCoroutine(coinTween(UICoins, sum, 5));
        if (gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            if (dieTime > 15 && !ratePanelShowed && !unlockScreenOpened && AdManager.Instance.CanShowInterstitialAd(dieTime))
            {
                AdManager.Instance.ShowInterstitialAd();
                GameAnalytics.NewDesignEvent("AD_interstitial");
            }
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            if (tdMatchTimer < 270 && !ratePanelShowed && !unlockScreenOpened && AdManager.Instance.CanShowInterstitialAd(AdManager.Instance.InterstitialMinPlayTime))
            {
                AdManager.Instance.ShowInterstitialAd();
                GameAnalytics.NewDesignEvent("AD_interstitial");
            }
        }


    }

    /// <summary>
    /// Counts the label up from the stored total in increaseRate steps, 0.1 s apart, then writes
    /// totalCoins to storage. Example: addition 250 and rate 5 show stored+50, +100, +150, +200,
    /// +250. The multiplication happens before the integer division, so the last step is always
    /// exact.
    /// </summary>
    private IEnumerator coinTween(Text textToTween, int addition, int increaseRate)
    {
        int temp = 0;
        for (int i = 0; i < increaseRate; i++)
        {
            yield return new WaitForSeconds(0.1f);
            temp = ZPlayerPrefs.GetInt("Total Coins") + (addition * (i + 1) / increaseRate);
            textToTween.text = string.Empty + temp;
        }
        ZPlayerPrefs.SetInt("Total Coins", totalCoins);

    }

    /// <summary>
    /// Sets both ad flags like startWithHalfPoints and pays twice the run's sum.
    /// </summary>
    public void AcquireDoubleCoins()
    {
        isAdvWatched = true;
        advUsed = true;
        GameAnalytics.NewDesignEvent("UI_Button_DoubleCoin");
        totalCoins = ZPlayerPrefs.GetInt("Total Coins") + (sum * 2);
        StartCoroutine(coinTween(UICoins, 2 * sum, 5));
    }



    /// <summary>
    /// Called each frame while the classic player is dead. Every 5 seconds the camera moves to the
    /// next pudge through the shared cursor i, and the cursor wraps to 0 past the end of the list.
    /// </summary>
    public void spectate()
    {
        timer += Time.deltaTime;
        if (timer > 5)
        {
            i++;
            if (i < pudges.Count)
            {
                Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().lookAheadFactor = 3;
                Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().target = pudges[i].gameObject.transform;
                timer = 0;
            }
            else
            {
                i = 0;
            }
        }
    }

    /// <summary>
    /// Runs every frame from Update. It ranks every pudge and the player by score, fills the top-5
    /// scoreboard rows, and refreshes the team score and kill labels in both modes.
    /// </summary>
    public void printScores()
    {
        if (gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            names.Clear();
            scores.Clear();
            for (int i = 0; i < pudges.Count; i++)
            {
                scores.Add(pudges[i].GetComponent<Pudge>().score);
                names.Add(pudges[i].GetComponent<Pudge>().name);
            }
            scores.Add(player.GetComponent<Pudge>().score);
            names.Add(player.GetComponent<Pudge>().name);

            // Selection sort in descending order: pass m finds the highest score from m onward and
            // swaps it, together with its name, into slot m. Example: [5, 9, 7] becomes [9, 5, 7]
            // and then [9, 7, 5]. Equal scores keep the earlier entry.
            for (int m = 0; m < scores.Count; m++)
            {
                int tempScore = scores[m];
                int i = m;
                for (int k = m; k < scores.Count; k++)
                {
                    if (scores[k] > tempScore)
                    {
                        tempScore = scores[k];
                        i = k;
                    }
                }
                int tempScore2 = scores[m];
                scores[m] = scores[i];
                scores[i] = tempScore2;
                string tempName = names[m] + "";
                names[m] = names[i];
                names[i] = tempName;
                // The player's rank is found by matching names against player.name, so it assumes
                // no pudge shares the player's object name. The marker at the player's child
                // 0/child 2 shows only at rank 1.
                if (names[m].Equals(player.name))
                {
                    playerRank = m + 1;
                    if (playerRank != 1)
                    {
                        player.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                    }
                    else
                    {
                        player.transform.GetChild(0).GetChild(2).GetComponent<SpriteRenderer>().color = Color.white;
                        player.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
                    }
                }
            }
            // Needs at least five entries in names and scores, which the pudge list plus the
            // player provide.
            for (int n = 0; n < 5; n++)
            {
                // On the first row only, the rank-1 marker is shown on the leading pudge and
                // hidden on all others.
                if (n == 0)
                {
                    for (int m = 0; m < pudges.Count; m++)
                    {
                        if (names[0].Equals(pudges[m].name))
                        {
                            pudges[m].transform.GetChild(0).GetChild(2).GetComponent<SpriteRenderer>().color = Color.white;
                            pudges[m].transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
                        }
                        else
                        {
                            pudges[m].transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                        }
                    }
                }
                if (names[n].Equals(player.name))
                {
                    // The player's row is tinted yellow and every other row white.
                    scoreBoard.transform.GetChild(n).GetComponent<Text>().color = new Color(1, 246 / 255f, 0, 1f);
                }
                else
                {
                    scoreBoard.transform.GetChild(n).GetComponent<Text>().color = Color.white;
                }

                scoreBoard.transform.GetChild(n).GetComponent<Text>().text = (n + 1) + ". " + names[n];
                scoreBoard.transform.GetChild(n).GetChild(0).GetComponent<Text>().text = "" + scores[n];

            }
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            // The team ahead gets the top slot; a tie puts red on top.
            if (BlueTeamScore > RedTeamScore)
            {
                swapTeamBars(false);
            }
            else
            {
                swapTeamBars(true);
            }
            names.Clear();
            scores.Clear();
            for (int i = 0; i < pudges.Count; i++)
            {
                scores.Add(pudges[i].GetComponent<Pudge>().score);
                names.Add(pudges[i].GetComponent<Pudge>().name);
            }
            scores.Add(player.GetComponent<Pudge>().score);
            names.Add(player.GetComponent<Pudge>().name);

            for (int m = 0; m < scores.Count; m++)
            {
                int tempScore = scores[m];
                int i = m;
                for (int k = m; k < scores.Count; k++)
                {
                    if (scores[k] > tempScore)
                    {
                        tempScore = scores[k];
                        i = k;
                    }
                }
                int tempScore2 = scores[m];
                scores[m] = scores[i];
                scores[i] = tempScore2;
                string tempName = names[m] + "";
                names[m] = names[i];
                names[i] = tempName;
            }
            // Rows take their team's color, dark blue or dark red. Rows are matched to pudges by
            // name.
            for (int k = 0; k < 5; k++)
            {
                //display highlight on scoreboard
                if (names[k].Equals(player.name))
                {
                    if (player.GetComponent<Pudge>().teamColor == colorList[4])
                    {
                        scoreBoard.transform.GetChild(k).GetComponent<Text>().color = new Color(22 / 255f, 17 / 255f, 188 / 255f, 1f);
                    }
                    else if (player.GetComponent<Pudge>().teamColor == colorList[0])
                    {
                        scoreBoard.transform.GetChild(k).GetComponent<Text>().color = new Color(197 / 255f, 62 / 255f, 63 / 255f, 1f);
                    }

                }
                else
                {
                    for (int i = 0; i < pudges.Count; i++)
                    {
                        if (pudges[i].name == names[k])
                        {
                            if (pudges[i].GetComponent<Pudge>().teamColor == colorList[4])
                            {
                                scoreBoard.transform.GetChild(k).GetComponent<Text>().color = new Color(22 / 255f, 17 / 255f, 188 / 255f, 1f);
                            }
                            else if (pudges[i].GetComponent<Pudge>().teamColor == colorList[0])
                            {
                                scoreBoard.transform.GetChild(k).GetComponent<Text>().color = new Color(197 / 255f, 62 / 255f, 63 / 255f, 1f);
                            }
                        }
                    }
                }

                //display names and score on top 5 board
                scoreBoard.transform.GetChild(k).GetComponent<Text>().text = (k + 1) + ". " + names[k];
                scoreBoard.transform.GetChild(k).GetChild(0).GetComponent<Text>().text = "" + scores[k];

            }
        }
        //display kills
        TDBlueTeamKillText.text = "" + BlueTeamKills;
        //display scores
        TDBlueTeamScoreText.text = "" + BlueTeamScore;
        //display kills
        TDRedTeamKillText.text = "" + RedTeamKills;
        //display scores
        TDRedTeamScoreText.text = "" + RedTeamScore;

    }



    #region Ad Buttons functions

    /// <summary>
    /// Used by UI buttons to hold off death handling in Update.
    /// </summary>
    public void setStartedFirst()
    {
        startedFirst = true;
    }

    /// <summary>
    /// Records a "no" to rating: future deaths show the rate button instead of the full panel.
    /// </summary>
    public void setRateButtonPressed()
    {
        rateNoPressed = 1;
        PlayerPrefs.SetInt("RateNoPressed", 1);
        ratePanelShowed = false;
    }
    #endregion

    /// <summary>
    /// Android only. A second back press between about 0.1 s and 2.1 s after the first quits the
    /// app. Example: the first press sets pressed and shows a toast, the timer drops below 2 on the
    /// following frames, and if it reaches 0 first the window resets.
    /// </summary>
    void AndroidBack()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (backPressedTimer < 2 && pressed)
                {
                    Application.Quit();
                }
                else
                {
                    pressed = true;
                    st.showToastOnUiThread("Press Back Again To Exit");
                }
            }
            if (pressed)
            {
                if (backPressedTimer <= 0)
                {
                    backPressedTimer = 2.1f;
                    pressed = false;
                }
                else
                    backPressedTimer -= Time.deltaTime;
            }
        }
    }
    /// <summary>
    /// The HUD shows rank, score and kills in classic, and personal contribution in team mode.
    /// </summary>
    void Update()
    {
        AndroidBack();
        setUpdateAchievements();
        advTimer += Time.deltaTime;
        printScores();
        if (gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            playerScoreNumber.GetComponent<Text>().text = "" + player.GetComponent<Pudge>().score;
            playerScore.GetComponent<Text>().text = "" + playerRank;
            playerKillCount.GetComponent<Text>().text = "" + killCount;
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH)
        {
            playerScoreNumber.GetComponent<Text>().text = "" + playerContributionScore;
            playerKillCount.GetComponent<Text>().text = "" + playerContributionKill;
        }
        pScore = player.GetComponent<Pudge>().score;
        // The player object going inactive marks a death. getDeadSceneRoutine starts once because
        // it sets deadSceneFlag before its first yield. While dead, classic spectates other
        // pudges; team mode keeps the camera on the player's spot.
        if (!player.gameObject.activeInHierarchy)
        {
            if (!startedFirst && !deadSceneFlag)
            {
                timer = 0;
                StartCoroutine(getDeadSceneRoutine());
            }
            if (gameMode == (int)GameConstants.GameModes.CLASSIC)
            {
                spectate();
            }
            else
            {
                Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().lookAheadFactor = 0;
                Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().target = player.transform;
            }
        }
        else
        {
            Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().target = player.gameObject.transform;
            Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().lookAheadFactor = 0;
        }

        // When under 5 seconds remain, the final countdown starts once. When time runs out,
        // tdStarted is cleared before EndTeamDeathmatch starts so it runs only once.
        if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH && tdStarted)
        {
            if (tdMatchTimer > 0)
            {
                tdMatchTimer -= Time.deltaTime;
                if (tdMatchTimer < 5 && startflag)
                {
                    StartCoroutine(timeCountdown());
                    startflag = false;
                }
            }
            else
            {
                tdStarted = false;
                StartCoroutine(EndTeamDeathmatch());
            }
            // Seconds are zero-padded. Example: 125.7 s truncates to 125 and shows "2 : 05", while
            // 130 shows "2 : 10".
            if ((int)tdMatchTimer % 60 >= 10)
                TDMatchTimerTEXT.text = "" + (int)tdMatchTimer / 60 + " : " + (int)tdMatchTimer % 60;
            else
                TDMatchTimerTEXT.text = "" + (int)tdMatchTimer / 60 + " : 0" + (int)tdMatchTimer % 60;
        }
    }
    public ParticleSystem ps1, ps2, ps3, ps4, ps5;
    /// <summary>
    /// Item 1 adds 10000 coins, 2 adds 50000 and 3 adds 100000, each with its own particle burst;
    /// other numbers do nothing.
    /// </summary>
    public void PurchaseItem(int puchasedItemNo)
    {
        switch (puchasedItemNo)
        {
            case 1:
                addCoins(10000);
                ps1.Play();
                break;
            case 2:
                addCoins(50000);
                ps2.Play();
                break;
            case 3:
                addCoins(100000);
                ps3.Play();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs its first part synchronously when started: game-end event, one-time free-coin check,
    /// coin calculation and the deadSceneFlag guard. Screen choices and stat updates follow after
    /// the waits.
    /// </summary>
    IEnumerator getDeadSceneRoutine()
    {
        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
        // The free-coin check runs on the first death after install. The old-user screen appears
        // only past session 3, but the flag is set either way.
        if (PlayerPrefs.GetInt("Free Coins Given") == 0)
        {
            if (PlayerPrefs.GetInt("Session Number") > 3)
            {
                OldUserFreeCoinsScreen.SetActive(true);
            }
            PlayerPrefs.SetInt("Free Coins Given", 1);
        }

        // Must run before the sum != 0 checks below, since it sets sum for this run.
        CalculateCoins(gameMode);

        getLikeButtons();
        deadSceneFlag = true;
        // The top-5 classic screenshot is awaited, so OpenScreenshotScreen later has a texture
        // ready.
        if (gameMode == (int)GameConstants.GameModes.CLASSIC && playerRank <= 5)
        {
            yield return StartCoroutine(CaptureScreenshot.instance.TakeScreenshotWithLogoCoroutine());
        }

        if (gameMode == (int)GameConstants.GameModes.CLASSIC)
        {
            yield return new WaitForSeconds(2);
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH && !quitted && sum != 0)
        {
            TDEndScreen.SetActive(true);
            yield return new WaitForSeconds(0);
        }
        else if (gameMode == (int)GameConstants.GameModes.TEAM_DEATHMATCH && quitted && sum != 0)
        {
            TDQuitScreen.SetActive(true);
            yield return new WaitForSeconds(0);
        }

        // Skipped when the dead screen is already showing, so tips, play count and screen choice
        // run once per death.
        if (!deadScreen.activeSelf)
        {
            tipText.text = tips[UnityEngine.Random.Range(0, tips.Length)];

            playCount++;

            Camera.main.GetComponent<tk2dCamera>().ZoomFactor = 0.74f;
            // The rate panel replaces the dead screen only from session 3 on, before the player
            // has rated or said no, and after a run of over 20 seconds and over 150 points. After
            // a "no", only the rate button is shown.
            if (PlayerPrefs.GetInt("Session Number") >= 3 && PlayerPrefs.GetInt("Rated") == 0)
            {
                if (rateNoPressed == 0)
                {
                    if (dieTime > 20 && pScore > 150)
                    {
                        ratePanelShowed = true;
                        ratePanel.SetActive(true);
                        deadScreen.SetActive(false);
                    }
                    else
                    {
                        ratePanel.SetActive(false);
                    }
                }
                else
                {
                    rateButton.SetActive(true);
                }
            }
            deadInputField.GetComponentInChildren<InputField>().text = PlayerPrefs.GetString("Player Name");

            GameAnalytics.NewDesignEvent("UX_hook_throw", hookCount);
            GameAnalytics.NewDesignEvent("UX_hook_cancel", hookCancelCount);
            GameAnalytics.NewDesignEvent("GD_playSessionTime", dieTime);
            hookCount = 0;
            hookCancelCount = 0;

            // A classic top-5 finish without the rate panel opens the screenshot screen. Otherwise
            // the game screens are closed, the dead screen opens, and "Played" is saved.
            if (playerRank <= 5 && !ratePanelShowed)
            {
                if (!ratePanelShowed && gameMode == (int)GameConstants.GameModes.CLASSIC)
                {
                    OpenScreenshotScreen();
                }
            }
            else
            {
                entryScreen.SetActive(false);
                gameScreen.SetActive(false);
                scoreBoard.SetActive(false);
                PlayerPrefs.SetInt("Played", 1);
                deadScreen.SetActive(true);
                Camera.main.GetComponent<tk2dCamera>().ZoomFactor = 0.74f;
            }

            // In classic the dead screen is turned off, ClassicEndScreen opens if coins were
            // earned, and the dead screen is turned on again.
            if (gameMode == (int)GameConstants.GameModes.CLASSIC)
            {
                deadScreen.SetActive(false);
                if (sum != 0)
                {
                    // The double-coin offer is enabled only when a rewarded ad is loaded and
                    // either the score reached startBiggerTreshold or startBiggerReady is set. It
                    // is armed only if no ad was watched or used this run.
                    if ((pScore < startBiggerTreshold || AdManager.Instance.IsRewardedAdLoaded() == false) && (!startBiggerReady || AdManager.Instance.IsRewardedAdLoaded() == false))
                    {
                        PlayerPrefs.SetInt("DoubleCoinReady", 0);
                        doubleCoinReady = false;
                    }
                    else
                    {
                        if (doubleCoinReady == false && isAdvWatched == false && advUsed == false)
                        {
                            PlayerPrefs.SetInt("DoubleCoinReady", 1);
                            doubleCoinReady = true;
                        }
                    }
                    ClassicEndScreen.SetActive(true);
                }
                deadScreen.SetActive(true);
            }
            else
            {
                if (sum != 0)
                {
                    if ((pScore < startBiggerTreshold || AdManager.Instance.IsRewardedAdLoaded() == false) && (!startBiggerReady || AdManager.Instance.IsRewardedAdLoaded() == false))
                    {
                        PlayerPrefs.SetInt("DoubleCoinReady", 0);
                        doubleCoinReady = false;
                    }
                    else
                    {
                        if (doubleCoinReady == false && isAdvWatched == false && advUsed == false)
                        {
                            PlayerPrefs.SetInt("DoubleCoinReady", 1);
                            doubleCoinReady = true;
                        }
                    }
                }
                deadScreen.SetActive(true);
            }
        }
        // The same ad-and-score test decides the start-bigger buttons. When it passes, "exceed200"
        // is saved.
        if ((pScore < startBiggerTreshold || AdManager.Instance.IsRewardedAdLoaded() == false) && (!startBiggerReady || AdManager.Instance.IsRewardedAdLoaded() == false))
        {
            startBiggerButton.gameObject.SetActive(false);
            bigPlayButton.gameObject.SetActive(true);
            littlePlayButton.gameObject.SetActive(false);
        }
        else
        {
            PlayerPrefs.SetInt("exceed200", 1);
            if (isAdvWatched == true && advUsed == true)
            {
                startBiggerButton.gameObject.SetActive(false);
                bigPlayButton.gameObject.SetActive(true);
                littlePlayButton.gameObject.SetActive(false);
            }
            else if (!isAdvWatched && !advUsed)
            {
                // The start-bigger offer also needs a network connection. Offering it sets and
                // persists startBiggerReady.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {

                    startBiggerButton.gameObject.SetActive(true);
                    bigPlayButton.gameObject.SetActive(false);
                    littlePlayButton.gameObject.SetActive(true);
                    if (!startBiggerReady)
                    {
                        PlayerPrefs.SetInt("StartBiggerReady", 1);
                        startBiggerReady = true;
                    }
                }
                else
                {
                    startBiggerButton.gameObject.SetActive(false);
                    bigPlayButton.gameObject.SetActive(true);
                    littlePlayButton.gameObject.SetActive(false);
                }
            }
            else if (isAdvWatched == false && advUsed == true)
            {
                startBiggerButton.gameObject.SetActive(false);
                littlePlayButton.gameObject.SetActive(false);
            }
        }
        // Lifetime kills are saved before checkKillAchievments and setKillAchievements read "Total
        // Kill Count".
        PlayerPrefs.SetInt("Total Kill Count", PlayerPrefs.GetInt("Total Kill Count") + killCount);
        lastKill.GetComponent<Text>().text = "" + killCount;
        lastPlayerScore.GetComponent<Text>().text = "" + pScore;
        ClassicMatchResultsScoreNumber.text = lastPlayerScore.GetComponent<Text>().text;
        ClassicMatchResultsKillNumber.text = lastKill.GetComponent<Text>().text;
        GameAnalytics.NewDesignEvent("GD_kills", killCount);
        GameAnalytics.NewDesignEvent("GD_score", pScore);
        // Saved achievement flags are reloaded before setKillAchievements checks the new bests, so
        // skins already unlocked are not unlocked again.
        checkKillAchievments();
        if (killCount > PlayerPrefs.GetInt("Best Kill"))
        {
            PlayerPrefs.SetInt("Best Kill", killCount);
            GameAnalytics.NewDesignEvent("GD_bestKill", killCount);
            SocialPlatformsManager.instance.SendBestKill(killCount);
        }
        if (pScore > PlayerPrefs.GetInt("Best Score"))
        {
            PlayerPrefs.SetInt("Best Score", pScore);
            GameAnalytics.NewDesignEvent("GD_bestScore", pScore);
            SocialPlatformsManager.instance.SendHighscore(pScore);
        }
        bestKill.GetComponent<Text>().text = "" + PlayerPrefs.GetInt("Best Kill");
        bestPlayerScore.GetComponent<Text>().text = "" + PlayerPrefs.GetInt("Best Score");
        setKillAchievements();
        // All pudges and coin pudges are turned back on after the death. The quit and end paths of
        // team mode rely on this to revive the ones they deactivated.
        for (int i = 0; i < pudges.Count; i++)
        {
            pudges[i].SetActive(true);

        }
        for (int i = 0; i < coinPudges.Count; i++)
        {
            coinPudges[i].SetActive(true);
        }
    }

    /// <summary>
    /// Consumes the start-bigger offer and deducts startBiggerCoinUsage coins from totalCoins,
    /// writing the stored total immediately.
    /// </summary>
    public void startBiggerSpendCoins()
    {
        startBiggerReady = false;
        PlayerPrefs.SetInt("StartBiggerReady", 0);
        totalCoins -= startBiggerCoinUsage;
        UICoins.text = string.Empty + totalCoins;
        ZPlayerPrefs.SetInt("Total Coins", totalCoins);
    }

    /// <summary>
    /// Shows the logo screenshot taken earlier in getDeadSceneRoutine and marks the game as played.
    /// </summary>
    void OpenScreenshotScreen()
    {
        entryScreen.SetActive(false);
        gameScreen.SetActive(false);
        scoreBoard.SetActive(false);
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        GameAnalytics.NewDesignEvent("UI_POPUP_leaderboard");
        screenShotScreen.SetActive(true);
        PlayerPrefs.SetInt("Played", 1);
    }

    /// <summary>
    /// Marks unlockScreenOpened, which blocks interstitials in AcquireCoins. It then equips the
    /// unlocked skin exactly as UnlockPremiumSkin does.
    /// </summary>
    void openSkinUnlockedScreen(GameObject skin)
    {
        skinUnlockedScreen.SetActive(true);
        unlockScreenOpened = true;
        skin.GetComponent<SkinController>().isEquipped = true;
        skin.GetComponent<SkinController>().isLocked = false;
        for (int i = 0; i < skinsHead.transform.childCount; i++)
        {
            if (skinsHead.transform.GetChild(i).name != skin.name)
            {
                skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
            }
            skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
        }
        skin.GetComponent<SkinController>().equip();
    }

    /// <summary>
    /// Same as openSkinUnlockedScreen but opens the panel used for kill and score unlocks.
    /// </summary>
    void openSkinUnlockedScreenKill(GameObject skin)
    {
        skinUnlockedScreenKill.SetActive(true);
        unlockScreenOpened = true;
        skin.GetComponent<SkinController>().isEquipped = true;
        skin.GetComponent<SkinController>().isLocked = false;
        for (int i = 0; i < skinsHead.transform.childCount; i++)
        {
            if (skinsHead.transform.GetChild(i).name != skin.name)
            {
                skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
            }
            skinsHead.transform.GetChild(i).GetComponent<SkinController>().enableSkins();
        }
        skin.GetComponent<SkinController>().equip();
    }


    /// <summary>
    /// Thresholds: 50 and 300 best kills, 250 and 500 total kills, 1000 and 5000 best score. Each
    /// newly crossed one persists its flag, sets skinImage1 and opens the unlock screen after 0.5
    /// s; if several are crossed at once, skinImage1 shows the last one checked.
    /// </summary>
    public void setKillAchievements()
    {
        if (PlayerPrefs.GetInt("Best Kill") >= 50)
        {
            // The 50 and 300 kill skins are unlocked right away. The others stay locked until
            // openSkinUnlockedScreenKill runs half a second later.
            if (fiftyKillSkin.GetComponent<SkinController>().isLocked)
            {
                PlayerPrefs.SetInt("FiftyKillAchievement", 1);
                skinImage1.texture = fiftyKillSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                fiftyKillSkin.GetComponent<SkinController>().isLocked = false;
                StartCoroutine(waitForopenKill(fiftyKillSkin));
            }
        }
        if (PlayerPrefs.GetInt("Best Kill") >= 300)
        {
            if (oneGame300KillSkin.GetComponent<SkinController>().isLocked)
            {
                PlayerPrefs.SetInt("300KillAchievement", 1);
                skinImage1.texture = oneGame300KillSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                oneGame300KillSkin.GetComponent<SkinController>().isLocked = false;
                StartCoroutine(waitForopenKill(oneGame300KillSkin));
            }
        }

        if (PlayerPrefs.GetInt("Total Kill Count") >= 250)
        {
            if (hundredKillSkin.GetComponent<SkinController>().isLocked)
            {
                PlayerPrefs.SetInt("HundredKillAchievement", 1);
                skinImage1.texture = hundredKillSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopenKill(hundredKillSkin));
            }
        }

        if (PlayerPrefs.GetInt("Total Kill Count") >= 500)
        {
            if (totalKill500Skin.GetComponent<SkinController>().isLocked)
            {
                PlayerPrefs.SetInt("TotalKill500Achivement", 1);
                skinImage1.texture = totalKill500Skin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopenKill(totalKill500Skin));
            }
        }

        if (PlayerPrefs.GetInt("Best Score") >= 1000)
        {
            if (bestScore1000Skin.GetComponent<SkinController>().isLocked)
            {
                PlayerPrefs.SetInt("BestScore1000Achievement", 1);
                skinImage1.texture = bestScore1000Skin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopenKill(bestScore1000Skin));
            }
        }
        if (PlayerPrefs.GetInt("Best Score") >= 5000)
        {
            if (bestScore5000Skin.GetComponent<SkinController>().isLocked)
            {
                PlayerPrefs.SetInt("bestScore5000SkinAchievement", 1);
                skinImage1.texture = bestScore5000Skin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopenKill(bestScore5000Skin));
            }
        }
    }

    /// <summary>
    /// Event-system drag thresholds in pixels: 200 while the shop is open and 15 elsewhere.
    /// </summary>
    public void threshold200()
    {
        eventSystem.pixelDragThreshold = 200;
    }
    public void threshold15()
    {
        eventSystem.pixelDragThreshold = 15;
    }
    /// <summary>
    /// Runs every frame from Update and reads the share preferences; its inner blocks are empty, so
    /// no state changes.
    /// </summary>
    void setUpdateAchievements()
    {
        if (PlayerPrefs.GetInt("Share on Facebook") == 1)
        {
            if (PlayerPrefs.GetInt("ShareFacebookAchievement") != 1)
            {
            }
        }
        if (PlayerPrefs.GetInt("Share on Twitter") == 1)
        {
            if (PlayerPrefs.GetInt("ShareTwitterAchievement") != 1)
            {
            }
        }
    }

    /// <summary>
    /// Unlocks every skin whose persisted achievement flag is 1. It runs in Start and after each
    /// death and shows no unlock screens.
    /// </summary>
    void checkKillAchievments()
    {
        if (PlayerPrefs.GetInt("FiftyKillAchievement") == 1)
        {
            fiftyKillSkin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("HundredKillAchievement") == 1)
        {
            hundredKillSkin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("TotalKill500Achivement") == 1)
        {
            totalKill500Skin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("BestScore1000Achievement") == 1)
        {
            bestScore1000Skin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("Facebook Liked") == 1)
        {
            facebookLikeSkin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("ShareFacebookAchievement") == 1)
        {
            shareFacebookSkin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("ShareTwitterAchievement") == 1)
        {
            shareTwitterSkin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("300KillAchievement") == 1)
        {
            oneGame300KillSkin.GetComponent<SkinController>().isLocked = false;
        }
        if (PlayerPrefs.GetInt("bestScore5000SkinAchievement") == 1)
        {
            bestScore5000Skin.GetComponent<SkinController>().isLocked = false;
        }
    }
    /// <summary>
    /// IN_GAME hides the entry screen and DEATH_SCREEN hides the dead screen. The animation
    /// restarts from time 0 and its loop length is read before AnimationRoutine starts.
    /// </summary>
    public void getTutorialScene(int mode)
    {
        GameAnalytics.NewDesignEvent("UI_Button_tutorial");
        tutorialMode = mode;
        if (mode == (int)GameConstants.TutorialMode.IN_GAME)
        {
            entryScreen.SetActive(false);
        }
        else if (mode == (int)GameConstants.TutorialMode.DEATH_SCREEN)
        {
            deadScreen.SetActive(false);
        }
        endTime = tutorialAnimation.state.GetCurrent(0).EndTime;
        tutorialAnimation.state.GetCurrent(0).time = 0;
        animationRoutine = StartCoroutine(AnimationRoutine());

    }

    /// <summary>
    /// Loops every frame until CloseTutorial stops it, reading the track time modulo its length as
    /// a position in the current loop.
    /// </summary>
    IEnumerator AnimationRoutine()
    {
        while (true)
        {
            // The caption changes at 35 and 70 percent of each loop. Example: with a 10 s loop, a
            // track time of 23 s is 3 s in, which is 30 percent, so the first caption shows.
            if (tutorialAnimation.state.GetCurrent(0).time % endTime < endTime * (0.35f))
            {
                tutorialScreenText.text = "Collect blobies to grow your hook!";
            }
            else if (tutorialAnimation.state.GetCurrent(0).time % endTime >= endTime * (0.35f) && tutorialAnimation.state.GetCurrent(0).time % endTime < endTime * (0.7f))
            {
                tutorialScreenText.text = "Don't get hit by other hooks!";
            }
            else
            {
                tutorialScreenText.text = "Use your boost to run away!";
            }

            // Particles emit only between 80 and 90 percent of each loop.
            if (tutorialAnimation.state.GetCurrent(0).time % endTime > endTime * (0.8f) && tutorialAnimation.state.GetCurrent(0).time % endTime <= endTime * (0.9f))
            {
                tutorialParticle.enableEmission = true;
            }
            else
            {
                tutorialParticle.enableEmission = false;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Marking the game rated stops all future rate prompts.
    /// </summary>
    public void rateApp()
    {
        GameAnalytics.NewDesignEvent("UI_Button_rateApp");
        PlayerPrefs.SetInt("Rated", 1);
        ratePanelShowed = false;
        Application.OpenURL(Utils.StorePageURLRate);
    }

    public void getLeaderboard()
    {
        GameAnalytics.NewDesignEvent("UI_Button_leaderboard");
        SocialPlatformsManager.instance.ShowLeaderboard();
    }


    /// <summary>
    /// The one-second delay lets the share or like action run before the unlock panel appears.
    /// </summary>
    IEnumerator waitForopen(GameObject skin)
    {
        yield return new WaitForSeconds(1);
        openSkinUnlockedScreen(skin);
    }
    IEnumerator waitForopenKill(GameObject skin)
    {
        yield return new WaitForSeconds(0.5f);
        openSkinUnlockedScreenKill(skin);
    }

    /// <summary>
    /// Sharing unlocks the share skin on first use, with a delayed unlock screen, then shares the
    /// logo screenshot with a preloader shown around the call.
    /// </summary>
    public void shareScreenShotFacebook()
    {
        PlayerPrefs.SetInt("ShareFacebookAchievement", 1);
        PlayerPrefs.SetInt("Share on Facebook", 1);
        if (PlayerPrefs.GetInt("ShareFacebookAchievement") == 1)
        {
            if (shareFacebookSkin.GetComponent<SkinController>().isLocked)
            {
                shareFacebookSkin.GetComponent<SkinController>().isLocked = false;
                skinImage.texture = shareFacebookSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopen(shareFacebookSkin));
            }
        }

        GameAnalytics.NewDesignEvent("UI_Button_facebook_Screenshot");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Check out #blobieio! Can you beat my score? " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }

    public void shareScreenShotTwitter()
    {
        PlayerPrefs.SetInt("Share on Twitter", 1);
        PlayerPrefs.SetInt("ShareTwitterAchievement", 1);
        if (PlayerPrefs.GetInt("ShareTwitterAchievement") == 1)
        {
            if (shareTwitterSkin.GetComponent<SkinController>().isLocked)
            {
                shareTwitterSkin.GetComponent<SkinController>().isLocked = false;
                skinImage.texture = shareTwitterSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopen(shareTwitterSkin));
            }
        }
        GameAnalytics.NewDesignEvent("UI_Button_twitter_Screenshot");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.TwitterShare("Hey! Check out #blobieio! Can you beat my score? " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }

    /// <summary>
    /// Shares the texture currently in skinImage, which is set when a share or like skin unlocks.
    /// </summary>
    public void shareSkinShotFacebook()
    {
        GameAnalytics.NewDesignEvent("UI_Button_facebook_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Check out #blobieio! Here is my new skin! " + Utils.StorePageURL,skinImage.texture as Texture2D);
        MNP.HidePreloader();
    }

    public void shareSkinShotTwitter()
    {
        GameAnalytics.NewDesignEvent("UI_Button_twitter_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.TwitterShare("Hey! Check out #blobieio! Here is my new skin! " + Utils.StorePageURL,skinImage.texture as Texture2D);
        MNP.HidePreloader();
    }

    /// <summary>
    /// Same unlock as shareScreenShotTwitter, but the post carries only text.
    /// </summary>
    public void shareScreenShotTwitterFromShop()
    {
        PlayerPrefs.SetInt("Share on Twitter", 1);
        PlayerPrefs.SetInt("ShareTwitterAchievement", 1);
        if (PlayerPrefs.GetInt("ShareTwitterAchievement") == 1)
        {
            if (shareTwitterSkin.GetComponent<SkinController>().isLocked)
            {
                shareTwitterSkin.GetComponent<SkinController>().isLocked = false;
                skinImage.texture = shareTwitterSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopen(shareTwitterSkin));
            }
        }
        GameAnalytics.NewDesignEvent("UI_Button_twitter_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.TwitterShare("Hey! Check out #blobieio! I got a new skin! " + Utils.StorePageURL);
        MNP.HidePreloader();
    }

    public void shareScreenShotFacebookFromShop()
    {
        PlayerPrefs.SetInt("ShareFacebookAchievement", 1);
        PlayerPrefs.SetInt("Share on Facebook", 1);
        if (PlayerPrefs.GetInt("ShareFacebookAchievement") == 1)
        {
            if (shareFacebookSkin.GetComponent<SkinController>().isLocked)
            {
                shareFacebookSkin.GetComponent<SkinController>().isLocked = false;
                skinImage.texture = shareFacebookSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                StartCoroutine(waitForopen(shareFacebookSkin));
            }
        }

        GameAnalytics.NewDesignEvent("UI_Button_facebook_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Check out #blobieio! I got a new skin! " + Utils.StorePageURL);
        MNP.HidePreloader();
    }

    /// <summary>
    /// The like skin unlocks on the first call, then the page opens through Utils.
    /// </summary>
    public void likeFacebook()
    {
        GameAnalytics.NewDesignEvent("UI_Button_facebook_like");
        PlayerPrefs.SetInt("Facebook Liked", 1);
        if (PlayerPrefs.GetInt("Facebook Liked") == 1)
        {
            if (facebookLikeSkin.GetComponent<SkinController>().isLocked)
            {
                skinImage.texture = facebookLikeSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                facebookLikeSkin.GetComponent<SkinController>().isLocked = false;
                StartCoroutine(waitForopen(facebookLikeSkin));
            }
        }
        Utils.instance.OpenFacebookPage();
    }

    /// <summary>
    /// The Twitter skin unlocks here only while no run is in progress (startedFirst is false). The
    /// share flags are saved either way.
    /// </summary>
    public void postTwitter()
    {
        PlayerPrefs.SetInt("Share on Twitter", 1);
        PlayerPrefs.SetInt("ShareTwitterAchievement", 1);
        if (PlayerPrefs.GetInt("ShareTwitterAchievement") == 1)
        {
            if (shareTwitterSkin.GetComponent<SkinController>().isLocked)
            {
                if (!startedFirst)
                {
                    shareTwitterSkin.GetComponent<SkinController>().isLocked = false;
                    skinImage.texture = shareTwitterSkin.transform.GetChild(1).GetComponent<Image>().sprite.texture;
                    StartCoroutine(waitForopen(shareTwitterSkin));
                }
            }
        }
        Application.OpenURL("https://www.twitter.com/blobieio/");
    }

    /// <summary>
    /// Assumes AnimationRoutine is running. A tutorial opened from the entry screen or dead screen
    /// returns there; any other mode continues into startGame, which now finds "Tutorial Seen" set
    /// and starts the run.
    /// </summary>
    public void CloseTutorial()
    {
        StopCoroutine(animationRoutine);
        PlayerPrefs.SetInt("Tutorial Seen", 1);
        tutorialScreen.SetActive(false);
        if (tutorialMode == (int)GameConstants.TutorialMode.IN_GAME)
        {
            entryScreen.SetActive(true);
        }
        else if (tutorialMode == (int)GameConstants.TutorialMode.DEATH_SCREEN)
        {
            deadScreen.SetActive(true);
        }
        else
        {
            startGame(player);
        }
    }

    /// <summary>
    /// 0 shows the Facebook button and any other value the Twitter button, as read by
    /// getLikeButtons.
    /// </summary>
    public void setButtonPref(int buttonNo)
    {
        PlayerPrefs.SetInt("buttonPref", buttonNo);
    }

    void getLikeButtons()
    {
        if (PlayerPrefs.GetInt("buttonPref") == 0)
        {
            facebookButton.SetActive(true);
            twitterButton.SetActive(false);
        }
        else
        {
            facebookButton.SetActive(false);
            twitterButton.SetActive(true);
        }
    }

    /// <summary>
    /// Children 0 to 7 of skinsHead are the classic skins and the rest are premium. This tab widens
    /// the content to 3925 and shows only the premium children.
    /// </summary>
    public void ShowPremiumShopTab()
    {
        tabnumber = 2;
        skinsHead.GetComponent<RectTransform>().offsetMax = new Vector2(3925, 0);
        skinsHead.GetComponent<RectTransform>().offsetMin = new Vector2(0, -777);

        // The active tab's label gets font size 52 and is centered; the other gets 42 and is
        // shifted 35 units.
        premiumTabButton.transform.GetChild(2).GetComponent<Text>().fontSize = 52;
        classicTabButton.transform.GetChild(2).GetComponent<Text>().fontSize = 42;

        premiumTabButton.transform.GetChild(2).transform.localPosition = new Vector2(0, 0);
        classicTabButton.transform.GetChild(2).transform.localPosition = new Vector2(-35, 0);
        for (int i = 0; i < 8; i++)
        {
            skinsHead.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 8; i < skinsHead.transform.childCount; i++)
        {
            skinsHead.transform.GetChild(i).gameObject.SetActive(true);
        }
        // The active tab swaps its child 0 and child 1 images. The other tab is moved to first
        // sibling, so it is drawn behind.
        premiumTabButton.transform.GetChild(0).gameObject.SetActive(false);
        premiumTabButton.transform.GetChild(1).gameObject.SetActive(true);
        premiumTabButton.targetGraphic = premiumTabButton.transform.GetChild(0).GetComponent<Image>();
        classicTabButton.transform.SetAsFirstSibling();

        classicTabButton.transform.GetChild(0).gameObject.SetActive(true);
        classicTabButton.transform.GetChild(1).gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirror of ShowPremiumShopTab: the content narrows to 1600 and only the first eight classic
    /// children are shown.
    /// </summary>
    public void ShowClassicShopTab()
    {
        tabnumber = 1;
        skinsHead.GetComponent<RectTransform>().offsetMax = new Vector2(1600, 0);
        skinsHead.GetComponent<RectTransform>().offsetMin = new Vector2(0, -777);

        classicTabButton.transform.GetChild(2).GetComponent<Text>().fontSize = 52;
        premiumTabButton.transform.GetChild(2).GetComponent<Text>().fontSize = 42;

        premiumTabButton.transform.GetChild(2).transform.localPosition = new Vector2(35, 0);
        classicTabButton.transform.GetChild(2).transform.localPosition = new Vector2(0, 0);

        for (int i = 0; i < 8; i++)
        {
            skinsHead.transform.GetChild(i).gameObject.SetActive(true);
        }
        for (int i = 8; i < skinsHead.transform.childCount; i++)
        {
            skinsHead.transform.GetChild(i).gameObject.SetActive(false);
        }

        classicTabButton.transform.GetChild(0).gameObject.SetActive(false);
        classicTabButton.transform.GetChild(1).gameObject.SetActive(true);
        classicTabButton.targetGraphic = classicTabButton.transform.GetChild(0).GetComponent<Image>();
        premiumTabButton.transform.SetAsFirstSibling();

        premiumTabButton.transform.GetChild(0).gameObject.SetActive(true);
        premiumTabButton.transform.GetChild(1).gameObject.SetActive(false);

    }

    public Button premiumTabButton, classicTabButton;
    /// <summary>
    /// 1 while the classic tab is shown and 2 while the premium tab is shown.
    /// </summary>
    public int tabnumber;

    public void inAppOpened()
    {
        GameAnalytics.NewDesignEvent("UI_InApp");
    }
    public void smallPlayPressed()
    {
        GameAnalytics.NewDesignEvent("UI_Play_Pressed_While_StartBigger_Available");
    }
    public void normalPlayPressed()
    {
        GameAnalytics.NewDesignEvent("UI_Play_Pressed_While_StartBigger_NotAvailable");
    }
}
