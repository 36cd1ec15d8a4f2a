/*
 * Test helpers for driving the game scene. Each load writes a saved state to a temp prefs file and
 * reloads the scene. After that, frames run at a fixed 60 per second, prefabs are spawned already
 * wired to the player, and named buttons can be pressed. Every helper works on the static scene
 * and the prefs file shared by all tests, which is why parallel test runs are disabled below.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts scene 0 as example/ builds it, from a saved state, and runs its frames.
public static class Play
{
    public static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "runner-tests-prefs.txt");

    public static GameManager Load(string saved = "")
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefsFile);
        // Spaces separate entries, so "curLife=10 curArmor=20" becomes two lines; a value holding
        // a space would be split apart.
        File.WriteAllText(prefsFile, saved.Replace(' ', '\n'));
        // Clears any held mouse state left over from the previous test.
        Input.mouseHeld = false;
        Scene.Load();
        return GameManager.Instance;
    }

    // Takes the spawned level away and lengthens the start platform into a straight track.
    public static GameManager LoadTrack(string saved = "")
    {
        Load(saved);
        return Track();
    }

    public static GameManager Track()
    {
        GameManager game = GameManager.Instance;
        // Deactivating the level's obstacles and platforms and clearing the enemy list leaves only
        // the lengthened start platform.
        foreach (GameObject spawned in game.spawnedObs.Concat(game.spawnedPlats))
        {
            spawned.SetActive(false);
        }
        game._control.spawnedEnemies.Clear();
        Find("StartPlatform").localScale = new Vector3(7, 10, 200);
        return game;
    }

    public static UpgradesManager Shop()
    {
        return Object.FindObjectsOfType<UpgradesManager>()[0];
    }

    public static Transform Find(string name)
    {
        return Object.FindObjectsOfType<Transform>().First(t => t.name == name);
    }

    public static GameObject Spawn(GameObject prefab, float x, float z)
    {
        // Every clone is placed at height -15; only x and z vary.
        GameObject clone = Object.Instantiate(prefab, new Vector3(x, -15, z), Quaternion.identity);
        clone.SetActive(true);
        Transform player = GameManager.Instance.Player;
        if (clone.GetComponent<CoinManager>() != null)
        {
            clone.GetComponent<CoinManager>().Player = player;
        }
        if (clone.GetComponent<EquipsManager>() != null)
        {
            clone.GetComponent<EquipsManager>().Player = player;
        }
        if (clone.GetComponent<EnemyManager>() != null)
        {
            clone.GetComponent<EnemyManager>().Player = player;
            // Enemies also join the controller's tracked list, the same list Track empties.
            GameManager.Instance._control.spawnedEnemies.Add(clone.transform);
        }
        return clone;
    }

    public static void Run(float seconds)
    {
        // Frames are seconds × 60, rounded, so 0.5 s runs 30 frames.
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            Scene.Frame();
        }
    }

    // Runs until the condition holds, failing after the given time.
    public static void RunUntil(Func<bool> condition, float seconds)
    {
        // The condition is checked before each frame, so no frame runs if it already holds; with 2
        // s the check fails once frame reaches 120.
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < seconds * 60, "not reached in " + seconds + " s");
            Scene.Frame();
        }
    }

    public static void Press(string command)
    {
        Scene.buttons[command].Press();
    }

    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Console output is restored even if the action throws; the exception then propagates
            // and the captured text is lost.
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
