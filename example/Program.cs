/*
 * Reads standard input one line at a time until it ends, and turns each trimmed line into an
 * action on the scene that Scene.Load builds. A line that names a registered button presses it,
 * hold and release set the stubbed pointer, wait runs frames at 60 a second, and show prints the
 * screen. Anything else prints the usage text.
 */
using System;
using System.Globalization;
using UnityEngine;

// The start: loads scene 0 and plays it from commands typed one a line on standard input.
public static class Program
{
    /// <summary>
    /// {0} and {1} are filled from Screen.width and Screen.height when the text is printed at the
    /// end of Run.
    /// </summary>
    const string usage = "Commands, one a line:\n"
        + "  play                  press Play\n"
        + "  hold X Y              press and hold the pointer at screen pixel X, Y (the screen is {0} x {1})\n"
        + "  release               let go of the pointer\n"
        + "  wait SECONDS          let the game run\n"
        + "  buy | upgrades        open or close the Buy or Upgrades panel\n"
        + "  upgrade axe|armor|shield|life|wind|rage\n"
        + "  refill axe|armor|shield|life\n"
        + "  rewarded              watch the ad that doubles the round's coins (level panel)\n"
        + "  next                  go on to the next level (level panel)\n"
        + "  show                  print the screen";

    public static void Main()
    {
        Scene.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
        }
    }

    static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The command is echoed only when input comes from a file or pipe, so a transcript shows
        // which line caused each piece of output.
        if (Console.IsInputRedirected)
        {
            Console.WriteLine("> " + command);
        }
        // The words are joined again with single spaces, so "upgrade   axe" still matches the key
        // "upgrade axe". Button names are checked before any other command.
        if (Scene.buttons.TryGetValue(string.Join(" ", words), out Scene.Button button))
        {
            button.Press();
        }
        else if (words[0] == "hold" && words.Length == 3 && Number(words[1], out float x) && Number(words[2], out float y))
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.mouseHeld = true;
        }
        else if (command == "release")
        {
            Input.mouseHeld = false;
        }
        else if (words[0] == "wait" && words.Length == 2 && Number(words[1], out float seconds) && seconds >= 0)
        {
            // Seconds become a whole number of frames by rounding. For example, 0.5 gives 30
            // frames, 0.01 gives 0.6, which rounds to 1, and 0.005 gives 0.3, which rounds to 0
            // frames.
            for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
            {
                Scene.Frame();
            }
        }
        else if (command == "show")
        {
            Scene.Show();
        }
        else
        {
            // This also catches a hold or wait with the wrong word count, a number that does not
            // parse, or a negative wait.
            Console.WriteLine(usage, Screen.width, Screen.height);
        }
    }

    static bool Number(string word, out float value)
    {
        // The invariant culture makes "1.5" parse with a dot whatever the machine's locale is.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
