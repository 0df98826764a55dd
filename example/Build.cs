using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Scenes;

/// <summary>Building blocks of the level scenes and their popup prefabs, on top of Scenes'.</summary>
static class Build
{
    public static T Page<T>(string scene) where T : GamePageManager
    {
        Loaded?.Invoke(scene);
        var page = new GameObject(scene).AddComponent<T>();
        page.togetherParticle = Particle("TogetherParticle", page.transform);
        page.fullScreenSmallParticle = Particle("SmallParticle", page.transform);
        page.fullScreenParticle = Particle("FullParticle", page.transform);
        page.levelFinishParticle = Particle("FinishParticle", page.transform);
        return page;
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);

    static T Get<T>(object target, string field) => (T)target.GetType().GetField(field).GetValue(target);

    /// <summary>
    /// The level menu every level UI controller holds: map and store buttons, the first bar (with
    /// five slots for tools), the second bar with its content and back button, the icon bars and
    /// the bench OK marks.
    /// </summary>
    public static RectTransform Menu(GamePageManager page, MonoBehaviour ui, RectTransform canvas, int oks, params string[] bars)
    {
        var left = new Vector2(0, 0.5f);
        Set(ui, "mapBtn", Scenes.Button("BtnMap", canvas, 80, 60, page.OnClickMap, new Vector2(0, 1)).transform);
        Set(ui, "storeBtn", Scenes.Button("BtnStore", canvas, -80, 60, page.OnClickStore, new Vector2(1, 1)).transform);
        Targets["store"] = Get<RectTransform>(ui, "storeBtn").gameObject;
        var first = Ui<RectTransform>("FirstBar", canvas, -95, 0, 120, 700, left);
        first.gameObject.SetActive(false);
        Set(ui, "firstBar", first);
        var second = Ui<RectTransform>("SecondBar", canvas, -95, 0, 120, 700, left);
        Set(ui, "secondBar", second);
        Set(ui, "m_SecondContent", Ui<RectTransform>("Content", second, 0, 50, 100, 500));
        var hide = ui.GetType().GetMethod("HideSecondBar");
        if (hide != null) Targets["back"] = Scenes.Button("BtnBack", second, 0, -300, (UnityAction)hide.CreateDelegate(typeof(UnityAction), ui)).gameObject;
        second.gameObject.SetActive(false);
        var iconBars = new RectTransform[bars.Length];
        for (int i = 0; i < bars.Length; i++)
        {
            iconBars[i] = Ui<RectTransform>(bars[i], ui.transform, 2000, 2000, 100, 500);
            iconBars[i].gameObject.SetActive(false);
        }
        Set(ui, "iconBars", iconBars);
        var ok = new RectTransform[oks];
        for (int i = 0; i < oks; i++)
        {
            ok[i] = Ui<RectTransform>("Ok" + (i + 1), canvas, 300, 300 - 60 * i, 40, 40);
            ok[i].localScale = Vector3.zero;
        }
        Set(ui, "benchOkArray", ok);
        return first;
    }

    /// <summary>The i-th slot of the first bar, from the top.</summary>
    public static float Slot(int i) => 240 - 120 * i;

    /// <summary>A tap target in a bar, wired to a method that takes the tapped object.</summary>
    public static UITouchScale Icon(string name, Transform bar, float y, UnityAction<GameObject> action, float x = 0)
    {
        var icon = Ui<Image>(name, bar, x, y, 90, 90).gameObject.AddComponent<ToolIconButton>();
        icon.onTouchClick.AddPersistentListener(action, icon.gameObject);
        Targets[name] = icon.gameObject;
        return icon;
    }

    /// <summary>A button wired to a method that takes a fixed argument.</summary>
    public static UITouchScale Button<T>(string name, Transform parent, float x, float y, UnityAction<T> action, T argument)
    {
        var button = Ui<Image>(name, parent, x, y).gameObject.AddComponent<UITouchScale>();
        button.onTouchClick.AddPersistentListener(action, argument);
        Targets[name] = button.gameObject;
        return button;
    }

