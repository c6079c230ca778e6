// Tests for jobs 11–21 (modes, team deathmatch, skins, coin packs, sharing, leaderboard, tutorial,
// back key, Security, protected coins) and the rules they rest on, driven through the example's scene.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own scene through World.Start, Home or Team and drives it with text
/// commands to s.Run. Each test that runs the scene reads EngineLoop.ExceptionCount first and
/// compares it again at the end, so an exception thrown inside any frame fails the test even when
/// every other assertion holds.
/// </summary>
public class MenuTests
{
    // ---------- helpers ----------

    /// <summary>A returning player on the home screen; `saved` adds what earlier runs saved.</summary>
    static Scene Home(Action saved = null, int seed = 1) => World.Start(() =>
    {
        // These two flags make the scene a returning player's. Job18 starts with neither flag and
        // lands on the entry screen instead.
        PlayerPrefs.SetInt("Tutorial Seen", 1);
        PlayerPrefs.SetInt("Played", 1);
        // Runs after the two flags in the same setup callback, so a test's extra values sit
        // alongside them as if an earlier run had saved them.
        saved?.Invoke();
    }, seed);

    /// <summary>A returning player who unlocked team mode and chose it last time.</summary>
    static Scene Team(int seed) => Home(() => { PlayerPrefs.SetInt("Team Mode Unlocked", 1); PlayerPrefs.SetInt("Game Mode", 1); }, seed);

    /// <summary>Runs one frame (a wait shorter than two frames).</summary>
    static void Frame(Scene s) => s.Run("wait 0.016");

    /// <summary>
    /// Coins go through ZPlayerPrefs rather than PlayerPrefs because the coin total lives in the
    /// encrypted store. A missing entry reads as 0.
    /// </summary>
    static int Coins => ZPlayerPrefs.GetInt("Total Coins");
    /// <summary>
    /// A button name can map to several buttons, so this is true when any one of them is active in
    /// the hierarchy.
    /// </summary>
    static bool On(Scene s, string button) => s.buttons[button].Any(b => b.gameObject.activeInHierarchy);
    /// <summary>
    /// Skin n is the n-th child of skinsHead. Job13 shows there are 22 of them: indices 0–7 are the
    /// classic tab and 8–21 the premium tab.
    /// </summary>
    static SkinController Skin(Scene s, int n) => s.gm.skinsHead.transform.GetChild(n).GetComponent<SkinController>();
    /// <summary>
    /// Returns the sprite object itself, so tests compare it by reference with Assert.Same.
    /// </summary>
    static Sprite PlayerSkin(Scene s) => s.gm.playerSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
    static Sprite ShopPicture(Scene s) => s.gm.shopButtonImage.GetComponent<Image>().sprite;
    /// <summary>
    /// A blob counts as blue when its teamColor equals colorList[4]. TeamSidesAndLeaderBarOnTop
    /// treats colorList[0] as the other side.
    /// </summary>
    static bool Blue(Scene s, GameObject blob) => blob.GetComponent<Pudge>().teamColor == s.gm.colorList[4];

    /// <summary>Once the spawn flash is over, puts n natural pieces, one a frame (never the same two in a row), under the player.</summary>
    static void Feed(Scene s, int n)
    {
        // Moving pieces while the player's collider is still off would not feed it, so feeding
        // waits out the spawn flash first.
        WhileFlashing(s);
        // First throws if no pool is named NaturalPieces, and the test then fails here rather than
        // later.
        var holder = PoolManager.Instance.pools.First(p => p.name == "NaturalPieces").holder;
        for (int i = 0; i < n; i++)
        {
            // i % 2 alternates between the first and second currently active piece, so two frames
            // in a row never move the same piece. ElementAt throws if fewer than two pieces are
            // active.
            var piece = Enumerable.Range(0, holder.childCount).Select(holder.GetChild).Where(t => t.gameObject.activeSelf).ElementAt(i % 2);
            // The piece is placed on the player, and the overlap is handled during the Frame that
            // follows.
            piece.position = s.player.transform.position;
            Frame(s);
        }
    }

    static void WhileFlashing(Scene s)
    {
        // Polls one frame at a time until the player's Collider2D is enabled. The cap of 300
        // frames, about 4.8 s at 0.016 s a frame, keeps a stuck flash from hanging the test; at
        // the cap it returns without failing.
        for (int i = 0; i < 300 && !s.player.GetComponent<Collider2D>().enabled; i++)
            Frame(s);
    }

    /// <summary>Ends a classic round: once the spawn flash is over, a bot is put onto the player (bodies bump).</summary>
    static void Die(Scene s)
    {
        // Skips the spawn flash first, because a bot put onto a player without a collider would
        // not bump it.
        WhileFlashing(s);
        for (int i = 0; i < 60 && s.player.activeSelf; i++)
        {
            // The bot is picked again every frame because the previous one may have been
            // deactivated or lost its collider. First throws if no active, collidable bot remains.
            s.gm.pudges.First(b => b.activeSelf && b.GetComponent<Collider2D>().enabled).transform.position = s.player.transform.position;
            Frame(s);
        }
        // After at most 60 frames the player must be gone; otherwise the round did not end.
        Assert.False(s.player.activeSelf);
        // Gives the death sequence three seconds before the caller goes on; callers then read the
        // end-screen state.
        s.Run("wait 3");
    }

