/*
 * Plays level 1 step by step: hair colour, brows, the eye-shadow popup with its tabs and gems,
 * blusher, then lipstick. It checks each step's result and the unlock of level 2. A second case
 * fills the hair source with red to show that picking a colour repaints hair that was already
 * coloured.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class MakeupLevelTests : GameTest
    {
        [Fact]
        public void TheFiveMakeupStepsEndTheLevel()
        {
            Play(1);
            var page = MakeupPageManager.Instance;
            var view = page.viewController;
            var ok = page.uiController.benchOkArray;

            Scribble("HairTool", Pos("Hair"), 1, 1);
            Host.Run(2.5f);
            Assert.True(view.colorHairIcons.gameObject.activeInHierarchy);
            Tap("hair_2");
            Host.Run(0.2f);
            Assert.Equal("makeup/rang_fa/2.png", view.hairColor.sourceTexture.name);
            Tap("back");
            Host.Run(1.5f);
            Assert.Equal(Vector3.one, ok[0].localScale);

            Scribble("BrowTool", Pos("Brows"), 1, 1);
            Host.Run(2.5f);
            // Once the brow scribble is done, the brow tool can no longer be dragged.
            Assert.False(view.eyebrowTool.drager.enabled);
            Tap("eyebrow_2");
            Assert.True(page.STEP_2);
            Tap("back");
            Host.Run(1.5f);

            DragTo("EyeShadowTool", Pos("EyeZone"));
            Host.Run(2.5f);
            var eye = Find<MakeupEyeShadowPopupController>();
            var paint = eye.eyePaint;
            DragPath(10, paint.transform.position + new Vector3(-0.8f, 0), paint.transform.position + new Vector3(0.8f, 0));
            Assert.True(paint.paintedCount > 0);
            // Picking color_0 wipes the eye canvas back to zero painted pixels.
            Tap("color_0");
            Assert.Equal(0, paint.paintedCount);
            Tap("color_3");
            DragPath(5, paint.transform.position, paint.transform.position + new Vector3(0.3f, 0));
            // The canvas must hold the exact colour the test expects for color_3.
            Assert.Contains(((Texture2D)paint.canvasMat.mainTexture).GetPixels32(), c => c.r == 0xFF && c.g == 0x5C && c.b == 0x22);
            Tap("TabEyelashes");
            Host.Run(1.2f);
            Tap("eyelash_2");
            Assert.True(eye.eyelash.gameObject.activeSelf);
            Tap("TabShadings");
            Host.Run(1.2f);
            Tap("shadingTop_1");
            Assert.True(eye.shadingTop.gameObject.activeSelf);
            Tap("TabGems");
            Host.Run(1.2f);
            Tap("gem_1");
            Tap("gem_1");
            var gems = eye.eyeContainer.Find("Diamods");
            var inside = gems.GetChild(0).gameObject;
            var outside = gems.GetChild(1).gameObject;
            // One gem is dropped 2 units right of the range collider and the other onto it. After
            // 0.6 seconds only the gem outside is destroyed.
            DragPath(5, outside.transform.position, eye.rangeCollider.transform.position + new Vector3(2, 0));
            DragPath(5, inside.transform.position, eye.rangeCollider.transform.position);
            Host.Run(0.6f);
            Assert.True(inside);
            Assert.False(outside);
            Tap("BtnClose");
            Host.Run(0.5f);
            Assert.True(page.STEP_3);
            // Closing the popup leaves two eye children, "right" then "left". The left one's
            // painter shares the popup's canvas texture, so its painting carries over.
            Assert.Equal(new[] { "right", "left" }, Enumerable.Range(0, 2).Select(i => view.eyeshadowContainer.GetChild(i).name));
            Assert.Same(paint.canvasMat.mainTexture, view.eyeshadowContainer.GetChild(1).GetComponentInChildren<RenderTexturePainter>().canvasMat.mainTexture);

            Tap("BtnBlusher");
            Host.Run(2.5f);
            Tap("blusher_2");
            Tap("back");
            Host.Run(1.5f);
            Assert.True(page.STEP_4);

            DragTo("LipTool", Pos("MouthZone"));
            Host.Run(2.5f);
            var lips = Find<MakeupLisptickPopupController>();
            DragPath(10, lips.lisptickPaint.transform.position + new Vector3(-0.5f, 0), lips.lisptickPaint.transform.position + new Vector3(0.5f, 0));
            Assert.True(lips.lisptickPaint.paintedCount > 0);
            Tap("BtnClose");
            Host.Run(0.5f);
            // The popup's mouth container is moved under the face's lip container.
            Assert.Same(lips.mouthContainer.parent, view.lipContainer);
            Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
            Assert.True(Arrive<MapPageManager>(5));
        }

        [Fact]
        public void APickedHairColourShowsInTheHairAlreadyPainted()
        {
            Play(1);
            var hair = MakeupPageManager.Instance.viewController.hairColor;
            // Every source pixel is set to red so that any red on the canvas can only come from
            // the hair painting.
            var red = new Color32[hair.sourceTexture.width * hair.sourceTexture.height];
            System.Array.Fill(red, new Color32(255, 0, 0, 255));
            hair.sourceTexture.SetPixels32(red);
            Scribble("HairTool", Pos("Hair"), 1, 1);
            Host.Run(2.5f);
            var canvas = (Texture2D)hair.canvasMat.mainTexture;
            Assert.Contains(canvas.GetPixels32(), c => c.r == 255);
            Tap("hair_2");
            Host.Run(0.2f);
            // The canvas reference was taken before the tap, so the same texture is repainted in
            // the new colour and no red remains.
            Assert.DoesNotContain(canvas.GetPixels32(), c => c.r == 255);
        }
    }
}
