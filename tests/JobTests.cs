/*
 * Plays whole scenes of the game through the Play helper a frame at a time, with the keys given to
 * each Play.Frames call. Each test checks the objects found by name, their components, the static
 * Data store, Time and the text of Play.Log. Play.Until takes a condition and a frame count, so
 * most timing checks are windows of frames rather than exact frames. Under the Input stub,
 * GetKeyDown is true only on a frame where the key was not held the frame before, which is why a
 * press is often followed by an empty frame. Some checks read state that lasts across scenes, such
 * as the powers, the death count and the run's start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, played from a scene of the table with a player's keys.</summary>
public class JobTests
{
    /// <summary>
    /// An entry at rest has x scale exactly 3, so the pulsing highlight shows as a value above 3.
    /// </summary>
    private static float Scale(string entry) => Play.Find(entry).transform.localScale.x;

    [Fact]
    public void DifficultyMenuMovesThePulsingHighlightAndStartsTheChosenRun()
    {
        Play.Launch("DiffSettingScreen");
        Assert.Equal(1f, Play.Get<CanvasGroup>("Canvas").alpha);
        // Up selects Easy: ten frames later Easy pulses above 3 while Hard stays at 3.
        Play.Frames(1, KeyCode.UpArrow);
        Play.Frames(10);
        Assert.True(Scale("Easy") > 3);
        Assert.Equal(3f, Scale("Hard"));

        // The empty frame after each down press makes the next one a fresh key-down; three presses
        // from Easy end on Hard.
        for (int i = 0; i < 3; i++)
        {
            Play.Frames(1, KeyCode.DownArrow);
            Play.Frames(1);
        }
        Play.Frames(5);
        Assert.True(Scale("Hard") > 3);
        Assert.Equal(3f, Scale("Easy"));
        Assert.Equal(3f, Scale("Normal"));

        // Return takes the highlighted entry, so Hard is stored as difficulty 3, and the log must
        // report 31 scenes.
        Play.Frames(1, KeyCode.Return);
        Assert.Equal(3, Data.GetDifficulty());
        Assert.Contains("scenes length: 31", Play.Log);
        Play.Frames(10);
        var white = Play.Find("branco");
        Assert.InRange(white.transform.position.x, 1f, 1749f);
        Assert.Equal(1f, white.GetComponent<Image>().color.a);
        Play.Until(() => Play.Scene == "MainScreen", 30);
    }

    [Fact]
    public void TitleFadesInFlashesBlinksAndStartsTheFirstLevelOnlyAfterTheFlash()
    {
        Play.Menu(1);
        Play.Frames(60);
        // Sixty frames in, the canvas is still transparent; it is fully shown by the time the
        // prompt first appears.
        Assert.Equal(0f, Play.Get<CanvasGroup>("Canvas").alpha);
        var prompt = Play.Get<Image>("PressStart");
        Play.Until(() => prompt.enabled, 400);
        Assert.True(Play.Get<CanvasGroup>("Canvas").alpha >= 1);

        var white = Play.Get<Image>("branco");
        Assert.True(white.color.a > 0.5f);
        // Space during the flash must not leave the title: the flash still shows 60 frames later,
        // and a frame after it reaches 0 the scene is still MainScreen.
        Play.Frames(1, KeyCode.Space);
        Play.Frames(60);
        Assert.False(white.color.a == 0f);
        Play.Until(() => white.color.a == 0f, 120);
        Play.Frames(1);
        Assert.Equal("MainScreen", Play.Scene);

        Play.Frames(1, KeyCode.Return);
        // Counts changes of prompt.enabled from frame to frame, so four changes in 55 frames means
        // two or more on-off cycles of the blink.
        int blinks = 0;
        for (int i = 0; i < 55; i++)
        {
            bool shown = prompt.enabled;
            Play.Frames(1);
            if (shown != prompt.enabled) blinks++;
        }
        Assert.True(blinks >= 4);
        Play.Until(() => Play.Scene == "Level1-0", 70);
        // The run's start is recorded as the first level loads.
        Assert.Equal(Time.realtimeSinceStartup, Data.GetTimeSinceStart(), 0.02f);
    }

    [Fact]
    public void WorldJumpUnlocksTheEarlierWorldsPowersAndLoadsThatWorld()
    {
        Play.Jump(3);
        Assert.Equal(new[] { true, true, false, false, true }, Data.powerups);
    }

    [Fact]
    public void LevelStartFadesTheFlashAndHoldsThePlayerOnTheTemporaryFloorForASecond()
    {
        Play.Jump(1);
        // Right is held all along: at 30 frames the flash is part-faded, at 55 the player has not
        // moved and "temp chao" stands, at 75 the floor is gone and the player has moved.
        var start = Play.PlayerPosition;
        Play.Frames(30, KeyCode.RightArrow);
        Assert.InRange(Play.Get<Image>("branco").color.a, 0.5f, 0.9f);
        Play.Frames(25, KeyCode.RightArrow);
        Assert.Equal(start.x, Play.PlayerPosition.x);
        Assert.NotNull(Play.Find("temp chao"));

        Play.Frames(20, KeyCode.RightArrow);
        Assert.Null(Play.Find("temp chao"));
        Assert.True(Play.PlayerPosition.x > start.x);
    }

    [Fact]
    public void PlayerRunsUpToTopSpeedBrakesJumpsByHoldAndKeepsAnAirPress()
    {
        Play.World(1);
        var rb = Play.Get<Rigidbody2D>("player");
        var speeds = new List<float>();
        // A speed is kept only when it changes, so the list is the ramp: gains of 0.99, 1.48 and
        // 2.22 grow about 1.5 times a frame, and the next gain at that rate, 3.33, would give
        // 8.02, so 8 is the top speed.
        for (int i = 0; i < 8; i++)
        {
            Play.Frames(1, KeyCode.RightArrow);
            if (speeds.Count == 0 || speeds[^1] != rb.velocity.x) speeds.Add(rb.velocity.x);
        }
        Assert.Equal(new[] { 0f, 0.99f, 2.47f, 4.69f, 8f }, speeds.Select(s => MathF.Round(s, 2)));
        Play.Frames(5);
        // Five frames after release the player is slowed but not stopped.
        Assert.InRange(rb.velocity.x, 0.1f, 2.1f);
        Play.Frames(20);

        // Steps 90 frames, holding Space while the loop index is below held, and returns the
        // highest y read before each frame minus the starting y.
        float Peak(int held)
        {
            float ground = Play.PlayerPosition.y, top = ground;
            for (int i = 0; i < 90; i++, Play.Frames(1, i < held ? new[] { KeyCode.Space } : Array.Empty<KeyCode>()))
                top = Math.Max(top, Play.PlayerPosition.y);
            return top - ground;
        }
        float tap = Peak(1), held = Peak(40);
        Assert.True(held > tap + 1 && held > 3);

        // Split gives one piece more than there are "pulo" entries; only the difference is
        // compared, so the extra piece cancels.
        int jumps = Play.Log.Split("pulo").Length;
        Play.Frames(1, KeyCode.Space);
        // The second Space comes while falling but still above -1.65; two more jumps must be
        // logged within six frames, so that press in the air is not lost.
        Play.Until(() => rb.velocity.y < 0 && Play.PlayerPosition.y < -1.2f, 60);
        Assert.True(Play.PlayerPosition.y > -1.65f);
        Play.Frames(1, KeyCode.Space);
        Play.Frames(6);
        Assert.Equal(jumps + 2, Play.Log.Split("pulo").Length);

        Play.Frames(40);
        float fastest = 0;
        Play.Frames(20, KeyCode.Space, KeyCode.RightArrow);
        // fastest keeps the lowest vertical speed after a long held jump; the fall must bottom out
        // at exactly -15.
        for (int i = 0; i < 80; i++, Play.Frames(1, KeyCode.RightArrow)) fastest = Math.Min(fastest, rb.velocity.y);
        Assert.Equal(-15f, fastest, 0.001f);
    }

    [Fact]
    public void HeldPowerTintsPlayerAndTrailAndFadesBackOnRelease()
    {
        Play.World(2);
        var player = Play.Get<Player>("player");
        var trail = Play.Get<TrailRenderer>("trail");
        // Holding Q makes power 1 active and tints the player and every trail colour key red; ten
        // frames after release it is power 0, a white player, and the given colour on the trail's
        // third key.
        Play.Frames(10, KeyCode.Q);
        Assert.Equal(1, player.GetActivePowerupNumber());
        Play.Same(Color.red, player.GetComponent<SpriteRenderer>().color);
        Assert.All(trail.colorGradient.colorKeys, k => Play.Same(Color.red, k.color));

        Play.Frames(10);
        Assert.Equal(0, player.GetActivePowerupNumber());
        Play.Same(Color.white, player.GetComponent<SpriteRenderer>().color);
        Play.Same(new Color(0.886f, 0.835f, 1f), trail.colorGradient.colorKeys[2].color);
    }

    [Fact]
    public void ParticlesDriftTakeTheNearPlayersPowerAndDropItAwayFromIt()
    {
        Play.Jump(2);
        // With this spawn frequency, 60 frames must leave 45 to 50 particles; the newest drifts
        // down-right at 45 degrees, as x equals -y.
        Play.Get<CircularSpawner>("SpawnerCircular").frequency = 1000;
        Play.Frames(60);
        var particles = Host.Objects.Select(o => o.GetComponent<CircularEffect>()).Where(e => e != null).ToList();
        Assert.InRange(particles.Count, 45, 50);
        var drift = particles[^1].GetComponent<Rigidbody2D>().velocity;
        Assert.True(drift.x > 0 && drift.x == -drift.y);

        // The nearest that each particle came to the player while Q was held.
        var nearest = new Dictionary<CircularEffect, float>();
        // Distances are to where the player stood before Q was held, and only Q is pressed in the
        // loop; a particle first seen starts at 99.
        var player = Play.PlayerPosition;
        int most = 0;
        for (int i = 0; i < 480; i++)
        {
            Play.Frames(1, KeyCode.Q);
            most = Math.Max(most, Data.SquareCounter.GetNumber());
            foreach (var e in Host.Objects.Select(o => o.GetComponent<CircularEffect>()).Where(e => e != null))
                nearest[e] = Math.Min(nearest.GetValueOrDefault(e, 99), Play.Distance(e.transform.position, player));
        }
        // Every particle that took power 1 came within 2 of the player, yet some within 2 kept
        // power 0, so nearness alone does not hand out the power.
        Assert.Equal(200, most);
        Assert.All(nearest.Where(n => n.Key.powerupNumber == 1), n => Assert.True(n.Value < 2));
        Assert.Contains(nearest, n => n.Key.powerupNumber == 0 && n.Value < 2);
        Assert.Contains(nearest, n => n.Key.powerupNumber == 0 && n.Value is > 2.2f and < 4);
        var powered = nearest.Keys.Where(e => e && e.powerupNumber == 1).ToList();
        Assert.Contains(powered, e => Play.Distance(e.transform.position, player) < 2 && e.GetComponent<SpriteRenderer>().color.g == 0
            && e.transform.GetChild(0).GetComponent<TrailRenderer>().colorGradient.alphaKeys[0].alpha == 1);

        // Once Q is released, some powered particle still has its power after 20 frames and none
        // has after 40.
        Play.Frames(20);
        Assert.Contains(powered, e => e && e.powerupNumber == 1);
        Play.Frames(20);
        Assert.DoesNotContain(powered, e => e && e.powerupNumber == 1);
    }

    [Fact]
    public void EnemyRollsTowardsThePlayerAndTurnsAtTheWallAndTheEdge()
    {
        Play.World(2, 2);
        // The log must hold a line reading 141; the ball starts left at speed 2, turns right
        // between x -9 and -7.5 and turns back between 7 and 7.6 at y -4.
        Assert.Contains("\n141\n", Play.Log);
        var ball = Play.Get<Rigidbody2D>("bola");
        Assert.Equal(-2f, ball.velocity.x, 0.01f);
        Play.Until(() => ball.velocity.x > 0, 400);
        Assert.InRange(ball.transform.position.x, -9f, -7.5f);
        Play.Until(() => ball.velocity.x < 0, 600);
        Assert.InRange(ball.transform.position.x, 7f, 7.6f);
        Assert.Equal(-4f, ball.transform.position.y, 0.05f);
    }

    [Fact]
    public void PoweredParticlesWearTheEnemyDownUntilItShattersAndTheExitOpens()
    {
        Play.World(2);
        var camera = Play.Find("Main Camera").transform;
        var ball = Play.Find("bola");
        // Once the damage digits are logged, the camera has moved off (0, 0, -10), the popup's
        // three digits are red and the ball is tinted red with equal, lowered green and blue.
        Play.Until(() => Play.Log.Contains("digits:"), 600, KeyCode.Q);
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        var popup = ball.transform.Find("damage popup");
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(Color.red, popup.GetChild(i).GetComponent<SpriteRenderer>().color));
        var tint = ball.GetComponent<SpriteRenderer>().color;
        Assert.True(tint.r == 1 && tint.g < 1 && tint.g == tint.b);
        Play.Frames(2, KeyCode.Q);
        // Two frames on, the ball moves faster than its rolling speed of 2.
        Assert.True(Math.Abs(ball.GetComponent<Rigidbody2D>().velocity.x) > 2);

        Play.Until(() => ball.transform.Find("bolaFractured(Clone)") != null, 2000, KeyCode.Q);
        // The portal stays hidden while the shattered ball remains and shows a frame after the
        // ball is destroyed.
        Assert.False(Play.Get<SpriteRenderer>("portal").enabled);
        Play.Until(() => !ball, 120);
        Play.Frames(1);
        Assert.True(Play.Get<SpriteRenderer>("portal").enabled);
    }

    [Fact]
    public void CollectingTheItemOpensThePortalThatLoadsTheNextLevelAndNineZeroSkips()
    {
        Play.World(1);
        Assert.False(Play.Get<BoxCollider2D>("portal").enabled);
        Play.Until(() => Play.Log.Contains("got it"), 200, KeyCode.RightArrow);
        Play.Frames(1, KeyCode.RightArrow);
        Assert.Null(Play.Find("item"));
        Assert.True(Play.Get<BoxCollider2D>("portal").enabled && Play.Get<SpriteRenderer>("portal").enabled);
        Play.Until(() => Play.Scene == "Level1-1", 200, KeyCode.RightArrow);

        Play.Frames(70);
        // 9, then 9 with 0, makes 0 newly down while 9 is held; this skips to Level1-2.
        Play.Frames(1, KeyCode.Alpha9);
        Play.Frames(1, KeyCode.Alpha9, KeyCode.Alpha0);
        Play.Frames(1);
        Assert.Equal("Level1-2", Play.Scene);
    }

    [Fact]
    public void DeathStopsTimeShattersThePlayerCountsAndRespawnsIt()
    {
        Play.World(2);
        int deaths = Data.GetDeathCount();
        var camera = Play.Find("Main Camera").transform;
        // Death is logged between x -9 and 7 with time stopped; the camera moves a frame later.
        Play.Until(() => Play.Log.Contains("starting to kill player"), 400, KeyCode.RightArrow);
        Assert.InRange(Play.PlayerPosition.x, -9, 7);
        Assert.Equal(0f, Time.timeScale);
        Play.Frames(1);
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        Play.Frames(12);
        Assert.Equal(1f, Time.timeScale);
        // Twelve frames on, time runs again, "player" is not found and its shattered copy is; the
        // respawned player is reached through Rules.player at (-10.25, -1).
        Assert.Null(Play.Find("player"));
        Assert.NotNull(Play.Find("cuboFractured(Clone)"));

        Play.Until(() => Data.GetDeathCount() == deaths + 1, 60);
        Assert.Equal(new Vector3(-10.25f, -1f), Play.Get<Rules>("Rules").player.transform.position);
        Assert.Null(Play.Find("cuboFractured(Clone)"));
        // A split length of 3 means two "activated: player" lines; walking left must then bring a
        // second death.
        Play.Until(() => Play.Log.Split("\nactivated: player").Length == 3, 60);

        Play.Until(() => Data.GetDeathCount() == deaths + 2, 200, KeyCode.LeftArrow);
    }

    [Fact]
    public void PauseFreezesTimeAndPlayerWhileTheTextBlinks()
    {
        Play.World(1);
        var text = Play.Get<Image>("PauseText");
        var start = Play.PlayerPosition;
        Play.Frames(1, KeyCode.P);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(text.enabled);
        // While paused, the text is hidden after 61 frames and shown again 60 later, and held
        // Right never moves the player.
        Play.Frames(61, KeyCode.RightArrow);
        Assert.False(text.enabled);
        Play.Frames(60, KeyCode.RightArrow);
        Assert.True(text.enabled);
        Assert.Equal(start, Play.PlayerPosition);

        Play.Frames(1, KeyCode.P);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(text.enabled);
        Play.Frames(10, KeyCode.RightArrow);
        Assert.True(Play.PlayerPosition.x > start.x);
    }

    private static void SkipLevel(string next)
    {
        // Waits 70 frames, sends the nine-zero skip and expects the next scene within 3 frames.
        Play.Frames(70);
        Play.Frames(1, KeyCode.Alpha9);
        Play.Frames(1, KeyCode.Alpha9, KeyCode.Alpha0);
        Play.Until(() => Play.Scene == next, 3);
    }

    [Fact]
    public void GetNextPowerUpUnlocksRedAndGoesStraightToTheNextWorld()
    {
        Play.World(1);
        // Three skips reach Level1-3 with power 1 still locked; the fourth loads GetNextPowerUp1,
        // which unlocks it and moves to Level2-0 a frame later.
        for (int level = 1; level <= 3; level++) SkipLevel("Level1-" + level);
        Assert.False(Data.powerups[1]);
        SkipLevel("GetNextPowerUp1");
        Play.Frames(1);
        Assert.Equal("Level2-0", Play.Scene);
        Assert.True(Data.powerups[1]);
        Assert.Contains("unlocked: 1", Play.Log);
    }

    /// <summary>
    /// Joins the sprite names of a row's child images, dropping "blank": children named 1, :, 0, 5
    /// and blank give "1:05".
    /// </summary>
    private static string Shown(string row) =>
        string.Concat(Enumerable.Range(0, Play.Find(row).transform.childCount)
            .Select(i => Play.Find(row).transform.GetChild(i).GetComponent<Image>().sprite.name).Where(n => n != "blank"));

    [Fact]
    public void ResultsShowTimeDeathsAndDifficultyAndContinueToTheCredits()
    {
        Play.World(4);
        for (int level = 1; level <= 3; level++) SkipLevel("Level4-" + level);
        SkipLevel("GetNextPowerUp4");
        Play.Until(() => Play.Scene == "ResultsScreen", 2);
        Play.Frames(1);
        float time = Time.realtimeSinceStartup - Data.GetTimeSinceStart();
        var shown = Shown("Time").Split(':');
        // Minutes come before the colon and seconds after, parsed with the invariant culture:
        // "1:05.30" gives 60 + 5.3 = 65.3 s, which must match the elapsed time to 0.002 s.
        Assert.Equal(time, int.Parse(shown[0]) * 60 + float.Parse(shown[1], System.Globalization.CultureInfo.InvariantCulture), 0.002f);
        Assert.Equal(Data.GetDeathCount().ToString(), Shown("Deaths"));
        Assert.Equal("easy", Play.Get<Image>("DifficultyText").sprite.name);
        Assert.Equal(1f, Play.Get<CanvasGroup>("Canvas").alpha);

        var prompt = Play.Get<Image>("PressSpaceToContinue");
        Play.Until(() => prompt.enabled, 40);
        Play.Until(() => !prompt.enabled, 40);
        // Return turns the overlay opaque black at once; 75 frames later it is still black before
        // the credits load.
        Play.Frames(1, KeyCode.Return);
        Play.Same(new Color(0, 0, 0, 1), Play.Get<Image>("branco").color);
        Play.Frames(75);
        Assert.Equal(0f, Play.Get<Image>("branco").color.r);
        Assert.InRange(Play.Find("branco").transform.position.x, 1f, 1749f);
        Play.Until(() => Play.Scene == "EndScreen", 120);
    }

    [Fact]
    public void CreditsRiseAndFadeThenANewRunStartsWithOnlyTheFirstPower()
    {
        Play.Menu(1);
        Play.Launch("EndScreen");
        // Powers are opened up to 4 so that the last check shows the new run resetting them to the
        // first alone.
        Data.EnablePowerupsUntil(4);
        Play.Frames(160);
        Assert.True(Play.Get<CanvasGroup>("Canvas").alpha >= 1);
        Assert.NotNull(Play.Find("CreditsElement1"));
        Assert.Null(Play.Find("CreditsElement2"));
        var first = Play.Find("CreditsElement0").transform;
        float y = first.localPosition.y;
        Play.Frames(60);
        // The first element climbs 25 units of local y in 60 frames.
        Assert.Equal(y + 25, first.localPosition.y, 0.01f);

        Play.Until(() => Play.Get<Image>("CreditsElement0").color.a < 1, 600);
        Play.Until(() => !first, 70);
        Play.Until(() => Play.Find("CreditsElement2") == null, 400);
        Play.Frames(60);
        var white = Play.Get<Image>("branco").color;
        // The credits end on a black overlay part way through its fade before the main screen
        // loads.
        Assert.True(white.r == 0 && white.a > 0 && white.a < 1);
        Play.Until(() => Play.Scene == "MainScreen", 300);
        Assert.Equal(new[] { true, false, false, false, false }, Data.powerups);
    }

    [Fact]
    public void TutorialHintFadesInAfterTwoSeconds()
    {
        Play.Jump(1);
        var hint = Play.Get<SpriteRenderer>("tutorial");
        // The hint is invisible at 110 frames, part-faded 60 frames later and fully shown by 260.
        Play.Frames(110);
        Assert.Equal(0f, hint.color.a);
        Play.Frames(60);
        Assert.InRange(hint.color.a, 0.2f, 0.8f);
        Play.Frames(90);
        Assert.True(hint.color.a >= 1);
    }

    [Fact]
    public void TimerFormatsTheElapsedRealTime()
    {
        Play.Launch("DiffSettingScreen");
        Play.Frames(3930);
        // Read as hours:minutes:seconds:hundredths, the expected text is 65.5 s, which is 3930
        // frames of 1/60 s each.
        Assert.Equal("0:1:5:50", Data.Timer.FormattedTimeElapsed());
    }
}
