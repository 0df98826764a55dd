/*
 * Runs the Example program in its own dotnet process and checks the trace it prints. RunExample
 * fails the case on a nonzero exit code or on any printed "error:" or "exception:" text, and
 * InOrder matches the expected lines against the output it returns. One case plays a new game
 * through the story and then, after Restart, enters all seven levels. The other runs each of the
 * README's seven level lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace GameTests
{
    public class ExampleTests : GameTest
    {
        /// <summary>
        /// The arguments go in a fixed order: the Example.dll beside the test binaries, a progress
        /// file in this test's Dir, the shipped assets, then the command words. Every run in one
        /// test therefore points at the same progress file.
        /// </summary>
        string RunExample(params string[] words)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            start.ArgumentList.Add("--progress");
            start.ArgumentList.Add(Path.Combine(Dir, "prefs.txt"));
            start.ArgumentList.Add("--assets");
            start.ArgumentList.Add(Shipped);
            foreach (var word in words) start.ArgumentList.Add(word);
            using var run = Process.Start(start);
            // Standard output is read to its end before WaitForExit, so the child cannot stall on
            // a full output pipe while the test waits for it to exit.
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain("error:", output);
            Assert.DoesNotContain("exception:", output);
            return output;
        }

        /// <summary>Each line is printed, after the one before it.</summary>
        static void InOrder(string output, params string[] lines)
        {
            int at = 0;
            foreach (var line in lines)
            {
                // Each search starts where the previous match ended. For the lines "a", "a" in "a
                // b a", the first is found at 0, at becomes 1, and the second is found at 4.
                int found = output.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(found >= 0, $"'{line}' is not printed after position {at}:\n{output}");
                at = found + line.Length;
            }
        }

        [Fact]
        public void TheExampleStartsANewGameThroughTheStoryThenASecondRunEntersEachReachedLevelFromTheMap()
        {
            var first = RunExample("play", "skip", "skip", "skip", "L3", "L1");
            InOrder(first, "scene: StoryPage", "sound: story/3", "scene: MapPage", "> L3", "scene: Level1", "progress: CurrentLv=1");
            // No scene is printed between the "> L3" and "> L1" echoes, so tapping level 3 on a
            // fresh map opens nothing.
            Assert.DoesNotContain("scene:", first.Substring(first.IndexOf("> L3"), first.IndexOf("> L1") - first.IndexOf("> L3")));

            Restart();
            UnlockManager.instance.SetMapLevel(7);
            var second = RunExample("play", "L1", "BtnMap", "L2", "BtnMap", "L3", "BtnMap", "L4", "BtnMap", "L5", "BtnMap", "L6", "BtnMap", "L7");
            Assert.DoesNotContain("StoryPage", second);
            // Each level is matched from the start of the output. This checks each level's own
            // map, tap, scene and sound order, but not that level 2 comes after level 1.
            for (int level = 1; level <= 7; level++)
                InOrder(second, "scene: MapPage", "> L" + level, "scene: Level" + level, "sound: story/" + level);
        }

        [Fact]
        public void TheReadmeLevelLinesPlayEachLevelFromTheMapToItsEndAndOpenTheNext()
        {
            // The README's own --progress path is part of the prefix that is cut off, so
            // RunExample's progress file takes its place. The rest of each line is split on single
            // spaces.
            const string start = "    dotnet run --project example -- --progress /tmp/new.txt ";
            var lines = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(Shipped), "README.md")).Where(line => line.StartsWith(start)).ToArray();
            // The line at index level - 1 is taken to be that level's walkthrough.
            Assert.Equal(7, lines.Length);
            for (int level = 1; level <= 7; level++)
            {
                var run = RunExample(lines[level - 1].Substring(start.Length).Split(' '));
                Assert.DoesNotContain("nothing happens", run);
                InOrder(run, "scene: Level" + level, "progress: UnlockMapLevel=" + (level + 1));
                if (level == 1) InOrder(run, "scene: Level1", "sound: lv1/5", "scene: MapPage", "progress: UnlockMapLevel=2");
            }
        }
    }
}
