using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part: sets up the stand-in, loads HomePage with the game's own classes and
/// runs the player loop. Each argument is a tap on what the scene names so (play, skip, L1..L7,
/// home, shop, a level's tools and icons); A:B, a drag from A that rubs over B along its axes and lets
/// go on its centre; A:B:C..., a drag from A through the centre of each further object; A@B, a drag
/// from A once around B's centre; or wait, four seconds with no input. It prints each
/// scene it loads, each sound that plays and the progress it saves.
/// Usage: Example [--progress FILE] [--assets DIR] word...
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string progress = "progress.txt";
        string assets = "StreamingAssets";
        var words = args.ToList();
        for (int i = words.Count - 2; i >= 0; i--)
        {
            if (words[i] == "--progress") { progress = words[i + 1]; words.RemoveRange(i, 2); }
            else if (words[i] == "--assets") { assets = words[i + 1]; words.RemoveRange(i, 2); }
        }

        Scenes.Setup(Path.GetFullPath(assets), Path.GetFullPath(progress));
        Scenes.Loaded = scene => Console.WriteLine("scene: " + scene);
        Host.OnSound = clip => Console.WriteLine("  sound: " + clip);
        Host.Log = (kind, text) => { if (kind != "log") Console.WriteLine($"  {kind}: {text}"); };

        SceneManager.LoadScene("HomePage");
        Host.Run(1);
        foreach (var word in words)
        {
            Console.WriteLine("> " + word);
            var saved = Saved(progress);
            var turn = word.Split('@');
            var named = (turn.Length == 2 ? turn : word.Split(':')).Select(Scenes.Named).ToArray();
            bool open = word == "wait" || named.All(go => go);
            if (open)
            {
                if (word == "wait") { }
                else if (turn.Length == 2) Turn(named[0].transform.position, named[1].transform.position);
                else if (named.Length == 1) Host.Click(named[0]);
                else if (named.Length == 2)
                {
                    var size = Extent(named[1]);
                    Scribble(named[0].transform.position, named[1].transform.position, size.x, size.y, named[1].transform.rotation.eulerAngles.z);
                }
                else DragPath(10, named.Select(go => go.transform.position).ToArray());
                Settle();
            }
            var now = Saved(progress);
            foreach (var line in now.Except(saved)) Console.WriteLine("  progress: " + line);
            if (!open) Console.WriteLine($"  nothing happens: '{word}' is not open here");
        }
    }

    /// <summary>Four seconds, or while a loading screen or a level's storyboard holds the player, four more after it.</summary>
    static void Settle()
    {
        Host.Run(4);
        if (!Waiting()) return;
        while (Waiting()) Host.Frame();
        Host.Run(4);
    }

    static bool Waiting() => Loading.isLoading || UnityEngine.Object.FindObjectOfType<StoryBoardPopup>();

    /// <summary>What b covers in world units: its box collider, its painter's canvas, else its UI rect.</summary>
    static Vector3 Extent(GameObject b)
    {
        var box = b.GetComponent<BoxCollider2D>();
        var painter = b.GetComponent<RenderTexturePainter>();
        Vector3 size = box ? box.size : painter ? new Vector3(painter.canvasWidth, painter.canvasHeight) * (1 / painter.pixelsPerUnit)
            : b.transform is RectTransform rect ? rect.sizeDelta : Vector3.one;
        return Vector3.Scale(size, b.transform.lossyScale);
    }

    /// <summary>Presses at the first world point, passes through the others (steps frames each leg), releases.</summary>
    public static void DragPath(int steps, params Vector3[] points)
    {
        Host.PointerDown(Host.ScreenPoint(points[0]));
        for (int i = 1; i < points.Length; i++)
            for (int s = 1; s <= steps; s++)
                Host.PointerMove(Host.ScreenPoint(Vector3.Lerp(points[i - 1], points[i], (float)s / steps)));
        Host.PointerUp();
    }

    /// <summary>Presses at from, moves to and fro over a w by h area around center along axes turned by degrees,
    /// rows 0.2 apart, then lets go on center.</summary>
    public static void Scribble(Vector3 from, Vector3 center, float w, float h, float degrees = 0)
    {
        var turn = Quaternion.Euler(0, 0, degrees);
        var points = new List<Vector3> { from };
        for (float y = -h / 2; y <= h / 2 + 0.01f; y += 0.2f)
        {
            points.Add(center + turn * new Vector3(-w / 2, y));
            points.Add(center + turn * new Vector3(w / 2, y));
        }
        points.Add(center);
        DragPath(10, points.ToArray());
    }

    /// <summary>Presses at from and turns once anticlockwise around center in 15 degree steps, then lets go.</summary>
    static void Turn(Vector3 from, Vector3 center)
    {
        var points = new Vector3[25];
        for (int i = 0; i < points.Length; i++) points[i] = center + Quaternion.Euler(0, 0, i * 15) * (from - center);
        DragPath(1, points);
    }

    static string[] Saved(string file) => File.Exists(file) ? File.ReadAllLines(file) : new string[0];
}
