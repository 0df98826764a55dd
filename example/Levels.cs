/*
 * Builds the object trees of seven level scenes and six popup prefabs in code, adding GameObjects
 * and components and filling controller fields and persistent event listeners the way an inspector
 * setup would. Register builds the popups and five sport models inside a Host.Build() scope and
 * registers each model with Resources, then clears Targets and registers one builder method per
 * level scene with Host. Each level builder clears Targets, makes its page with Build.Page, a
 * canvas and UI and view controllers, usually builds the shared menu with Build.Menu, then places
 * tools in first-bar slots and wires their events to view methods. Targets ends up mapping the
 * names of tappable or draggable objects to their GameObjects for the scene built last.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Build;
using static Scenes;

/// <summary>
/// What the seven level scenes and their popup prefabs hold, as far as the level scripts look
/// objects up or are handed them, wired as the inspector would wire them. Targets names what a
/// player taps or drags.
/// </summary>
static class Levels
{
    public static void Register()
    {
        // Popups and sport models are built inside the disposable scope Host.Build returns, and
        // the using block disposes that scope even if one of the builders throws.
        using (Host.Build())
        {
            EyeShadowPopup();
            MouthPopup();
            PerfumePopup();
            CakePopup();
            AcnePopup();
            MaskPopup();
            for (int i = 1; i <= 5; i++)
            {
                // The first two models are named by number and the rest get a sub-number: i = 1..5
                // gives Sport_1, Sport_2, Sport_3_1, Sport_3_2, Sport_3_3.
                string name = i <= 2 ? "Sport_" + i : "Sport_3_" + (i - 2);
                // A null parent makes the model a root object, with an "Armature" child directly
                // under it, the same holder-plus-armature shape Build.Armature makes under a
                // parent.
                var model = Thing<Transform>(name, null);
                Thing<DragonBones.UnityArmatureComponent>("Armature", model);
                Resources.Register(name, model.gameObject);
            }
        }
        // Icon, Button, Tool and Box in Build add every object they make to Targets, so popup
        // building leaves names behind; clearing here empties the map before any scene is built.
        Targets.Clear();
        // Only the methods are handed over here; none of the level builders runs during Register.
        Host.RegisterScene("Level1", Level1);
        Host.RegisterScene("Level2", Level2);
        Host.RegisterScene("Level3", Level3);
        Host.RegisterScene("Level4", Level4);
        Host.RegisterScene("Level5", Level5);
        Host.RegisterScene("Level6", Level6);
        Host.RegisterScene("Level7", Level7);
    }

    /// <summary>
    /// Builds a dialog controller that starts inactive, with a left and a right bubble. Each bubble
    /// holds a Text child, and both children are named "Text", so only their parent bubble tells
    /// them apart. Level 2, Level 3 and Level 7 each make their own.
    /// </summary>
    static TalkUIController Talk(Transform canvas)
    {
        var talk = Ui<TalkUIController>("Talk", canvas, 0, 0, 400, 200);
        talk.leftBubble = Ui<RectTransform>("Left", talk.transform).gameObject;
        talk.rightBubble = Ui<RectTransform>("Right", talk.transform).gameObject;
        talk.leftText = Ui<Text>("Text", talk.leftBubble.transform);
        talk.rightText = Ui<Text>("Text", talk.rightBubble.transform);
        talk.gameObject.SetActive(false);
        return talk;
    }

    // ---- Level 1: makeup ----

    static void Level1()
    {
        Targets.Clear();
        // Page creates the root object named after the scene and its four shared particles. It
        // also raises Loaded, so anything listening on it hears of the scene before the rest of
        // this builder runs.
        var page = Page<MakeupPageManager>("Level1");
        // One readable Texture2D from StreamingAssets is listed for preloading, and it is the only
        // asset preloaded in any of these scenes.
        page.preLoadAssets = new[] { new BasePageManager.Asset { folder = BasePageManager.AssetPath.StreamingAssets, type = BasePageManager.AssetType.Texture2D, path = "makeup/rang_fa/mo_ren.png", readable = true } };
        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<MakeupUIController>();
        var view = page.viewController = Thing<MakeupViewController>("View", null);
        // Five bench OK marks and three icon bars: index 0 is hair colors, 1 is eyebrows and 2 is
        // blushers, and the code below reads ui.iconBars by these indexes. Menu returns the first
        // bar, which starts inactive.
        var first = Menu(page, ui, canvas, 5, "HairColors", "Eyebrows", "Blushers");
        var model = view.transform;
        view.hairColor = Painter("Hair", model, 0, 2.2f);
        view.blinkeyesContainer = Thing<Transform>("BlinkEyes", model, 0, 1);
        Thing<SpriteRenderer>("Eyes", view.blinkeyesContainer);
        view.eyeshadowContainer = Thing<Transform>("EyeShadow", model, 0, 1);
        // The eye shadow and lip containers start hidden, while the blink eyes and blusher are
        // visible from the start.
        view.eyeshadowContainer.gameObject.SetActive(false);
        view.blusher = Thing<SpriteRenderer>("Blusher", model, 0, 0.3f);
        view.lipContainer = Thing<Transform>("Lips", model, 0, -0.5f);
        view.lipContainer.gameObject.SetActive(false);

        // Slot(i) is 240 - 120 * i, so the five first-bar slots sit at y 240, 120, 0, -120 and
        // -240 from top to bottom.
        var hairTool = Tool<ScribbleTool>("HairTool", first, 0, Slot(0));
        hairTool._arrayPainter = new[] { view.hairColor };
        On(hairTool.onScribbleCompleteEvt, view.OnHairLightComplete, hairTool);

        // The brow tool is kept in view.eyebrowTool as well as being wired here.
        var browTool = view.eyebrowTool = Tool<ScribbleTool>("BrowTool", first, 0, Slot(1));
        browTool._arrayPainter = new[] { Painter("Brows", model, 0, 1.5f) };
        browTool.draggingTips = new[] { Thing<Transform>("BrowTip", model, 0, 1.5f) };
        On(browTool.onScribbleCompleteEvt, view.OnDrawEyebrowComplete, browTool);
        // A second tap component on the brow tool opens the eyebrow bar, but it is disabled at
        // build time, so that listener is wired and off until something enables the component.
        var browTap = browTool.gameObject.AddComponent<UITouchScale>();
        browTap.enabled = false;
        // The cast picks the one-argument listener overload, and the stored argument
        // ui.iconBars[1] is read here, after Menu has filled the array.
        browTap.onTouchClick.AddPersistentListener((UnityAction<RectTransform>)ui.ShowSecondBar, ui.iconBars[1]);

        var eyeTool = Tool<CollisionTriggerTool>("EyeShadowTool", first, 0, Slot(2));
        // Zone makes a 1 by 0.6 collider with four child points p0 to p3 at x -0.3, -0.1, 0.1 and
        // 0.3, here over the eyes at y 1.
        eyeTool.colliders = new Collider2D[] { Zone("EyeZone", model, 0, 1) };
        On(eyeTool.onHoverCollisionsEvt, view.OnHoverEyeshadowZone, eyeTool);
        // Blusher is a plain button in slot 3 that opens icon bar 2, not a draggable tool.
        Button<RectTransform>("BtnBlusher", first, 0, Slot(3), ui.ShowSecondBar, ui.iconBars[2]);
        var lipTool = Tool<CollisionTriggerTool>("LipTool", first, 0, Slot(4));
        lipTool.colliders = new Collider2D[] { Zone("MouthZone", model, 0, -0.5f) };
        On(lipTool.onHoverCollisionsEvt, view.OnHoverMouthZone, lipTool);

        view.colorHairIcons = ui.iconBars[0];
        view.eyebrowIcons = ui.iconBars[1];
        // Icons go at y 300 - 100 * i, that is 200, 100 and 0. Only hair_3 is marked locked; no
        // eyebrow or blusher icon is.
        for (int i = 1; i <= 3; i++)
        {
            Icon("hair_" + i, ui.iconBars[0], 300 - 100 * i, view.ChangeHairColor).GetComponent<ToolIconButton>().isLocked = i == 3;
            Icon("eyebrow_" + i, ui.iconBars[1], 300 - 100 * i, view.ChangeEyebrow);
            Icon("blusher_" + i, ui.iconBars[2], 300 - 100 * i, view.ChangeBlusher);
        }
    }

    static void EyeShadowPopup()
    {
        // Popup's name is the prefab name the level scripts ask for; the controller fields below
        // are assigned the way the prefab's inspector would hold them.
        var p = Popup<MakeupEyeShadowPopupController>("MakeupEyeShadowPopUp");
        // The out arguments write the range collider and the second-bar viewport straight into the
        // controller's fields.
        p.eyeContainer = Decorated(p, "Eye", 2, 1, out p.rangeCollider, out p.secondContent);
        p.eyePaint = Painter("EyePaint", p.eyeContainer, 0, 0, 200, 100);
        p.eyelash = Thing<SpriteRenderer>("Eyelash", p.eyeContainer);
        p.shadingTop = Thing<SpriteRenderer>("ShadingTop", p.eyeContainer);
        // Bar puts each icon bar off-screen at (2000, 2000), inactive, with icons spaced 120 apart
        // around its centre: three icons go at x -120, 0 and 120, two at -60 and 60.
        p.colorIcons = Bar(p, "Colors", p.ChangeColor, "color_-1", "color_0", "color_3");
        p.eyelashIcons = Bar(p, "Eyelashes", p.ChangeEyeLash, "eyelash_0", "eyelash_2");
        // Find works because Icon names each object after its string, so "eyelash_0" is a direct
        // child of the bar.
        p.eyelashIcons.Find("eyelash_0").GetComponent<ToolIconButton>().isLocked = true;
        p.tagIcons = Bar(p, "Gems", p.AddDiamod, "gem_0", "gem_1");
        p.shadingTopIcons = Bar(p, "Shadings", p.ChangeShadingTop, "shadingTop_0", "shadingTop_1");
        // The bars must exist before Tabs, which passes each one as its tab's argument and names
        // the tab "Tab" plus the bar's name, such as TabColors.
        Tabs(p, p.ShowSecondBar, p.colorIcons, p.eyelashIcons, p.tagIcons, p.shadingTopIcons);
        p.closeBtn = CloseButton(p);
        // Close button, particle and hand tip all go under the container, the same part of the
        // popup its icon tabs and viewport sit in.
        p.particle = Particle("Particle", p.container);
        p.handTip = HandTip(p.container);
    }

    static void MouthPopup()
    {
        var p = Popup<MakeupLisptickPopupController>("MakeupMouthPopup");
        p.mouthContainer = Decorated(p, "Mouth", 2.4f, 1.2f, out p.rangeCollider, out p.secondContent);
        p.lisptickPaint = Painter("LipPaint", p.mouthContainer, 0, 0, 200, 100);
        p.mouthlight = Thing<SpriteRenderer>("MouthLight", p.mouthContainer);
        p.shading = Thing<SpriteRenderer>("Shading", p.mouthContainer);
        p.color1Icons = Bar(p, "LipColors", p.ChangeLipstickColor, "lip_-1", "lip_0", "lip_2");
        // Here the second lipstick color, lip_0, is the locked icon.
        p.color1Icons.Find("lip_0").GetComponent<ToolIconButton>().isLocked = true;
        p.tagIcons = Bar(p, "LipGems", p.AddDiamod, "lipgem_0", "lipgem_1");
        p.shadingIcons = Bar(p, "LipShadings", p.ChangeLipShading, "lipshading_0", "lipshading_1");
        Tabs(p, p.ShowSecondBar, p.color1Icons, p.tagIcons, p.shadingIcons);
        p.closeBtn = CloseButton(p);
        p.particle = Particle("Particle", p.container);
        p.handTip = HandTip(p.container);
    }

    /// <summary>
    /// What a decorating popup holds: the decorated object in world units with its gem holder
    /// and the range the gems must stay in, and the viewport of its icon bars.
    /// </summary>
    static Transform Decorated(BasePopUp p, string name, float w, float h, out Collider2D range, out RectTransform secondContent)
    {
        // World scales a holder by 1 / UiScale so its children count in world units inside the
        // popup's UI; the decorated container sits half a unit up in that space.
        var decorated = Thing<Transform>(name + "Container", World("World", p.container), 0, 0.5f);
        // The "Diamods" child is the holder that CakePopup later finds by this exact name.
        Thing<Transform>("Diamods", decorated);
        // The range collider is w by h world units, centred on the decorated object, and Box also
        // adds it to Targets as name plus "Range".
        range = Box(name + "Range", decorated, 0, 0, w, h);
        // The layer is looked up by name, so the range collider's layer depends on the project's
        // layer settings.
        range.gameObject.layer = LayerMask.NameToLayer("DecorateRangeLayer");
        // The viewport sits under the popup's container at (0, -200), 500 by 100; only its
        // SecondContent child is handed back through the out parameter.
        secondContent = Ui<RectTransform>("SecondContent", Ui<RectTransform>("Viewport", p.container, 0, -200, 500, 100));
        return decorated;
    }

    static void Tabs(BasePopUp p, UnityAction<RectTransform> show, params RectTransform[] bars)
    {
        // Tab buttons go in a row at y -100 with x -250 + 120 * i: four bars give -250, -130, -10
        // and 110. Each passes its own bar to the show method.
        for (int i = 0; i < bars.Length; i++) Button("Tab" + bars[i].name, p.container, -250 + 120 * i, -100, show, bars[i]);
    }

    // ---- Level 2: date room ----

    static void Level2()
    {
        Targets.Clear();
        var page = Page<RoomPageManager>("Level2");
        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<RoomUIController>();
        var view = page.viewController = Thing<RoomViewController>("View", null);
        // Five bench OK marks; icon bar 0 holds desks and bar 1 flowers.
        var first = Menu(page, ui, canvas, 5, "Desks", "Flowers");
        var room = view.transform;
        view.girl = Armature("Girl", room, -3, 0);
        view.boy = Armature("Boy", room, 3, 0);
        view.desk = Thing<SpriteRenderer>("Desk", room, 0, -1);
        // The desk and the flying sprite start hidden, while the flower is visible with sprite
        // flower_0.
        view.desk.gameObject.SetActive(false);
        view.flower = Thing<SpriteRenderer>("Flower", room, 2, 1);
        view.flower.sprite = Sprite("flower_0");
        view.flysprite = Thing<SpriteRenderer>("FlySprite", room);
        view.flysprite.gameObject.SetActive(false);
        // A black cover at half alpha over the canvas, hidden until the view shows it.
        view.blackLayer = Cover("Black", canvas, new Color(0, 0, 0, 0.5f));
        view.blackLayer.gameObject.SetActive(false);
        view.talkUIController = Talk(canvas);
        view.cakecontainer = Thing<Transform>("Cake", room, 0, -1);

        // Slot 0 is a plain button opening the desk bar; slots 1 to 4 follow below.
        Button<RectTransform>("BtnDesk", first, 0, Slot(0), ui.ShowSecondBar, ui.iconBars[0]);
        var flowerTool = Tool<CollisionTriggerTool>("FlowerTool", first, 0, Slot(1));
        flowerTool.colliders = new Collider2D[] { Box("FlowerSpot", room, 2, 1) };
        On(flowerTool.onHoverCollisionsEvt, view.OnHoverFlower, flowerTool);

        // The candle tool's only collider is this 1.5 by 1 parent box; the three candle boxes
        // under it sit at x -0.5, 0 and 0.5 with collider, fire and arrow all off and the candles
        // themselves inactive.
        var candles = Box("Candles", room, -1.5f, 1, 1.5f, 1);
        view.candle = candles.transform;
        for (int i = 0; i < 3; i++)
        {
            var c = Box("Candle" + (i + 1), candles.transform, -0.5f + 0.5f * i, 0, 0.3f, 0.8f);
            c.enabled = false;
            Thing<Transform>("Fire", c.transform).gameObject.SetActive(false);
            Thing<Transform>("Arrow", c.transform).gameObject.SetActive(false);
            c.gameObject.SetActive(false);
        }
        var candleTool = Tool<CollisionTriggerTool>("CandleTool", first, 0, Slot(2));
        candleTool.colliders = new Collider2D[] { candles };
        On(candleTool.onHoverCollisionsEvt, view.OnCandleToolHover, candleTool);
        // The match box carries an Animator and a "Strike" child and starts inactive.
        view.matchBox = Box("MatchBox", room, 1.5f, -2.5f).transform;
        view.matchBox.gameObject.AddComponent<Animator>();
        Thing<Transform>("Strike", view.matchBox);
        view.matchBox.gameObject.SetActive(false);
        // The match tool sits on the canvas at (400, -100) rather than in a bar slot. Its collider
        // array holds three null entries at build time.
        var match = view.matchboxTool = Tool<CollisionTriggerTool>("MatchTool", canvas, 400, -100);
        match.colliders = new Collider2D[3];
        // The cast picks the parameterless listener overload, so start and end of a drag call the
        // view with no argument.
        match.onStartDragEvt.AddPersistentListener((UnityAction)view.OnMatchStickToolStart);
        match.onEndDragEvt.AddPersistentListener((UnityAction)view.OnMatchStickToolEnd);
        view.matchfire = Thing<ParticleSystem>("MatchFire", match.transform);
        view.matchfire.gameObject.SetActive(false);
        match.gameObject.SetActive(false);

        // With five arguments this resolves to Scenes' Button, not Build's generic one, so the
        // Targets entry is set on the next line by finding the button under the first bar by name.
        Button("BtnJuice", first, 0, Slot(3), view.OnShowJuicePopup);
        Targets["BtnJuice"] = first.Find("BtnJuice").gameObject;
        // Built by hand so the click passes the cake button's own transform to the view.
        var cakeButton = Ui<Image>("BtnCake", first, 0, Slot(4)).gameObject.AddComponent<UITouchScale>();
        cakeButton.onTouchClick.AddPersistentListener((UnityAction<RectTransform>)view.OnShowCakePopup, cakeButton.transform);
        Targets["BtnCake"] = cakeButton.gameObject;

        // Two cups at x -1 and 1, y -1.5, each with a "pos" point and a "water" renderer; the
        // first cup's water goes to cupWater1, the second's to cupWater2.
        var cups = new Collider2D[2];
        for (int i = 0; i < 2; i++)
        {
            cups[i] = Box("Cup" + (i + 1), room, -1 + 2 * i, -1.5f, 0.6f, 0.8f);
            Thing<Transform>("pos", cups[i].transform, -0.3f, 0.8f);
            var water = Thing<SpriteRenderer>("water", cups[i].transform);
            if (i == 0) view.cupWater1 = water; else view.cupWater2 = water;
        }
        // The empty and full jugs share the point (400, -250) on the canvas; only the full one is
        // a tool, and it starts inactive.
        view.juiceEmpty = Ui<RectTransform>("JuiceEmpty", canvas, 400, -250);
        var jug = Tool<CollisionTriggerTool>("JuiceFull", canvas, 400, -250);
        view.juiceFull = jug.GetComponent<RectTransform>();
        // Two water images are both named "water", one under "bottle" and one directly under the
        // jug; raycasts are off so they don't block the drag.
        Ui<Image>("water", Ui<RectTransform>("bottle", jug.transform)).raycastTarget = false;
        Ui<Image>("water", jug.transform).raycastTarget = false;
        Thing<ParticleSystem>("magicwater", jug.transform);
        jug.colliders = cups;
        // Two dragging tips are placed in the room, the world space the cups are in.
        jug.draggingTips = new[] { Thing<Transform>("Tip1", room), Thing<Transform>("Tip2", room) };
        jug.onStartDragEvt.AddPersistentListener((UnityAction)view.OnPreStartJuiceFullTool);
        On(jug.onHoverCollisionsEvt, view.OnJuiceToolHoverCup, jug);
        jug.gameObject.SetActive(false);

        for (int i = 1; i <= 3; i++)
        {
            // Desk and flower icons use the same y steps as Level 1: 200, 100 and 0.
            Icon("desk_" + i, ui.iconBars[0], 300 - 100 * i, view.ChangeDesk);
            Icon("flower_" + i, ui.iconBars[1], 300 - 100 * i, view.ChangeFlower);
        }
    }

    static void PerfumePopup()
    {
        var p = Popup<PerfumePopup>("PerfumePopup");
        var c = p.container;
        // The bowl's collider is sized to its 150 by 80 image in UI units, and every bottle and
        // the spoon hover against it.
        p.bowlWater = Ui<Image>("BowlWater", c, -40, -150, 150, 80).rectTransform;
        var bowl = p.bowlWater.gameObject.AddComponent<BoxCollider2D>();
        bowl.size = new Vector2(150, 80);
        p.bottlesContainer = Ui<RectTransform>("Bottles", c, 0, 120, 600, 150);
        // Eight slots named "1" to "8" go at x -280 + 80 * (id - 1), from -280 to 280; each holds
        // a cap and a tool named "bottle" with sprite "bottle" plus its id and a BottleTool beside
        // it.
        for (int id = 1; id <= 8; id++)
        {
            var slot = Ui<RectTransform>(id.ToString(), p.bottlesContainer, -280 + 80 * (id - 1), 0, 70, 120);
            Ui<RectTransform>("cap", slot, 0, 60, 40, 20);
            var bottle = Tool<CollisionTriggerTool>("bottle", slot, 0, 0);
            bottle.GetComponent<Image>().sprite = Sprite("bottle" + id);
            Thing<ParticleSystem>("magicwater", bottle.transform);
            bottle.gameObject.AddComponent<BottleTool>();
            bottle.colliders = new Collider2D[] { bowl };
            On(bottle.onHoverCollisionsEvt, p.OnHoverBowl, bottle);
        }
        p.smallBottlesContainer = Ui<RectTransform>("SmallBottles", c, -200, 200, 240, 80);
        // Three small bottles at x -80, 0 and 80, each with an image named "small" inside.
        for (int i = 0; i < 3; i++) Ui<Image>("small", Ui<Image>("Small" + i, p.smallBottlesContainer, -80 + 80 * i, 0, 60, 60).transform);
        var spoon = Tool<CollisionTriggerTool>("Spoon", c, -400, -60);
        p.spoon = spoon.GetComponent<RectTransform>();
        // The spoon image doesn't take raycasts, so taps go through the spoon to whatever lies
        // under it.
        spoon.GetComponent<Image>().raycastTarget = false;
        spoon.colliders = new Collider2D[] { bowl };
        On(spoon.onHoverCollisionsEvt, p.OnSpoonHoverBowl, spoon);
        Thing<ParticleSystem>("magicwater", spoon.transform);
        p.spoonWater = Ui<Image>("SpoonWater", spoon.transform).rectTransform;
        p.spoonWater.GetComponent<Image>().raycastTarget = false;
        p.perfumeBottle = Ui<RectTransform>("PerfumeBottle", c, 200, -150, 100, 150);
        Ui<RectTransform>("cap", p.perfumeBottle, 0, 80, 40, 20);
        p.perfumeWater = Ui<Image>("PerfumeWater", p.perfumeBottle).rectTransform;
        // The perfume bottle's water starts with fill amount 0.
        p.perfumeWater.GetComponent<Image>().fillAmount = 0;
        p.handTip = HandTip(c);
    }

    static void CakePopup()
    {
        var p = Popup<CakePopupController>("CakePopUp");
        p.cakecontainer = Decorated(p, "Cake", 3, 1, out p.rangeCollider, out p.secondContent);
        // Finds the gem holder Decorated created, so it must keep the name "Diamods".
        p.diamodContainer = p.cakecontainer.Find("Diamods");
        p.cream = Thing<SpriteRenderer>("Cream", p.cakecontainer);
        p.pattern = Thing<SpriteRenderer>("Pattern", p.cakecontainer);
        p.creamIcons = Bar(p, "Creams", p.ChangeCream, "cream_1", "cream_2");
        p.patternIcons = Bar(p, "Patterns", p.ChangePattern, "pattern_1", "pattern_2");
        p.decorationIcons = Bar(p, "CakeGems", p.AddDiamod, "cakegem_1", "cakegem_2");
        // Three tabs at x -250, -130 and -10 for creams, patterns and gems.
        Tabs(p, p.ShowSecondBar, p.creamIcons, p.patternIcons, p.decorationIcons);
        p.closeBtn = CloseButton(p);
        p.particle = Particle("Particle", p.container);
    }

    // ---- Level 3: spa ----

    static void Level3()
    {
        Targets.Clear();
        var page = Page<SpaPageManager>("Level3");
        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<SpaUIController>();
        // The menu gets one icon bar named "Unused" so ui.iconBars is filled; no icons are added
        // to it.
        var first = Menu(page, ui, canvas, 5, "Unused");
        // The story controller and the view are separate root objects, and the view is set
        // inactive at the end of this builder.
        var story = page.storyController = Thing<SpaStoryController>("Story", null);
        story.bg2 = Thing<Transform>("Bg2", story.transform, 0, 3);
        story.girArmature = Armature("Girl", story.transform, -6, 0);
        story.boyArmature = Armature("Boy", story.transform, 6, 0);
        story.talkUIController = Talk(canvas);
        var view = page.viewController = Thing<SpaViewController>("View", null);
        var face = view.transform;
        // Progress bar background at the top of the canvas, hidden at start, with its fill image
        // as a child.
        ui.progressBarBg = Ui<RectTransform>("ProgressBg", canvas, 0, 300, 400, 40);
        ui.progressBar = Ui<Image>("Progress", ui.progressBarBg);
        ui.progressBarBg.gameObject.SetActive(false);

        // The blink Animator holds three eye renderers, Eyes0 to Eyes2.
        view.blinkAnimator = Thing<Animator>("Blink", face, 0, 1);
        for (int i = 0; i < 3; i++) Thing<SpriteRenderer>("Eyes" + i, view.blinkAnimator.transform);
        var tears = new Collider2D[2];
        for (int i = 0; i < 2; i++)
        {
            // Two tear spots at x -0.6 and 0.6, y 0.7, each with a renderer, are the tear tool's
            // colliders.
            tears[i] = Box("Tear" + (i + 1), face, -0.6f + 1.2f * i, 0.7f, 0.3f, 0.3f);
            tears[i].gameObject.AddComponent<SpriteRenderer>();
        }
        var tearTool = Tool<CollisionTriggerTool>("TearTool", first, 0, Slot(0));
        tearTool.colliders = tears;
        On(tearTool.onHoverCollisionsEvt, view.OnHoverTears, tearTool);

        var hairs = Thing<Transform>("Hairs", face, 0, 2.2f);
        Thing<Transform>("pos", hairs);
        // Three hair renderers; only Hair0 is active at start.
        view.hairs = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            view.hairs[i] = Thing<SpriteRenderer>("Hair" + i, hairs).transform;
            view.hairs[i].gameObject.SetActive(i == 0);
        }
        var combTool = Tool<CollisionTriggerTool>("CombTool", first, 0, Slot(1));
        combTool.colliders = new Collider2D[] { Box("HairArea", face, 0, 2.2f, 2, 1) };
        // The comb tool sets draggingTip, a single object, not the draggingTips array the other
        // tools use.
        combTool.draggingTip = Thing<Transform>("CombTip", face).gameObject;
        combTool.onStartDragEvt.AddPersistentListener((UnityAction)view.OnCombToolStart);
        On(combTool.onHoverCollisionsEvt, view.OnHoverHair, combTool);

        var redEyes = new Collider2D[2];
        for (int i = 0; i < 2; i++)
        {
            // Two red-eye spots at y 1.2, each with a "shuidi" child scaled to zero and an "Arrow"
            // child.
            redEyes[i] = Box("RedEye" + (i + 1), face, -0.6f + 1.2f * i, 1.2f, 0.4f, 0.3f);
            redEyes[i].gameObject.AddComponent<SpriteRenderer>();
            Thing<Transform>("shuidi", redEyes[i].transform).localScale = Vector3.zero;
            Thing<Transform>("Arrow", redEyes[i].transform);
        }
        var dropTool = Tool<CollisionTriggerTool>("DropTool", first, 0, Slot(2));
        // Closed and Open images on the drop tool don't take raycasts, so the tool itself gets the
        // drag.
        Ui<Image>("Closed", dropTool.transform).raycastTarget = false;
        Ui<Image>("Open", dropTool.transform).raycastTarget = false;
        dropTool.colliders = redEyes;
        dropTool.draggingTips = new[] { Thing<Transform>("DropTip1", face), Thing<Transform>("DropTip2", face) };
        dropTool.onStartDragEvt.AddPersistentListener((UnityAction)view.StopBlinkEyes);
        On(dropTool.onHoverCollisionsEvt, view.OnHoverRedEye, dropTool);

        // Two acne spots at x -0.6 and 0.6 are the hand tool's colliders; the hand tool is also
        // kept in view.anceTool.
        view.anceContainer = Thing<Transform>("Acne", face, 0, 0.2f);
        var spots = new Collider2D[] { Box("Spot1", view.anceContainer, -0.6f, 0, 0.3f, 0.3f), Box("Spot2", view.anceContainer, 0.6f, 0, 0.3f, 0.3f) };
        var hand = view.anceTool = Tool<CollisionTriggerTool>("HandTool", first, 0, Slot(3));
        hand.colliders = spots;
        On(hand.onHoverCollisionsEvt, view.OnHandHover, hand);
        // Slot 4 is a Scenes button that opens the mask popup.
        Button("BtnMask", first, 0, Slot(4), view.OnShowMaskPopup);

        // The mask painter is shared: the mask scribble tool paints it and the shower clean tool
        // cleans it.
        view.maskPainter = Painter("MaskPainter", face, 0, 1, 100, 100);
        view.maskEmpty = Ui<RectTransform>("MaskEmpty", canvas, 400, -250);
        // The empty and full mask share the point (400, -250); the full one is the tool, inactive
        // at start.
        var mask = view.maskTool = Tool<ScribbleTool>("MaskFull", canvas, 400, -250);
        view.maskFull = mask.GetComponent<RectTransform>();
        mask._arrayPainter = new[] { view.maskPainter };
        mask.onStartDragEvt.AddPersistentListener((UnityAction)view.OnPreStartMaskFullTool);
        On(mask.onScribbleCompleteEvt, view.OnScribbleMaskOver, mask);
        mask.gameObject.SetActive(false);
        var shower = Tool<ScribbleCleanTool>("Shower", canvas, 164, 0);
        // Anchors move to the right-middle of the canvas, and the position is set again afterwards
        // so (164, 0) is measured from that anchor.
        shower.GetComponent<RectTransform>().anchorMin = shower.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
        shower.GetComponent<RectTransform>().anchoredPosition = new Vector2(164, 0);
        shower.painterCanvas = new[] { view.maskPainter };
        On(shower.onCleanCompleteEvt, view.OnShowerCleanMaskOver, shower);
        ui.shower = shower.GetComponent<RectTransform>();
        shower.gameObject.SetActive(false);
        view.gameObject.SetActive(false);
    }

    static void AcnePopup()
    {
        var p = Popup<AncePopupController>("AcnePopUp");
        // The acne Animator starts disabled.
        p.ance = Thing<Animator>("Ance", p.container).transform;
        p.ance.GetComponent<Animator>().enabled = false;
        p.hand = Ui<RectTransform>("Hand", p.container);
        p.squeeze = Thing<AnceSqueeze>("Squeeze", p.container);
        // Black cover at 0.3 alpha inside the popup's container.
        p.black = Cover("Black", p.container, new Color(0, 0, 0, 0.3f));
        // Give-up button at (250, 200), the same spot CloseButton puts the close button in other
        // popups.
        Button("BtnGiveUp", p.container, 250, 200, p.OnClickClose);
    }

    static void MaskPopup()
    {
        var p = Popup<MaskPopup>("MaskPopup");
        var c = p.container;
        // The bowl's collider matches its 200 by 150 size and is the target every numbered bottle
        // hovers against.
        p.bowContainer = Ui<RectTransform>("Bowl", c, -50, -150, 200, 150);
        var bowl = p.bowContainer.gameObject.AddComponent<BoxCollider2D>();
        bowl.size = new Vector2(200, 150);
        Ui<RectTransform>("pos", p.bowContainer, -60, 80);
        Ui<RectTransform>("cap", p.bowContainer, 0, 90, 120, 30);
        // The mix switch passes itself to Mixing but is disabled at build time, with its "Light"
        // child hidden.
        var mixer = Ui<Image>("SwitchCollider", p.bowContainer, 0, -100, 60, 40).gameObject.AddComponent<UITouchScale>();
        mixer.enabled = false;
        mixer.onTouchClick.AddPersistentListener((UnityAction<UITouchScale>)p.Mixing, mixer);
        Ui<Image>("Light", mixer.transform).gameObject.SetActive(false);
        p.bowlWater = Ui<Image>("BowlWater", p.bowContainer).rectTransform;
        // Bowl water starts empty at fill 0 and doesn't take raycasts.
        p.bowlWater.GetComponent<Image>().fillAmount = 0;
        p.bowlWater.GetComponent<Image>().raycastTarget = false;
        p.perfumeBottle = Ui<RectTransform>("Perfume", c, 220, -150, 100, 150);
        var bottleTop = p.perfumeBottle.gameObject.AddComponent<BoxCollider2D>();
        bottleTop.size = new Vector2(100, 150);
        Ui<RectTransform>("cap", p.perfumeBottle, 0, 80, 40, 20);
        p.perfumeWater = Ui<Image>("PerfumeWater", p.perfumeBottle).rectTransform;
        p.perfumeWater.GetComponent<Image>().raycastTarget = false;
        // The bowl top is a tool aimed at the perfume bottle's collider, with both the tool and
        // the UGUIDrag that Tool stored in drager disabled at start.
        var top = Tool<CollisionTriggerTool>("BowTop", c, -50, -60);
        p.bowTop = top.GetComponent<RectTransform>();
        top.colliders = new Collider2D[] { bottleTop };
        On(top.onHoverCollisionsEvt, p.OnBowHoverPerfume, top);
        top.enabled = false;
        top.drager.enabled = false;
        var part = Ui<RectTransform>("part", p.bowTop);
        // Parts named "1", "3" and "7" start both inactive and scaled to zero.
        foreach (var id in new[] { "1", "3", "7" })
        {
            var piece = Ui<RectTransform>(id, part, 0, 0, 30, 30);
            piece.localScale = Vector3.zero;
            piece.gameObject.SetActive(false);
        }
        Ui<Image>("water", p.bowTop).raycastTarget = false;
        Thing<ParticleSystem>("magicwater", p.bowTop);
        p.bottlesContainer = Ui<RectTransform>("Bottles", c, 0, 120, 600, 150);
        // Unlike the perfume popup, the eight bottles are tools named "1" to "8" directly in the
        // container, without slots or caps.
        for (int id = 1; id <= 8; id++)
        {
            var bottle = Tool<CollisionTriggerTool>(id.ToString(), p.bottlesContainer, -280 + 80 * (id - 1), 0);
            bottle.colliders = new Collider2D[] { bowl };
            On(bottle.onHoverCollisionsEvt, p.OnHoverBowl, bottle);
        }
        p.smallBottlesContainer = Ui<RectTransform>("SmallBottles", c, -200, 200, 240, 80);
        // Small bottles Small1 to Small3 at x -80, 0 and 80.
        for (int i = 1; i <= 3; i++) Ui<Image>("Small" + i, p.smallBottlesContainer, -160 + 80 * i, 0, 60, 60);
        var ok = Ui<RectTransform>("OK", p.smallBottlesContainer);
        // OK marks "1" to "3" at x -80, 0 and 80 start at zero scale.
        for (int i = 1; i <= 3; i++) Ui<RectTransform>(i.ToString(), ok, -80 + 80 * (i - 1), 0, 30, 30).localScale = Vector3.zero;
        p.mixAnimator = Thing<Animator>("Mixer", c);
        p.mixAnimator.enabled = false;
        p.handTip = HandTip(c);
    }

    // ---- Level 4: bedroom ----

    static void Level4()
    {
        Targets.Clear();
        var page = Page<BedroomPageManager>("Level4");
        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<BedroomUIController>();
        var view = page.viewController = Thing<BedroomViewController>("View", null);
        // Four bench OK marks and four icon bars: sofas, windows, walls and rugs, in the same
        // order as the pieces and change arrays below.
        var first = Menu(page, ui, canvas, 4, "Sofas", "Windows", "Walls", "Rugs");
        ui.handTip = HandTip(canvas);
        var bedroom = view.bedroom = Thing<BedroomController>("Bedroom", view.transform);
        foreach (var piece in new[] { "flysprite", "sofa", "window", "wall", "rug" })
        {
            var sr = Thing<SpriteRenderer>(piece, bedroom.transform, 0, 1);
            // Each bedroom piece gets a sprite cut from a new 4 by 4 texture with a centred pivot,
            // so the renderers have a sprite before any is chosen.
            sr.sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
        }
        bedroom.transform.Find("flysprite").gameObject.SetActive(false);

        // The box has a 2 by 2 collider that every good hovers against, a "Show" renderer, and
        // five hidden stars.
        var box = view.m_box = Thing<BoxSprite>("Box", view.transform, -6, -2);
        var boxCollider = box.gameObject.AddComponent<BoxCollider2D>();
        boxCollider.size = new Vector2(2, 2);
        Thing<SpriteRenderer>("Show", box.transform, 0, 1.5f);
        var stars = Thing<Transform>("Star", box.transform, 0, 1);
        for (int i = 0; i < 5; i++) Thing<Transform>("Star" + i, stars).gameObject.SetActive(false);
        box.showTips = new UnityEngine.Sprite[5];
        // Five tip sprites, tip1 to tip5, go into showTips at indexes 0 to 4.
        for (int i = 0; i < 5; i++) box.showTips[i] = Sprite("tip" + (i + 1));

        view.goodsContains = Thing<Transform>("Goods", view.transform);
        for (int i = 1; i <= 5; i++)
        {
            // Goods "1" to "5" sit at x 2 to 6, y -2.5, each draggable in the world with a 0.6
            // collider; start and end of a drag pass the good's own renderer to the view.
            var good = Thing<SpriteRenderer>(i.ToString(), view.goodsContains, 1 + i, -2.5f);
            good.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            good.gameObject.AddComponent<SpriteDrag>();
            var trigger = good.gameObject.AddComponent<SpriteCollisionTriggerTool>();
            trigger.colliders = new Collider2D[] { boxCollider };
            trigger.endDragSoundPath = "lv4/wrong";
            trigger.onStartDragEvt.AddPersistentListener((UnityAction<SpriteRenderer>)view.OnBegainDrag, good);
            trigger.onEndDragEvt.AddPersistentListener((UnityAction<SpriteRenderer>)view.OnEndDrag, good);
            On(trigger.onHoverCollisionsEvt, view.OnHoveBox, trigger);
            Targets["good" + i] = good.gameObject;
        }
        Targets["box"] = box.gameObject;

        // change and pieces are parallel arrays: index b pairs a piece name with its change method
        // and its icon bar.
        UnityAction<GameObject>[] change = { view.ChangeSofa, view.ChangeWindow, view.ChangeWall, view.ChangeRug };
        string[] pieces = { "sofa", "window", "wall", "rug" };
        for (int b = 0; b < 4; b++)
        {
            // Button b sits in slot b and opens bar b; its icons are named like sofa_1 to sofa_3.
            Button<RectTransform>("Btn" + pieces[b], first, 0, Slot(b), ui.ShowSecondBar, ui.iconBars[b]);
            for (int i = 1; i <= 3; i++) Icon(pieces[b] + "_" + i, ui.iconBars[b], 300 - 100 * i, change[b]);
        }
    }

    // ---- Level 5: sport ----

    static void Level5()
    {
        Targets.Clear();
        var page = Page<SportPageManager>("Level5");
        // Level 5 adds an object named "EventSystem" with a StandaloneInputModule on it.
        Thing<UnityEngine.EventSystems.StandaloneInputModule>("EventSystem", null);
        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<SportUIController>();
        var view = page.viewController = Thing<SportViewController>("View", null);
        view.container = Thing<Transform>("Container", view.transform);
        // Without Menu, the map and store buttons are assigned directly to the UI controller's
        // fields as RectTransforms.
        ui.mapBtn = Button("BtnMap", canvas, 80, 60, page.OnClickMap, new Vector2(0, 1)).GetComponent<RectTransform>();
        ui.storeBtn = Button("BtnStore", canvas, -80, 60, page.OnClickStore, new Vector2(1, 1)).GetComponent<RectTransform>();
        Targets["store"] = ui.storeBtn.gameObject;
        // Bottom and left anchor objects are placed on the canvas by name only.
        Ui<RectTransform>("Bottom_Anchor", canvas, 0, 0, 100, 100, new Vector2(0.5f, 0));
        Ui<RectTransform>("Left_Anchor", canvas, 0, 0, 100, 100, new Vector2(0, 0.5f));

        // The slider sends its value change to the view with no argument; its handle starts at x
        // -200, the left end of a 400-wide slider.
        var slider = view.sliderController = Ui<Slider>("Slider", canvas, 0, 0, 400, 60);
        slider.onValueChanged.AddPersistentListener((UnityAction)view.OnSliderValueChange);
        ui.slider = (RectTransform)slider.transform;
        view.sliderBarHandle = Ui<Image>("Handle", slider.transform, -200, 0, 60, 60);
        view.up = Ui<RectTransform>("Up", slider.transform, 0, 60);
        view.down = Ui<RectTransform>("Down", slider.transform, 0, -60);
        slider.gameObject.SetActive(false);

        var display = ui.display = view.display = Ui<RectTransform>("Display", canvas, 0, -200, 500, 200);
        var buttons = new Button[4];
        string[] names = { "start", "stop", "add", "decrease" };
        for (int i = 0; i < 4; i++)
        {
            // Four display buttons at x -180, -60, 60 and 180, each passing its own transform to
            // the same UI method and listed in Targets by its name, such as "start".
            buttons[i] = Ui<Image>(names[i], display, -180 + 120 * i, 0).gameObject.AddComponent<Button>();
            buttons[i].onClick.AddPersistentListener((UnityAction<RectTransform>)ui.PressDiplayButton, buttons[i].transform);
            Thing<Transform>("Arrow", Thing<Transform>("pos", buttons[i].transform)).gameObject.SetActive(false);
            Targets[names[i]] = buttons[i].gameObject;
        }
        ui.displayStart = buttons[0];
        ui.displayStop = buttons[1];
        ui.displaAdd = buttons[2];
        ui.displayDecrease = buttons[3];
        ui.displayShow = Ui<Image>("Show", display, 0, 80, 200, 40);
        ui.displayShow.raycastTarget = false;
        // Eleven speed sprites, speed0 to speed10, at indexes 0 to 10.
        ui.displayText = new UnityEngine.Sprite[11];
        for (int i = 0; i < 11; i++) ui.displayText[i] = Sprite("speed" + i);
        display.gameObject.SetActive(false);

        var circle = view.circleSliderController = Ui<CircleSlider>("Circle", canvas, 0, 0, 400, 400);
        // The circle's base image is added to the circle object itself, and its handle starts 150
        // to the right of centre.
        circle.baseCircle = circle.gameObject.AddComponent<Image>();
        circle.handleButton = Ui<Image>("Handle", circle.transform, 150, 0, 60, 60).rectTransform;
        Ui<RectTransform>("Down", circle.transform, 0, -250);
        circle.m_onValueChange.AddPersistentListener((UnityAction)view.OnCircleSliderValueChange);
        circle.m_onAroundChange.AddPersistentListener((UnityAction)view.OnAroundChange);
        ui.circleSlider = (RectTransform)circle.transform;
        circle.gameObject.SetActive(false);

        ui.progressBarBg = Ui<RectTransform>("ProgressBg", canvas, 0, 300, 400, 40);
        ui.progressBar = Ui<Image>("Progress", ui.progressBarBg);
        ui.progressBar.fillAmount = 0;
        ui.progressBarBg.gameObject.SetActive(false);

        var select = page.selectPage = Ui<SelectPage>("Select", canvas, 0, 0, 900, 600);
        select.okIcons = new RectTransform[9];
        // Nine icons in a 3 by 3 grid: x is -300 + 300 * (i % 3) and y is 200 - 200 * (i / 3) with
        // integer division, so i = 4 is at (0, 0) and i = 8 at (300, -200).
        for (int i = 0; i < 9; i++)
        {
            var button = Icon("Anim_" + (i + 1), select.transform, 200 - 200 * (i / 3), select.OnSelect, -300 + 300 * (i % 3));
            select.okIcons[i] = Ui<RectTransform>("Ok", button.transform, 30, 30, 30, 30);
            select.okIcons[i].localScale = Vector3.zero;
        }
        // The tip board is anchored top-right and scaled to 0.4, with three pages and three OK
        // marks at zero scale.
        var tip = page.tipBoard = Ui<TipBoard>("TipBoard", canvas, -80, -240, 300, 200, new Vector2(1, 1));
        tip.transform.localScale = Vector3.one * 0.4f;
        tip.bgContainer = Ui<RectTransform>("Bg", tip.transform);
        for (int i = 1; i <= 3; i++) Ui<RectTransform>("Page" + i, tip.bgContainer);
        tip.okIcons = new RectTransform[3];
        for (int i = 0; i < 3; i++)
        {
            tip.okIcons[i] = Ui<RectTransform>("Ok" + i, tip.transform, -80 + 80 * i, 0, 30, 30);
            tip.okIcons[i].localScale = Vector3.zero;
        }
    }

    // ---- Level 6: hair salon ----

    static void Level6()
    {
        Targets.Clear();
        var page = Page<HairPageManager>("Level6");
        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<HairUIController>();
        var view = page.viewController = Thing<HairViewController>("View", null);
        // Three bench OK marks; bar 0 holds styles, 1 headwears and 2 colors, so the headwear
        // button opens index 1 and color icons go to bar 2.
        var first = Menu(page, ui, canvas, 3, "Styles", "Headwears", "Colors");
        ui.handTip = HandTip(canvas);
        var model = Thing<Transform>("Model", view.transform);
        view.hairParticle = Particle("HairParticle", model);
        view.bubbleParticle = Particle("BubbleParticle", model);
        view.headwear = Thing<SpriteRenderer>("Headwear", model, 0, 2.5f);
        view.headwear.gameObject.SetActive(false);
        view.dirty = Thing<Transform>("Dirty", model, 0, 1.5f);
        view.hair = Thing<SpriteRenderer>("Hair", model, 0, 1.5f);
        view.hairWater = Thing<SpriteRenderer>("HairWater", model, 0, 1.5f);
        // Hair water starts fully transparent; its 2 by 1 collider is the drier's only target.
        view.hairWater.color = new Color(1, 1, 1, 0);
        var wet = view.hairWater.gameObject.AddComponent<BoxCollider2D>();
        wet.size = new Vector2(2, 1);
        view.hairStyleContainer = Thing<Transform>("Styles", model, 0, 1.5f);
        // Only Style1 of the three styles starts active.
        for (int i = 1; i <= 3; i++) Thing<SpriteRenderer>("Style" + i, view.hairStyleContainer).gameObject.SetActive(i == 1);
        var foam = Thing<Transform>("Foam", model, 0, 1.5f);
        // Three foam blobs at x -0.6, 0 and 0.6, hidden at start; shampoo and shower share this
        // foam container.
        for (int i = 0; i < 3; i++) Thing<Transform>("Blob" + i, foam, -0.6f + 0.6f * i, 0).gameObject.SetActive(false);

        var right = new Vector2(1, 0.5f);
        // The tray, shower and drier panels are each anchored right-middle at x 227, 164 and 412,
        // and each starts hidden.
        ui.tray = Ui<RectTransform>("Tray", canvas, 227, 0, 150, 300, right);
        var shampoo = Tool<FoamTool>("Shampoo", ui.tray, 0, 0);
        shampoo.foamContainer = foam;
        On(shampoo.onFoamOverEvt, view.AddFoamOver, shampoo);
        shampoo.onStartDragEvt.AddPersistentListener((UnityAction)view.OnStartBubbleHand);
        shampoo.onEndDragEvt.AddPersistentListener((UnityAction)view.OnEndBubbleHand);
        ui.tray.gameObject.SetActive(false);
        ui.shower = Ui<RectTransform>("ShowerPanel", canvas, 164, 0, 150, 300, right);
        var shower = Tool<FoamCleanTool>("Shower", ui.shower, 0, 0);
        shower.foamContainer = foam;
        On(shower.onFoamOverEvt, view.FoamCleanOver, (FoamCleanTool)shower);
        ui.shower.gameObject.SetActive(false);
        ui.hairDrier = Ui<RectTransform>("DrierPanel", canvas, 412, 0, 150, 300, right);
        var drier = Tool<CollisionTriggerTool>("Drier", ui.hairDrier, 0, 0);
        drier.colliders = new Collider2D[] { wet };
        On(drier.onHoverCollisionsEvt, view.OnHoverHairWaterDrier, drier);
        ui.hairDrier.gameObject.SetActive(false);

        // One hair-area collider serves both the scissors and the dye comb.
        var hairArea = Box("HairArea", model, 0, 1.5f, 2, 1);
        var scissors = Tool<CollisionTriggerTool>("Scissors", first, 0, Slot(0));
        Ui<Image>("Open", scissors.transform).raycastTarget = false;
        Ui<Image>("Closed", scissors.transform).raycastTarget = false;
        scissors.colliders = new Collider2D[] { hairArea };
        On(scissors.onHoverCollisionsEvt, view.OnHoverHairStyle, scissors);
        var comb = Tool<CollisionTriggerTool>("DyeComb", first, 0, Slot(1));
        comb.colliders = new Collider2D[] { hairArea };
        On(comb.onHoverCollisionsEvt, view.OnHoverHairStyleColor, comb);
        // Headwear opens its bar by index through ShowSecondBarByIdx, not by passing the bar.
        Button<int>("BtnHeadwear", first, 0, Slot(2), ui.ShowSecondBarByIdx, 1);
        var curler = Tool<CollisionTriggerTool>("Curler", first, 0, Slot(3));
        // The curler gets a shop type and a hidden lock icon; no collider or listener is wired to
        // it here.
        curler.iapShopType = IapPopUp.IapShopType.Full_Level;
        curler.lockIcon = Ui<Image>("Lock", curler.transform).gameObject;
        curler.lockIcon.SetActive(false);
        for (int i = 1; i <= 3; i++)
        {
            Icon("style_" + i, ui.iconBars[0], 300 - 100 * i, view.OnSelectHairStyle);
            Icon("color_" + i, ui.iconBars[2], 300 - 100 * i, view.OnSelectHairColor);
            Icon("headwear_" + i, ui.iconBars[1], 300 - 100 * i, view.ChangeHeadWear);
        }
    }

    // ---- Level 7: dress-up and party ----

    static void Level7()
    {
        Targets.Clear();
        var page = Page<DressPageManager>("Level7");
        var canvas = Canvas("Canvas");
        // Level 7 has no menu: the girl is a root model at (-3, 0) with an armature and five
        // anchor children.
        var model = page.modelController = Thing<ModelController>("Girl", null, -3, 0);
        Thing<DragonBones.UnityArmatureComponent>("Armature", model.transform);
        foreach (var anchor in new[] { "Jacket", "Pant", "Bracelet", "Coat", "Shoe" }) Thing<Transform>(anchor, model.transform);
        model.transparentSprite = Sprite("transparent");
        model.select_particle = Particle("SelectParticle", model.transform);
        var story = page.storyController = Thing<PartyStoryController>("Party", null);
        story.boyArmature = Armature("Boy", story.transform, 8, 0);
        story.talkUIController = Talk(canvas);
        // The party story starts inactive with its boy armature at x 8.
        story.gameObject.SetActive(false);
        page.mapBtn = Button("BtnMap", canvas, 80, 60, page.OnClickMap, new Vector2(0, 1)).GetComponent<RectTransform>();
        page.storeBtn = Button("BtnStore", canvas, -80, 60, page.OnClickStore, new Vector2(1, 1)).GetComponent<RectTransform>();
        Targets["store"] = page.storeBtn.gameObject;
        // The dress bar is anchored left-middle at x 100; its icons go at y 250, 150, 50, -50 and
        // -150, and the done button at -280.
        var bar = page.dressBar = Ui<RectTransform>("DressBar", canvas, 100, 0, 120, 700, new Vector2(0, 0.5f));
        Icon("top_2", bar, 250, model.ChangeJacket);
        Icon("pant_2", bar, 150, model.ChangePant);
        Icon("coat_1", bar, 50, model.ChangeCoat);
        Icon("shoe_2", bar, -50, model.ChangeShoes);
        Icon("bracelet_1", bar, -150, model.ChangeBracelet);
        Targets["done"] = Button("BtnDone", bar, 0, -280, page.OnClickDressDone).gameObject;
        bar.gameObject.SetActive(false);
    }
}
