using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part: sets up the stand-in, loads HomePage with the game's own classes and
/// runs the player loop, tapping what each argument names (play, skip, L1..L7, home, shop). It
/// prints each scene it loads, each sound that plays and the progress it saves.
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
        for (int lv = 1; lv <= 7; lv++)
        {
            string level = "Level" + lv;
            Host.RegisterScene(level, () => Console.WriteLine($"scene: {level} reached (the example does not build the levels)"));
        }
        Host.OnSound = clip => Console.WriteLine("  sound: " + clip);
        Host.Log = (kind, text) => { if (kind != "log") Console.WriteLine($"  {kind}: {text}"); };

        SceneManager.LoadScene("HomePage");
        Host.Run(1);
        foreach (var word in words)
        {
            Console.WriteLine("> " + word);
            var saved = Saved(progress);
            int sounds = Host.Played.Count;
            if (Scenes.Targets.TryGetValue(word, out var target) && target)
            {
                Host.Click(target);
                Host.Run(4);
            }
            var now = Saved(progress);
            foreach (var line in now.Except(saved)) Console.WriteLine("  progress: " + line);
            if (Host.Played.Count == sounds && now.SequenceEqual(saved))
                Console.WriteLine($"  nothing happens: '{word}' is not open here");
        }
    }

    static string[] Saved(string file) => File.Exists(file) ? File.ReadAllLines(file) : new string[0];
}
