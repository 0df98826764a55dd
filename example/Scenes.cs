using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part that the scene files would do: the stand-in's setup, the popup prefabs, and
/// what the HomePage, StoryPage and MapPage scenes hold (only the objects their classes look up or
/// are handed); Levels builds the seven level scenes. Targets names what a player can tap or drag
/// in the scene built last.
/// </summary>
public static class Scenes
{
    /// <summary>UI units are screen pixels: the canvas's height of 768 fills the camera's 10 units.</summary>
    public const float UiScale = 10f / 768f;

    public static readonly Dictionary<string, GameObject> Targets = new Dictionary<string, GameObject>();

    /// <summary>Told the name of each scene as it is built.</summary>
    public static System.Action<string> Loaded;

    /// <summary>Screen, main camera, streaming assets, progress file, the sounds and popups as engine assets, the scenes.</summary>
    public static void Setup(string streamingAssets, string progressFile)
    {
        Screen.SetResolution(1024, 768, true);
        Application.streamingAssetsPath = streamingAssets;
        Host.UsePrefsFile(progressFile);
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        Object.DontDestroyOnLoad(cam);
        // Every sound the game names is an engine clip here, one second long.
        Resources.Provider = (path, type) => type == typeof(AudioClip) ? new AudioClip(path, 1f) : null;
        using (Host.Build())
        {
            StoryBoard();
            RateUs();
            Shop();
        }
        Host.RegisterScene("HomePage", Home);
        Host.RegisterScene("StoryPage", Story);
        Host.RegisterScene("MapPage", Map);
        Levels.Register();
    }

