/*
 * Plays level 5, a select page of nine exercises, and checks the completion ticks, progress bar
 * and end of level. Helpers turn slider values and dial angles into world points, so that drags
 * can be written as paths. Slider exercises are done with strokes, exercise 8 with turns of a
 * circular dial and exercise 7 with the treadmill's start and add buttons. Other tests check that
 * repeating a finished exercise does not count it twice, and that a finished slider ignores
 * further finger movement.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class SportLevelTests : GameTest
    {
        /// <summary>
        /// The slider track is taken as 400 local units wide and centred on its transform: value 0
        /// maps to x −200, 0.5 to 0 and 1 to +200.
        /// </summary>
        static Vector3 SliderAt(Slider s, float value) => s.transform.TransformPoint(new Vector3((value - 0.5f) * 400, 0));

        /// <summary>
        /// A point at radius 150 around the dial's centre, with 0° on +x and 90° on +y; for
        /// example, 90° gives local (0, 150).
        /// </summary>
        internal static Vector3 DialAt(CircleSlider c, float degrees) =>
            c.transform.TransformPoint(new Vector3(Mathf.Cos(degrees * Mathf.PI / 180), Mathf.Sin(degrees * Mathf.PI / 180)) * 150);

        /// <summary>Ten strokes: up to the far end and back to the start.</summary>
        static void Strokes(Slider s, int count = 10)
        {
            // Each stroke goes from 0 to 1 and back, with one drag step per leg.
            for (int i = 0; i < count; i++) DragPath(1, SliderAt(s, 0), SliderAt(s, 1), SliderAt(s, 0));
        }

        void Exercise(int index)
        {
            // Exercise buttons are named Anim_1 to Anim_9; half a second lets the exercise open.
            Tap("Anim_" + index);
            Host.Run(0.5f);
        }

        /// <summary>Ten turns of the dial, in 30° steps from 10°.</summary>
        static void TurnDial(CircleSlider dial)
        {
            // 12 points per turn over 10 turns, plus one closing point: 121 in all. Angles run
            // 10°, 40° … 340°, and the last point is (120·30 + 10) % 360 = 10°.
            var turns = new Vector3[10 * 12 + 1];
            for (int i = 0; i < turns.Length; i++) turns[i] = DialAt(dial, (i * 30 + 10) % 360);
            // Moves the pointer onto the first point before the drag, so the drag starts where the
            // path does.
            Host.PointerMove(Host.ScreenPoint(turns[0]));
            DragPath(1, turns);
        }

        /// <summary>Start, then add up to the top speed.</summary>
        void RunTreadmill()
        {
            Tap("start");
            Host.Run(1.2f);
            // Ten taps are enough to reach top speed, after which add is no longer interactable.
            for (int i = 0; i < 10; i++) Tap("add");
        }

        [Fact]
        public void NineExercisesEachMarkTheTipBoardAndTheLastEndsTheLevel()
        {
            Play(5);
            var page = SportPageManager.Instance;
            var view = page.viewController;
            // Exercises 7 and 8 use other controls and are played separately below.
            foreach (var index in new[] { 1, 2, 3, 4, 5, 6, 9 })
            {
                Exercise(index);
                Assert.False(page.selectPage.gameObject.activeSelf);
                // Exercise 1 gets only nine strokes, leaving its bar at 0.9 so that partial
                // strokes can be checked.
                Strokes(view.sliderController, index == 1 ? 9 : 10);
                if (index == 1)
                {
                    Host.Run(0.3f);
                    Assert.Equal(0.9f, page.uiController.progressBar.fillAmount, 2);
                    var slider = view.sliderController;
                    // After these two partial drags the slider is expected to hold 0.4 and then
                    // 0.7, and the bar to rise from 0.9 to 0.95.
                    DragPath(1, SliderAt(slider, 0), SliderAt(slider, 0.4f), SliderAt(slider, 0.2f));
                    Assert.Equal(0.4f, slider.value, 2);
                    DragPath(1, SliderAt(slider, 0), SliderAt(slider, 0.7f), SliderAt(slider, 0.8f));
                    Assert.Equal(0.7f, slider.value, 2);
                    Host.Run(0.3f);
                    Assert.Equal(0.95f, page.uiController.progressBar.fillAmount, 2);
                    // A tap at the zero end comes before the 4.2 s wait, after which exercise 1
                    // counts as done.
                    Host.Tap(Host.ScreenPoint(SliderAt(slider, 0)));
                }
                Host.Run(4.2f);
                Assert.True(page.selectPage.gameObject.activeSelf);
                Assert.Equal(Vector3.one, page.selectPage.okIcons[index - 1].localScale);
                // The tip board has one tick per exercise on the current page of three; (index −
                // 1) % 3 picks it, so exercise 5 uses tick 1.
                Assert.Equal(Vector3.one, page.tipBoard.okIcons[(index - 1) % 3].localScale);
            }
            // After the seven slider exercises, this sound has played exactly once.
            Assert.Equal(1, Count("lv5/6"));

            Exercise(8);
            TurnDial(view.circleSliderController);
            // The dial counts one round per full turn, ten in all.
            Assert.Equal(10, view.circleSliderController.aroundCount);
            Host.Run(4.2f);
            Assert.Equal(Vector3.one, page.selectPage.okIcons[7].localScale);

            Exercise(7);
            RunTreadmill();
            // At top speed add is disabled; one decrease enables it again, and one more add brings
            // the speed back up.
            Assert.False(page.uiController.displaAdd.interactable);
            Tap("decrease");
            Assert.True(page.uiController.displaAdd.interactable);
            Tap("add");
            // Allows up to 25 s for the run to finish, shown by start becoming interactable again,
            // and then up to 7 s for the level-end sound.
            Assert.True(RunUntil(() => page.uiController.displayStart.interactable, 25));
            Assert.True(RunUntil(() => Count("lv5/8") == 1, 7));
            Assert.True(page.selectPage.CheckCompleteAllAnimation());
            Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
            Assert.True(Arrive<MapPageManager>(6));
        }

        [Fact]
        public void AFinishedTreadmillOrDialDoneAgainReturnsToSelectWithoutCountingTwice()
        {
            Play(5);
            var page = SportPageManager.Instance;
            // Each of the treadmill and the dial is done twice; the completed count after each run
            // is index − 6, that is 1, 1, 2, 2, so a repeat adds nothing.
            foreach (var index in new[] { 7, 7, 8, 8 })
            {
                Exercise(index);
                if (index == 7) RunTreadmill();
                else
                {
                    var dial = page.viewController.circleSliderController;
                    // Each time the dial opens, its handle sits at x 150, the 0° point on the
                    // radius, even after an earlier run.
                    Assert.Equal(150, dial.handleButton.localPosition.x, 1);
                    TurnDial(dial);
                }
                Assert.True(RunUntil(() => page.selectPage.gameObject.activeSelf, 30));
                Assert.Equal(index - 6, page.selectPage.GetCompleteAnimationCount());
            }
        }

        [Fact]
        public void AFinishedSliderStaysAtZeroWhenTheHeldFingerMovesOn()
        {
            Play(5);
            Exercise(1);
            var slider = SportPageManager.Instance.viewController.sliderController;
            Strokes(slider, 9);
            // Finishes the tenth stroke, comes back to nearly zero, then moves on to 0.3 without
            // lifting the finger; the slider must stay at 0 and the exercise still counts once.
            DragPath(1, SliderAt(slider, 0), SliderAt(slider, 1), SliderAt(slider, 0.0005f), SliderAt(slider, 0.3f));
            Host.Run(0.3f);
            Assert.Equal(0, slider.value);
            Assert.Equal(1, SportPageManager.Instance.uiController.progressBar.fillAmount, 3);
            Host.Run(4.2f);
            Assert.Equal(1, SportPageManager.Instance.selectPage.GetCompleteAnimationCount());
            Assert.Equal(1, Count("Effect/little_success"));
        }
    }
}
