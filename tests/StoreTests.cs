/*
 * Tests the in-app purchases. They check which shop each button or locked item opens, that an
 * unpaid purchase changes nothing, and that saved values cannot unlock a product. They also check
 * that painting ignores input while the shop is open, and what each product unlocks and keeps
 * across Restart. A product is marked paid in the store account before buy is tapped; an unpaid
 * buy shows failTip and leaves the popup open.
 */
using System.IO;
using System.Linq;
using AppStore;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>The shop, the locked content and levels, and what a purchase unlocks.</summary>
    public class StoreTests : GameTest
    {
        /// <summary>
        /// Taps buy and waits half a second; after a paid purchase the popup has closed by then.
        /// </summary>
        void BuyAndClose()
        {
            Tap("BtnBuy");
            Host.Run(0.5f);
        }

        [Theory]
        [InlineData(0, "shop")]
        [InlineData(1, "store")]
        [InlineData(2, "store")]
        [InlineData(3, "store")]
        [InlineData(4, "store")]
        [InlineData(5, "store")]
        [InlineData(6, "store")]
        [InlineData(7, "store")]
        public void EveryStoreButtonOpensTheShopWhereAnUnpaidPurchaseChangesNothing(int level, string button)
        {
            // Level 0 means the map page, whose button is named shop rather than store.
            if (level == 0) Enter<MapPageManager>("MapPage"); else Play(level);
            Tap(button);
            Host.Run(0.5f);
            Assert.Equal(IapPopUp.IapShopType.Full_Version, IapPopUp.Instance.shopType);
            BuyAndClose();
            Assert.NotNull(IapPopUp.Instance);
            Assert.True(IapPopUp.Instance.failTip.activeSelf);
            Assert.False(UnlockManager.instance.GetUnlockFullVersion());
            // A second failed buy, then close: the popup goes away and the store button stays,
            // since nothing was bought.
            Tap("BtnBuy");
            Tap("BtnClose");
            Host.Run(0.5f);
            Assert.Null(IapPopUp.Instance);
            Assert.True(Named(button).activeSelf);
        }

        [Fact]
        public void NoSavedValueUnlocksAProduct()
        {
            // Every product-like key is saved as 1. After Restart, which keeps this file, all
            // three products must still read as locked.
            File.WriteAllLines(Path.Combine(Dir, "prefs.txt"), new[] { "UnlockMapLevel=8", "full_version=1", "Full_Version=1", "full_level=1", "full_content=1", "UnlockFull=1" });
            Restart();
            Assert.False(UnlockManager.instance.GetUnlockFullVersion());
            Assert.False(UnlockManager.instance.GetUnlockAllLevel());
            Assert.False(UnlockManager.instance.GetUnlockContents());
        }

        [Fact]
        public void PaintingPausesWhileTheShopIsOpen()
        {
            // A bare page manager is created without loading any level before the popups are
            // shown.
            new GameObject("Page").AddComponent<GamePageManager>();
            var eye = BasePopUp.Show<MakeupEyeShadowPopupController>("MakeupEyeShadowPopUp");
            Host.Run(1.5f);
            // Half a unit from left of the paint area to its centre; the same stroke is reused on
            // the lips popup.
            var stroke = new[] { eye.eyePaint.transform.position + Vector3.left * 0.5f, eye.eyePaint.transform.position };
            IapPopUp.ShowShop(IapPopUp.IapShopType.Full_Content);
            Host.Run(0.5f);
            DragPath(5, stroke);
            // While the shop is open, the stroke paints nothing; after it closes, the same stroke
            // paints.
            Assert.Equal(0, eye.eyePaint.paintedCount);
            Tap("BtnClose");
            Host.Run(0.5f);
            DragPath(5, stroke);
            Assert.True(eye.eyePaint.paintedCount > 0);
            eye.Close();
            Host.Run(0.5f);

            var lips = BasePopUp.Show<MakeupLisptickPopupController>("MakeupMouthPopup");
            Host.Run(1.5f);
            IapPopUp.ShowShop(IapPopUp.IapShopType.Full_Content);
            Host.Run(0.5f);
            DragPath(5, stroke);
            Assert.Equal(0, lips.lisptickPaint.paintedCount);
        }

        [Fact]
        public void BoughtContentUnlocksTheIconsOfThePageAndTheOpenPopupAndStaysBought()
        {
            Play(1);
            var page = MakeupPageManager.Instance;
            var hair3 = Named("hair_3").GetComponent<ToolIconButton>();
            // Starts the hair step; hair_3 is locked behind Full_Content, so tapping it opens that
            // shop and step 1 stays unfinished.
            Scribble("HairTool", Pos("Hair"), 1, 1);
            Host.Run(2.5f);
            Tap("hair_3");
            Host.Run(0.5f);
            Assert.Equal(IapPopUp.IapShopType.Full_Content, IapPopUp.Instance.shopType);
            Assert.False(page.STEP_1);
            Tap("BtnClose");
            Host.Run(0.5f);
            Tap("back");
            Host.Run(1.5f);

            DragTo("EyeShadowTool", Pos("EyeZone"));
            Host.Run(2.5f);
            var eye = Find<MakeupEyeShadowPopupController>();
            Tap("TabEyelashes");
            Host.Run(1.2f);
            Tap("eyelash_0");
            Host.Run(0.5f);
            // Buying full content with the eye shadow popup open unlocks both the page's icons and
            // the popup's icons, but not the full version.
            Store.MarkPaid("full_content");
            BuyAndClose();
            Assert.Null(IapPopUp.Instance);
            Assert.False(hair3.isLocked);
            Assert.False(eye.eyelashIcons.Find("eyelash_0").GetComponent<ToolIconButton>().isLocked);
            Assert.False(UnlockManager.instance.GetUnlockFullVersion());

            Restart();
            Play(1);
            // After Restart the second hair bar is opened directly, to check that hair_3 is still
            // unlocked.
            MakeupPageManager.Instance.uiController.ShowSecondBar(MakeupPageManager.Instance.viewController.colorHairIcons);
            Host.Frame();
            Assert.False(Named("hair_3").GetComponent<ToolIconButton>().isLocked);
        }

        [Fact]
        public void BoughtLevelsOpenEveryMarkerAndTheSalonsLevelTools()
        {
            Enter<MapPageManager>("MapPage");
            // Seven level markers; at the start only the first one's collider is enabled.
            var markers = Enumerable.Range(0, 7).Select(i => MapPageManager.Instance.viewController.roadLvs.GetChild(i).GetComponent<Collider2D>()).ToArray();
            Assert.Equal(1, markers.Count(m => m.enabled));
            Store.MarkPaid("full_level");
            IapPopUp.ShowShop(IapPopUp.IapShopType.Full_Level);
            Host.Run(0.5f);
            BuyAndClose();
            Assert.All(markers, m => Assert.True(m.enabled));
            // Buying the levels does not buy the full version, so the map's shop button stays.
            Assert.True(Named("shop").activeSelf);

            Play(6);
            var curler = ShowSalonTools();
            Assert.False(curler.transform.Find("Lock").gameObject.activeSelf);
            Assert.True(curler.GetComponent<UGUIDrag>().enabled);
        }

        static GameObject ShowSalonTools()
        {
            var ui = HairPageManager.Instance.uiController;
            // ShowFirstBar is a coroutine, started on the UI controller; two seconds let the bar
            // appear.
            ui.StartCoroutine(ui.ShowFirstBar());
            Host.Run(2);
            return Named("Curler");
        }

        [Fact]
        public void TheFullVersionRaisesEveryUnlockAndTakesTheStoreButtonsAway()
        {
            Play(6);
            var curler = ShowSalonTools();
            // On level 6 the curler is locked, with its lock shown and dragging off; tapping it
            // opens the Full_Level shop.
            Assert.True(curler.transform.Find("Lock").gameObject.activeSelf);
            Assert.False(curler.GetComponent<UGUIDrag>().enabled);
            Tap("Curler");
            Host.Run(0.5f);
            Assert.Equal(IapPopUp.IapShopType.Full_Level, IapPopUp.Instance.shopType);
            Tap("BtnClose");
            Host.Run(0.5f);
            Store.MarkPaid("full_version");
            Tap("store");
            Host.Run(0.5f);
            BuyAndClose();
            // The full version hides the store button and unlocks the curler at once, without
            // reloading.
            Assert.False(Named("store").activeSelf);
            Assert.False(curler.transform.Find("Lock").gameObject.activeSelf);
            Assert.True(curler.GetComponent<UGUIDrag>().enabled);

            Restart();
            Enter<MapPageManager>("MapPage");
            Assert.False(Named("shop").activeSelf);
            // After Restart the map's shop button is hidden and markers L1 to L7 are all enabled.
            Assert.All(Enumerable.Range(1, 7), i => Assert.True(Named("L" + i).GetComponent<Collider2D>().enabled));
        }

        [Fact]
        public void ALevelNotReachedOpensTheShopAndStartsOnceTheLevelsAreBought()
        {
            // With the map only at level 2, entering level 4 opens the Full_Level shop instead of
            // the storyboard. An unpaid buy keeps the story from starting; once levels are bought,
            // it starts and plays story/4 once.
            UnlockManager.instance.SetMapLevel(2);
            Enter<BedroomPageManager>("Level4");
            Host.Run(0.5f);
            Assert.Equal(IapPopUp.IapShopType.Full_Level, IapPopUp.Instance.shopType);
            BuyAndClose();
            Assert.Null(Find<StoryBoardPopup>());
            Store.MarkPaid("full_level");
            BuyAndClose();
            Assert.Null(IapPopUp.Instance);
            Assert.NotNull(Find<StoryBoardPopup>());
            Assert.Equal(1, Count("story/4"));
        }
    }
}
