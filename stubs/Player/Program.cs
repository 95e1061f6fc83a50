// The player: the engine's part (not the game). It loads the start scene, runs the frames and
// turns command lines from standard input into the engine's input; no game rules live here.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Hosting;

public static class Program
{
    static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    static double waitUntil;

    static int Main()
    {
        try { Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false); } catch { }
        new Thread(ReadInput) { IsBackground = true }.Start();
        StartScene();
        var clock = Stopwatch.StartNew();
        double next = 0;
        bool done = false;
        while (!done && !Host.QuitRequested)
        {
            Host.Frame();
            done = Commands.Run(lines, ref waitUntil);
            next += Host.FrameSeconds;
            double ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else if (ahead < -0.25) next = clock.Elapsed.TotalSeconds; // too far behind: no catching up
        }
        Host.Quit();
        Console.Out.Flush();
        Environment.Exit(0); // as the engine ends its process, whatever threads the scripts left
        return 0;
    }

    /// <summary>The start scene as the engine loads it: the UI root with its camera and the
    /// loading screen, then the object holding GameCenter (whose Awake finds the UI root).</summary>
    public static void StartScene()
    {
        var root = new GameObject("UI Root");
        var camera = new GameObject("Camera");
        camera.transform.parent = root.transform;
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        var anchor = new GameObject("Anchor");
        anchor.transform.parent = camera.transform;
        new GameObject("LoadingUI").transform.parent = anchor.transform;
        UnityEngine.Object.DontDestroyOnLoad(root);
        var center = new GameObject("GameCenter");
        UnityEngine.Object.DontDestroyOnLoad(center);
        center.AddComponent<GameCenter>();
    }

    /// <summary>Standard input, one command a line; null marks its end.</summary>
    static void ReadInput()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null) lines.Add(line);
        lines.Add(null);
    }
}
