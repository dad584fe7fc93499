using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the game as Unity would, then runs the typed commands one a line. With "fetch" it runs the
/// Airtable compiler as the editor's Automator does.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        if (args.Length > 0 && args[0] == "fetch") {
            ScriptableObject.CreateInstance<Automator>().FetchAirtableData();
            return 0;
        }
        Start();
        Console.WriteLine("Commands: click NAME, tap X Y, drag X1 Y1 X2 Y2, wait SECONDS, show, pause, quit");
        string line;
        while ((line = Console.ReadLine()) != null) {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (!Execute(line)) return 0;
        }
        Execute("quit");
        return 0;
    }

    public static void Start() {
        Scenes.Register();
        Host.LoadScene("Splash");
        Host.Frame();
    }

    /// <summary>Runs one command and the frames it takes; false once the game has quit.</summary>
    public static bool Execute(string line) {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        var rest = line.Trim().Substring(words[0].Length).Trim();
        try {
            switch (words[0]) {
                case "click":
                    if (!Host.Click(rest)) Console.WriteLine("No button '" + rest + "' to click here.");
                    Host.Frame();
                    break;
                case "tap":
                    Drag(Number(words[1]), Number(words[2]), Number(words[1]), Number(words[2]), 0);
                    Host.RunSeconds(0.5f);
                    break;
                case "drag":
                    Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]), 15);
                    Host.RunSeconds(1f);
                    break;
                case "wait":
                    Host.RunSeconds(Number(words[1]));
                    break;
                case "show":
                    Console.Write(Host.Screen());
                    break;
                case "pause":
                    Host.Broadcast("OnApplicationPause", true);
                    Host.Frame();
                    Host.Broadcast("OnApplicationPause", false);
                    break;
                case "quit":
                    Host.Broadcast("OnApplicationQuit");
                    PlayerPrefs.Save();
                    return false;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        } catch (IndexOutOfRangeException) {
            Console.WriteLine("Missing numbers after " + words[0]);
        } catch (FormatException) {
            Console.WriteLine("Not a number in: " + line);
        }
        return true;
    }

    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>A finger down at the first world point, moved over the frames to the second, held there as
    /// long again, then lifted. Both points are turned into screen points before it moves, as a finger
    /// stays on the glass while the view scrolls under it.</summary>
    static void Drag(float x1, float y1, float x2, float y2, int moveFrames) {
        var from = Camera.main.WorldToScreenPoint(new Vector3(x1, y1));
        var to = Camera.main.WorldToScreenPoint(new Vector3(x2, y2));
        Input.Set(true, true, false, from);
        Host.Frame();
        for (int i = 1; i <= 2 * moveFrames; i++) {
            float t = Math.Min(1f, (float)i / moveFrames);
            Input.Set(false, true, false, new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
            Host.Frame();
        }
        Input.Set(false, false, true, to);
        Host.Frame();
        Input.Set(false, false, false, to);
    }
}
