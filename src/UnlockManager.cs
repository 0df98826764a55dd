using System;
using AppStore;
using Torbedex.Util;
using UnityEngine;

/// <summary>
/// The player's progress, kept in PlayerPrefs, and the purchases, which only the store knows: no
/// saved value unlocks a product.
/// </summary>
public class UnlockManager
{
    private const string KEY_MAP_LEVEL = "UnlockMapLevel";
    private const string KEY_CURRENT_LV = "CurrentLv";
    private const string KEY_COMPLETE_COUNT = "LvCompleteCount";
    private const string KEY_RATE_USED = "RateUsed";

    private static UnlockManager m_Instance;

    /// <summary>
    /// The level last entered from the map, 1-based; 1 for a new game. Saved by SaveCurrentlv.
    /// </summary>
    public static int currentLv = PlayerPrefs.GetInt(KEY_CURRENT_LV, 1);

    public static UnlockManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new UnlockManager();
            }
            return m_Instance;
        }
    }

    /// <summary>A new game has never entered a level from the map.</summary>
    public bool IsNewGame()
    {
        return !PlayerPrefs.HasKey(KEY_CURRENT_LV);
    }

    /// <summary>The highest level reached on the map, 1 for a new game; 8 once the last level is done.</summary>
    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt(KEY_MAP_LEVEL, 1);
    }

    public void SetMapLevel(int level)
    {
        PlayerPrefs.SetInt(KEY_MAP_LEVEL, level);
        PlayerPrefs.Save();
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt(KEY_CURRENT_LV, currentLv);
        PlayerPrefs.Save();
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt(KEY_COMPLETE_COUNT, 0);
    }

    /// <summary>Counts one more completed level.</summary>
    public void SaveLvCompleteCount()
    {
        PlayerPrefs.SetInt(KEY_COMPLETE_COUNT, GetLvCompleteCount() + 1);
        PlayerPrefs.Save();
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt(KEY_RATE_USED, 0) == 1;
    }

    public void SaveRateused()
    {
        PlayerPrefs.SetInt(KEY_RATE_USED, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockFullVersion()
    {
        return Store.IsOwned(ProductId(IapPopUp.IapShopType.Full_Version));
    }

    public bool GetUnlockAllLevel()
    {
        return GetUnlockFullVersion() || Store.IsOwned(ProductId(IapPopUp.IapShopType.Full_Level));
    }

    public bool GetUnlockContents()
    {
        return GetUnlockFullVersion() || Store.IsOwned(ProductId(IapPopUp.IapShopType.Full_Content));
    }

    public bool IsUnlocked(IapPopUp.IapShopType type)
    {
        switch (type)
        {
            case IapPopUp.IapShopType.None:
                return true;
            case IapPopUp.IapShopType.Full_Content:
                return GetUnlockContents();
            case IapPopUp.IapShopType.Full_Level:
                return GetUnlockAllLevel();
            default:
                return GetUnlockFullVersion();
        }
    }

    /// <summary>A level may be played once the map reached it, or when all levels are bought.</summary>
    public bool CanPlayLevel(int level)
    {
        return level <= GetUnlockMapLevel() || GetUnlockAllLevel();
    }

    /// <summary>
    /// Buys the product from the store. When it is paid the unlock events it names are raised (the
    /// full version raises all of them); onResult gets whether it was paid.
    /// </summary>
    public void Purchase(IapPopUp.IapShopType type, Action<bool> onResult)
    {
        Store.Purchase(ProductId(type), paid =>
        {
            if (paid)
            {
                bool full = type == IapPopUp.IapShopType.Full_Version;
                if (full || type == IapPopUp.IapShopType.Full_Content)
                {
                    EventDispatcher.DispatchEvent(GameManager.EVENT_UNLOCK_CONTENT);
                }
                if (full || type == IapPopUp.IapShopType.Full_Level)
                {
                    EventDispatcher.DispatchEvent(GameManager.EVENT_UNLOCK_LEVEL);
                }
                if (full)
                {
                    EventDispatcher.DispatchEvent(GameManager.EVENT_UNLOCK_FULL);
                    EventDispatcher.DispatchEvent(GameManager.EVENT_UNLOCK_NOADS);
                }
            }
            onResult(paid);
        });
    }

    private static string ProductId(IapPopUp.IapShopType type)
    {
        return type.ToString().ToLower();
    }
}
