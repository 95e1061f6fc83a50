// The player: the engine's part (not the game). Command lines from standard input become the
// engine's input (taps, presses, drags, keys, typed text), `screen` prints what is shown and
// `where` where one thing is.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Hosting;

static class Commands
{
    const string Help = "commands: click NAME | press NAME | release NAME | type NAME TEXT | drag NAME DX DY | key KEYCODE | "
        + "wait SECONDS | screen | where NAME | pause | resume | scene NAME | quit";

    /// <summary>Runs the waiting commands until a `wait` holds the rest back; true when the player
    /// should stop (quit, or the end of the input).</summary>
    public static bool Run(BlockingCollection<string> lines, ref double waitUntil)
    {
        while (Time.unscaledTime >= waitUntil && lines.TryTake(out var line))
        {
            if (line == null) return true;
            try
            {
                if (One(line.Trim(), ref waitUntil)) return true;
            }
            catch (Exception e) { Say(line.Trim() + ": " + e.Message); }
        }
        return false;
    }

    static bool One(string line, ref double waitUntil)
    {
        if (line.Length == 0) return false;
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        switch (cmd)
        {
            case "click": UICamera.Click(Find(rest)); break;
            case "press": UICamera.Press(Find(rest), true); break;
            case "release": UICamera.Press(Find(rest), false); break;
            case "type":
            {
                var (name, text) = First(rest);
                var input = Find(name).GetComponent<UIInput>() ?? throw new ArgumentException(name + " has no UIInput");
                input.value = text;
                break;
            }
            case "drag":
            {
                var w = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length < 3) throw new ArgumentException("drag NAME DX DY");
                var name = string.Join(" ", w.Take(w.Length - 2));
                UICamera.Drag(Find(Unquote(name)), new Vector2(Num(w[w.Length - 2]), Num(w[w.Length - 1])));
                break;
            }
            case "key":
                Host.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "wait": waitUntil = Time.unscaledTime + Num(rest); break;
            case "screen": Screen(); break;
            case "where":
            {
                // Where an object is drawn: "at PATH<tab>world x,y,z<tab>local x,y,z".
                var t = Find(rest).transform;
                Func<Vector3, string> xyz = v => string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", v.x, v.y, v.z);
                Console.WriteLine("at " + Host.PathOf(t.gameObject) + "\t" + xyz(t.position) + "\t" + xyz(t.localPosition));
                break;
            }
            case "pause": Host.Pause(true); break;
            case "resume": Host.Pause(false); break;
            case "scene": Host.OpenScene(rest); break;
            case "quit": return true;
            default: Say("unknown command: " + line + " (" + Help + ")"); break;
        }
        return false;
    }

    /// <summary>An active object by name or '/' path; a name with spaces may be quoted.</summary>
    static GameObject Find(string name)
    {
        name = Unquote(name);
        if (name.Length == 0) throw new ArgumentException("no object named");
        return Host.FindActive(name) ?? throw new ArgumentException("no active object " + name);
    }

    /// <summary>The first word (or "quoted words") and the rest of the line.</summary>
    static (string, string) First(string s)
    {
        int end = s.StartsWith("\"") ? s.IndexOf('"', 1) + 1 : s.IndexOf(' ');
        if (end <= 0) return (s, "");
        return (s.Substring(0, end), s.Substring(end).TrimStart());
    }

    static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Every active object that shows something, one line each: its path, then for each
    /// enabled widget a tab, its kind (label, sprite, input, slider), a tab and its value, with
    /// '\' as \\, new lines as \n and tabs as \t.</summary>
    static void Screen()
    {
        var sb = new StringBuilder("--- screen\n");
        foreach (var (path, go) in Host.AllActive())
        {
            var shown = new StringBuilder();
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                if (c == null || !c.enabled) continue;
                if (c is UILabel l) shown.Append("\tlabel\t" + Escape(l.text));
                else if (c is UISprite s) shown.Append("\tsprite\t" + Escape(s.spriteName));
                else if (c is UIInput i) shown.Append("\tinput\t" + Escape(i.value));
                else if (c is UIProgressBar b) shown.Append("\tslider\t" + b.value.ToString("0.###", CultureInfo.InvariantCulture));
            }
            if (shown.Length > 0) sb.Append(path).Append(shown).Append('\n');
        }
        Console.Write(sb.Append("--- end\n").ToString());
    }

    static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");

    static void Say(string text) => Console.WriteLine("player: " + text);
}