    /// <summary>What the scene names so, else the live object of that name (in an open popup, say); null when neither is there.</summary>
    public static GameObject Named(string name) =>
        Targets.TryGetValue(name, out var go) && go ? go : System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == name)?.gameObject;

    // ---- building blocks ----

    public static RectTransform Canvas(string name, Transform parent = null)
    {
        var canvas = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        if (parent != null) canvas.SetParent(parent, false);
        canvas.sizeDelta = new Vector2(1024, 768);
        canvas.localScale = Vector3.one * UiScale;
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    /// <summary>A UI element at (x, y) pixels from its anchor (the parent's centre unless given).</summary>
    public static T Ui<T>(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, Vector2? anchor = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = anchor ?? new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
        return rt is T t ? t : go.AddComponent<T>();
    }

    /// <summary>An image that covers its parent's rect and takes no taps unless asked to.</summary>
    public static Image Cover(string name, Transform parent, Color color, bool raycastTarget = false)
    {
        var image = Ui<Image>(name, parent, 0, 0, 0, 0);
        image.rectTransform.anchorMin = Vector2.zero;
        image.rectTransform.anchorMax = Vector2.one;
        image.color = color;
        image.raycastTarget = raycastTarget;
        return image;
    }

    /// <summary>A button, wired in the inspector to onClick.</summary>
    public static UITouchScale Button(string name, Transform parent, float x, float y, UnityAction onClick, Vector2? anchor = null)
    {
        var button = Ui<Image>(name, parent, x, y, 100, 100, anchor).gameObject.AddComponent<UITouchScale>();
        button.onTouchClick.AddPersistentListener(onClick);
        return button;
    }

    public static T Thing<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static Particle2DSystem Particle(string name, Transform parent)
    {
        var p = Thing<Particle2DSystem>(name, parent);
        Thing<ParticleSystem>("ps", p.transform);
        p.gameObject.SetActive(false);
        return p;
    }

    public static Sprite Sprite(string name)
    {
        var s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
        s.name = name;
        return s;
    }

    /// <summary>A popup prefab: its own canvas, a backdrop that takes the taps behind it, its container.</summary>
    public static T Popup<T>(string prefab) where T : BasePopUp
    {
        var canvas = Canvas(prefab);
        Cover("Backdrop", canvas, new Color(0, 0, 0, 0.6f), true);
        var popup = canvas.gameObject.AddComponent<T>();
        popup.container = Ui<RectTransform>("Container", canvas, 0, 0, 600, 500);
        Resources.Register(prefab, canvas.gameObject);
        return popup;
    }

    static void StoryBoard()
    {
        var popup = Popup<StoryBoardPopup>("StoryBoardPopup");
        popup.board = Thing<SpriteRenderer>("Board", popup.container);
    }

    static void RateUs()
    {
        var popup = Popup<RateUsPopUp>("RateUsPopUp");
        Button("BtnRate", popup.container, -100, -150, popup.OnClickRate);
        Button("BtnLater", popup.container, 100, -150, popup.Close);
    }

    static void Shop()
    {
        var popup = Popup<IapPopUp>("IapPopUp");
        Button("BtnBuy", popup.container, 0, -150, popup.OnClickBuy);
        Button("BtnClose", popup.container, 250, 200, popup.Close);
        popup.failTip = Ui<Image>("FailTip", popup.container, 0, 0, 300, 100).gameObject;
        popup.failTip.SetActive(false);
    }

    // ---- scenes ----

    static void Home()
    {
        Targets.Clear();
        Loaded?.Invoke("HomePage");
        var page = new GameObject("HomePage").AddComponent<HomePageManager>();
        var canvas = Canvas("Canvas");
        Targets["play"] = Button("BtnPlay", canvas, 0, -200, page.OnClickPlay).gameObject;
    }

    static void Story()
    {
        Targets.Clear();
        Loaded?.Invoke("StoryPage");
        var page = new GameObject("StoryPage").AddComponent<StoryPageManager>();
        var canvas = Canvas("Canvas");
        page.bgArray = new GameObject[3];
        page.textArray = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            page.bgArray[i] = Cover("Bg" + (i + 1), canvas, Color.white).gameObject;
            page.bgArray[i].SetActive(false);
        }
        for (int i = 0; i < 3; i++)
        {
            page.textArray[i] = Ui<Image>("Text" + (i + 1), canvas, 0, 250, 800, 150).gameObject;
            page.textArray[i].GetComponent<Image>().raycastTarget = false;
            page.textArray[i].SetActive(false);
        }
        page.btnSkip = Button("BtnSkip", canvas, -80, -80, page.OnSkip, new Vector2(1, 1)).GetComponent<Image>();
        page.btnSkip.gameObject.SetActive(false);
        page.skipParticle = Particle("SkipParticle", canvas);
        page.blackLayer = Cover("BlackLayer", canvas, Color.black, true);
        Targets["skip"] = page.btnSkip.gameObject;
    }

    static void Map()
    {
        Targets.Clear();
        Loaded?.Invoke("MapPage");
        var page = new GameObject("MapPage").AddComponent<MapPageManager>();
        page.gameObject.AddComponent<SpriteLayerInputManager>().rayCastMask = 1 << 9;
        var view = page.viewController = Thing<MapPageViewController>("View", null);
        view.container = Thing<Transform>("Container", view.transform);
        var bg = Thing<BgController>("Bg", view.container);
        bg.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(30, 10);
        // The level points the map centres on: the newest unlocked one's child index is its count.
        for (int i = 0; i < 8; i++) Thing<Transform>("Point" + i, bg.transform, -7 + 2 * i, 0);
        bg.car = Thing<SpriteRenderer>("Car", bg.transform, -10, -4).transform;
        Thing<EyeFollowMouse>("Eye", bg.transform, 5, 3);
        view.roadLvs = Thing<Transform>("Road", bg.transform);
        view.mapStatusUnlocked = Sprite("unlocked");
        view.mapStatusCurrent = Sprite("current");
        view.mapStatusClick = Sprite("click");
        for (int i = 1; i <= 7; i++)
        {
            var marker = Thing<SpriteRenderer>("L" + i, view.roadLvs, -7 + 2 * i, (i % 2) * 2 - 1, -0.1f);
            marker.gameObject.layer = 9;
            marker.gameObject.AddComponent<BoxCollider2D>().enabled = false;
            Targets["L" + i] = marker.gameObject;
        }
        view.levelButtonParticle = Particle("LevelParticle", view.transform);
        page.togetherParticle = Particle("TogetherParticle", view.transform);
        page.fullScreenSmallParticle = Particle("SmallParticle", view.transform);

        var canvas = Canvas("Canvas");
        var ui = page.uiController = canvas.gameObject.AddComponent<MapUIController>();
        ui.btnHome = Button("BtnHome", canvas, 80, 60, page.OnClickHome, new Vector2(0, 1)).GetComponent<RectTransform>();
        ui.shopBtn = Button("BtnShop", canvas, -80, 60, page.OnClickStore, new Vector2(1, 1)).GetComponent<RectTransform>();
        page.blackLayer = Cover("BlackLayer", canvas, Color.black, true);
        page.blackLayer.gameObject.SetActive(false);
        Targets["home"] = ui.btnHome.gameObject;
        Targets["shop"] = ui.shopBtn.gameObject;
    }
}
