/*
 * Preloads a component's list of textures and sprites, then raises OnPreloaded. StartPreLoad
 * starts one LoadAsset coroutine per entry. Each coroutine caches its result in loadedTexture2D or
 * loadedSprite under the asset path and bumps a shared counter. Whichever coroutine brings the
 * counter to the entry count calls PreLoadComplete after a 0.1 s wait. Resources entries use
 * Resources loading, others are fetched with WWW from FileUtil.streamingAssetPath plus the path,
 * and OnDestroy destroys what the caches hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class BaseView : MonoBehaviour {
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;
    /// <summary>
    /// Shared by all concurrent LoadAsset coroutines; it counts finished entries and is only
    /// compared against m_loadTotal.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    public event Action OnPreloaded;
    private bool m_IsPreLoaded;
    public bool isPreloaded { get { return m_IsPreLoaded; } }
    /// <summary>
    /// With a null or empty list, completion fires synchronously inside this call, so OnPreloaded
    /// handlers must be attached before calling it.
    /// </summary>
    public virtual void StartPreLoad() {
        if (preLoadTextures != null && preLoadTextures.Length > 0) {
            m_loadTotal = preLoadTextures.Length;
            foreach (var item in preLoadTextures) {
                StartCoroutine(LoadAsset(item));
            }
        } else {
            PreLoadComplete();
        }
    }
    /// <summary>
    /// Each path that finishes without an exception increments m_loadIndex once, even when the
    /// asset was already cached or the download failed, so the count can still reach m_loadTotal.
    /// </summary>
    IEnumerator LoadAsset(BasePageManager.Asset asset) {
        if (asset.folder == BasePageManager.AssetPath.Resources) {
            switch (asset.type) {
            case BasePageManager.AssetType.Texture2D: {
                    if (!loadedTexture2D.ContainsKey(asset.path)) {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone) {
                            // If nothing exists at the path, the cast yields null and null is
                            // cached under the key, so the key counts as loaded from then on.
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                        }
                    }
                    break;
                }
            case BasePageManager.AssetType.Sprite: {
                    if (!loadedSprite.ContainsKey(asset.path)) {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone) {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                        }
                    }
                    break;
                }
            case BasePageManager.AssetType.Sprites: {
                    // Treats the path as a sliced sheet, loaded synchronously. Each sub-sprite is
                    // stored under path + "/" + its name, e.g. sheet "ui/icons" with sprite "ok"
                    // becomes "ui/icons/ok". The first sprite's texture is stored under the bare
                    // path, and that key marks the sheet as loaded.
                    if (!loadedTexture2D.ContainsKey(asset.path)) {
                        var sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprites.Length; i++) {
                            loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                        }
                        loadedTexture2D[asset.path] = sprites[0].texture;
                    }
                    break;
                }
            }
            m_loadIndex++;
        } else {
            // Only Texture2D and Sprite entries are skipped when already cached; any other type is
            // always downloaded.
            bool check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D) {
                if (loadedTexture2D.ContainsKey(asset.path))
                    check = false;
            } else if (asset.type == BasePageManager.AssetType.Sprite) {
                if (loadedSprite.ContainsKey(asset.path))
                    check = false;
            }
            if (check) {
                WWW www = new WWW(FileUtil.streamingAssetPath + asset.path);
                yield return www;
                if (www.error == null || www.error.Length == 0) {
                    switch (asset.type) {
                    case BasePageManager.AssetType.Texture2D:
                    case BasePageManager.AssetType.Sprite: {
                            Texture2D tex = null;
                            // A readable texture keeps its pixel data accessible from script;
                            // otherwise the non-readable variant is used.
                            if (asset.readable) {
                                tex = www.texture;
                            } else {
                                tex = www.textureNonReadable;
                            }
                            tex.wrapMode = asset.warpMode == BasePageManager.WrapMode.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            tex.filterMode = FilterMode.Bilinear;
                            // The texture is cached even for Sprite entries, so a Sprite entry
                            // fills both dictionaries under the same key.
                            loadedTexture2D[asset.path] = tex;

                            if (asset.type == BasePageManager.AssetType.Sprite) {
                                // The sprite covers the whole texture at 100 pixels per unit with
                                // no extrusion; pivot and mesh type come from the entry.
                                Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);
                                loadedSprite[asset.path] = sp;
                            }
                            break;
                        }
                    }
                } else {
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex++;
        }
        // Only the coroutine whose increment reaches the total gets here. It waits 0.1 s before
        // raising completion.
        if (m_loadIndex == m_loadTotal) {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        } else {
            yield return new WaitForEndOfFrame();
        }

    }
    protected virtual void PreLoadComplete() {
        m_IsPreLoaded = true;
        if (OnPreloaded != null)
            OnPreloaded();
    }
    /// <summary>
    /// A sprite is destroyed only when its rect spans its whole texture, like those made by
    /// Sprite.Create in LoadAsset; sheet sub-sprites are left alone. Every cached texture is then
    /// destroyed.
    /// </summary>
    protected virtual void OnDestroy() {
        foreach (var item in loadedSprite.Values) {
            if (item != null) {
                if (item.textureRect.width == item.texture.width) {
                    if (item.textureRect.height == item.texture.height) {
                        DestroyImmediate(item);
                    }
                }
            }
        }
        foreach (var item in loadedTexture2D.Values) {
            if (item != null)
                DestroyImmediate(item);
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }
    /// <summary>
    /// The renderer's old sprite is cleared or destroyed before the error check, so a failed
    /// download leaves it without one. An unpacked sprite is destroyed along with its texture. The
    /// new sprite is centered, full-rect and 100 pixels per unit. callBack receives the texture,
    /// named after url, or null on error.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null) {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone) {
            if (sr) {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture) {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                } else {
                    sr.sprite = null;
                }
            }
            if (www.error == null || www.error.Length == 0) {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr) {
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                }
                tex.name = url;
                if (callBack != null) {
                    callBack(tex);
                }
            } else {
                if (callBack != null) {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }
    /// <summary>
    /// Like LoadSpriteAndReplace without a renderer. The texture is not added to the caches that
    /// OnDestroy clears, so the caller must destroy it.
    /// </summary>
    protected IEnumerator LoadTexture(string url, Action<Texture2D> callBack = null) {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone) {
            if (www.error == null || www.error.Length == 0) {
                 Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                tex.name = url;
                if (callBack != null)
                    callBack(tex);
            } else {
                if (callBack != null) {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }
}
