/*
 * Holds game-wide progress in static fields, which survive scene loads: deaths, start time,
 * unlocked powerups, difficulty and the ordered scene list. DiffSelection fills the scene list and
 * difficulty, and BasicEnemy reads difficulty for its health. Scene navigation moves a shared
 * iterator through the list, so GetFirstScene or GetWorld set the position that GetNextScene then
 * advances.
 */
using System.Collections.Generic;
using UnityEngine;

public class Data : MonoBehaviour
{
    private static int deathCounter = 0;
    private static float timeSinceStart = 0;
    /// <summary>
    /// Indexed like DamagePopup colours and LogPowerupData: 0 white, 1 red, 2 yellow, 3 green, 4
    /// blue. Only white starts unlocked.
    /// </summary>
    public static bool[] powerups = { true, false, false, false, false };
    /// <summary>
    /// Unlock order by powerup index: white, red, blue, green, yellow.
    /// </summary>
    private static int[] powerupOrder = { 0, 1, 4, 3, 2 };
    private static List<string> sceneList = new List<string>();
    private static int sceneIterator = 0;
    private static int difficulty = 1;
    private static int maxDifficulty = 3;

    /// <summary>
    /// Static counter with no bounds, so Remove can take it below zero.
    /// </summary>
    public class SquareCounter
    {
        private static int squareNumber;

        public static void Add()
        {
            squareNumber++;
        }

        public static void Remove()
        {
            squareNumber--;
        }

        public static int GetNumber()
        {
            return squareNumber;
        }

        public static void Reset()
        {
            squareNumber = 0;
        }
    }

    public class Timer
    {
        public static string FormattedTimeElapsed()
        {
            float time = Time.realtimeSinceStartup;
            int h = (int)Mathf.Floor(time / 60 / 60);
            int m = (int)Mathf.Floor(time / 60);
            int s = (int)Mathf.Floor(time);
            // Hundredths of a second, not milliseconds.
            float ms = Mathf.Round((time - s) * 100);

            // Parts are not zero-padded: 3725.456 s gives "1:2:5:46".
            return h + ":" + (m % 60) + ":" + (s % 60) + ":" + ms;
        }
    }

    public static void EnablePowerup(int x)
    {
        powerups[x] = true;
    }

    public static void EnablePowerupsUntil(int x)
    {
        // Starts at 1, so order slot 0 (white) is skipped. x = 3 enables red and blue.
        for (int i = 1; i < x; i++)
        {
            EnablePowerup(powerupOrder[i]);
        }
    }

    public static void MakeAllPowerups(bool b)
    {
        for (int i = 0; i < powerups.Length; i++)
        {
            powerups[i] = b;
        }
    }

    public static void EnableNextPowerup()
    {
        for (int i = 0; i < powerups.Length; i++)
        {
            // Unlocks the first locked powerup in powerupOrder and stops. The log shows the order
            // slot, not the powerup index.
            if (!powerups[powerupOrder[i]])
            {
                Debug.Log("unlocked: " + i);
                powerups[powerupOrder[i]] = true;
                return;
            }
        }
    }

    public static void LogPowerupData()
    {
        Debug.Log("r: " + powerups[1] + " y: " + powerups[2] + " g: " + powerups[3] + " b: " + powerups[4]);
    }


    public static void SetTimeSinceStart() {
        timeSinceStart = Time.realtimeSinceStartup;
    }

    public static float GetTimeSinceStart() {
        return timeSinceStart;
    }

    public static void AddOneDeath() {
        deathCounter++;
    }

    public static int GetDeathCount() {
        return deathCounter;
    }



    public static void SetDifficultyEasy()
    {
        difficulty = 1;
    }
    public static void SetDifficultyNormal()
    {
        difficulty = 2;
    }
    public static void SetDifficultyHard()
    {
        difficulty = 3;
    }
    public static int GetDifficulty()
    {
        return difficulty;
    }
    public static int GetMaxDifficulty()
    {
        return maxDifficulty;
    }


    public static void SetSceneList(List<string> l)
    {
        sceneList = l;
    }
    public static string GetNextScene()
    {
        // Pre-increments, so after GetFirstScene the next call returns list item 1.
        sceneIterator++;
        Debug.Log(sceneIterator);
        return sceneList[sceneIterator];
    }
    public static string GetFirstScene()
    {
        sceneIterator = 0;
        return sceneList[0];
    }
    public static string GetWorld(int x)
    {
        // Returns this name even when no scene matches, and in that case sceneIterator is left
        // unchanged.
        string tmp = "Level" + x + "-0";
        for (int i =0; i < sceneList.Count; i++)
        {
            if (sceneList[i].Contains(tmp))
            {
                sceneIterator = i;
                Debug.Log("deucerrto ||" + tmp);
                break;
            }
        }
        return tmp;
    }
    public static int GetNumberOfWorlds()
    {
        int count = 1;
        int i = 0;
        int res = 0;
        while (i < sceneList.Count)
        {
            // Counts worlds by finding "1-", "2-", ... in order while scanning once. For the list
            // DiffSelection builds, this gives 4.
            if (sceneList[i].Contains(count.ToString()+"-"))
            {
                res = count;
                count++;
            }
            i++;
        }
        return res;
    }
}