    /// <summary>Starts a team match, eats a piece and walks off the map until the match ends.</summary>
    static (Scene s, bool playerBlue, int blue, int red) PlayTeamMatchToEnd(int seed)
    {
        // The seed fixes the outcome: seed 4 gives a win for the player's team and seed 1 a loss,
        // as Job12 and TeamPayoutLostAndQuit rely on.
        var s = Team(seed);
        s.Run("click play");
        // Eating one piece keeps the player's score, and so its payout lines, above zero.
        Feed(s, 1);
        // The joystick stays held diagonally for the rest of the match, keeping the player moving
        // until the timer runs out.
        s.Run("move 1 1");
        while (s.gm.tdMatchTimer > 6) s.Run("wait 1");
        // Above six seconds left, the timer text has not begun to fade.
        Assert.Equal(1f, s.gm.TDMatchTimerTEXT.color.a);
        while (s.gm.tdMatchTimer > 4.8f) s.Run("wait 0.1");
        // The last five seconds: the timer text fades out once a second.
        Assert.True(s.gm.TDMatchTimerTEXT.gameObject.activeInHierarchy);
        // At just under 4.8 s the text is part-way through a fade, so its alpha must lie strictly
        // between fully clear and fully opaque.
        Assert.InRange(s.gm.TDMatchTimerTEXT.color.a, 0.01f, 0.9f);
        // The text shows whole seconds: 4.79 left truncates to 4, which formats as "0 : 04".
        Assert.Equal("0 : 04", s.gm.TDMatchTimerTEXT.text);
        // The sides and totals the payout was worked out from (a new match is set up a second later).
        for (int i = 0; i < 600 && !s.gm.TDEndScreen.activeSelf; i++)
            Frame(s);
        // The end screen has up to 600 frames (about 9.6 s) to appear after the timer ends; this
        // assert catches the case where the loop ran out instead.
        Assert.True(s.gm.TDEndScreen.activeSelf);
        // Sides and totals are copied into the tuple now, because the new match set up a second
        // later would reset them.
        var result = (s, Blue(s, s.player), s.gm.BlueTeamScore, s.gm.RedTeamScore);
        // Callers read the end-screen texts after this wait, so those texts have to survive the
        // reset.
        s.Run("wait 2");
        return result;
    }

    /// <summary>Holds the joystick toward the nearest corner of the map, out of the bots' way.</summary>
    static void RunOff(Scene s)
    {
        // Each coordinate's sign picks a direction. A player at (-3, 5) gets "move -1 1", toward
        // the upper-left corner; a zero coordinate counts as positive.
        var p = s.player.transform.position;
        s.Run($"move {(p.x < 0 ? -1 : 1)} {(p.y < 0 ? -1 : 1)}");
    }

    /// <summary>
    /// int.Parse throws on an empty or non-numeric text, which fails the calling test.
    /// </summary>
    static int Sum(params Text[] texts) => texts.Sum(t => int.Parse(t.text));

    // ---------- one test per job ----------

