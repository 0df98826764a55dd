/*
 * Enters each level with the map unlocked. It checks the storyboard that opens a level, a board
 * whose image is missing, and what finishing a level does to the map, the shared data and the
 * completion count. It also plays level 7's dress-up and party. Complete marks all five STEP flags
 * and then calls the level's own finishing method.
 */
using System.Linq;
using DragonBones;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>How a level starts and ends, and level 7's dress-up and party.</summary>
    public class LevelPageTests : GameTest
    {
        /// <summary>
        /// boardTime is each level's board duration. After 0.1 + (boardTime - 0.3) the board must
        /// still be up with the first game sound not yet played. The board must be gone within one
        /// more second and the sound heard within two.
        /// </summary>
        [Theory]
        [InlineData(1, 7f, "UI/RopeSwing")]
        [InlineData(2, 3f, "UI/RopeSwing")]
        [InlineData(3, 3f, "lv3/phone_ring")]
        [InlineData(4, 4f, "lv4/1")]
        [InlineData(5, 4f, "UI/RopeSwing")]
        [InlineData(6, 4f, "lv6/1")]
        [InlineData(7, 4f, "UI/RopeSwing")]
        public void ALevelOpensWithItsStoryboardThenItsGame(int level, float boardTime, string firstSound)
        {
            UnlockManager.instance.SetMapLevel(7);
            Enter<GamePageManager>("Level" + level);
            var board = Find<StoryBoardPopup>();
            Assert.NotNull(board);
            Host.Run(0.1f);
            Assert.Equal($"storyboard/{level}.png", board.board.sprite.texture.name);
            Assert.Equal(1, Count("story/" + level));
            Host.Run(boardTime - 0.3f);
            Assert.NotNull(Find<StoryBoardPopup>());
            Assert.Equal(0, Count(firstSound));
            Assert.True(RunUntil(() => Find<StoryBoardPopup>() == null, 1));
            Assert.True(RunUntil(() => Count(firstSound) > 0, 2));
            if (level == 1)
                Assert.Same(BasePageManager.loadedTexture2D["makeup/rang_fa/mo_ren.png"], MakeupPageManager.Instance.viewController.hairColor.sourceTexture);
        }

        [Fact]
        public void AMissingStoryboardImageLeavesTheBoardBlankAndTheLevelGoesOn()
        {
            UnlockManager.instance.SetMapLevel(5);
            // Pointing streamingAssetsPath at the test's Dir leaves the storyboard image
            // unreadable. The board is then shown with no sprite, and the game still starts.
            Application.streamingAssetsPath = Dir;
            Enter<SportPageManager>("Level5");
            var board = Find<StoryBoardPopup>();
            Host.Run(0.1f);
            Assert.Null(board.board.sprite);
            Assert.True(RunUntil(() => Count("UI/RopeSwing") > 0, 5));
        }

        /// <summary>
        /// All five step flags are set first, so each level's completion check finds every step
        /// done. Level 5 uses CompleteAll and level 7 uses CompleteStory instead of
        /// CheckCompleteAll.
        /// </summary>
        static void Complete(int level)
        {
            var page = GamePageManager.gamePageInstance;
            page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_4 = page.STEP_5 = true;
            switch (level)
            {
                case 1: MakeupPageManager.Instance.CheckCompleteAll(); break;
                case 2: RoomPageManager.Instance.CheckCompleteAll(); break;
                case 3: SpaPageManager.Instance.CheckCompleteAll(); break;
                case 4: BedroomPageManager.Instance.CheckCompleteAll(); break;
                case 5: SportPageManager.Instance.CompleteAll(); break;
                case 6: HairPageManager.Instance.CheckCompleteAll(); break;
                case 7: DressPageManager.Instance.CompleteStory(); break;
            }
        }

        [Theory]
        [InlineData(1, 2f)]
        [InlineData(2, 10f)]
        [InlineData(3, 2f)]
        [InlineData(4, 2f)]
        [InlineData(5, 4f)]
        [InlineData(6, 2f)]
        [InlineData(7, 2f)]
        public void ALevelWithAllItsStepsDoneOpensTheNextOnTheMap(int level, float finishTime)
        {
            UnlockManager.instance.SetMapLevel(level);
            Enter<GamePageManager>("Level" + level);
            var page = GamePageManager.gamePageInstance;
            Complete(level);
            // Every level except 5 is finished twice, yet the unlock stays at level + 1 and the
            // completion count at 1. A repeated completion therefore counts only once.
            if (level != 5) Complete(level);
            Assert.Equal(level + 1, UnlockManager.instance.GetUnlockMapLevel());
            // The new level is also left in sharedData["UnlockedMap"]. The map page removes it on
            // load (see MapMarkersFollowTheSavedProgressAndPlayTheUnlockOnce).
            Assert.Equal(level + 1, BasePageManager.sharedData["UnlockedMap"]);
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            // finishTime varies per level, up to 10 seconds for level 2, before the finish
            // particle shows.
            Assert.True(RunUntil(() => page.levelFinishParticle.gameObject.activeSelf, finishTime));
            Assert.NotNull(Find<BlockLayer>());
            Assert.True(RunUntil(() => Find<MapPageManager>() != null, finishTime + 2));
        }

        [Fact]
        public void AReplayedLevelNeverLowersTheMap()
        {
            // With the map at 6, finishing level 4 leaves the map at 6 and sets no UnlockedMap
            // key, but it still adds one completion.
            UnlockManager.instance.SetMapLevel(6);
            Enter<GamePageManager>("Level4");
            Complete(4);
            Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
            Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        }

        static Slot Slot(string name) => DressPageManager.Instance.modelController.armature.armature.GetSlot(name);

        [Fact]
        public void LevelSevenDressesTheGirlInTheLevelSixHairThenThePartyEndsTheGame()
        {
            // Sets recordId as level 6 would leave it. Shoe 0 means no shoes, so the shoe slot
            // shows the transparent sprite.
            ModelController.recordId["hairstyle"] = 2;
            ModelController.recordId["haircolor"] = 3;
            ModelController.recordId["shoe"] = 0;
            UnlockManager.instance.SetMapLevel(7);
            Enter<DressPageManager>("Level7");
            Assert.True(RunUntil(() => Scenes.Targets["top_2"].activeInHierarchy, 6));
            Host.Run(0.5f);
            // The hair texture path is built from style 2 and colour 3.
            Assert.Equal("hairdesign/shair/2/3.png", Slot("g_hair").texture.name);
            var blank = DressPageManager.Instance.modelController.transparentSprite.texture;
            Assert.Same(blank, Slot("g_shoes_l").texture);

            foreach (var icon in new[] { "top_2", "pant_2", "coat_1", "shoe_2", "bracelet_1" }) Tap(icon);
            Host.Run(0.2f);
            Assert.Equal("dressup/top/top_r_2/2.png", Slot("g_top_r_2").texture.name);
            Assert.Equal("dressup/bottom/d/d2.png", Slot("g_dress").texture.name);
            Assert.Equal("dressup/coat/coat_0/1.png", Slot("g_coat_0").texture.name);
            // The top choice is stored under "jacket". The pant choice fills the g_dress slot from
            // the bottom/d set.
            Assert.Equal(new[] { 2, 2, 1, 2, 1 }, new[] { "jacket", "pant", "coat", "shoe", "bracelet" }.Select(k => ModelController.recordId[k]));

            Tap("done");
            var party = DressPageManager.Instance.storyController;
            // Once done is tapped, the dressed model is moved under the party's story controller.
            Assert.Same(party.transform, DressPageManager.Instance.modelController.transform.parent);
            Assert.True(RunUntil(() => Count("lv7/story/5") == 1, 12));
            Assert.Equal(1, Count("lv7/story/1"));
            Assert.Equal("party_duihua5", party.girArmature.animation.lastAnimationState.name);
            Assert.True(RunUntil(() => UnlockManager.instance.GetUnlockMapLevel() == 8, 4));
            Assert.Equal(1, Count("lv7/story/6"));
            Assert.True(Arrive<MapPageManager>(4));

            // Replaying level 7 puts back the coat chosen on the earlier visit.
            Tap("L7");
            Assert.True(Arrive<DressPageManager>(8));
            Assert.True(RunUntil(() => Slot("g_coat_0").texture?.name == "dressup/coat/coat_0/1.png", 1));
        }
    }
}
