// Jobs 1–10 of JOBS.md (classic play) and the rules they rest on, played through the example's scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Looks the pool up by name, so First throws if no pool has that name, and lists the holder's
    /// direct children that are active themselves; a child that is active under an inactive holder
    /// still counts.
    /// </summary>
    static List<GameObject> Active(string pool) => PoolManager.Instance.pools.First(p => p.name == pool).holder
        .Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
    static Pudge Me(Scene s) => s.player.GetComponent<Pudge>();
    static PlayerController Pc(Scene s) => s.player.GetComponent<PlayerController>();
    static Hook MyHook(Scene s) => Me(s).hook;
    static Vector3 Pos(Scene s) => s.player.transform.position;
    /// <summary>
    /// Lazy: each enumeration reads gm.pudges again, so bots that were despawned or moved since the
    /// last call are seen as they are now.
    /// </summary>
    static IEnumerable<Brain> Bots(Scene s) => s.gm.pudges.Select(b => b.GetComponent<Brain>());
    /// <summary>
    /// True when either axis differs by 15 or more, that is, b lies outside the 30-unit square
    /// centred on a; for example (0,0) against (14,16) is away because y differs by 16, although x
    /// is within 15.
    /// </summary>
    static bool Away(Vector3 a, Vector3 b) => Mathf.Abs(a.x - b.x) >= 15 || Mathf.Abs(a.y - b.y) >= 15;
    /// <summary>
    /// Casting to Vector2 drops z, so depth never affects the distance.
    /// </summary>
    static float Far(GameObject g, Vector3 p) => Vector2.Distance(g.transform.position, p);
    static string T(GameObject g) => g.GetComponent<Text>().text;
    static bool On(GameObject g) => g.activeInHierarchy;
    /// <summary>
    /// Reads the third child of the first child of the blob, so it depends on the order of children
    /// in the blob's hierarchy.
    /// </summary>
    static bool Crown(GameObject blob) => blob.transform.GetChild(0).GetChild(2).gameObject.activeSelf;
    static int Errors => EngineLoop.ExceptionCount; // script exceptions the engine logged
    /// <summary>
    /// Tick hands 1/60 of a second to Safe, which rounds that to exactly one pass, so one Tick is
    /// one Frame with the bot guard applied first.
    /// </summary>
    static void Frame(Scene s) => s.Run("wait 0.01");
    static void Tick(Scene s) => Safe(s, 1 / 60f);

    /// <summary>Runs frames, keeping every bot with a ready hook 20 units or more from the living player.</summary>
    static void Safe(Scene s, float seconds)
    {
        // The pass count is seconds times 60, rounded: Safe(s, 0.25f) gives 15 passes and Safe(s,
        // 2 / 60f) gives 2.
        for (int f = 0; f < Mathf.RoundToInt(seconds * 60); f++)
        {
            // The player's position is read once per pass, before any bot is moved.
            var p = Pos(s);
            // Once the player is inactive, for example after Die, bots are left where they are.
            if (s.player.activeSelf)
                foreach (var b in Bots(s))
                    if (b.gameObject.activeSelf && b.hook.State == Hook.HookState.Ready && Far(b.gameObject, p) < 20)
                        b.transform.position = new Vector3(p.x > 0 ? p.x - 45 : p.x + 45, b.transform.position.y, 0);
            Frame(s);
        }
    }

    /// <summary>Moves pieces and coins near the player away, so that it eats only what a test puts there.</summary>
    static void Clear(Scene s)
    {
        // Only active objects from the four pools are pushed; bots are not touched.
        var p = Pos(s);
        foreach (var g in new[] { "NaturalPieces", "Pieces", "BoostPieces", "CoinPudges" }.SelectMany(Active))
            if (Far(g, p) < 6)
                g.transform.position += new Vector3(p.x > 0 ? -40 : 40, 0, 0);
    }

    /// <summary>A returning player in a classic round, past the spawn flash, with nothing eaten.</summary>
    static Scene Play(Action saved = null)
    {
        // "Tutorial Seen" is set before the optional callback runs, so callers can add prefs such
        // as "Session Number" or "Best Score" on top, and all of them are in place when the scene
        // starts.
        var s = World.Start(() => { PlayerPrefs.SetInt("Tutorial Seen", 1); saved?.Invoke(); });
        s.Run("click play");
        // 120 ticks is two seconds at 60 per second. Clearing before each tick keeps the player
        // from eating anything, so every test starts with a score of 0.
        for (int f = 0; f < 120; f++)
        {
            Clear(s);
            Tick(s);
        }
        return s;
    }

    /// <summary>Puts n natural pieces under the player.</summary>
    static void Feed(Scene s, int n)
    {
        // Skips pieces within 5 units, so none is already under the player. The assert fails if
        // fewer than n active pieces are far enough away. At 3 points a piece (see Job05), Feed(s,
        // 34) yields 102 points.
        var pieces = Active("NaturalPieces").Where(g => Far(g, Pos(s)) > 5).Take(n).ToList();
        Assert.Equal(n, pieces.Count);
        pieces.ForEach(g => g.transform.position = Pos(s));
        Safe(s, 2 / 60f); // eaten, then apart for a frame so that they can be fed again
    }

    /// <summary>
    /// Armed means the bot can hurt the player right now: it is active, its hook is Ready and still
    /// parented to the bot, and both colliders are enabled.
    /// </summary>
    static bool Armed(Brain b) => b.gameObject.activeSelf && b.hook.State == Hook.HookState.Ready && b.hook.transform.parent == b.transform
        && b.GetComponent<Collider2D>().enabled && b.hook.GetComponent<Collider2D>().enabled;
    /// <summary>
    /// Unit vector from the component to its hook, with z dropped; for a hook at rest this is the
    /// direction the owner faces.
    /// </summary>
    static Vector2 HookDir(Component c, Hook h) => ((Vector2)(h.transform.position - c.transform.position)).normalized;

    /// <summary>The player walks into a bot's hook.</summary>
    static void Die(Scene s)
    {
        // Retries up to 20 times and stops as soon as the player is inactive.
        for (int tries = 0; tries < 20 && s.player.activeSelf; tries++)
        {
            Vector2 mine = HookDir(s.player.transform, MyHook(s));
            // Needs an armed bot facing within 60 degrees of the player (a dot product above 0.5),
            // so the player's own hook points away from that bot rather than at it. First throws
            // if there is no such bot.
            var bot = Bots(s).First(b => Armed(b) && Vector2.Dot(HookDir(b, b.hook), mine) > 0.5f);
            // The player is placed 0.7 units beyond the bot's hook, along the bot's facing, so the
            // player's body touches that hook.
            s.player.transform.position = bot.hook.transform.position + (Vector3)(HookDir(bot, bot.hook) * 0.7f);
            Clear(s);
            Frame(s);
        }
        // Fails the test if the player is still alive after 20 tries.
        Assert.False(s.player.activeSelf);
    }

    /// <summary>Dies and waits until the end screen's panels and buttons are in.</summary>
    static void EndRound(Scene s)
    {
        Die(s);
        // Job08 shows the end screen's last panels arriving 4.1 seconds after death, so a wait of
        // 4.5 seconds covers all of them.
        s.Run("wait 4.5");
    }

    /// <summary>
    /// At 3 points a piece, Round(34) ends the round with 102 points, above the 100-point threshold
    /// for the end-screen offers.
    /// </summary>
    static Scene Round(int pieces)
    {
        var s = Play();
        Feed(s, pieces);
        EndRound(s);
        return s;
    }

    static void Aim(Scene s, Vector2 u)
    {
        // Invariant culture keeps '.' as the decimal separator under any locale, and at most four
        // decimals are written: (0.70710677, 0.70710677) becomes "move 0.7071 0.7071".
        s.Run(string.Format(CultureInfo.InvariantCulture, "move {0:0.####} {1:0.####}", u.x, u.y));
        Frame(s);
        // The stick is held for one frame and then released, so the player turns to face u without
        // going on moving.
        s.Run("move 0 0");
    }

    /// <summary>Puts a boosting bot (it neither turns nor hooks) just ahead of the player's aim and hooks it;
    /// returns it with its hook size, steady for half a second before (no pop in progress).</summary>
    static (Brain bot, float size) HookBot(Scene s, Action<Brain> beforeHook = null)
    {
        // For each bot, holds the last hook size seen and how many frames in a row that size has
        // stayed the same.
        var steady = new Dictionary<Brain, (float size, int frames)>();
        // A bot qualifies if it is armed, boosting (the summary says a boosting bot neither turns
        // nor hooks), has more than 5 boost points so the boost lasts, is within 50 units of the
        // map's centre, and has kept its hook size for 30 frames, half a second.
        Func<Brain> pick = () => Bots(s).FirstOrDefault(b => Armed(b) && b.buttonClicked && b.boostPoint > 5
            && b.transform.position.magnitude < 50 && steady.TryGetValue(b, out var v) && v.frames >= 30);
        // Searches for up to 1200 ticks, 20 seconds. If no bot qualifies, pick() returns null and
        // the next line's use of bot throws.
        for (int f = 0; f < 1200 && pick() == null; f++)
        {
            Tick(s);
            foreach (var b in Bots(s))
                steady[b] = steady.TryGetValue(b, out var v) && v.size == b.hook.hookSize.x ? (v.size, v.frames + 1) : (b.hook.hookSize.x, 0);
        }
        var bot = pick();
        // Aims up to five times, until the player's facing is within 1 degree of the bot's.
        for (int i = 0; i < 5 && Vector2.Angle(HookDir(s.player.transform, MyHook(s)), HookDir(bot, bot.hook)) > 1; i++)
            Aim(s, HookDir(bot, bot.hook)); // again if it turned at the map's edge
        // The bot now faces the same way as the player, so it sits on the player's line of aim.
        bot.transform.position = Pos(s) + (Vector3)(HookDir(bot, bot.hook) * 2.3f); // just past the ready hook's reach
        // The kill count is captured before the throw; the loop below waits up to 20 frames for it
        // to go up by exactly one.
        int kills = s.gm.killCount;
        float size = bot.hook.hookSize.x;
        // The callback runs after the bot is placed and its size is read, but before the throw, so
        // a pool can be rearranged just before the kill respawns anything.
        beforeHook?.Invoke(bot);
        s.Run("hook");
        for (int f = 0; f < 20 && s.gm.killCount == kills; f++)
            Frame(s);
        Assert.Equal(kills + 1, s.gm.killCount);
        // The size returned is the victim's hook size from before it was hooked.
        return (bot, size);
    }

    /// <summary>Takes an active bot (none of `but`) out of play as the pool's first object, so that the next spawn hands it out.</summary>
    static GameObject OutOfPlay(Scene s, params GameObject[] but)
    {
        // First throws if no active bot lies outside `but`.
        var other = s.gm.pudges.First(p => p.activeSelf && !but.Contains(p));
        // Moving it to the first child before Despawn leaves it at the front of the holder's
        // children when it goes out of play.
        other.transform.SetAsFirstSibling();
        PoolManager.Instance.Despawn(other);
        return other;
    }

    [Fact]
    public void Job01_OpenTheGame()
    {
        // Every fact records the logged-exception count first and compares it at the end, so any
        // script exception during the test makes it fail.
        int ex = Errors;
        var first = World.Start();
        Assert.True(On(first.gm.entryScreen));
        Assert.False(On(first.gm.deadScreen));

        // The prefs are written inside the start callback. Coins go through ZPlayerPrefs
        // afterwards, and Restart then loads the scene again with all of these values stored.
        World.Start(() =>
        {
            foreach (var (key, value) in new[] { ("Played", 1), ("Best Score", 900), ("Best Kill", 7), ("TD Best Score", 50),
                ("TD Matches Won", 2), ("EquippedSkinNumber", 3), ("FiftyKillAchievement", 1) })
                PlayerPrefs.SetInt(key, value);
        });
        ZPlayerPrefs.SetInt("Total Coins", 6000);
        var s = World.Restart();
        var gm = s.gm;
        Assert.True(On(gm.deadScreen));
        Assert.False(On(gm.entryScreen));
        Assert.Equal("6000", gm.UICoins.text);
        Assert.Equal("900", T(gm.bestPlayerScore));
        Assert.Equal("7", T(gm.bestKill));
        Assert.Equal("50", gm.TDBestScore.text);
        Assert.Equal("2", gm.TDMatchesWon.text);
        Assert.True(gm.isSkinEquipped);
        Assert.False(gm.fiftyKillSkin.GetComponent<SkinController>().isLocked);

        // The nickname file is read from the test output's Resources folder; every bot's name must
        // match one of its trimmed lines.
        var names = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "nickNames.txt")).Select(l => l.Trim());
        Assert.Equal(40, Active("Pudges").Count);
        Assert.All(gm.pudges, b => Assert.Contains(b.name, names));
        Assert.Equal(2, Active("CoinPudges").Count);
        Assert.Equal(10, Active("BoostPieces").Count);
        Assert.Equal(100, Active("NaturalPieces").Count);

        var before = gm.pudges.ToDictionary(b => b, b => b.transform.position);
        s.Run("wait 1");
        // At least 30 of the 40 bots must move more than a unit in one second.
        Assert.True(gm.pudges.Count(b => Far(b, before[b]) > 1) >= 30); // bots move with nobody playing
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job02_PlayClassicRound()
    {
        int ex = Errors;
        var s = World.Start(() => PlayerPrefs.SetInt("Tutorial Seen", 1));
        s.Run("wait 1");
        s.Run("type name Tester");
        s.Run("click play");
        var gm = s.gm;
        Assert.True(s.player.activeSelf);
        Assert.Equal("Tester", s.player.name);
        Assert.Equal("Tester", PlayerPrefs.GetString("Player Name"));
        // Far is a straight-line distance, so every bot is at least 15 units away in any
        // direction.
        Assert.All(gm.pudges, b => Assert.True(Far(b, Pos(s)) >= 15));
        Assert.True(On(gm.gameScreen) && On(gm.scoreBoard));
        Assert.False(On(gm.entryScreen));

        // One frame lets the rank and the scoreboard update after the round starts.
        Frame(s);
        var all = gm.pudges.Select(b => b.GetComponent<Pudge>()).Append(Me(s)).ToList();
        // all holds the 40 bots plus the player, so with nobody ahead on points the player's rank
        // is 41.
        Assert.Equal(all.Count, gm.playerRank); // no points yet: last
        // The playerScore text shows the rank, not the points.
        Assert.Equal("" + gm.playerRank, T(gm.playerScore));
        Assert.Equal("0", T(gm.playerScoreNumber));
        Assert.Equal("0", T(gm.playerKillCount));
        int top = all.Max(p => p.score);
        var row1 = gm.scoreBoard.transform.GetChild(0);
        Assert.Equal("" + top, T(row1.GetChild(0).gameObject));
        // Substring(3) strips the "1. " prefix that the first row puts before the leader's name.
        string leader = T(row1.gameObject).Substring(3);
        Assert.Contains(gm.pudges, b => b.name == leader && b.GetComponent<Pudge>().score == top);
        // Only the leader wears the crown.
        Assert.All(gm.pudges, b => Assert.Equal(b.name == leader, Crown(b)));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job03_MoveAndBoost()
    {
        int ex = Errors;
        var s = Play();
        var body = s.player.GetComponent<Rigidbody2D>();
        var start = Pos(s);
        s.Run("move 1 0");
        Safe(s, 1);
        // One second at speed 6, with slack for starting up: 5.7 to 6.1 units along x and almost
        // nothing along y.
        Assert.InRange(Pos(s).x - start.x, 5.7f, 6.1f);
        Assert.InRange(Mathf.Abs(Pos(s).y - start.y), 0f, 0.05f);
        Assert.Equal(6f, body.velocity.magnitude, 1);
        s.Run("boost on");
        Safe(s, 0.5f);
        Assert.Equal(12f, body.velocity.magnitude, 1);
        // Half a second of boost takes the meter from 10 to 8, a drain of 4 per second.
        Assert.InRange(Pc(s).boostPoint, 7.9f, 8.1f);
        s.Run("boost off");
        Safe(s, 0.1f);
        Assert.Equal(6f, body.velocity.magnitude, 1);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job04_HookThrowAndReturn()
    {
        int ex = Errors;
        var s = Play();
        var hook = MyHook(s);
        // Facing right makes the throw run along x, so its reach can be read from x alone.
        Aim(s, Vector2.right);
        var from = Pos(s);
        s.Run("hook");
        Assert.Equal(Hook.HookState.Throwing, hook.State);
        Assert.Null(hook.transform.parent);
        Assert.Contains("hook size 1.00", s.Run("show"));
        Assert.False(Pc(s).canHook);
        Assert.Equal(1, s.gm.hookCount);
        float far = 0;
        // Waits up to 120 ticks, two seconds, for the hook to come back.
        for (int f = 0; f < 120 && hook.State != Hook.HookState.Ready; f++)
        {
            Tick(s);
            far = Mathf.Max(far, hook.transform.position.x - from.x);
            // The hook stays on the player's y, to two decimal places, for the whole trip.
            Assert.Equal(from.y, hook.transform.position.y, 2);
        }
        Assert.InRange(far, 8f, 8.5f); // hookRange 8
        Assert.Equal(s.player.transform, hook.transform.parent);
        Assert.True(Pc(s).canHook);
        Assert.Equal(0, s.gm.hookCancelCount);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job05_EatAndGrow()
    {
        int ex = Errors;
        var s = Play();
        int score = 0;
        float size = 0;
        var piece = Active("NaturalPieces").First(g => Far(g, Pos(s)) > 5);
        // Two units away lies inside the magnet but off the body. The loop keeps the score and
        // size from before the tick in which the piece moves more than 3 units, so the asserts
        // measure that one tick's gain.
        var at = piece.transform.position = Pos(s) + new Vector3(2, 0, 0); // inside the magnet, off the body
        for (int f = 0; f < 30 && Far(piece, at) < 3; f++)
        {
            score = Me(s).score;
            size = MyHook(s).hookSize.x;
            Tick(s); // the magnet pulls it in
        }
        // One natural piece is worth 3 points and 0.04 of hook size.
        Assert.Equal(score + 3, Me(s).score);
        Assert.Equal(size + 0.04f, MyHook(s).hookSize.x, 4);
        Assert.Equal(100, Active("NaturalPieces").Count); // it came back elsewhere
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job06_HookAnotherBlob()
    {
        int ex = Errors;
        var s = Play();
        var (bot, victim) = HookBot(s);
        var at = MyHook(s).transform.position;
        var big = MyHook(s).GetComponentInChildren<BigPiece>();
        float bonus = big.pieceScore;
        // For example, a victim with a hook of 1.5 gives a bonus of 18, or up to 18.5 if it ate a
        // piece just before.
        Assert.InRange(bonus, victim * 12 - 0.01f, victim * 12 + 0.5f); // 12 per unit of the victim's hook (+ a piece it ate)
        // The burst leaves (int)(bonus / 12 * 1.5) pieces, the same truncated 1.5 per unit of hook
        // that bumping uses: a bonus of 18 gives (int)2.25 = 2.
        Assert.Equal((int)(bonus / 12 * 1.5f), Active("Pieces").Count(g => Far(g, at) < 2));
        Assert.Equal(Hook.HookState.PullingPudge, MyHook(s).State);
        Assert.True(bot.gameObject.activeSelf); // back elsewhere
        Assert.True(Away(bot.transform.position, Pos(s)));
        int gained = 0;
        float size = 0;
        // Ticks for up to 30 frames, until the big piece has been eaten and deactivated.
        for (int f = 0; f < 30 && big.gameObject.activeSelf; f++) // it rides the hook back and is eaten
        {
            size = MyHook(s).hookSize.x;
            var pos = Pos(s);
            // Pieces within 3 units before the tick; any that vanish or move away during it are
            // counted as eaten at 3 points each.
            var near = Active("Pieces").Concat(Active("NaturalPieces")).Where(g => Far(g, pos) < 3).ToList();
            int before = Me(s).score;
            Tick(s);
            // Subtracting those 3-point pieces leaves only the big piece's points. The value from
            // the last pass, the tick in which it was eaten, is the one kept.
            gained = Me(s).score - before - 3 * near.Count(g => !g.activeSelf || Far(g, pos) > 3);
        }
        // The big piece pays one point per unit of bonus, truncated to an int.
        Assert.Equal((int)(0.01f * bonus * 100), gained);
        Safe(s, 0.5f); // the hook pops to its new size
        // The hook grows by 0.01 per unit of bonus: a bonus of 18 adds 0.18.
        Assert.Equal(size + 0.01f * bonus, MyHook(s).hookSize.x, 2);
        Assert.Equal("1", T(s.gm.playerKillCount));
        // With another bot out of play first in the pool, that one comes back: its score follows its hook.
        GameObject other = null;
        // The other bot is taken out of play just before the throw, so the respawn after the kill
        // hands it out.
        HookBot(s, b => other = OutOfPlay(s, b.gameObject));
        Assert.True(other.activeSelf);
        // A respawned bot's score is its hook size times 100, truncated: a hook of 1.5 gives 150.
        Assert.Equal((int)(other.GetComponent<Pudge>().hook.hookSize.x * 100), other.GetComponent<Pudge>().score);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void BigPiece_HandedOutAgain_GrowsFromItsOwnRadius()
    {
        int ex = Errors;
        var s = Play();
        // Radius of the pool's prefab. A big piece's radius must be this plus 0.1 times the hook
        // size of the player who hooked.
        float made = PoolManager.Instance.pools.First(p => p.name == "BigPieces").prefab.GetComponent<CircleCollider2D>().radius;
        HookBot(s);
        var big = MyHook(s).GetComponentInChildren<BigPiece>();
        Assert.Equal(made + MyHook(s).hookSize.x * 0.1f, big.GetComponent<CircleCollider2D>().radius, 4);
        for (int f = 0; f < 30 && big.gameObject.activeSelf; f++)
            Tick(s); // eaten
        // Putting the eaten big piece first makes the next kill reuse it; its radius must again be
        // worked out from the prefab's radius, not grown from the radius it had before.
        HookBot(s, _ => big.transform.SetAsFirstSibling()); // the pool hands it out first
        Assert.Same(big, MyHook(s).GetComponentInChildren<BigPiece>());
        Assert.Equal(made + MyHook(s).hookSize.x * 0.1f, big.GetComponent<CircleCollider2D>().radius, 4);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job07_BotsPlay()
    {
        int ex = Errors;
        var s = World.Start();
        var bots = Bots(s).ToList();
        // Each bot's last direction and score, updated every frame, so that changes can be seen
        // from one frame to the next.
        var dir = bots.ToDictionary(b => b, b => b.direction);
        var score = bots.ToDictionary(b => b, b => b.GetComponent<Pudge>().score);
        bool hooked = false, boosted = false, ate = false;
        int turns = 0, toPiece = 0;
        for (int f = 0; f < 600; f++)
        {
            Frame(s);
            foreach (var b in bots.Where(b => b.gameObject.activeSelf))
            {
                var pos = b.transform.position;
                // Every active bot stays within 66 units of the centre on both axes.
                Assert.True(Mathf.Abs(pos.x) < 66 && Mathf.Abs(pos.y) < 66); // inside the map
                hooked |= b.hook.State == Hook.HookState.Throwing;
                boosted |= b.buttonClicked;
                var pu = b.GetComponent<Pudge>();
                // A rise of exactly 3 in one frame counts as eating a natural piece.
                ate |= pu.score == score[b] + 3;
                score[b] = pu.score;
                // A turn is a change of more than 5 degrees made while not boosting and with the
                // hook Ready, so boosting and hooking moves are left out.
                if (Vector2.Angle(dir[b], b.direction) > 5 && !b.buttonClicked && b.hook.State == Hook.HookState.Ready)
                {
                    turns++;
                    // The turn counts as heading for food when the new direction is within 3
                    // degrees of the nearest piece, and that nearest piece is not the bot itself.
                    if (pu.nearestPiece != null && pu.nearestPiece != b.transform && Vector2.Angle(b.direction, pu.nearestPiece.position - pos) < 3)
                        toPiece++;
                }
                dir[b] = b.direction;
            }
        }
        Assert.True(hooked && boosted && ate);
        // More than a quarter of turns must head for food: 40 turns need at least 11.
        Assert.True(toPiece * 4 > turns, toPiece + " of " + turns + " turns head for the nearest piece");
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job08_DieAndSeeResults()
    {
        int ex = Errors;
        var s = Play();
        var gm = s.gm;
        // Two pieces give 6 points; then up to 10 seconds of ticks until the player's rank falls
        // below the top five.
        Feed(s, 2);
        for (int f = 0; f < 600 && gm.playerRank <= 5; f++)
            Tick(s); // not a top-5 finish
        Die(s);
        string score = "" + Me(s).score;
        // From death: 2.1 seconds brings the end screen, 2.6 seconds brings Panel1, and 4.1
        // seconds brings Panel3 and BigExit.
        s.Run("wait 2.1");
        Assert.True(On(gm.ClassicEndScreen) && On(gm.deadScreen));
        Assert.False(On(gm.gameScreen) || On(gm.screenShotScreen) || On(gm.ratePanel) || On(gm.OldUserFreeCoinsScreen));
        Assert.False(On(gm.panelManager1.Panel1));
        s.Run("wait 0.5");
        Assert.True(On(gm.panelManager1.Panel1));
        Assert.False(On(gm.panelManager1.Panel3));
        s.Run("wait 1.5");
        Assert.True(On(gm.panelManager1.Panel3) && On(gm.panelManager1.BigExit));
        Assert.False(On(gm.startBiggerButton.gameObject) || On(gm.panelManager1.DoubleCoin)); // score under 100
        // With no kills and no bonus coins the total equals the score, and on fresh prefs this
        // score is also the best one.
        Assert.Equal(score, gm.ClassicMatchResultsScoreCoin.text);
        Assert.Equal(score, gm.ClassicMatchResultsTotalCoin.text);
        Assert.Equal(score, T(gm.lastPlayerScore));
        Assert.Equal(score, T(gm.bestPlayerScore));
        Assert.Equal(score, "" + PlayerPrefs.GetInt("Best Score"));
        Assert.Equal(score, "" + Social.Active.BestScore(GPGSIds.leaderboard_score_list));
        Assert.Equal(1, PlayerPrefs.GetInt("Played"));
        // In total 5.6 seconds have passed since death.
        s.Run("wait 1.5"); // five seconds after the end, the camera follows a bot
        var target = gm.Cameraobject.GetComponent<UnityStandardAssets._2D.Follow2DCamera>().target;
        Assert.Contains(gm.pudges, b => b.transform == target);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job09_CollectCoins()
    {
        int ex = Errors;
        var s = Play();
        // Set after Play, so the round starts counting from 1000 coins.
        ZPlayerPrefs.SetInt("Total Coins", 1000);
        Feed(s, 5);
        EndRound(s);
        // Five pieces make a sum of 15.
        int sum = Me(s).score;
        Assert.Equal("" + sum, s.gm.ClassicMatchResultsTotalCoin.text);
        // The play button is hidden while the end screen is up.
        Assert.Equal("button 'play' is not on the screen", s.Run("click play"));
        s.Run("click collect");
        Assert.False(On(s.gm.ClassicEndScreen));
        s.Run("wait 0.25");
        // Integer division: a sum of 15 shows 1000 + 30 / 5 = 1006.
        Assert.Equal("" + (1000 + sum * 2 / 5), s.gm.UICoins.text); // counting up: 2 of 5 steps
        // The stored total stays unchanged until the count-up ends; after 0.6 seconds both the
        // text and the store hold 1000 + sum.
        Assert.Equal(1000, ZPlayerPrefs.GetInt("Total Coins"));
        s.Run("wait 0.35");
        Assert.Equal("" + (1000 + sum), s.gm.UICoins.text);
        Assert.Equal(1000 + sum, ZPlayerPrefs.GetInt("Total Coins"));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void Job10_StartBiggerWithAd()
    {
        int ex = Errors;
        var s = Round(34);
        s.Run("click collect");
        Assert.True(On(s.gm.startBiggerButton.gameObject)); // offered after a score of 100
        s.Run("click startBigger");
        Assert.True(s.player.activeSelf && On(s.gm.gameScreen));
        Assert.False(On(s.gm.deadScreen));
        // Starting bigger gives 200 points and a hook of size 3. Both stay the same after a
        // second, well short of the 5-second idle shrink.
        Assert.Equal(200, Me(s).score);
        Assert.Equal(3f, MyHook(s).hookSize.x);
        Safe(s, 1);
        Assert.Equal(200, Me(s).score);
        Assert.Equal(3f, MyHook(s).hookSize.x);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void ClassicPayout_ScorePlus20PerKillPlus10PerBonusCoin_CoinCountsForThePlayersBodyOnly()
    {
        int ex = Errors;
        var s = Play();
        var gm = s.gm;
        var coin = Active("CoinPudges")[0];
        // Two units away the coin reaches only the magnet, so it is neither taken nor counted.
        coin.transform.position = Pos(s) + new Vector3(2, 0, 0); // touches the magnet only
        Frame(s);
        Assert.Equal(0, gm.bonusCoin);
        Assert.True(coin.activeSelf);
        // On the body the coin is taken, counted once and shown as "+1".
        coin.transform.position = Pos(s);
        Frame(s);
        Assert.Equal(1, gm.bonusCoin);
        Assert.False(coin.activeSelf);
        Assert.Equal("+1", gm.CoinsUp.GetComponent<TextMesh>().text);
        Assert.True(gm.CoinsUp.activeSelf);
        // Three pieces give 9 points, so with the kill the score is above 9.
        Feed(s, 3);
        HookBot(s);
        Safe(s, 1.5f);
        EndRound(s);
        int score = Me(s).score;
        Assert.True(score > 9);
        Assert.Equal("" + score, gm.ClassicMatchResultsScoreCoin.text);
        Assert.Equal("1", gm.ClassicMatchResultsKillNumber.text);
        Assert.Equal("20", gm.ClassicMatchResultsKillCoin.text);
        Assert.Equal("1", gm.ClassicMatchResultsBonusNumber.text);
        Assert.Equal("10", gm.ClassicMatchResultsBonusCoin.text);
        // The payout is score + 20 per kill + 10 per bonus coin, which here is score + 30.
        Assert.Equal("" + (score + 30), gm.ClassicMatchResultsTotalCoin.text);
        s.Run("click collect");
        s.Run("wait 1");
        Assert.Equal(score + 30, ZPlayerPrefs.GetInt("Total Coins"));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void EmptyNickname_BecomesDefaultName()
    {
        int ex = Errors;
        var s = World.Start(() => PlayerPrefs.SetInt("Tutorial Seen", 1));
        s.Run("click play"); // entry screen, nothing typed
        string name = s.player.name;
        // A blank nickname yields a generated name that is neither empty nor "Player", and that
        // name is saved.
        Assert.False(string.IsNullOrEmpty(name) || name == "Player");
        Assert.Equal(name, PlayerPrefs.GetString("Player Name"));

        s = World.Start(() => { PlayerPrefs.SetInt("Tutorial Seen", 1); PlayerPrefs.SetInt("Played", 1); PlayerPrefs.SetString("Player Name", "Old"); });
        // The home screen's name field is set to nothing, replacing the saved "Old".
        s.Run("type homeName ");
        s.Run("click play"); // home screen, the saved name cleared
        // The blank name falls back to the same name as in the first run.
        Assert.Equal(name, s.player.name);
        Assert.Equal(name, PlayerPrefs.GetString("Player Name"));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void BoostMeter_Drains4_Refills04_DimsAndWontStartBelow2()
    {
        int ex = Errors;
        var s = Play();
        var pc = Pc(s);
        var image = s.boostButton.GetComponent<Image>();
        // A full meter holds 10.
        Assert.InRange(pc.boostPoint, 10f, 10.01f);
        s.Run("boost on");
        Safe(s, 1);
        // One second of boost: 10 - 4 = 6.
        Assert.InRange(pc.boostPoint, 5.95f, 6.05f);
        Assert.Equal(1f, image.color.a);
        s.Run("boost off");
        Safe(s, 2.5f);
        // 2.5 seconds of refill at 0.4 per second: 6 + 1 = 7.
        Assert.InRange(pc.boostPoint, 6.95f, 7.05f);
        s.Run("boost on");
        // Seven points at a drain of 4 per second run out after 1.75 seconds.
        Safe(s, 2); // empty after 1.75 s
        Assert.InRange(pc.boostPoint, 0f, 0.2f);
        Assert.Equal(0.5f, image.color.a); // dimmed
        Clear(s);
        // Moving while "boost on" is still held.
        s.Run("move 0 1"); // still held
        Safe(s, 0.25f);
        // Below 2 points the boost does not start, so speed stays 6 while the meter refills 0.25 ×
        // 0.4 = 0.1.
        Assert.False(pc.buttonClicked);
        Assert.Equal(6f, s.player.GetComponent<Rigidbody2D>().velocity.magnitude, 1);
        Assert.InRange(pc.boostPoint, 0.05f, 0.4f);
        Assert.Equal(0.5f, image.color.a);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void HookCancel_CountedAndButtonShowsCancelSprite()
    {
        int ex = Errors;
        var s = Play();
        var hook = MyHook(s);
        var image = s.hookButton.transform.GetChild(0).GetComponent<Image>();
        // The two sprites differ, so the sprite checks below can tell them apart.
        Assert.NotSame(hook.buttonCancelSprite, hook.buttonSprite);
        Assert.Same(hook.buttonSprite, image.sprite);
        s.Run("hook");
        // A tenth of a second into the throw, the button shows the cancel sprite.
        Safe(s, 0.1f);
        Assert.Same(hook.buttonCancelSprite, image.sprite);
        // A second hook press during the throw cancels it: the hook pulls back with nothing, and
        // hookCount stays at 1.
        s.Run("hook"); // cancels
        Assert.Equal(Hook.HookState.PullingNone, hook.State);
        Assert.Equal(1, s.gm.hookCancelCount);
        // The cancel comes a tenth of a second in, so the hook is between 1 and 3.5 units from the
        // player.
        Assert.InRange(Vector2.Distance(hook.transform.position, Pos(s)), 1f, 3.5f);
        Safe(s, 0.5f);
        Assert.Equal(Hook.HookState.Ready, hook.State);
        Assert.Same(hook.buttonSprite, image.sprite);
        Assert.Equal(1, s.gm.hookCancelCount);
        Assert.Equal(1, s.gm.hookCount);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void IdlePlayer_ShrinksAfter5Seconds()
    {
        int ex = Errors;
        var s = Play();
        var hook = MyHook(s);
        // 25 pieces raise the hook from 1 to 1 + 25 × 0.04 = 2.
        Feed(s, 25);
        int shrunk = 0, after = 0;
        float least = hook.hookSize.x;
        // Runs for up to 20 seconds and ends 30 frames after the size first reaches 1.
        for (int f = 0; f < 60 * 20 && after < 30; f++) // until 30 frames after it reached 1
        {
            float before = hook.hookSize.x;
            Tick(s);
            float idle = Me(s).idleTimer;
            least = Mathf.Min(least, hook.hookSize.x);
            if (least <= 1)
                after++;
            // An idle timer near 0 means the player just ate, so that frame's size change is not
            // checked.
            if (idle < 0.01f)
                continue; // a stray piece was eaten
            if (idle > 5 && before > 1)
            {
                // 0.005 per tick at 60 ticks a second is 0.3 a second.
                Assert.Equal(before - 0.005f, hook.hookSize.x, 4); // 0.3 a second
                shrunk++;
            }
            else
                Assert.Equal(before, hook.hookSize.x, 4);
        }
        // Shrinking from 2 to 1 at 0.005 a tick takes 200 ticks.
        Assert.True(shrunk >= 200);
        Assert.InRange(least, 0.99f, 1f); // stops at 1
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void BoostPieces_Add2CappedAt10AndAreReplaced()
    {
        int ex = Errors;
        var s = Play();
        var pc = Pc(s);
        s.Run("boost on");
        // 1.25 seconds at a drain of 4 takes the meter from 10 to 5.
        Safe(s, 1.25f);
        s.Run("boost off");
        Frame(s);
        float meter = pc.boostPoint;
        Assert.InRange(meter, 4.9f, 5.1f);
        var pos = Pos(s);
        var pieces = Active("BoostPieces").Where(g => Far(g, pos) > 5).Take(3).ToList();
        pieces[0].transform.position = pos;
        Frame(s);
        // One boost piece adds 2; the 0.02 of slack covers one frame of refill at 0.4 per second.
        Assert.InRange(pc.boostPoint, meter + 2, meter + 2.02f);
        Assert.True(pc.boostBarGlow.gameObject.activeSelf);
        pieces.Skip(1).ToList().ForEach(g => g.transform.position = pos);
        Frame(s);
        // 5 + 2 + 2 + 2 would be 11, which is capped at 10.
        Assert.InRange(pc.boostPoint, 10f, 10.01f); // 11 capped
        Assert.Equal(10, Active("BoostPieces").Count);
        // The pool still holds 10 active boost pieces, and every piece that was eaten has been
        // moved away from the player.
        Assert.All(pieces, g => Assert.True(Far(g, pos) > 1));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void NaturalPiecesReplaced_BurstPiecesNot()
    {
        int ex = Errors;
        var s = Play();
        var pos = Pos(s);
        // Ticks for up to 10 seconds, until a burst piece exists more than 5 units away.
        for (int f = 0; f < 600 && !Active("Pieces").Any(g => Far(g, pos) > 5); f++)
            Tick(s); // until bots have burst one
        var burst = Active("Pieces").First(g => Far(g, pos) > 5);
        int score = Me(s).score;
        burst.transform.position = pos;
        Frame(s);
        Assert.Equal(score + 3, Me(s).score);
        Assert.False(burst.activeSelf);
        // A burst piece pays 3 points, but unlike a natural piece it is not replaced, so the
        // natural pool stays at 100.
        Assert.Equal(100, Active("NaturalPieces").Count);
        Feed(s, 10);
        // Ten natural pieces add 30, giving score + 33.
        Assert.Equal(score + 33, Me(s).score);
        Assert.Equal(100, Active("NaturalPieces").Count);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void BumpingBodies_BurstsBoth_BotRespawnsAwayFromPlayer()
    {
        int ex = Errors;
        var s = Play();
        var bot = Bots(s).First(Armed);
        var at = Pos(s);
        // Each body bursts into its hook size times 1.5, truncated: hooks of 1.0 and 1.0 give 1 +
        // 1 pieces.
        int pieces = (int)(bot.hook.hookSize.x * 1.5f) + (int)(MyHook(s).hookSize.x * 1.5f);
        bot.transform.position = at;
        Frame(s);
        Assert.False(s.player.activeSelf);
        Assert.True(bot.gameObject.activeSelf);
        Assert.True(Away(bot.transform.position, Pos(s)));
        Assert.Equal(pieces, Active("Pieces").Count(g => Far(g, at) < 0.5f)); // both burst
        // A bump kills the player, but it does not count as a kill.
        Assert.Equal(0, s.gm.killCount);
        // Two bots bump with another bot out of play first in the pool: that one comes back, its score following its hook.
        var (a, b) = (Bots(s).First(Armed), Bots(s).Where(Armed).ElementAt(1));
        var other = OutOfPlay(s, a.gameObject, b.gameObject);
        a.transform.position = b.transform.position;
        Frame(s);
        Assert.True(other.activeSelf);
        Assert.Equal((int)(other.GetComponent<Pudge>().hook.hookSize.x * 100), other.GetComponent<Pudge>().score);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void BotRespawns_StayOutOfThe30SquareAroundThePlayer()
    {
        int ex = Errors;
        var s = World.Start(); // nobody playing: the player waits at (0, 0)
        var last = s.gm.pudges.ToDictionary(b => b, b => b.transform.position);
        int respawns = 0;
        for (int f = 0; f < 60 * 30; f++)
        {
            Frame(s);
            foreach (var b in s.gm.pudges)
            {
                // Moving more than a unit in one frame means the bot was hooked or bumped and then
                // respawned.
                if (Far(b, last[b]) > 1) // a jump: hooked or bumped, then back elsewhere
                {
                    respawns++;
                    Assert.True(Away(b.transform.position, Pos(s)));
                }
                last[b] = b.transform.position;
            }
        }
        // At least 30 respawns must happen in 30 seconds.
        Assert.True(respawns >= 30, respawns + " respawns");
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void EndScreen_NotShownWhenNothingEarned()
    {
        int ex = Errors;
        var s = Play();
        Assert.Equal(0, Me(s).score);
        EndRound(s);
        Assert.False(On(s.gm.ClassicEndScreen));
        Assert.True(On(s.gm.deadScreen));
        Assert.Equal(0, s.gm.sum);
        // World.Output captures the text printed while the command runs.
        Assert.Contains("button 'collect' is not on the screen", World.Output(() => s.Run("click collect")));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void TopFiveFinish_CrownsLeaderAndOpensScreenshotScreen()
    {
        int ex = Errors;
        var s = Play();
        // Each pass adds 30 points; twenty passes reach 600, and the loop gives up after 25.
        for (int i = 0; i < 25 && Me(s).score < 600; i++) // past any bot's respawn score (up to 500)
            Feed(s, 10);
        Frame(s);
        Assert.Equal(1, s.gm.playerRank);
        Assert.True(Crown(s.player));
        Assert.All(s.gm.pudges, b => Assert.False(Crown(b)));
        Assert.Equal("1. " + s.player.name, T(s.gm.scoreBoard.transform.GetChild(0).gameObject));
        EndRound(s);
        Assert.True(On(s.gm.screenShotScreen));
        Assert.NotNull(s.gm.screenshotImage.texture);
        // The screenshot shown is the capture's texture with the logo on it.
        Assert.Same(CaptureScreenshot.instance.ScreenshotWithLogoTexture, s.gm.screenshotImage.texture);
        Assert.True(On(s.gm.ClassicEndScreen));
        Assert.False(On(s.gm.gameScreen) || On(s.gm.scoreBoard));
        Assert.Equal(1, PlayerPrefs.GetInt("Played"));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void RatePanel_AfterThreeSessionsWithScoreOver150AndOver20Seconds()
    {
        int ex = Errors;
        // The stored session number is set before the scene starts.
        var s = Play(() => PlayerPrefs.SetInt("Session Number", 2));
        for (int i = 0; i < 25 && Me(s).score < 600; i++) // a top-5 finish
            Feed(s, 10);
        // 19 seconds here, plus the two seconds in Play and the feeding, puts the round past 20
        // seconds.
        Safe(s, 19);
        EndRound(s);
        Assert.True(s.gm.ratePanelShowed);
        Assert.True(On(s.gm.ratePanel) && On(s.gm.deadScreen));
        Assert.False(On(s.gm.screenShotScreen) || On(s.gm.gameScreen) || On(s.gm.scoreBoard));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void FreeCoinsScreen_OnceForReturningUsersPastSession3()
    {
        int ex = Errors;
        var s = Play(() => PlayerPrefs.SetInt("Session Number", 3));
        Feed(s, 1);
        Die(s);
        // The free-coins screen is on one frame after death, and its flag is already stored.
        Frame(s);
        Assert.True(On(s.gm.OldUserFreeCoinsScreen));
        Assert.Equal(1, PlayerPrefs.GetInt("Free Coins Given"));
        s.Run("wait 4.5");
        Assert.Contains("rewarded video plays", World.Output(() => s.Run("click freeCoins")));
        Assert.False(On(s.gm.OldUserFreeCoinsScreen));
        // Once the reward is done, the rewarded mode goes back to None.
        Assert.Equal(AdManager.IncentivizedAdType.None, Utils.instance.CurrentRewardedMode);
        s.Run("click collect");
        s.Run("click play");
        Safe(s, 2);
        Feed(s, 1);
        EndRound(s);
        // In the second round the screen does not appear again.
        Assert.False(On(s.gm.OldUserFreeCoinsScreen));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void BestKill_SavedAndReported_BestScoreKeptWhenNotBeaten()
    {
        int ex = Errors;
        var s = Play(() => PlayerPrefs.SetInt("Best Score", 900));
        HookBot(s);
        Safe(s, 1.5f);
        // The score stays under the stored best of 900, so the best score is kept.
        Assert.True(Me(s).score < 900);
        string said = World.Output(() => EndRound(s));
        Assert.Equal(1, PlayerPrefs.GetInt("Best Kill"));
        Assert.Equal(1, Social.Active.BestScore(GPGSIds.leaderboard_kill_list));
        Assert.Equal("1", T(s.gm.bestKill));
        Assert.Equal(900, PlayerPrefs.GetInt("Best Score"));
        Assert.Equal("900", T(s.gm.bestPlayerScore));
        // The score leaderboard's id never appears in the output, so no score was reported.
        Assert.DoesNotContain(GPGSIds.leaderboard_score_list, said);
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void DoubleCoinAd_FinishedPaysTwiceAfterCountUp_CancelledPaysOnce()
    {
        int ex = Errors;
        var s = Round(34); // 102 points: the double-coin offer shows
        // Set after the round ends and before collecting, so both payouts start from 1000.
        ZPlayerPrefs.SetInt("Total Coins", 1000);
        Assert.True(On(s.gm.panelManager1.DoubleCoin));
        int sum = int.Parse(s.gm.ClassicMatchResultsTotalCoin.text);
        s.Run("click doubleCoins");
        Assert.False(On(s.gm.ClassicEndScreen));
        // Nothing is paid yet; 0.6 seconds later the total is raised by twice the sum.
        Assert.Equal(1000, ZPlayerPrefs.GetInt("Total Coins"));
        s.Run("wait 0.6");
        Assert.Equal(1000 + 2 * sum, ZPlayerPrefs.GetInt("Total Coins"));
        Assert.Equal("" + (1000 + 2 * sum), s.gm.UICoins.text);

        s.Run("click play");
        Safe(s, 2);
        Feed(s, 34);
        EndRound(s);
        Assert.True(On(s.gm.panelManager1.DoubleCoin));
        int second = int.Parse(s.gm.ClassicMatchResultsTotalCoin.text);
        // With the ad cancelled, the double-coin click pays the sum only once.
        AdManager.Instance.cancelNextAd = true;
        s.Run("click doubleCoins");
        s.Run("wait 0.6");
        Assert.Equal(1000 + 2 * sum + second, ZPlayerPrefs.GetInt("Total Coins"));
        Assert.Equal(ex, Errors);
    }

    [Fact]
    public void StartBigger_CancelledAdStartsNormalRound()
    {
        int ex = Errors;
        var s = Round(34);
        s.Run("click collect");
        // With the ad cancelled, the new round starts at normal size, with a score of 0 and a hook
        // of 1.
        AdManager.Instance.cancelNextAd = true;
        s.Run("click startBigger");
        Assert.True(s.player.activeSelf && On(s.gm.gameScreen));
        Assert.False(On(s.gm.deadScreen));
        Assert.Equal(0, Me(s).score);
        Assert.Equal(1f, MyHook(s).hookSize.x);
        Assert.Equal(ex, Errors);
    }
}
