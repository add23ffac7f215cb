// The start: does the engine's part. It registers the scenes (Scenes.cs), loads the first one and runs frames,
// feeding input from a script, one command a line (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Runs the script given as the only argument and returns 0, or prints usage and returns 2 when
    /// the argument count differs from one.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- SCRIPT");
            return 2;
        }
        // One seed: a script plays out the same on every run.
        UnityEngine.Random.InitState(1);
        Scenes.Start();
        foreach (string raw in File.ReadAllLines(args[0]))
        {
            string line = raw.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A path with spaces goes in double quotes.
            if (!Run(Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray())) break;
            if (Host.QuitRequested) break;
        }
        return 0;
    }

    /// <summary>
    /// Returns false only for quit, which ends the script. An unknown command throws, and a missing
    /// argument fails on the array index.
    /// </summary>
    private static bool Run(string[] cmd)
    {
        switch (cmd[0])
        {
            case "wait": Host.Run(Number(cmd[1])); return true;
            case "click":
                // With two paths, the first object is clicked at the screen point of the second
                // object's position.
                if (cmd.Length > 2) Host.Click(Target(cmd[1]), Camera.main.WorldToScreenPoint(Target(cmd[2]).transform.position));
                else Host.Click(Target(cmd[1]));
                Host.Frame();
                return true;
            case "down": Host.PointerDown(Target(cmd[1])); Host.Frame(); return true;
            // Without a path, up releases a drag held by an earlier drag ... hold.
            case "up": if (cmd.Length > 1) Host.PointerUp(Target(cmd[1])); else Host.DragRelease(); Host.Frame(); return true;
            case "drag":
                Host.DragBegin(Target(cmd[1]), new Vector2(Number(cmd[2]), Number(cmd[3])));
                // The drag is released at once unless the fifth token is hold. For example, drag X
                // 3 0 hold keeps it held until a later up.
                if (cmd.Length < 5 || cmd[4] != "hold") Host.DragRelease();
                Host.Frame();
                return true;
            case "drop":
                // The drop target is set only while the fixed (10, 10) drag runs, then cleared.
                Host.DropTarget = Target(cmd[2]);
                Host.Drag(Target(cmd[1]), new Vector2(10, 10));
                Host.DropTarget = null;
                Host.Frame();
                return true;
            // Pause advances no frame; resume advances one.
            case "pause": Host.ApplicationPause(true); return true;
            case "resume": Host.ApplicationPause(false); Host.Frame(); return true;
            case "screen": Console.Write(Scenes.Screen()); return true;
            case "version": Application.version = cmd[1]; return true;
            case "quit": Application.Quit(); return false;
        }
        throw new ArgumentException("unknown command: " + cmd[0]);
    }

    /// <summary>
    /// The invariant culture makes 0.5 parse the same on every machine.
    /// </summary>
    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    private static GameObject Target(string path)
    {
        var go = Host.FindByPath(path);
        if (go == null) throw new ArgumentException("no object at " + path);
        return go;
    }
}
