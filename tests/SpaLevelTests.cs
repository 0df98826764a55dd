/*
 * Plays level 3, which opens with a phone story and then runs the tear, comb, eye drop, acne, mask
 * and shower steps in order. Each step is checked by its flag, its tick icon and the objects it
 * removes or shows. The acne spots open a popup driven by raw screen touches, so its coordinates
 * come from the popup's container. The second test checks that giving up on a spot leaves it
 * available to squeeze again.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class SpaLevelTests : GameTest
    {
        [Fact]
        public void TheSpaStepsFollowThePhoneStoryAndEndTheLevel()
        {
            Play(3);
            var page = SpaPageManager.Instance;
            var view = page.viewController;
            var ok = page.uiController.benchOkArray;
            // The story's last clip marks its end; the view only becomes active after it, and the
            // story controller is destroyed, which the next assert checks through Unity's
            // false-on-destroyed comparison.
            Assert.True(RunUntil(() => Count("lv3/story/6") == 1, 20));
            Assert.True(RunUntil(() => view.gameObject.activeSelf, 5));
            Assert.False(page.storyController);
            Host.Run(4);

            // After this drag the first tick is still at zero scale; the step only completes once
            // the tool is dragged onto Tear2 again below.
            DragPath(10, Pos("TearTool"), Pos("Tear1"), Pos("Tear2"), Pos("Tear2"), Pos("Tear2"));
            Host.Run(2.5f);
            Assert.Equal(Vector3.zero, ok[0].localScale);
            DragTo("TearTool", Pos("Tear2"));
            Host.Run(0.5f);
            Assert.True(page.STEP_1);
            Assert.Equal(Vector3.one, ok[0].localScale);

            var hair = Pos("HairArea");
            var points = new Vector3[22];
            points[0] = Pos("CombTool");
            // Points alternate 0.8 units left and right of the hair area's centre, giving 21
            // points after the comb start, or 20 sweeps; that fills the progress bar to exactly 1.
            for (int i = 1; i < points.Length; i++) points[i] = hair + new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0);
            DragPath(10, points);
            Assert.Equal(1f, page.uiController.progressBar.fillAmount);
            Host.Run(0.5f);
            Assert.True(view.hairs[2].gameObject.activeSelf);
            // The old hair object has been destroyed, which a false Unity comparison shows.
            Assert.False(view.hairs[1]);
            Assert.Equal(Vector3.one, ok[1].localScale);

            DragTo("DropTool", Pos("RedEye1"));
            // Four seconds per eye let the drop animation finish before the next drag.
            Host.Run(4);
            DragTo("DropTool", Pos("RedEye2"));
            Host.Run(4);
            Assert.True(page.STEP_3);
            Assert.Equal(Vector3.one, ok[2].localScale);

            DragTo("HandTool", Pos("Spot1"));
            Host.Run(1);
            var acne = Find<AncePopupController>();
            // Touches are in screen pixels, so the popup's world position is converted first.
            var center = Host.ScreenPoint(acne.container.position);
            // Two fingers 40 pixels apart, then all lifted, before the one-finger drags.
            Host.Touches(center - new Vector2(20, 0), center + new Vector2(20, 0));
            Host.Touches();
            // A 10-pixel drag does not finish the squeeze; the 40-pixel drag that follows does,
            // and the popup then closes with one spot left.
            Host.Drag(center, center + new Vector2(10, 0), 2);
            Assert.False(acne.squeeze.finish);
            Host.Drag(center, center + new Vector2(40, 0), 4);
            Host.Run(1.5f);
            Assert.Null(Find<AncePopupController>());
            Assert.Equal(1, view.anceContainer.childCount);
            DragTo("HandTool", Pos("Spot2"));
            Host.Run(1);
            Host.Touches(center - new Vector2(20, 0), center + new Vector2(20, 0));
            // On the second spot, two fingers spreading from 40 to 120 pixels apart finish the
            // squeeze without any drag.
            Host.Touches(center - new Vector2(60, 0), center + new Vector2(60, 0));
            Host.Touches();
            Host.Run(2);
            Assert.Equal(0, view.anceContainer.childCount);
            Assert.True(page.STEP_4);
            Assert.Equal(Vector3.one, ok[3].localScale);

            Tap("BtnMask");
            Host.Run(1);
            var mask = Find<MaskPopup>();
            // Bottles 1, 3 and 7 are poured into the bowl in this order, each given 1.5 s.
            foreach (var id in new[] { "1", "3", "7" })
            {
                DragPath(10, mask.bottlesContainer.Find(id).position, mask.bowContainer.position);
                Host.Run(1.5f);
            }
            Tap("SwitchCollider");
            Host.Run(3.5f);
            // Switching the blender on plays its sound exactly once.
            Assert.Equal(1, Count("Effect/Perfume/blender"));
            DragPath(10, mask.bowTop.position, mask.perfumeBottle.position);
            Host.Run(2.5f);
            Assert.Null(Find<MaskPopup>());
            Scribble("MaskFull", Pos("MaskPainter"), 1, 1);
            Host.Run(1);
            Assert.Equal(Vector3.one, ok[4].localScale);
            // Painting the mask shows the fifth tick but does not yet set STEP_5; the shower that
            // follows is needed for that.
            Assert.False(page.STEP_5);
            Scribble("Shower", Pos("MaskPainter"), 1, 1);
            // The shower clears what the mask painter had painted.
            Assert.Equal(0, view.maskPainter.paintedCount);
            Host.Run(1);
            Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
            Assert.True(Arrive<MapPageManager>(5));
        }

        [Fact]
        public void AnAcneSpotGivenUpOnceCanBeSqueezedAfterwards()
        {
            Play(3);
            var view = SpaPageManager.Instance.viewController;
            // Without waiting on the story's sounds, this allows up to 25 s for the view to
            // appear.
            Assert.True(RunUntil(() => view.gameObject.activeSelf, 25));
            Host.Run(4);
            DragTo("HandTool", Pos("Spot1"));
            Host.Run(1);
            // Giving up closes the popup without removing the spot, so the same spot opens a new
            // popup and one 40-pixel drag then clears it.
            Tap("BtnGiveUp");
            Host.Run(1.5f);
            Assert.Null(Find<AncePopupController>());
            DragTo("HandTool", Pos("Spot1"));
            Host.Run(1);
            var acne = Find<AncePopupController>();
            Assert.NotNull(acne);
            var center = Host.ScreenPoint(acne.container.position);
            Host.Drag(center, center + new Vector2(40, 0), 4);
            Host.Run(1.5f);
            Assert.Equal(1, view.anceContainer.childCount);
        }
    }
}
