/*
 * Plays level 4 through the bedroom page. Five times, it first drags a good that the box is not
 * asking for, which must go back to its place and leave the request unchanged, and then drags the
 * asked-for good, which must light the next star. Once the box is done and hidden, it picks the
 * second option of four furniture pieces and expects the map page. It then replays level 4 to
 * check that each choice was kept.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class BedroomLevelTests : GameTest
    {
        [Fact]
        public void TheBoxTakesTheAskedGoodsThenTheFurnitureEndsTheLevelAndStaysChosen()
        {
            Play(4);
            var page = BedroomPageManager.Instance;
            var box = page.viewController.m_box;
            Host.Run(0.5f);
            Assert.Equal(1, Count("lv4/1"));
            Assert.True(page.uiController.handTip.gameObject.activeSelf);

            for (int delivered = 0; delivered < 5; delivered++)
            {
                string need = box.GetCurrentNeedGoods();
                // Finds the first good still in the scene that is not the one asked for. If there
                // is none, only the right good is dragged.
                var wrong = Enumerable.Range(1, 5).Select(i => Scenes.Targets["good" + i]).FirstOrDefault(g => g && g.name != need);
                if (wrong)
                {
                    var home = wrong.transform.position;
                    DragPath(10, home, box.transform.position);
                    Host.Run(0.5f);
                    Assert.Equal(home, wrong.transform.position);
                    Assert.Equal(need, box.GetCurrentNeedGoods());
                }
                DragPath(10, Pos("good" + need), box.transform.position);
                Host.Run(1.6f);
                Assert.True(box.transform.Find("Star").GetChild(delivered).gameObject.activeSelf);
            }
            Assert.True(box.Completed);
            Host.Run(2.5f);
            Assert.False(box.gameObject.activeSelf);

            var ok = page.uiController.benchOkArray;
            string[] pieces = { "sofa", "window", "wall", "rug" };
            for (int i = 0; i < 4; i++)
            {
                Tap("Btn" + pieces[i]);
                Host.Run(2.5f);
                Tap(pieces[i] + "_2");
                Host.Run(0.7f);
                Tap("back");
                Host.Run(1.5f);
                Assert.Equal(Vector3.one, ok[i].localScale);
            }
            Assert.Equal("bedroom/sofa/2.png", page.viewController.bedroom.sofa.sprite.texture.name);
            Assert.True(Arrive<MapPageManager>(4));

            // A fresh run of the same level must load each piece with its second option.
            Play(4);
            Host.Run(0.5f);
            foreach (var piece in pieces)
                Assert.Equal($"bedroom/{piece}/2.png", BedroomPageManager.Instance.viewController.bedroom.transform.Find(piece).GetComponent<SpriteRenderer>().sprite.texture.name);
        }
    }
}
