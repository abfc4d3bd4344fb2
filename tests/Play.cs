using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the example's scene table and the stand-in's frame loop.</summary>
public static class Play
{
    private static readonly StringWriter log = new StringWriter();
    private static int logStart;

    static Play()
    {
        Scenes.Register();
        Host.Loaded += name => Scene = name;
    }

    /// <summary>The scene loaded last.</summary>
    public static string Scene { get; private set; }

    /// <summary>The distance between two points on screen, depth left out.</summary>
    public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    /// <summary>What Debug.Log printed since the last Launch.</summary>
    public static string Log => log.ToString().Substring(logStart);

    public static void Launch(string scene)
    {
        Console.SetOut(log);
        logStart = log.GetStringBuilder().Length;
        Host.Launch(scene);
    }

    public static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++) Host.Frame(keys);
    }

    /// <summary>Runs frames until the condition holds, at most the given number.</summary>
    public static void Until(Func<bool> condition, int most, params KeyCode[] keys)
    {
        for (int i = 0; !condition(); i++)
        {
            Assert.True(i < most, "still waiting after " + most + " frames in " + Scene);
            Host.Frame(keys);
        }
    }

    /// <summary>Chooses a difficulty (1 to 3) in the menu and waits for the title screen.</summary>
    public static void Menu(int difficulty)
    {
        Launch("DiffSettingScreen");
        // Data's static state starts as in a new process: power 0 alone and the first scene.
        Data.MakeAllPowerups(false);
        Data.EnablePowerup(0);
        Frames(2);
        for (int i = 1; i < difficulty; i++)
        {
            Frames(1, KeyCode.DownArrow);
            Frames(1);
        }
        Frames(1, KeyCode.Return);
        Data.GetFirstScene();
        Until(() => Scene == "MainScreen", 60);
    }

    /// <summary>Jumps to a world from the title (hold 0, press its number) and stops as its first level loads.</summary>
    public static void Jump(int world, int difficulty = 1)
    {
        Menu(difficulty);
        Frames(1, KeyCode.Alpha0);
        Frames(1, KeyCode.Alpha0, KeyCode.Alpha0 + world);
        Until(() => Scene == "Level" + world + "-0", 200);
    }

    /// <summary>Jumps to a world and waits until the player stands, free to move.</summary>
    public static void World(int world, int difficulty = 1)
    {
        Jump(world, difficulty);
        Until(() => Log.Contains("\nactivated: player"), 100);
        Frames(30);
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    public static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    public static void Same(Color expected, Color actual)
    {
        var e = new[] { expected.r, expected.g, expected.b, expected.a };
        var a = new[] { actual.r, actual.g, actual.b, actual.a };
        for (int i = 0; i < 4; i++) Assert.Equal(e[i], a[i], 0.001f);
    }

    public static Vector3 PlayerPosition => Find("player").transform.position;
}
