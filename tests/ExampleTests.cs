using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            start.ArgumentList.Add(Path.Combine(Dir, "prefs.txt"));
            start.ArgumentList.Add("--assets");
            start.ArgumentList.Add(Shipped);
            foreach (var word in words) start.ArgumentList.Add(word);
            using var run = Process.Start(start);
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
            Assert.DoesNotContain("scene:", first.Substring(first.IndexOf("> L3"), first.IndexOf("> L1") - first.IndexOf("> L3")));

            Restart();
            UnlockManager.instance.SetMapLevel(7);
            var second = RunExample("play", "L1", "BtnMap", "L2", "BtnMap", "L3", "BtnMap", "L4", "BtnMap", "L5", "BtnMap", "L6", "BtnMap", "L7");
            Assert.DoesNotContain("StoryPage", second);
            for (int level = 1; level <= 7; level++)
                InOrder(second, "scene: MapPage", "> L" + level, "scene: Level" + level, "sound: story/" + level);
        }

        [Fact]
        public void TheReadmeLevelLinesPlayEachLevelFromTheMapToItsEndAndOpenTheNext()
        {
            var run = RunExample(("play skip skip skip L1 HairTool:Hair hair_2 back BrowTool:Brows eyebrow_2 back EyeShadowTool:EyeZone color_3 " +
                "EyePaint:EyePaint BtnClose BtnBlusher blusher_2 back LipTool:MouthZone LipPaint:LipPaint BtnClose").Split(' '));
            Assert.DoesNotContain("nothing happens", run);
            InOrder(run, "scene: Level1", "sound: lv1/5", "scene: MapPage", "progress: UnlockMapLevel=2");

            string rub = " Handle:Slider Handle:Slider Handle:Slider", turn = string.Concat(Enumerable.Repeat(" Handle@Circle", 10));
            var lines = new[]
            {
                "play L2 BtnCake cream_1 BtnClose BtnJuice 1:BowlWater 2:BowlWater 3:BowlWater 4:BowlWater 5:BowlWater 6:BowlWater 7:BowlWater " +
                    "8:BowlWater Spoon:BowlWater JuiceFull:Cup1 BtnDesk desk_1 back FlowerTool:FlowerSpot flower_1 back CandleTool:Candles " +
                    "MatchTool:MatchBox:Candle1:Candle2:Candle3 wait wait",
                "play L3 wait wait wait wait wait TearTool:Tear1 TearTool:Tear2 CombTool:HairArea CombTool:HairArea DropTool:RedEye2 DropTool:RedEye1 " +
                    "HandTool:Spot2 Spot2:Spot1 HandTool:Spot1 Spot1:RedEye1 BtnMask 7:Bowl 1:Bowl 3:Bowl SwitchCollider BowTop:Perfume " +
                    "MaskFull:MaskPainter Shower:MaskPainter",
                "play L4 good4:box good5:box good3:box good2:box good1:box Btnsofa sofa_3 back Btnwindow window_1 back Btnwall wall_1 back Btnrug rug_3 back",
                "play BtnLater L5 Anim_1" + rub + " Anim_2" + rub + " Anim_3" + rub + " Anim_4" + rub + " Anim_5" + rub + " Anim_6" + rub +
                    " Anim_7 start add add add add add add add add wait Anim_8" + turn + " Anim_9" + rub + " wait",
                "play L6 Shampoo:HairArea Shower:HairArea Drier:HairWater Drier:HairWater Scissors:HairArea style_3 back DyeComb:HairArea color_2 back " +
                    "BtnHeadwear headwear_1 back",
                "play L7 top_2 pant_2 shoe_2 bracelet_1 coat_1 done wait wait wait wait",
            };
            for (int level = 2; level <= 7; level++)
            {
                run = RunExample(lines[level - 2].Split(' '));
                Assert.DoesNotContain("nothing happens", run);
                InOrder(run, "scene: Level" + level, "progress: UnlockMapLevel=" + (level + 1));
            }
        }
    }
}
