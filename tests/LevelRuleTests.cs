/*
 * Checks the rules that level steps rely on, one piece at a time: the scribble threshold, a masked
 * painter, which bottles the mask popup accepts, the eye-gem cap, dial turn counting, stopping the
 * treadmill early, and shared versus owned block layers. Most cases build the piece directly
 * instead of playing a whole level.
 */
using solremex;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>The counts, thresholds and limits the level steps rest on.</summary>
    public class LevelRuleTests : GameTest
    {
        [Fact]
        public void AScribbleIsDoneOnceAtItsThresholdAndResetMeasuresAfresh()
        {
            var check = new ScribbleCheck { threshold = 0.6f };
            // Check compares painted over total with the threshold. 59/100 stays below 0.6 and
            // 60/100 reaches it. A later 100/100 returns false because the first crossing has
            // already been reported.
            Assert.False(check.Check(59, 100));
            Assert.True(check.Check(60, 100));
            Assert.False(check.Check(100, 100));
            check = new ScribbleCheck { threshold = 0.6f };
            check.Check(50, 100);
            check.Reset();
            // After Reset, the first Check at 70/100 still returns false, and only the following
            // one at 80/100 reports completion.
            Assert.False(check.Check(70, 100));
            Assert.True(check.Check(80, 100));
        }

        [Fact]
        public void APainterPaintsOnlyInsideItsMaskAndWipesOff()
        {
            var painter = new GameObject("Painter").AddComponent<RenderTexturePainter>();
            var mask = new Texture2D(100, 100);
            var pixels = new Color32[100 * 100];
            // x is i % 100, so columns 0 to 49 of each row are opaque and the mask leaves 50 × 100
            // = 5000 paintable pixels.
            for (int i = 0; i < pixels.Length; i++) pixels[i].a = (byte)(i % 100 < 50 ? 255 : 0);
            mask.SetPixels32(pixels);
            painter.maskTexture = mask;
            painter.Init();
            Assert.Equal(5000, painter.paintableCount);
            // The painter sits at the origin, so a point 0.3 to the right falls on the transparent
            // half and paints nothing. The left point paints.
            painter.Drawing(Host.ScreenPoint(new Vector3(0.3f, 0)));
            Assert.Equal(0, painter.paintedCount);
            painter.EndDraw();
            painter.Drawing(Host.ScreenPoint(new Vector3(-0.3f, 0)));
            Assert.InRange(painter.paintedCount, 1, 5000);
            painter.ShowScribbleComplete();
            Assert.Equal(5000, painter.paintedCount);
            painter.EndDraw();
            painter.Erasing(Host.ScreenPoint(new Vector3(-0.3f, 0)));
            Assert.InRange(painter.paintedCount, 1, 4999);
            painter.ClearCanvas();
            Assert.Equal(0, painter.paintedCount);
        }

        [Fact]
        public void OnlyTheMaskBottlesPourAndTheMixerWaitsForAllThree()
        {
            var mask = BasePopUp.Show<MaskPopup>("MaskPopup");
            Host.Run(1);
            var two = mask.bottlesContainer.Find("2");
            var home = two.position;
            // Bottle 2 dropped on the bowl returns to where it started, so it is not one of the
            // accepted bottles.
            DragPath(10, home, mask.bowContainer.position);
            Host.Run(1);
            Assert.Equal(home, two.position);
            Tap("SwitchCollider");
            foreach (var id in new[] { "1", "3" })
            {
                DragPath(10, mask.bottlesContainer.Find(id).position, mask.bowContainer.position);
                Host.Run(1);
            }
            Tap("SwitchCollider");
            Assert.Equal(0, Count("Effect/Perfume/blender"));
            // Two accepted bottles leave the third OK mark hidden and no blender effect. Only
            // bottle 7, the third, shows the mark and lets SwitchCollider start the blender.
            Assert.Equal(Vector3.zero, mask.smallBottlesContainer.Find("OK/3").localScale);
            DragPath(10, mask.bottlesContainer.Find("7").position, mask.bowContainer.position);
            Host.Run(1);
            Assert.Equal(Vector3.one, mask.smallBottlesContainer.Find("OK/3").localScale);
            Tap("SwitchCollider");
            Assert.Equal(1, Count("Effect/Perfume/blender"));
        }

        [Fact]
        public void EyeGemsStopAtTwentyAndTheClearIconRemovesThem()
        {
            new GameObject("Page").AddComponent<GamePageManager>();
            var eye = BasePopUp.Show<MakeupEyeShadowPopupController>("MakeupEyeShadowPopUp");
            Host.Run(1);
            eye.ShowSecondBar(eye.tagIcons);
            Host.Run(1.2f);
            // The 21st tap adds no gem and instead plays the error sound once.
            for (int i = 0; i < 21; i++) Tap("gem_1");
            var gems = eye.eyeContainer.Find("Diamods");
            Assert.Equal(20, gems.childCount);
            Host.Run(0.3f);
            Assert.Equal(1, Count("UI/Error"));
            Tap("gem_0");
            Assert.Equal(0, gems.childCount);
        }

        [Fact]
        public void TheDialSkipsJumpsAndCountsOnlyWholeTurns()
        {
            Play(5);
            Tap("Anim_8");
            Host.Run(0.5f);
            var dial = SportPageManager.Instance.viewController.circleSliderController;
            Vector3 At(float deg) => SportLevelTests.DialAt(dial, deg);
            Host.PointerMove(Host.ScreenPoint(At(10)));
            // The drag opens with a 60-degree jump to 70 and steps back to 20. It then moves in
            // 40-degree steps to 350, ends at 350/360 with no turn, and counts a turn only when it
            // crosses from 350 to 10.
            DragPath(1, At(10), At(70), At(40), At(20), At(80), At(120), At(160), At(200), At(240), At(280), At(320), At(350));
            Assert.Equal(0, dial.aroundCount);
            Assert.Equal(350f / 360, dial.PercentValue, 3);
            DragPath(1, At(350), At(10));
            Assert.Equal(1, dial.aroundCount);
        }

        [Fact]
        public void StoppingTheTreadmillEarlyCompletesNothing()
        {
            Play(5);
            var page = SportPageManager.Instance;
            Tap("Anim_7");
            Host.Run(0.5f);
            Tap("start");
            Host.Run(1.2f);
            Tap("add");
            Host.Run(2);
            // Stopping two seconds after add closes the selection page with no animation counted
            // and re-enables the start button.
            Tap("stop");
            Host.Run(6);
            Assert.False(page.selectPage.gameObject.activeSelf);
            Assert.Equal(0, page.selectPage.GetCompleteAnimationCount());
            Assert.True(page.uiController.displayStart.interactable);
        }

        [Fact]
        public void TheSharedBlockLayerGoesWithTheLastRemoveAndAnOwnedOneStays()
        {
            var shared = BlockLayer.Show(BlockLayer.Name.BlockLayer2, true, false);
            Assert.Same(shared, BlockLayer.Show());
            var owned = BlockLayer.Show("BlockLayer2", false);
            // The shared layer was shown twice, once directly and once through Show(). One Remove
            // is not enough to destroy it, even after a frame.
            BlockLayer.Remove();
            Host.Frame();
            Assert.True(shared);
            // A delayed Remove keeps the layer at 0.4 seconds and destroys it by 0.6. The owned
            // layer is untouched because it was never shared.
            BlockLayer.Remove(0.5f);
            Host.Run(0.4f);
            Assert.True(shared);
            Host.Run(0.2f);
            Assert.False(shared);
            Assert.True(owned);
        }
    }
}
