/*
 * Each test drives the game through Play's helpers and then checks one set of rules: scene order
 * and power flags, ball damage, the damage popup, the results clock, camera shake, power keys and
 * item clamping. Play.Menu, World and Jump reset Data's static power flags before each run, and
 * Play.Launch restarts the log capture, so each fact begins from the same state. Play's static
 * constructor registers the scene table once. Parallel test runs are turned off, so the facts
 * never share that static state at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void DataOrdersScenesByDifficultyFindsWorldsAndUnlocksPowersInOrder()
    {
        // Each pair gives a difficulty and its scene count: 23, 27 and 31. Level3-4 first appears
        // at difficulty 2 and Level3-5 at difficulty 3.
        foreach (var (difficulty, count) in new[] { (1, 23), (2, 27), (3, 31) })
        {
            Play.Menu(difficulty);
            // GetFirstScene restarts the sequence, and count-1 calls to GetNextScene follow it, so
            // the list holds exactly count names.
            var order = new List<string> { Data.GetFirstScene() };
            for (int i = 1; i < count; i++) order.Add(Data.GetNextScene());
            Assert.Equal(new[] { "MainScreen", "Level1-0", "Level1-1", "Level1-2", "Level1-3" }, order.Take(5));
            Assert.Equal(difficulty >= 2, order.Contains("Level3-4"));
            Assert.Equal(difficulty >= 3, order.Contains("Level3-5"));
            // The power scene after world one leads straight into world two.
            Assert.Equal("Level2-0", order[order.IndexOf("GetNextPowerUp1") + 1]);
            Assert.Equal(new[] { "GetNextPowerUp4", "ResultsScreen", "EndScreen" }, order.TakeLast(3));
            Assert.Equal(4, Data.GetNumberOfWorlds());
        }
        // GetWorld also moves the scene cursor, so the next GetNextScene returns that world's
        // second level.
        Assert.Equal("Level3-0", Data.GetWorld(3));
        Assert.Equal("Level3-1", Data.GetNextScene());

        // These are the flags asserted after this call. Each EnableNextPowerup turns on one more
        // flag, index 3 first, so two more calls leave all five set.
        Data.EnablePowerupsUntil(3);
        Assert.Equal(new[] { true, true, false, false, true }, Data.powerups);
        Data.EnableNextPowerup();
        Assert.Equal(new[] { true, true, false, true, true }, Data.powerups);
        Data.EnableNextPowerup();
        Data.EnableNextPowerup();
        Assert.All(Data.powerups, Assert.True);
        // Split returns one more piece than there are matches, hence the minus one. Exactly two
        // unlock messages are expected since the last Launch.
        Assert.Equal(2, Play.Log.Split("unlocked:").Length - 1);
    }

    [Fact]
    public void DamageDoublesOnAChangeOfPowerChangesTheBallByPowerAndShattersItOnce()
    {
        Play.World(2);
        var ball = Play.Find("bola");
        var enemy = ball.GetComponent<BasicEnemy>();
        // Steps two frames first so the latest hit has changed the velocity. It then returns the
        // horizontal speed halved.
        float Speed()
        {
            Play.Frames(2);
            return Math.Abs(ball.GetComponent<Rigidbody2D>().velocity.x) / 2;
        }
        Color Tint() => ball.GetComponent<SpriteRenderer>().color;

        // Repeated power-1 hits of 10 stack: green and blue fall 1 → 0.9 → 0.8. A hit with a new
        // power replaces the tint and sets the scale and speed for that power.
        enemy.DamageProcess(10, 1);
        Play.Same(new Color(1, 0.9f, 0.9f), Tint());
        Assert.Equal(1.3f, Speed(), 0.01f);
        enemy.DamageProcess(10, 1);
        Play.Same(new Color(1, 0.8f, 0.8f), Tint());
        enemy.DamageProcess(10, 3);
        Play.Same(new Color(0.6f, 1, 0.6f), Tint());
        Assert.Equal(1.4f, ball.transform.localScale.x, 0.001f);
        Assert.Equal(1.6f, Speed(), 0.01f);
        enemy.DamageProcess(5, 2);
        Play.Same(new Color(1, 1, 0.5f), Tint());
        enemy.DamageProcess(10, 4);
        Play.Same(new Color(0.3f, 1, 1), Tint());
        Assert.Equal(0.44f, Speed(), 0.01f);

        // Two lethal hits in a row must still leave only one fractured child. They also remove the
        // enemy script and the damage area's script.
        enemy.DamageProcess(100, 4);
        enemy.DamageProcess(100, 1);
        Play.Frames(1);
        Assert.Single(Enumerable.Range(0, ball.transform.childCount), i => ball.transform.GetChild(i).name == "bolaFractured(Clone)");
        Assert.Null(ball.GetComponent<BasicEnemy>());
        Assert.Null(ball.transform.Find("damage area").GetComponent<DamageArea>());
    }

    [Fact]
    public void DamagePopupPadsWithTheBlankCapsLongNumbersAndClearsAfterItsTime()
    {
        Play.World(2);
        var popup = Play.Get<DamagePopup>("damage popup");
        string Shown() => string.Concat(Enumerable.Range(0, 3).Select(i => popup.transform.GetChild(i).GetComponent<SpriteRenderer>())
            .Select(r => r.sprite.name == "blank" ? "_" : r.sprite.name));
        Color Colour() => popup.transform.GetChild(2).GetComponent<SpriteRenderer>().color;

        // Damage adds up, so 7.4 then 5 shows "12". Blanks pad the left, 5000 caps at 999, and a
        // value below one still shows as 1. The tint follows the power: 2 gives yellow and 4 gives
        // cyan.
        popup.SetDamage(7.4f, 2);
        Assert.Equal("__7", Shown());
        Play.Same(Color.yellow, Colour());
        popup.SetDamage(5, 2);
        Assert.Equal("_12", Shown());
        popup.SetDamage(5000, 1);
        Assert.Equal("999", Shown());
        // The digits stay for at least 110 frames and clear by 130 frames, when the tint goes back
        // to white.
        Play.Frames(110);
        Assert.Equal("999", Shown());
        Play.Frames(20);
        Assert.Equal("___", Shown());
        Play.Same(Color.white, Colour());

        popup.SetDamage(0.2f, 4);
        Assert.Equal("__1", Shown());
        Play.Same(Color.cyan, Colour());
    }

    [Fact]
    public void ResultsTimeIsMinutesSecondsAndFlooredMilliseconds()
    {
        Play.Launch("ResultsScreen");
        var results = Play.Get<ResultsScreen>("ResultsScreen");
        // The private method is reached by reflection. Its list holds indices into "0123456789:.",
        // so 10 is the colon and 11 is the point.
        var convert = typeof(ResultsScreen).GetMethod("ConvertTimeToArray", BindingFlags.Instance | BindingFlags.NonPublic);
        string Shown(float t) => string.Concat(((List<int>)convert.Invoke(results, new object[] { t })).Select(i => "0123456789:."[i]));

        // 65.4583 s gives 1 min, 5 s and 458 ms. 65.9996 floors to .999 rather than rounding up to
        // 1:06, and 61000 minutes cap at 999:59.999.
        Assert.Equal("1:05.458", Shown(65.4583f));
        Assert.Equal("1:05.999", Shown(65.9996f));
        Assert.Equal("0:09.500", Shown(9.5f));
        Assert.Equal("999:59.999", Shown(61000 * 60f));
    }

    [Fact]
    public void CameraShakesForItsDurationOrWithoutEndAndLongerForMoreDamage()
    {
        Play.World(2);
        var camera = Play.Get<CameraManager>("Main Camera");
        var home = camera.transform.position;
        // A 0.5 duration keeps the camera within 0.15 of home after 29 frames, and it is back home
        // by frame 33. A duration of 0 shakes until StopCameraShake.
        camera.StartCameraShake(0.5f, 0.2f);
        Play.Frames(29);
        Assert.NotEqual(home, camera.transform.position);
        Assert.InRange(Play.Distance(camera.transform.position, home), 0, 0.15f);
        Play.Frames(4);
        Assert.Equal(home, camera.transform.position);

        camera.StartCameraShake(0, 0.2f);
        Play.Frames(300);
        Assert.NotEqual(home, camera.transform.position);
        camera.StopCameraShake();
        Play.Frames(1);
        Assert.Equal(home, camera.transform.position);

        // A 50-damage hit also shakes the camera, within a smaller 0.075 radius.
        Play.Get<BasicEnemy>("bola").DamageProcess(50, 1);
        Play.Frames(27);
        Assert.NotEqual(home, camera.transform.position);
        Assert.InRange(Play.Distance(camera.transform.position, home), 0, 0.075f);
    }

    [Fact]
    public void LockedPowersDoNothingAndTheFirstHeldPowerWins()
    {
        Play.World(3);
        var player = Play.Get<Player>("player");
        // In world 3, E and R change nothing. With W held first and Q added, W's power 4 wins, and
        // after W is let go Q gives power 1.
        Play.Frames(10, KeyCode.E);
        Play.Frames(10, KeyCode.E, KeyCode.R);
        Assert.Equal(0, player.GetActivePowerupNumber());
        Play.Same(Color.white, player.GetComponent<SpriteRenderer>().color);

        Play.Frames(10, KeyCode.W);
        Play.Frames(15, KeyCode.W, KeyCode.Q);
        Assert.Equal(4, player.GetActivePowerupNumber());
        Play.Same(Color.cyan, player.GetComponent<SpriteRenderer>().color);
        Play.Frames(15, KeyCode.Q);
        Assert.Equal(1, player.GetActivePowerupNumber());
        Play.Same(Color.red, player.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void ItemPowerIsClampedToTheLastColour()
    {
        Play.Jump(1);
        var item = Play.Get<Item>("item");
        // An out-of-range power is clamped to 4 within two frames, and no exception is logged.
        item.powerup = 9;
        Play.Frames(2);
        Assert.Equal(4, item.powerup);
        Assert.DoesNotContain("Exception", Play.Log);
    }
}
