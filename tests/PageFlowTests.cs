/*
 * Drives the home page, the intro story, the map and saved progress through taps, drags and time.
 * Restart sits between steps whose saved values must carry over, and ProgressSurvivesARestart
 * checks that carry-over directly. Host.RegisterScene supplies level scenes where a case only
 * needs the map to load them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>The home page, the intro story, the map and the saved progress.</summary>
    public class PageFlowTests : GameTest
    {
        /// <summary>
        /// Includes inactive sources and takes the last one in hierarchy order whose clip name
        /// matches.
        /// </summary>
        static AudioSource Music(string path) =>
            AudioManager.Instance.GetComponentsInChildren<AudioSource>(true).Last(s => s.clip != null && s.clip.name == path);

        [Fact]
        public void PlayStartsANewGameWithTheStoryAndGoesStraightToTheMapWithProgress()
        {
            Load("HomePage");
            Host.Run(0.5f);
            Tap("play");
            Assert.True(RunUntil(() => Find<StoryPageManager>() != null));
            Assert.False(HomePageManager.m_isEnteredHome);

            // Saving the current level is enough for the next Play to skip the story and open the
            // map. It briefly sets m_isEnteredHome, which is cleared a frame after the map
            // appears.
            UnlockManager.instance.SaveCurrentlv();
            Restart();
            Load("HomePage");
            Host.Run(0.5f);
            Tap("play");
            Assert.True(HomePageManager.m_isEnteredHome);
            Assert.True(Arrive<MapPageManager>());
            Host.Frame();
            Assert.False(HomePageManager.m_isEnteredHome);
            Assert.False(MapPageManager.Instance.blackLayer.gameObject.activeSelf);
        }

        [Fact]
        public void TheStoryPagesFollowOnTheirTimersThenTheMapFadesIn()
        {
            Load("StoryPage");
            var page = StoryPageManager.Instance;
            Host.Run(1.1f);
            Assert.Equal(1, Count("story/1"));
            Assert.True(page.bgArray[0].activeSelf);
            // At 9.1 seconds the second page has not begun, but it must start within the next
            // three. The first background is destroyed at that point.
            Host.Run(8);
            Assert.Equal(0, Count("story/2"));
            Assert.True(RunUntil(() => Count("story/2") == 1, 3));
            Assert.True(page.bgArray[1].activeSelf);
            Assert.False(page.bgArray[0]);
            Assert.True(RunUntil(() => Count("story/3") == 1, 11));
            Assert.True(Arrive<MapPageManager>(11));
            var black = MapPageManager.Instance.blackLayer;
            Assert.True(black.gameObject.activeSelf);
            Assert.True(RunUntil(() => !black.gameObject.activeSelf, 1));
        }

        [Fact]
        public void SkipEndsThePageNarrationAndMovesOn()
        {
            Load("StoryPage");
            Host.Run(1.5f);
            // Skip stops the narration at once. Two quick skips on page two still leave story/3
            // unplayed at first, though it starts within three seconds.
            Tap("skip");
            Assert.False(Music("story/1").isPlaying);
            Assert.True(RunUntil(() => Count("story/2") == 1, 3));
            Tap("skip");
            Tap("skip");
            Assert.Equal(0, Count("story/3"));
            Assert.True(RunUntil(() => Count("story/3") == 1, 3));
            Tap("skip");
            Assert.False(Music("story/3").isPlaying);
            Assert.True(Arrive<MapPageManager>(3));
        }

        [Fact]
        public void MapMarkersFollowTheSavedProgressAndPlayTheUnlockOnce()
        {
            // The saved map is at 3 and the current level at 2, and UnlockedMap = 3 marks level 3
            // as just opened.
            UnlockManager.instance.SetMapLevel(3);
            UnlockManager.currentLv = 2;
            UnlockManager.instance.SaveCurrentlv();
            Restart();
            BasePageManager.sharedData["UnlockedMap"] = 3;
            Enter<MapPageManager>("MapPage");
            var view = MapPageManager.Instance.viewController;
            var markers = Enumerable.Range(0, 7).Select(i => view.roadLvs.GetChild(i)).ToArray();
            // Markers 1 to 3 accept taps and 4 to 7 do not. Marker 2 shows the current sprite and
            // marker 4 has none.
            Assert.Equal(new[] { true, true, true, false, false, false, false }, markers.Select(m => m.GetComponent<Collider2D>().enabled));
            Assert.Equal(new[] { "unlocked", "current", "unlocked" }, markers.Take(3).Select(m => m.GetComponent<SpriteRenderer>().sprite.name));
            Assert.Null(markers[3].GetComponent<SpriteRenderer>().sprite);
            // The map removes the key as it reads it and plays the unlock particle over marker 3.
            Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
            Assert.True(MapPageManager.Instance.togetherParticle.gameObject.activeSelf);
            Assert.Equal(markers[2].position, MapPageManager.Instance.togetherParticle.transform.position);

            // With the key gone, a second visit shows no particle.
            Enter<MapPageManager>("MapPage");
            Assert.False(MapPageManager.Instance.togetherParticle.gameObject.activeSelf);
        }

        [Fact]
        public void ATapOnAnOpenMarkerZoomsIntoItsLevelAndOneOnAClosedMarkerDoesNothing()
        {
            UnlockManager.instance.SetMapLevel(2);
            Host.RegisterScene("Level2", () => new GameObject("Level2 content"));
            Load("MapPage");
            Host.Run(0.5f);
            var view = MapPageManager.Instance.viewController;
            int sounds = Host.Played.Count;
            // L3 is locked, so the tap plays no sound, keeps currentLv at 1 and does not zoom.
            Tap("L3");
            Host.Run(0.5f);
            Assert.Equal(sounds, Host.Played.Count);
            Assert.Equal(1, UnlockManager.currentLv);
            Assert.Equal(Vector3.one, view.container.localScale);

            Tap("L2");
            Host.Run(0.1f);
            Assert.NotEqual(Vector3.one, Scenes.Targets["L2"].transform.localScale);
            Assert.Equal(1, Count("UI/hd_fx_sys_itemplus"));
            Assert.Equal(2, UnlockManager.currentLv);
            // The tap on L2 saved currentLv = 2, so it is still 2 after Restart.
            Restart();
            Assert.Equal(2, UnlockManager.currentLv);
        }

        [Fact]
        public void TheZoomEndsInTheLevel()
        {
            UnlockManager.instance.SetMapLevel(2);
            bool loaded = false;
            Load("MapPage");
            Host.RegisterScene("Level2", () => loaded = true);
            Host.Run(0.5f);
            var container = MapPageManager.Instance.viewController.container;
            Tap("L2");
            Host.Run(3);
            // Three seconds after the tap the container is at 1.3 scale, and the level loads
            // within another second.
            Assert.Equal(Vector3.one * 1.3f, container.localScale);
            Assert.True(RunUntil(() => loaded, 1));
        }

        [Fact]
        public void TheMapBackgroundDragsWithinItsLimitsAndDriftsWhenIdle()
        {
            Load("MapPage");
            Host.Run(0.5f);
            var bg = Find<BgController>().transform;
            float start = bg.position.x;
            // The background holds still for the first second and only drifts after that.
            Host.Run(1);
            Assert.Equal(start, bg.position.x, 3);
            Host.Run(1);
            Assert.NotEqual(start, bg.position.x);

            var from = Host.ScreenPoint(new Vector3(0, -3, 0));
            Host.Drag(from, from + new Vector2(-2000, 0), 20);
            float min = bg.position.x;
            Host.Drag(from, from + new Vector2(4000, 0), 20);
            float max = bg.position.x;
            // Dragging far in each direction is clamped to about -3.12 and 3.12, checked to one
            // decimal place.
            Assert.Equal(-3.12f, min, 1);
            Assert.Equal(3.12f, max, 1);
            Host.Run(1);
            Assert.True(bg.position.x < max, "after a drag to the right the map drifts left");
        }

        [Fact]
        public void OnceAllLevelsAreDoneTheMapComesBackFromALevelWhereItWas()
        {
            UnlockManager.instance.SetMapLevel(8);
            Host.RegisterScene("Level7", () => new GameObject("Level7 content"));
            Load("MapPage");
            Host.Run(1);
            var bg = Find<BgController>().transform;
            float last = 0;
            Tap("L7");
            // Reads the background position every step until the map is unloaded, so last holds
            // its final place before the level opened.
            Assert.True(RunUntil(() => { if (bg) last = bg.localPosition.x; return !bg; }, 5));
            Load("MapPage");
            Host.Frame();
            Assert.Equal(last, Find<BgController>().transform.localPosition.x, 0.05);
        }

        [Fact]
        public void TheEyeFollowsThePointerWithinItsBox()
        {
            Load("MapPage");
            Host.Run(0.5f);
            var eye = Find<EyeFollowMouse>().transform;
            var home = eye.localPosition;
            Host.PointerDown(Host.ScreenPoint(eye.position + new Vector3(5, 0, 0)));
            Host.Run(3);
            // A pointer 5 units right is clamped to radiusX from home, with y unchanged. On
            // release the eye returns home.
            Assert.Equal(home.x + eye.GetComponent<EyeFollowMouse>().radiusX, eye.localPosition.x, 2);
            Assert.Equal(home.y, eye.localPosition.y, 2);
            Host.PointerUp();
            Host.Run(2);
            Assert.Equal(home, eye.localPosition);
        }

        [Fact]
        public void RatingIsAskedAfterEveryFourthLevelUntilThePlayerRated()
        {
            for (int i = 0; i < 4; i++) UnlockManager.instance.SaveLvCompleteCount();
            Load("MapPage");
            Host.Run(1);
            Assert.NotNull(Find<RateUsPopUp>());
            Host.Click(Find<RateUsPopUp>().container.Find("BtnRate").gameObject);
            Host.Run(0.5f);
            Assert.Null(Find<RateUsPopUp>());

            // After BtnRate, four more completions bring no prompt.
            for (int i = 0; i < 4; i++) UnlockManager.instance.SaveLvCompleteCount();
            Load("MapPage");
            Host.Run(1);
            Assert.Null(Find<RateUsPopUp>());
        }

        [Fact]
        public void TheMapButtonsGoHomeAndOpenTheShop()
        {
            Load("MapPage");
            Host.Run(1);
            Tap("shop");
            Host.Run(0.5f);
            // The map's shop opens the full-version offer, and closing it clears
            // IapPopUp.Instance.
            Assert.Equal(IapPopUp.IapShopType.Full_Version, IapPopUp.Instance.shopType);
            Host.Click(IapPopUp.Instance.container.Find("BtnClose").gameObject);
            Host.Run(0.5f);
            Assert.Null(IapPopUp.Instance);
            Tap("home");
            Assert.True(RunUntil(() => Find<HomePageManager>() != null, 2));
        }

        [Fact]
        public void ProgressSurvivesARestart()
        {
            // Each value is saved before Restart and read back after it. With these saved, the
            // game is no longer new.
            UnlockManager.instance.SetMapLevel(4);
            UnlockManager.currentLv = 3;
            UnlockManager.instance.SaveCurrentlv();
            UnlockManager.instance.SaveLvCompleteCount();
            UnlockManager.instance.SaveRateused();
            Restart();
            Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(3, UnlockManager.currentLv);
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            Assert.True(UnlockManager.instance.GetRateused());
            Assert.False(UnlockManager.instance.IsNewGame());
        }
    }
}
