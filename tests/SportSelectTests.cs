/*
 * Builds a small Level5 hierarchy by hand, without loading a scene. It has a sport page with a
 * select page of nine tick icons, and a tip board with three backgrounds and three ticks. The
 * tests then call BackToSelect(page, animation) directly to check completion counting, the
 * per-page state, the tip display and the end of the level.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class SportSelectTests : GameTest
    {
        SportPageManager page;

        public SportSelectTests()
        {
            using (Host.Build())
            {
                page = Add<SportPageManager>("Level5");
                page.selectPage = Add<SelectPage>("SelectPage", page.transform);
                page.selectPage.okIcons = new RectTransform[9];
                for (int i = 0; i < 9; i++) page.selectPage.okIcons[i] = Rect("ok_" + (i + 1), page.selectPage.transform);
                page.tipBoard = Add<TipBoard>("TipBoard", page.transform);
                page.tipBoard.bgContainer = Rect("Bg", page.tipBoard.transform);
                // Three page backgrounds under bgContainer; InitTip(2) is expected to show child 1
                // and hide child 0.
                for (int i = 1; i <= 3; i++) Rect("page" + i, page.tipBoard.bgContainer);
                page.tipBoard.okIcons = new[] { Rect("ok1", page.tipBoard.transform), Rect("ok2", page.tipBoard.transform), Rect("ok3", page.tipBoard.transform) };
            }
        }

        [Fact]
        public void CompletedAnimationsCountOnceAndShowOnTheirPageTip()
        {
            // The second call with page 2, animation 3 is a duplicate and does not count, so the
            // total is 2.
            page.BackToSelect(2, 1);
            page.BackToSelect(2, 3);
            page.BackToSelect(2, 3);
            Assert.Equal(2, page.selectPage.GetCompleteAnimationCount());
            // The flags cover animations 1 to 3 of the given page; a page with nothing done gives
            // all false.
            Assert.Equal(new[] { true, false, true }, page.selectPage.GetPageCompleteState(2));
            Assert.Equal(new[] { false, false, false }, page.selectPage.GetPageCompleteState(4));

            page.InitTip(2);
            // Ticks for finished animations on page 2 are scaled to one and the rest to zero.
            Assert.Equal(new[] { Vector3.one, Vector3.zero, Vector3.one }, System.Array.ConvertAll(page.tipBoard.okIcons, t => t.localScale));
            Assert.True(page.tipBoard.bgContainer.GetChild(1).gameObject.activeSelf);
            Assert.False(page.tipBoard.bgContainer.GetChild(0).gameObject.activeSelf);

            page.BackToSelect(1, 1);
            page.BackToSelect(1, 1);
            // Repeating the same animation does not play this sound.
            Assert.Equal(0, Count("lv5/6"));
            page.BackToSelect(1, 2);
            page.BackToSelect(3, 1);
            Assert.Equal(5, page.selectPage.GetCompleteAnimationCount());
            Assert.Equal(1, Count("lv5/6"));
            Assert.False(page.selectPage.CheckCompleteAllAnimation());
        }

        [Fact]
        public void TheNinthAnimationEndsTheLevel()
        {
            // All nine page and animation pairs once each: the level-end sound plays once, the map
            // unlocks level 6 and the completed-level count becomes 1.
            for (int p = 1; p <= 3; p++)
                for (int a = 1; a <= 3; a++)
                    page.BackToSelect(p, a);
            Assert.True(page.selectPage.CheckCompleteAllAnimation());
            Assert.Equal(1, Count("lv5/8"));
            Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        }
    }
}
