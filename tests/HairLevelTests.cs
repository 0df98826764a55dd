/*
 * Plays level 6 through washing, rinsing, drying, cutting, dyeing and headwear, using drags and
 * taps with Host.Run pauses so the UI can move on between steps. It then checks the bench marks,
 * the choices stored in ModelController.recordId, the unlock of level 7 and the return to the map.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class HairLevelTests : GameTest
    {
        [Fact]
        public void WashDryCutDyeAndHeadwearEndTheLevelAndAreKeptForTheParty()
        {
            Play(6);
            var page = HairPageManager.Instance;
            var view = page.viewController;
            var ui = page.uiController;
            // The path starts on the tool and then sweeps the hair left and right. Index 0 is
            // swapped for the shower later so the same sweep can be reused.
            var across = new[] { Pos("Shampoo"), Pos("HairArea") + Vector3.left, Pos("HairArea") + Vector3.right };

            DragPath(10, across);
            Assert.False(view.dirty.gameObject.activeSelf);
            Host.Run(1.5f);
            Assert.True(ui.shower.gameObject.activeSelf);
            across[0] = Pos("Shower");
            DragPath(10, across);
            Host.Run(1.5f);
            Assert.True(ui.hairDrier.gameObject.activeSelf);
            var drying = new Vector3[12];
            drying[0] = Pos("Drier");
            // After the drier, odd points sit 0.5 right of the hair and even points 0.5 left,
            // giving eleven back-and-forth strokes.
            for (int i = 1; i < drying.Length; i++) drying[i] = Pos("HairArea") + new Vector3(i % 2 == 0 ? -0.5f : 0.5f, 0);
            DragPath(10, drying);
            Assert.Equal(0f, view.hairWater.color.a);
            Host.Run(3);
            Assert.True(ui.firstBar.gameObject.activeSelf);

            DragTo("Scissors", Pos("HairArea"));
            Host.Run(4.5f);
            Tap("style_2");
            Tap("back");
            Host.Run(1.5f);
            DragTo("DyeComb", Pos("HairArea"));
            Host.Run(4.5f);
            Tap("color_3");
            Tap("back");
            Host.Run(1.5f);
            Tap("BtnHeadwear");
            Host.Run(2.5f);
            Tap("headwear_2");
            Tap("back");
            Host.Run(1.5f);
            Assert.All(ui.benchOkArray, ok => Assert.Equal(Vector3.one, ok.localScale));
            Assert.True(view.hairStyleContainer.GetChild(1).gameObject.activeSelf);
            Assert.Equal(2, ModelController.recordId["hairstyle"]);
            Assert.Equal(3, ModelController.recordId["haircolor"]);
            // The headwear choice is stored under the "bracelet" key.
            Assert.Equal(2, ModelController.recordId["bracelet"]);
            Assert.Equal(7, UnlockManager.instance.GetUnlockMapLevel());
            Assert.True(Arrive<MapPageManager>(4));
        }
    }
}
