using System.Collections;
using System.Collections.Generic;
using Torbedex.Util;
using UnityEngine;

/// <summary>
/// The root of every page (scene). It preloads the page's assets and its views', then runs Init;
/// once the loading screen has gone, OnLoadingRemoved. The unlock events reach the OnUnlock*
/// methods while the page is live.
/// </summary>
public class BasePageManager : MonoBehaviour
{
    /// <summary>Data handed from one page to the next; it outlives the scenes.</summary>
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

    /// <summary>The current page's preloaded textures, by path.</summary>
    public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    [System.Serializable]
    public class Asset
    {
        public AssetPath folder;
        public AssetType type;
        public string path;
        public bool readable;
        public WrapMode warpMode;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
    }

    public enum AssetPath
    {
        Resources,
        StreamingAssets
    }

    public enum AssetType
    {
        Texture2D,
        Sprite,
        Sprites
    }

    public enum WrapMode
    {
        Clamp,
        Repeat
    }

    [Header("Preloaded assets")]
    public Asset[] preLoadAssets;

    private bool m_IsReady;

    /// <summary>True once the assets are loaded and Init has run.</summary>
    public bool isReady
    {
        get { return m_IsReady; }
    }

    protected virtual void OnEnable()
    {
        EventDispatcher.AddEventListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        EventDispatcher.AddEventListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        EventDispatcher.AddEventListener(GameManager.EVENT_UNLOCK_FULL, OnUnlockFull);
        EventDispatcher.AddEventListener(GameManager.EVENT_UNLOCK_NOADS, OnUnlockNoAds);
    }

    protected virtual void OnDisable()
    {
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_FULL, OnUnlockFull);
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_NOADS, OnUnlockNoAds);
    }

    private IEnumerator Start()
    {
        // The page's own assets load through a view of its own, which frees them with the page.
        BaseView loader = gameObject.AddComponent<BaseView>();
        loader.preLoadTextures = preLoadAssets;
        loadedTexture2D = loader.loadedTexture2D;
        List<BaseView> views = new List<BaseView>(FindObjectsOfType<BaseView>());
        foreach (BaseView view in views)
        {
            view.StartPreLoad();
        }
        foreach (BaseView view in views)
        {
            while (view != null && !view.isPreloaded)
            {
                yield return null;
            }
        }
        Init();
        m_IsReady = true;
        while (Loading.isLoading)
        {
            yield return null;
        }
        OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    protected virtual void OnUnlockFull()
    {
    }

    protected virtual void OnUnlockNoAds()
    {
    }
}
