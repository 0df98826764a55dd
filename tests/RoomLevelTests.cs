/*
 * Plays level 2 by tapping named objects, dragging tools along world-space paths and advancing
 * game time, then checks step flags, tick-icon scales, sprites and played sounds. The first test
 * walks the steps in order: desk, flower, candles, the juice popup and the cake popup. Each later
 * part relies on the earlier ones having finished, and the test ends on the map with level 3
 * unlocked. The second test checks a single bottle's pour animation on its own.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class RoomLevelTests : GameTest
    {
        [Fact]
        public void TheDateRoomStepsEndWithTheTalkAndTheMap()
        {
            // Sets the map level to 2, enters the level and waits out its storyboard, so the room
            // page and its controllers exist before they are read below.
            Play(2);
            var page = RoomPageManager.Instance;
            var view = page.viewController;
            // One tick icon per step, indexed in the order the steps are done below; a local scale
            // of one means that tick has been shown.
            var ok = page.uiController.benchOkArray;

            Tap("BtnDesk");
            // Waits for the selection bar to come in before an icon on it is tapped.
            Host.Run(2.5f);
            Tap("desk_2");
            Tap("back");
            Host.Run(1.5f);
            Assert.True(view.desk.gameObject.activeSelf);
            Assert.Equal(Vector3.one, ok[0].localScale);

            DragTo("FlowerTool", Pos("FlowerSpot"));
            Host.Run(2.5f);
            Tap("flower_2");
            Host.Run(1);
            Assert.Equal("room/flower/2.png", view.flower.sprite.texture.name);
            Tap("back");
            Host.Run(1.5f);
            Assert.Equal(Vector3.one, ok[1].localScale);

            DragTo("CandleTool", Pos("Candles"));
            Host.Run(1);
            // The first three children of the candle holder are the candles; the array is reused
            // for the match paths and the fire checks.
            var candles = Enumerable.Range(0, 3).Select(i => view.candle.GetChild(i)).ToArray();
            Assert.All(candles, c => Assert.True(c.gameObject.activeSelf));
            Assert.NotEqual(Vector3.one, view.matchboxTool.transform.localScale);
            // This path passes a candle before reaching the matchbox, so the match is not yet
            // struck and the candle's first child stays off.
            DragPath(10, Pos("MatchTool"), candles[0].position, view.matchBox.position);
            Assert.False(candles[0].GetChild(0).gameObject.activeSelf);
            Host.Run(0.5f);
            // This time the match touches the box first and then passes each of the three candles,
            // so all three get their Fire child lit.
            DragPath(10, Pos("MatchTool"), view.matchBox.position, candles[0].position, candles[1].position, candles[2].position);
            Assert.Equal(Vector3.one, view.matchboxTool.transform.localScale);
            Assert.All(candles, c => Assert.True(c.Find("Fire").gameObject.activeSelf));
            Host.Run(0.5f);
            Assert.True(page.STEP_3);

            Tap("BtnJuice");
            Host.Run(1);
            var perfume = Find<PerfumePopup>();
            // Only bottles whose trigger tool has colliders set take part in the mix; of the
            // eight, the test expects exactly three.
            var needed = Enumerable.Range(1, 8).Select(id => perfume.bottlesContainer.Find(id + "/bottle")).Where(b => b.GetComponent<CollisionTriggerTool>().colliders != null).ToArray();
            Assert.Equal(3, needed.Length);
            foreach (var bottle in needed)
            {
                DragPath(10, bottle.position, perfume.bowlWater.position);
                // Gives each pour 1.5 s to finish before the next bottle is dragged.
                Host.Run(1.5f);
            }
            Host.Run(1);
            DragTo("Spoon", perfume.bowlWater.position);
            // Six seconds cover the stirring and the popup closing itself; after that the full
            // juice shows in the room.
            Host.Run(6);
            Assert.Null(Find<PerfumePopup>());
            Assert.True(view.juiceFull.gameObject.activeSelf);
            DragTo("JuiceFull", Pos("Cup2"));
            Host.Run(6);
            Assert.Equal(Vector3.one, view.cupWater1.transform.localScale);
            Assert.Equal(Vector3.one, view.cupWater2.transform.localScale);
            Assert.True(page.STEP_4);
            Assert.False(view.juiceFull.gameObject.activeSelf);

            Tap("BtnCake");
            Host.Run(1.5f);
            Tap("cream_2");
            Tap("TabPatterns");
            Host.Run(1.2f);
            Tap("pattern_1");
            Tap("TabCakeGems");
            Host.Run(1.2f);
            Tap("cakegem_1");
            Tap("cakegem_2");
            var cake = Find<CakePopupController>();
            var outside = cake.diamodContainer.GetChild(1).gameObject;
            DragPath(5, outside.transform.position, cake.rangeCollider.transform.position + new Vector3(0, 1));
            Host.Run(0.6f);
            // A destroyed Unity object compares as false, so this proves the gem dropped outside
            // the range collider was removed.
            Assert.False(outside);
            Tap("BtnClose");
            Host.Run(0.5f);
            Assert.True(page.STEP_5);
            // Two gems were placed and one was destroyed, so one is left.
            Assert.Equal(1, cake.diamodContainer.childCount);
            Assert.Same(view.cakecontainer, cake.cakecontainer.parent);
            // Waits up to 4 s for the level's closing sound, then up to 12 s for the map page.
            Assert.True(RunUntil(() => Count("lv2/7") == 1, 4));
            Assert.True(Arrive<MapPageManager>(12));
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        }

        [Fact]
        public void APouredBottleStandsUprightAgain()
        {
            Play(2);
            Tap("BtnJuice");
            Host.Run(1);
            var perfume = Find<PerfumePopup>();
            var bottle = Enumerable.Range(1, 8).Select(id => perfume.bottlesContainer.Find(id + "/bottle")).First(b => b.GetComponent<CollisionTriggerTool>().colliders != null);
            DragPath(10, bottle.position, perfume.bowlWater.position);
            Host.Run(0.5f);
            // The precision argument of 3 compares to three decimal places; half a second into the
            // pour, the bottle is still tilted.
            Assert.NotEqual(0f, bottle.localRotation.z, 3);
            Host.Run(1.5f);
            // Two seconds after the drop, the rotation is back to zero.
            Assert.Equal(0f, bottle.localRotation.z, 3);
        }
    }
}
