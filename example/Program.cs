// The host: builds the scene, starts it and takes typed input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    private static bool mobile;

    public static void Main(string[] args)
    {
        // Any "mobile" argument picks the mobile build; it is kept so that restart rebuilds the
        // same kind.
        mobile = Array.IndexOf(args, "mobile") >= 0;
        GameScene.Build(mobile).Start();
        string line;
        // Ends at end of input, where ReadLine gives null, or when Run returns false, which only
        // quit does.
        while ((line = Console.ReadLine()) != null)
        {
            var words = Split(line);
            if (words.Count == 0)
            {
                continue;
            }
            if (!Run(words))
            {
                break;
            }
        }
    }

    private static bool Run(List<string> words)
    {
        var ok = true;
        switch (words[0])
        {
            case "wait" when words.Count == 2:
                Host.Wait(Number(words[1]));
                break;
            // A wrong word count matches no case and falls through to the help text.
            case "tap" when words.Count == 3:
                Host.TapGround(Number(words[1]), Number(words[2]));
                break;
            case "tap" when words.Count == 2:
                ok = Host.Tap(words[1]);
                break;
            case "click" when words.Count == 2:
                ok = Host.Click(words[1]);
                break;
            case "drag" when words.Count == 3:
                ok = Host.Drag(words[1], words[2]);
                break;
            case "pause":
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                break;
            case "show" when words.Count == 2:
                var shown = Host.Show(words[1]);
                ok = shown != null;
                shown?.ForEach(Console.WriteLine);
                break;
            case "show":
                Host.Show().ForEach(Console.WriteLine);
                // What shows no text: where the player stands, the fog and landscape colours, the loaded map chunks.
                Console.WriteLine($"World: player {UnityEngine.Object.FindObjectOfType<Player>()?.transform.position}, marker {(Host.Find("TargetMarker") != null ? "shown" : "hidden")}, fog {RenderSettings.fogColor}, landscape {Services.TileFactory?.material.color}, chunks {UnityEngine.Object.FindObjectsOfType<ChunkLoader>().Length}");
                break;
            case "restart":
                // As a phone reopens the app: the settings and the account's cloud saves stay.
                Engine.Quit();
                GameScene.Build(mobile, sameDevice: true).Start();
                break;
            case "quit":
                Engine.Quit();
                return false;
            default:
                // Returns before the check below, so an unknown command never prints the "nothing
                // active" line.
                Console.WriteLine("commands: wait S, tap NAME, tap X Z, click NAME, drag FROM TO, pause, resume, show, show NAME, restart, quit");
                return true;
        }
        if (!ok)
        {
            // Names the last word, which is the name looked up for tap, click and show.
            Console.WriteLine($"nothing active named {words[words.Count - 1]}");
        }
        return true;
    }

    private static float Number(string word)
    {
        // Invariant culture, so "0.5" parses the same whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits a line into words; "double quotes" keep a name with spaces together.
    /// </summary>
    private static List<string> Split(string line)
    {
        var words = new List<string>();
        // Quoted text lands at odd indices and stays whole, and the rest splits on spaces. 'tap
        // "Big Rock"' gives the parts "tap ", "Big Rock" and "", so the words are tap and Big
        // Rock.
        var parts = line.Trim().Split('"');
        for (int i = 0; i < parts.Length; i++)
        {
            if (i % 2 == 1)
            {
                words.Add(parts[i]);
            }
            else
            {
                words.AddRange(parts[i].Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
        }
        return words;
    }
}
