using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GameTests
{
    public class ExampleTests : GameTest
    {
        string RunExample(params string[] words)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            start.ArgumentList.Add("--progress");
            start.ArgumentList.Add(Path.Combine(Dir, "progress.txt"));
            foreach (var word in words) start.ArgumentList.Add(word);
            using var run = Process.Start(start);
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
            return output;
        }

        [Fact]
        public void TheExampleStartsANewGameThroughTheStoryThenASecondRunGoesStraightToTheMap()
        {
            var first = RunExample("play", "skip", "skip", "skip", "L3", "L1");
            Assert.True(first.IndexOf("scene: StoryPage") < first.IndexOf("sound: story/3"));
            Assert.True(first.IndexOf("sound: story/3") < first.IndexOf("scene: MapPage"));
            Assert.Contains("nothing happens: 'L3'", first);
            Assert.Contains("scene: Level1 reached", first);
            Assert.Contains("progress: CurrentLv=1", first);

            var second = RunExample("play");
            Assert.Contains("scene: MapPage", second);
            Assert.DoesNotContain("StoryPage", second);
        }
    }
}