    [Fact]
    public void Job11_ChooseModeAndUnlockTeam()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        // Exactly 5000 coins are written into the encrypted store after the scene has started.
        // ModeArrowsAndTeamUnlockBelowFiveThousand shows that 4999 is not enough.
        ZPlayerPrefs.SetInt("Total Coins", 5000);
        s.Run("click modeNext");
        // The arrow switches to team mode even while it is locked; the unlock panel then covers
        // the screen.
        Assert.Equal(1, s.gm.gameMode);
        // Every bot's score has to lie between 100 and 300 once team mode is picked.
        Assert.All(s.gm.pudges, b => Assert.InRange(b.GetComponent<Pudge>().score, 100, 300)); // this time the bots start bigger
        Assert.True(s.gm.TeamModeUnlockPanel.activeInHierarchy);
        Assert.False(s.gm.NotEnoughCoins.activeSelf);
        Assert.True(On(s, "unlockTeam"));
        // Unlocking spends all 5000 coins, so the balance and the on-screen text both read 0
        // afterwards.
        s.Run("click unlockTeam");
        Assert.Equal(0, Coins);
        Assert.Equal("0", s.gm.UICoins.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Team Mode Unlocked"));
        Assert.False(s.gm.deadScreen.activeSelf);
        // Unlocking starts a team match straight away, skipping the home screen.
        Assert.True(s.gm.gameScreen.activeSelf && s.gm.TDTeamsBoard.activeSelf && s.player.activeSelf);
        s.Run("wait 1");
        // The range covers every match-length band in MatchLengthByStartingTeamTotal (135 to 180
        // s) less the second just waited.
        Assert.InRange(s.gm.tdMatchTimer, 130f, 180f);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job12_PlayTeamDeathmatch()
    {
        int ex = EngineLoop.ExceptionCount;
        var (s, blue, blueScore, redScore) = PlayTeamMatchToEnd(4);
        // Seed 4: the player's team wins.
        Assert.True(blue ? blueScore > redScore : redScore > blueScore);
        // A win pays a team reward of 500; TeamPayoutLostAndQuit shows that a loss pays 0.
        Assert.Equal("500", s.gm.TDTeamReward.text);
        // Crown child 0 is active exactly when blue won. Here the player's side won, so it matches
        // the player being blue.
        Assert.Equal(blue, s.gm.TDCrown.transform.GetChild(0).gameObject.activeSelf);
        int total = int.Parse(s.gm.TDTotalCoins.text);
        // The total is the reward plus the score, kills and bonus lines. For example, a score of
        // 40, 1 kill and 10 bonus give 500 + 40 + 1 + 10 = 551.
        Assert.Equal(500 + Sum(s.gm.TDYourScore, s.gm.TDYourKills, s.gm.TDBonusCoins), total);
        // The win counter, the team-wins leaderboard and the best team score are all recorded by
        // the time the end screen shows.
        Assert.Equal(1, PlayerPrefs.GetInt("TD Matches Won"));
        Assert.Equal(1, Social.Active.BestScore(GPGSIds.leaderboard_wins_in_team_mode));
        Assert.Equal(s.player.GetComponent<Pudge>().score, PlayerPrefs.GetInt("TD Best Score"));
        Assert.Equal("1", s.gm.TDMatchesWon.text);
        s.Run("click collect");
        // Coins are credited only after collect and a one-second wait.
        s.Run("wait 1");
        Assert.Equal(total, Coins);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job13_SkinsShop()
    {
        int ex = EngineLoop.ExceptionCount;
        // FiftyKillAchievement already unlocks skin 1, and the kill total of 120 feeds skin 2's
        // progress text.
        var s = Home(() => { PlayerPrefs.SetInt("FiftyKillAchievement", 1); PlayerPrefs.SetInt("Total Kill Count", 120); });
        s.Run("click shop");
        Assert.True(s.gm.ShopPanel.activeSelf);
        Assert.False(On(s, "shop"));
        // The classic tab shows exactly children 0–7, and the premium tab shows 8–21.
        Assert.All(Enumerable.Range(0, 22), n => Assert.Equal(n < 8, Skin(s, n).gameObject.activeInHierarchy));
        s.Run("click premiumTab");
        Assert.All(Enumerable.Range(0, 22), n => Assert.Equal(n >= 8, Skin(s, n).gameObject.activeInHierarchy));
        s.Run("click classicTab");
        Assert.True(On(s, "skin1"));
        s.Run("click skin1");
        // The equipped skin number is kept in plain PlayerPrefs, not in the encrypted store.
        Assert.Equal(1, PlayerPrefs.GetInt("EquippedSkinNumber"));
        Assert.Same(Skin(s, 1).skinSprite, PlayerSkin(s));
        Assert.Same(s.gm.classicSkinsButtonImages[1], ShopPicture(s));
        // Equipping skin 1 gives the player skinColors[0].
        Assert.Equal(s.gm.skinColors[0], s.player.GetComponent<Pudge>().teamColor);
        // While a skin is equipped, its button is swapped for its unequip button.
        Assert.True(On(s, "unequip1") && !On(s, "skin1"));
        // A locked skin shows its progress and opens its are-you-sure panel.
        Assert.Equal("Kill 250 in total (120 / 250)", Skin(s, 2).achivementText.text);
        // Clicking a locked skin opens its are-you-sure panel instead of equipping it.
        s.Run("click locked2");
        Assert.True(Skin(s, 2).areYouSure.activeSelf);
        // Unequipping falls back to skin 0 for both the player sprite and the shop picture.
        s.Run("click unequip1");
        Assert.Equal(0, PlayerPrefs.GetInt("EquippedSkinNumber"));
        Assert.Same(Skin(s, 0).skinSprite, PlayerSkin(s));
        Assert.Same(s.gm.classicSkinsButtonImages[0], ShopPicture(s));
        // Skin 1 is equipped again before closing, so the restart below can check that it was
        // saved.
        s.Run("click skin1");
        s.Run("click closeShop");
        Assert.False(s.gm.ShopPanel.activeSelf);
        Assert.True(On(s, "shop"));
        // The test continues on the restarted scene, and references into the old scene are not
        // used after this.
        s = World.Restart();
        Assert.Same(Skin(s, 1).skinSprite, PlayerSkin(s));
        Assert.Same(s.gm.classicSkinsButtonImages[1], ShopPicture(s));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job14_EarnSkinsByAchievements()
    {
        int ex = EngineLoop.ExceptionCount;
        // Each value sits exactly on its threshold. UnlockThresholdsAndShareLikeSkins shows that
        // 49, 249 and 999 unlock nothing.
        var s = Home(() => { PlayerPrefs.SetInt("Best Kill", 50); PlayerPrefs.SetInt("Total Kill Count", 250); PlayerPrefs.SetInt("Best Score", 1000); });
        s.Run("click play");
        Die(s);
        // Achievements are checked when the round ends, so the unlock screen appears once Die
        // returns.
        Assert.True(s.gm.skinUnlockedScreenKill.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("FiftyKillAchievement"));
        Assert.Equal(1, PlayerPrefs.GetInt("HundredKillAchievement"));
        Assert.Equal(1, PlayerPrefs.GetInt("BestScore1000Achievement"));
        // One of the newly unlocked skins, 1, 2 or 4, gets equipped; the test does not fix which
        // one.
        Assert.Contains(PlayerPrefs.GetInt("EquippedSkinNumber"), new[] { 1, 2, 4 });
        s.Run("click closeUnlockedKill");
        s.Run("click shop");
        // Skin 3's text shows progress toward 500 kills from the saved total of 250.
        Assert.Equal("Kill 500 in total (250 / 500)", Skin(s, 3).achivementText.text);
        s = World.Restart();
        Assert.All(new[] { 1, 2, 4 }, n => Assert.False(Skin(s, n).isLocked));
        // Skins 3, 8 and 9 need higher thresholds than the ones just reached, so they stay locked.
        Assert.All(new[] { 3, 8, 9 }, n => Assert.True(Skin(s, n).isLocked));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job15_CoinPacks()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        s.Run("click coins");
        // The coin panel becomes active only after a short delay.
        s.Run("wait 0.1");
        Assert.True(s.gm.InAppPurchasePanel.activeSelf);
        var shop = s.gm.InAppPurchasePanel.GetComponent<InAppController>();
        Assert.Equal(new[] { "10000", "50000", "100000" }, new[] { shop.FirstItemCoins.text, shop.SecondItemCoins.text, shop.ThirdItemCoins.text });
        // Clicking buy without completing the payment prints "unpaid" and credits nothing.
        string said = World.Output(() => { s.Run("click buySmall"); s.Run("click buyMedium"); s.Run("click buyLarge"); s.Run("wait 1.2"); });
        Assert.Contains("unpaid", said);
        Assert.Equal(0, Coins);
        int expected = 0;
        // ps1, ps2 and ps3 are the particle effects for the small, medium and large packs. Each
        // effect must be idle before its purchase and playing after it.
        foreach (var (button, amount, ps) in new[] { ("buySmall", 10000, s.gm.ps1), ("buyMedium", 50000, s.gm.ps2), ("buyLarge", 100000, s.gm.ps3) })
        {
            Assert.False(ps.isPlaying);
            // Completes the purchase for that button's store; the credit shows up after 1.2 s.
            s.stores[button].CompletePaidPurchaseForTest();
            s.Run("wait 1.2");
            // The running total is 10000, then 60000, then 160000, matched by both the stored
            // coins and the UI text.
            expected += amount;
            Assert.Equal(expected, Coins);
            Assert.Equal("" + expected, s.gm.UICoins.text);
            Assert.True(ps.isPlaying);
        }
        s.Run("click closeCoins");
        Assert.False(s.gm.InAppPurchasePanel.activeSelf);
        Assert.False(s.gm.ShopPanel.activeSelf);
        // deadScreen is the screen a returning player lands on, and closing the coin panel from
        // home returns to it.
        Assert.True(s.gm.deadScreen.activeSelf && On(s, "shop"));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job16_ShareLikeFollow()
    {
        int ex = EngineLoop.ExceptionCount;
        // Seed 3 with 170 pieces eaten gives a top-five finish, which brings up the screenshot
        // screen.
        var s = Home(seed: 3);
        s.Run("click play");
        Feed(s, 170);
        Die(s);
        // A top-5 finish: the screenshot with the logo is shown and shared.
        Assert.True(s.gm.screenShotScreen.activeSelf);
        var shot = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        Assert.NotNull(shot);
        // The shared texture and the one on the screen are the same object.
        Assert.Same(shot, s.gm.screenshotImage.texture);
        string said = World.Output(() => s.Run("click shareFacebook"));
        Assert.Contains("Share (Facebook): ", said);
        // The shared image is the full screenshot, 1080x1920.
        Assert.Contains(" Can you beat my score? " + Utils.StorePageURL + " [image 1080x1920]", said);
        s.Run("wait 1.1");
        // Sharing unlocks a skin, and its unlocked screen opens about a second later.
        Assert.True(s.gm.skinUnlockedScreen.activeSelf);
        said = World.Output(() => s.Run("click shareSkinTwitter"));
        Assert.Contains("Share (Twitter): ", said);
        // The skin share sends the small 8x8 skin image instead of the screenshot.
        Assert.Contains(" Here is my new skin! " + Utils.StorePageURL + " [image 8x8]", said);
        s.Run("click closeUnlocked");
        s.Run("click closeShot");
        s.Run("click collect");
        // The like opens the page and, after 1.1 s, another unlocked-skin screen, which is why
        // closeUnlocked is clicked next.
        said = World.Output(() => s.Run("click like"));
        Assert.Contains("OpenURL: https://www.facebook.com/YOUR_FACEBOOK_PAGE/", said);
        // After the like, the next rounds' home screen offers follow instead.
        s.Run("wait 1.1");
        s.Run("click closeUnlocked");
        s.Run("click play");
        Die(s);
        // Once liked, the home screen hides like and offers follow instead.
        Assert.False(On(s, "like"));
        said = World.Output(() => s.Run("click follow"));
        Assert.Contains("OpenURL: https://www.twitter.com/", said);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job17_Leaderboard()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        s.Run("click play");
        // Feeding 67 pieces here yields a score between 200 and 499, so the 200-point achievement
        // is complete and the 500-point one is untouched.
        Feed(s, 67);
        int score = s.player.GetComponent<Pudge>().score;
        Assert.InRange(score, 200, 499);
        Die(s);
        Assert.Equal(score, Social.Active.BestScore(GPGSIds.leaderboard_score_list));
        Assert.Equal(100, Social.Active.Progress(GPGSIds.achievement_200_points));
        Assert.Equal(0, Social.Active.Progress(GPGSIds.achievement_500_points));
        s.Run("wait 2"); // the end screen's buttons pop in
        s.Run("click collect");
        string said = World.Output(() => s.Run("click leaderboard"));
        Assert.Contains("Social: leaderboards", said);
        // The leaderboard listing prints each board's id and best score, and the round's score
        // appears there.
        Assert.Contains(GPGSIds.leaderboard_score_list + ": " + score, said);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job18_Tutorial()
    {
        int ex = EngineLoop.ExceptionCount;
        // Without setup there are no saved flags, so a first run opens the entry screen.
        var s = World.Start();
        Assert.True(s.gm.entryScreen.activeSelf);
        s.Run("click tutorial");
        Assert.False(s.gm.entryScreen.activeSelf);
        Assert.True(s.gm.tutorialScreen.activeSelf && s.gm.tutorialObjects.activeSelf);
        s.Run("wait 2.5");
        // At 2.5 s into the six-second loop, past the 35% change at 2.1 s, the second line is
        // showing.
        Assert.Contains("TutorialText: Don't get hit by other hooks!", s.Screen());
        s.Run("click closeTutorial");
        Assert.False(s.gm.tutorialScreen.activeSelf);
        Assert.True(s.gm.entryScreen.activeSelf);
        // Closing the tutorial marks it as seen, so later starts skip it.
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial Seen"));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job19_BackKey()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        // The first back press only shows a toast; a second press 0.5 s later quits the app.
        string said = World.Output(() => s.Run("back"));
        Assert.Contains("Toast: Press Back Again To Exit", said);
        Assert.False(Application.hasQuit);
        s.Run("wait 0.5");
        s.Run("back");
        Assert.True(Application.hasQuit);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void Job20_EncryptAndDecryptStrings()
    {
        string cipher = Security.EncryptStringAES("Total Coins 12345");
        Assert.NotEqual("Total Coins 12345", cipher);
        // Two separate calls give the same output, so encryption is deterministic for the same
        // text and key. The string form is the base64 of the byte form.
        Assert.Equal(Convert.ToBase64String(Security.EncryptStringAESToBytes("Total Coins 12345")), cipher);
        Assert.Equal("Total Coins 12345", Security.DecryptStringAES(cipher));
        // A key set in SECURITY_KEY takes the built-in key's place.
        const string key = "0123456789abcdef0123456789ABCDEF";
        // The environment variable is process-wide, so finally clears it and other tests go back
        // to the built-in key. xUnit runs the tests of one class one after another.
        Environment.SetEnvironmentVariable("SECURITY_KEY", key);
        try
        {
            // With SECURITY_KEY set, the one-argument call encrypts exactly as if that key had
            // been passed.
            Assert.Equal(Security.EncryptStringAES("Total Coins 12345", key), Security.EncryptStringAES("Total Coins 12345"));
            // A cipher made with the built-in key no longer decrypts; "keyError" comes back
            // instead of an exception.
            Assert.Equal("keyError", Security.DecryptStringAES(cipher));
        }
        finally { Environment.SetEnvironmentVariable("SECURITY_KEY", null); }
    }

    [Fact]
    public void Job21_ProtectedCoinStore()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        // The large and small packs give 110000. Skin 10 then costs 50000, which leaves the 60000
        // asserted below.
        s.stores["buyLarge"].CompletePaidPurchaseForTest();
        s.Run("wait 1.2");
        s.stores["buySmall"].CompletePaidPurchaseForTest();
        s.Run("wait 1.2");
        s.Run("click shop");
        s.Run("click premiumTab");
        s.Run("click locked10");
        s.Run("click buy10");
        Assert.Equal(60000, Coins);
        // The raw PlayerPrefs file must show neither the amount nor the key names "Total Coins"
        // and "Bat Skin". ZPlayerPrefs hashes the keys and stores encrypted values.
        string file = File.ReadAllText(PlayerPrefs.FilePath);
        Assert.DoesNotContain("60000", file);
        Assert.DoesNotContain("Total Coins", file);
        Assert.DoesNotContain("Bat Skin", file);
        s = World.Restart();
        // After a restart the coin total, the unlocked skin and the equipped sprite are all read
        // back from storage.
        Assert.Equal(60000, s.gm.totalCoins);
        Assert.Equal("60000", s.gm.UICoins.text);
        Assert.False(Skin(s, 10).isLocked);
        Assert.Same(Skin(s, 10).skinSprite, PlayerSkin(s));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    // ---------- the rules the jobs rest on ----------

    [Fact]
    public void ModeArrowsAndTeamUnlockBelowFiveThousand()
    {
        int ex = EngineLoop.ExceptionCount;
        // A saved team mode that is still locked brings the unlock panel up at start.
        var s = Home(() => PlayerPrefs.SetInt("Game Mode", 1)); // team mode chosen last time, still locked
        // GameModes[0] and GameModes[1] are the shown objects for classic and team mode; exactly
        // one of them is active.
        var modes = s.gm.TeamModeUnlockPanel.transform.parent.GetComponentInChildren<GameModeSelection>().GameModes;
        Assert.True(modes[1].activeSelf && !modes[0].activeSelf && s.gm.TeamModeUnlockPanel.activeInHierarchy);
        // Clicking a button that is not on screen returns an error string rather than throwing.
        Assert.Equal("button 'play' is not on the screen", s.Run("click play")); // the panel covers the home screen
        s.Run("click closeUnlock");
        // One coin short of the unlock price.
        ZPlayerPrefs.SetInt("Total Coins", 4999);
        // With only two modes, either arrow moves from classic to team, so both must behave the
        // same.
        foreach (var arrow in new[] { "modeNext", "modePrev" })
        {
            s.Run("click " + arrow);
            Assert.Equal(1, s.gm.gameMode);
            Assert.True(modes[1].activeSelf && !modes[0].activeSelf);
            Assert.True(s.gm.TeamModeUnlockPanel.activeInHierarchy && s.gm.NotEnoughCoins.activeSelf);
            Assert.False(On(s, "unlockTeam"));
            s.Run("click closeUnlock");
            // Closing the panel while locked falls back to classic mode and spends no coins.
            Assert.Equal(0, s.gm.gameMode);
            Assert.True(modes[0].activeSelf && !modes[1].activeSelf);
            Assert.False(s.gm.TeamModeUnlockPanel.activeSelf);
            Assert.Equal(4999, Coins);
        }
        // Unlocked: the arrows switch modes without the panel, and the choice is kept.
        s = Team(1);
        // Team mode, once unlocked and saved, is restored at start and shows the team results
        // panel instead of the classic one.
        Assert.Equal(1, s.gm.gameMode);
        Assert.True(s.gm.MatchResultsPanelTD.activeSelf && !s.gm.MatchResultsPanel.activeSelf);
        s.Run("click modeNext");
        Assert.Equal(0, s.gm.gameMode);
        // The mode is saved at the moment it is switched, not when play is pressed.
        Assert.Equal(0, PlayerPrefs.GetInt("Game Mode"));
        s.Run("click modeNext");
        Assert.Equal(1, s.gm.gameMode);
        Assert.False(s.gm.TeamModeUnlockPanel.activeSelf);
        s = World.Restart();
        // The choice survives a restart.
        Assert.Equal(1, s.gm.gameMode);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void TeamPayoutLostAndQuit()
    {
        int ex = EngineLoop.ExceptionCount;
        var (s, blue, blueScore, redScore) = PlayTeamMatchToEnd(1);
        // Seed 1: the player's team loses.
        Assert.True(blue ? blueScore < redScore : redScore < blueScore);
        // A lost match pays no team reward, but the total is still above zero from score, kills
        // and bonus.
        Assert.Equal("0", s.gm.TDTeamReward.text);
        // On a loss the crown child follows the other side: it is active when blue, not the
        // player, won.
        Assert.Equal(!blue, s.gm.TDCrown.transform.GetChild(0).gameObject.activeSelf);
        int total = int.Parse(s.gm.TDTotalCoins.text);
        Assert.True(total > 0);
        Assert.Equal(Sum(s.gm.TDYourScore, s.gm.TDYourKills, s.gm.TDBonusCoins), total);
        // A lost match does not count as a win.
        Assert.Equal(0, PlayerPrefs.GetInt("TD Matches Won"));
        s.Run("click collect");
        s.Run("wait 1");
        Assert.Equal(total, Coins);

        // Quitting: the quit screen pays what the player brought in; no match is counted.
        s = Team(1);
        s.Run("click play");
        Feed(s, 2);
        int brought = s.gm.playerContributionScore;
        // With this seed, two pieces give a contribution of exactly 6.
        Assert.Equal(6, brought);
        s.Run("click quit");
        s.Run("wait 2");
        // Quitting leads, after the wait, to the quit screen alone, without the end screen, game
        // screen or team board.
        Assert.True(s.gm.TDQuitScreen.activeSelf);
        Assert.False(s.gm.TDEndScreen.activeSelf || s.gm.gameScreen.activeSelf || s.gm.TDTeamsBoard.activeSelf);
        // The quit screen pays only what the player brought in.
        Assert.Equal("" + brought, s.gm.TDQuitScreenTotalCoins.text);
        Assert.Equal(0, PlayerPrefs.GetInt("TD Matches Won"));
        s.Run("click collect");
        s.Run("wait 1");
        Assert.Equal(brought, Coins);
        s.Run("wait 200"); // longer than the quit match had left: nothing of it ends or is saved later
        // Even after the quit match would have ended, no team best score is saved.
        Assert.Equal(0, PlayerPrefs.GetInt("TD Best Score"));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void TeamSidesAndLeaderBarOnTop()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Team(4);
        s.Run("click play");
        s.Run("wait 0.1");
        // Pudges at sibling index 0–19 are blue and the rest are red.
        Assert.All(s.gm.pudges, b => Assert.Equal(b.transform.GetSiblingIndex() < 20, Blue(s, b)));
        Assert.True(Blue(s, s.player) || s.player.GetComponent<Pudge>().teamColor == s.gm.colorList[0]);
        bool sawBlue = false, sawRed = false;
        // Up to 120 half-second steps, one minute in all, ending early once each side has led at
        // least once.
        for (int i = 0; i < 120; i++)
        {
            s.Run("wait 0.5");
            // The board shows the totals as of this frame's Update; pieces eaten after it count next frame.
            int blue = int.Parse(s.gm.TDBlueTeamScoreText.text), red = int.Parse(s.gm.TDRedTeamScoreText.text);
            // The board may lag the live totals by up to one frame's gains, which the ranges
            // allow: 0–100 points and 0–3 kills.
            Assert.InRange(s.gm.BlueTeamScore - blue, 0, 100);
            Assert.InRange(s.gm.RedTeamScore - red, 0, 100);
            Assert.InRange(s.gm.BlueTeamKills - int.Parse(s.gm.TDBlueTeamKillText.text), 0, 3);
            // A tie has no leader, so the sample is skipped.
            if (blue == red)
                continue;
            var (lead, trail, leadBar, trailBar) = blue > red
                ? (s.gm.blueBarHolder, s.gm.redBarHolder, s.gm.blueBar, s.gm.redBar)
                : (s.gm.redBarHolder, s.gm.blueBarHolder, s.gm.redBar, s.gm.blueBar);
            sawBlue |= blue > red;
            sawRed |= red > blue;
            // The leading side's bar holder sits higher on screen.
            Assert.True(lead.transform.position.y > trail.transform.position.y, $"blue {blue}, red {red}: the leader's bar is not on top");
            Assert.Equal(1f, leadBar.transform.localScale.x);
            // The trailing bar is scaled to the ratio of the two totals, checked to four decimal
            // places. For example, blue 300 and red 200 scale the red bar to 200 / 300 = 0.6667.
            Assert.Equal(Math.Min(blue, red) / (float)Math.Max(blue, red), trailBar.transform.localScale.x, 4);
            if (sawBlue && sawRed)
                break;
        }
        Assert.True(sawBlue && sawRed);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void MatchLengthByStartingTeamTotal()
    {
        int ex = EngineLoop.ExceptionCount;
        var bands = new System.Collections.Generic.HashSet<int>();
        // Longer waits on the home screen let the bots' totals grow, so the four waits are meant
        // to reach four different bands.
        foreach (var homeWait in new[] { 0, 35, 40, 46 })
        {
            // Seed 14 starts the bots small, so a wait of 0 stays below 4000.
            var s = Team(14); // the bots start small
            // Bots keep playing behind the home screen, so the team totals grow until Play.
            s.Run("wait " + homeWait);
            s.Run("click play");
            int total = s.gm.BlueTeamScore + s.gm.RedTeamScore;
            float timer = s.gm.tdMatchTimer;
            // The band comes from the combined total at Play. For example, a total of 5000 is band
            // 1, allowing a match length of 160 to 180 s.
            int band = total < 4000 ? 0 : total < 5200 ? 1 : total < 5600 ? 2 : 3;
            var (min, max) = new[] { (175f, 180f), (160f, 180f), (150f, 170f), (135f, 150f) }[band];
            Assert.InRange(timer, min, max);
            bands.Add(band);
            s.Run("wait 2");
            // The timer keeps counting down: after 2 s it is 2 less, compared to one decimal
            // place.
            Assert.Equal(timer - 2, s.gm.tdMatchTimer, 1);
            int left = (int)s.gm.tdMatchTimer;
            // The text shows truncated seconds as minutes " : " two-digit seconds. For example,
            // 158.7 becomes 158, shown as "2 : 38".
            Assert.Equal($"{left / 60} : {left % 60:00}", s.gm.TDMatchTimerTEXT.text);
        }
        // All four bands must have been reached across the runs.
        Assert.Equal(4, bands.Count);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void TeamRespawnAfterThreeSecondsWhenHookedOrBumped()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Team(4);
        s.Run("click play");
        s.Run("wait 0.1");
        // The enemy is the first active bot on the side opposite the player.
        var enemy = s.gm.pudges.First(b => b.activeSelf && Blue(s, b) != Blue(s, s.player));
        int frames = 0;
        for (; frames < 300 && s.player.activeSelf; frames++)
        {
            // Whenever the enemy's hook is ready, it is placed four units to the player's right
            // and its Brain is told to hook the player. Up to 300 frames are allowed.
            if (enemy.GetComponent<Pudge>().hook.State == Hook.HookState.Ready)
            {
                enemy.transform.position = s.player.transform.position + new Vector3(4, 0, 0);
                enemy.GetComponent<Brain>().HookAI(s.player.GetComponent<PudgeController>());
            }
            Frame(s);
        }
        Assert.False(s.player.activeSelf);
        Vector3 where = s.player.transform.position;
        // The countdown starts at 3 and the quit button hides while the player is down.
        Assert.Equal("Respawning in: 3", s.gm.TDCountdown.text);
        Assert.False(On(s, "quit"));
        s.Run("wait 1.5");
        Assert.Equal("Respawning in: 2", s.gm.TDCountdown.text);
        // At 3.1 s the player is still down, and by 3.4 s it is back somewhere else with its hook
        // ready.
        s.Run("wait 1.6");
        Assert.False(s.player.activeSelf);
        s.Run("wait 0.3");
        Assert.True(s.player.activeSelf);
        Assert.NotEqual(where, s.player.transform.position);
        Assert.True(s.player.GetComponent<PudgeController>().canHook);
        Assert.True(On(s, "quit"));
        Assert.False(s.gm.TDEndScreen.activeSelf || s.gm.deadScreen.activeSelf);

        // Bumping into a blob bursts the player too, and it respawns the same way: the match goes on.
        float left = s.gm.tdMatchTimer;
        // A bump with any active blob bursts the player, just as in classic rounds.
        for (int i = 0; i < 60 && s.player.activeSelf; i++)
        {
            s.gm.pudges.First(b => b.activeSelf).transform.position = s.player.transform.position;
            Frame(s);
        }
        Assert.False(s.player.activeSelf);
        Assert.Equal("Respawning in: 3", s.gm.TDCountdown.text);
        s.Run("wait 3.5");
        Assert.True(s.player.activeSelf);
        Assert.False(s.gm.TDEndScreen.activeSelf || s.gm.deadScreen.activeSelf);
        // The match timer kept running during the respawn: 3.5 s plus the bump frames puts it 3 to
        // 5 s below where it was.
        Assert.InRange(s.gm.tdMatchTimer, left - 5, left - 3);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void SkinPurchaseWithAndWithoutEnoughCoins()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        // Exactly the price of skin 11, so buying it leaves 0 coins.
        ZPlayerPrefs.SetInt("Total Coins", 5000);
        s.Run("click shop");
        s.Run("click premiumTab");
        s.Run("click locked11");
        s.Run("click buy11");
        Assert.Equal(0, Coins);
        Assert.Equal("0", s.gm.UICoins.text);
        // A premium unlock is saved in the encrypted store, and the skin is equipped at once.
        Assert.Equal(1, ZPlayerPrefs.GetInt("Dog1 Skin Unlocked"));
        Assert.Equal(11, PlayerPrefs.GetInt("EquippedSkinNumber"));
        Assert.False(Skin(s, 11).isLocked);
        Assert.True(On(s, "unequip11"));
        Assert.Same(Skin(s, 11).skinSprite, PlayerSkin(s));
        // The shop picture uses premiumSkinsButtonImages indexed from 8, so skin 11 maps to image
        // 3.
        Assert.Same(s.gm.premiumSkinsButtonImages[3], ShopPicture(s));
        // Short of coins: the coin-pack panel opens instead, and closing it returns to the premium tab.
        s.Run("click locked13");
        // With 0 coins, skin 13 cannot be bought: the coin panel replaces the shop, and the skin
        // and the equipped number stay as they were.
        s.Run("click buy13");
        Assert.True(s.gm.InAppPurchasePanel.activeSelf);
        Assert.False(s.gm.ShopPanel.activeSelf);
        Assert.True(Skin(s, 13).isLocked);
        Assert.Equal(11, PlayerPrefs.GetInt("EquippedSkinNumber"));
        s.Run("click closeCoins");
        Assert.False(s.gm.InAppPurchasePanel.activeSelf);
        // Closing the coin panel returns to the shop on the premium tab: skin 13 is shown and skin
        // 0 is not.
        Assert.True(s.gm.ShopPanel.activeSelf);
        Assert.True(Skin(s, 13).gameObject.activeInHierarchy && !Skin(s, 0).gameObject.activeInHierarchy);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void UnlockThresholdsAndShareLikeSkins()
    {
        int ex = EngineLoop.ExceptionCount;
        string[] flags = { "FiftyKillAchievement", "300KillAchievement", "HundredKillAchievement", "TotalKill500Achivement", "BestScore1000Achievement", "bestScore5000SkinAchievement" };
        // Each value is one below its threshold, so no flag is set and no unlock screen is shown.
        var s = Home(() => { PlayerPrefs.SetInt("Best Kill", 49); PlayerPrefs.SetInt("Total Kill Count", 249); PlayerPrefs.SetInt("Best Score", 999); });
        s.Run("click play");
        Die(s);
        Assert.All(flags, f => Assert.Equal(0, PlayerPrefs.GetInt(f)));
        Assert.False(s.gm.skinUnlockedScreenKill.activeSelf);

        // Values at or above the highest thresholds set all six flags and unlock skins 1–4, 8 and
        // 9.
        s = Home(() => { PlayerPrefs.SetInt("Best Kill", 300); PlayerPrefs.SetInt("Total Kill Count", 500); PlayerPrefs.SetInt("Best Score", 5000); });
        s.Run("click play");
        Die(s);
        Assert.All(flags, f => Assert.Equal(1, PlayerPrefs.GetInt(f)));
        Assert.All(new[] { 1, 2, 3, 4, 8, 9 }, n => Assert.False(Skin(s, n).isLocked));
        Assert.True(s.gm.skinUnlockedScreenKill.activeSelf);
        s.Run("click closeUnlockedKill");

        // Like (home) and share (shop) unlock their skins and open the unlocked screen a second later.
        s.Run("click like");
        // The like is saved at once, while its unlocked screen waits about a second.
        Assert.Equal(1, PlayerPrefs.GetInt("Facebook Liked"));
        Assert.False(s.gm.skinUnlockedScreen.activeSelf);
        s.Run("wait 1.1");
        Assert.True(s.gm.skinUnlockedScreen.activeSelf);
        // The like skin, number 5, gets equipped.
        Assert.Equal(5, PlayerPrefs.GetInt("EquippedSkinNumber"));
        s.Run("click closeUnlocked");
        s.Run("click shop");
        s.Run("click locked6");
        // Sharing from a locked skin's panel in the shop unlocks and equips skin 6.
        string said = World.Output(() => s.Run("click shareSkinFacebookFromShop"));
        Assert.Contains("Share (Facebook): ", said);
        Assert.Contains(" I got a new skin!", said);
        s.Run("wait 1.1");
        Assert.True(s.gm.skinUnlockedScreen.activeSelf);
        Assert.False(Skin(s, 6).isLocked);
        Assert.Equal(6, PlayerPrefs.GetInt("EquippedSkinNumber"));
        s = World.Restart();
        // Both social skins stay unlocked after a restart.
        Assert.All(new[] { 5, 6 }, n => Assert.False(Skin(s, n).isLocked));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void RateNoStopsTheRatePanel()
    {
        int ex = EngineLoop.ExceptionCount;
        // The saved session number makes the rate panel possible in the first round.
        var s = Home(() => PlayerPrefs.SetInt("Session Number", 2));
        for (int round = 0; round < 2; round++)
        {
            s.Run("click play");
            // Eating 51 pieces, then keeping clear for over 20 s, makes the round long and big
            // enough for the rate panel.
            Feed(s, 51);
            // Out of the bots' way until the round has lasted over 20 s.
            RunOff(s);
            s.Run("wait 21");
            s.Run("move 0 0");
            Die(s);
            if (round == 0)
            {
                Assert.True(s.gm.ratePanel.activeSelf);
                // Saying no hides the panel, returns to the end screen and saves RateNoPressed, so
                // the second round shows no panel.
                s.Run("click rateNo");
                Assert.False(s.gm.ratePanel.activeSelf);
                Assert.True(s.gm.deadScreen.activeSelf);
                Assert.Equal(1, PlayerPrefs.GetInt("RateNoPressed"));
                s.Run("wait 2"); // the end screen's buttons pop in
                s.Run("click collect");
                s.Run("wait 1");
            }
        }
        Assert.False(s.gm.ratePanel.activeSelf);
        s.Run("wait 2");
        s.Run("click collect");
        // The rate button stays on the home screen; it opens the store's rate page and saves
        // Rated.
        Assert.True(On(s, "rate"));
        string said = World.Output(() => s.Run("click rate"));
        Assert.Contains("OpenURL: " + Utils.StorePageURLRate, said);
        Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void TutorialPhasesParticlesAndWhereClosingReturns()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        s.Run("click tutorial");
        Assert.False(s.gm.deadScreen.activeSelf);
        const string hooks = "Don't get hit by other hooks!", boost = "Use your boost to run away!";
        string grow = null; // the first line, read at 2 s
        // The animation loops every 6 s: text changes at 35% and 70%, particles between 80% and 90%.
        var text = s.gm.tutorialScreen.transform.GetChild(2).GetComponent<Text>();
        // The time already waited, so each step waits only the gap up to its sample time.
        float at = 0;
        // Over the six-second loop, the text changes at 2.1 s and 4.2 s and particles run from 4.8
        // s to 5.4 s. Each pair of samples sits on either side of one of these changes, and 6.5 s
        // has wrapped back to the first line.
        foreach (var (time, line, particles) in new[] { (2.0f, null, false), (2.2f, hooks, false), (4.1f, hooks, false), (4.3f, boost, false),
                     (4.7f, boost, false), (4.9f, boost, true), (5.3f, boost, true), (5.5f, boost, false), (6.5f, null, false) })
        {
            // The invariant culture keeps the decimal point a dot, for example "0.2", whatever the
            // machine's culture.
            s.Run("wait " + (time - at).ToString(System.Globalization.CultureInfo.InvariantCulture));
            at = time;
            // The first line is read at 2.0 s, and the later null entries expect this same line.
            grow ??= text.text;
            Assert.Equal(line ?? grow, text.text);
            Assert.Equal(particles, s.gm.tutorialParticle.enableEmission);
        }
        // The first line must be real text that differs from the other two.
        Assert.False(string.IsNullOrEmpty(grow) || grow == hooks || grow == boost);
        s.Run("click closeTutorial");
        // A returning player who opens the tutorial from home goes back to home when closing it.
        Assert.True(s.gm.deadScreen.activeSelf);
        Assert.False(s.gm.tutorialScreen.activeSelf);

        // A first Play shows the tutorial; closing it starts the round.
        s = World.Start();
        s.Run("type name Newbie");
        // A new player's first Play shows the tutorial before any round. Closing it starts the
        // round with the typed name.
        s.Run("click play");
        Assert.True(s.gm.tutorialScreen.activeSelf);
        Assert.False(s.player.activeSelf || s.gm.gameScreen.activeSelf);
        s.Run("click closeTutorial");
        Assert.True(s.player.activeSelf && s.gm.gameScreen.activeSelf);
        Assert.False(s.gm.tutorialScreen.activeSelf || s.gm.entryScreen.activeSelf);
        Assert.Equal("Newbie", s.player.name);
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial Seen"));
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void BackKeyWindowExpires()
    {
        int ex = EngineLoop.ExceptionCount;
        var s = Home();
        s.Run("back");
        s.Run("wait 2.5");
        string said = World.Output(() => s.Run("back"));
        Assert.Contains("Toast: Press Back Again To Exit", said);
        Assert.False(Application.hasQuit);
        // A toast opens a window of more than 1.8 s but less than 2.5 s. A press after it expires
        // shows the toast again instead of quitting.
        s.Run("wait 1.8");
        s.Run("back");
        Assert.True(Application.hasQuit);
        Assert.Equal(ex, EngineLoop.ExceptionCount);
    }

    [Fact]
    public void SecurityGivenKeyAndWrongKey()
    {
        const string key = "0123456789abcdef0123456789ABCDEF", other = "ABCDEF0123456789abcdef0123456789";
        string cipher = Security.EncryptStringAES("Bat Skin Unlocked", key);
        // A given key gives a different cipher from the built-in key.
        Assert.NotEqual(Security.EncryptStringAES("Bat Skin Unlocked"), cipher);
        Assert.Equal("Bat Skin Unlocked", Security.DecryptStringAES(cipher, key));
        // Decrypting with the wrong key, or with the built-in key, returns "keyError".
        Assert.Equal("keyError", Security.DecryptStringAES(cipher, other));
        Assert.Equal("keyError", Security.DecryptStringAES(cipher));
    }
}