    /// <summary>A UI tool that drags (UGUIDrag) at (x, y) pixels in its bar.</summary>
    public static T Tool<T>(string name, Transform parent, float x, float y) where T : BaseTool
    {
        var image = Ui<Image>(name, parent, x, y, 80, 80);
        image.gameObject.AddComponent<UGUIDrag>();
        var tool = image.gameObject.AddComponent<T>();
        tool.drager = image.GetComponent<UGUIDrag>();
        tool.draggingTips = new Transform[0];
        Targets[name] = image.gameObject;
        return tool;
    }

    /// <summary>Wires a tool event in the inspector to a view method that takes the tool.</summary>
    public static void On<T>(UnityEvent evt, UnityAction<T> action, T tool) => evt.AddPersistentListener(action, tool);

    /// <summary>A box collider in the world, w by h units, at (x, y) in its parent.</summary>
    public static BoxCollider2D Box(string name, Transform parent, float x, float y, float w = 1, float h = 1)
    {
        var box = Thing<BoxCollider2D>(name, parent, x, y);
        box.size = new Vector2(w, h);
        Targets[name] = box.gameObject;
        return box;
    }

    /// <summary>A zone a tool passes through: a collider with its four path points.</summary>
    public static BoxCollider2D Zone(string name, Transform parent, float x, float y)
    {
        var zone = Box(name, parent, x, y, 1, 0.6f);
        for (int i = 0; i < 4; i++) Thing<Transform>("p" + i, zone.transform, -0.3f + 0.2f * i, 0);
        return zone;
    }

    public static RenderTexturePainter Painter(string name, Transform parent, float x, float y, int w = 100, int h = 100)
    {
        var painter = Thing<RenderTexturePainter>(name, parent, x, y);
        painter.canvasWidth = w;
        painter.canvasHeight = h;
        Targets[name] = painter.gameObject;
        return painter;
    }

    /// <summary>An armature under a holder of its own, as the characters' prefabs are.</summary>
    public static DragonBones.UnityArmatureComponent Armature(string name, Transform parent, float x = 0, float y = 0)
    {
        var holder = Thing<Transform>(name, parent, x, y);
        return Thing<DragonBones.UnityArmatureComponent>("Armature", holder);
    }

    /// <summary>A place for world objects inside a popup's UI: one unit is a world unit again.</summary>
    public static Transform World(string name, Transform parent)
    {
        var world = Thing<Transform>(name, parent);
        world.localScale = Vector3.one / UiScale;
        return world;
    }

    /// <summary>A popup's second-bar icons in a row, each wired to the action.</summary>
    public static RectTransform Bar(BasePopUp popup, string name, UnityAction<GameObject> action, params string[] icons)
    {
        var bar = Ui<RectTransform>(name, popup.transform, 2000, 2000, 120 * icons.Length, 100);
        for (int i = 0; i < icons.Length; i++)
        {
            var icon = Icon(icons[i], bar, 0, action, -60 * (icons.Length - 1) + 120 * i);
            var image = Ui<Image>("Icon", icon.transform);
            image.sprite = Sprite(icons[i] + "_sprite");
            image.raycastTarget = false;
        }
        bar.gameObject.SetActive(false);
        return bar;
    }

    /// <summary>A popup close button with the yes and no marks its popup turns.</summary>
    public static RectTransform CloseButton(BasePopUp popup)
    {
        var close = Scenes.Button("BtnClose", popup.container, 250, 200, popup.Close).GetComponent<RectTransform>();
        Ui<RectTransform>("yes", close).localScale = Vector3.zero;
        Ui<RectTransform>("no", close);
        return close;
    }

    /// <summary>A hand hint with its image, as the popups and the bedroom show it.</summary>
    public static RectTransform HandTip(Transform parent)
    {
        var tip = Ui<RectTransform>("HandTip", parent, 0, 0, 60, 60);
        Ui<Image>("Hand", tip).raycastTarget = false;
        tip.gameObject.SetActive(false);
        return tip;
    }
}
