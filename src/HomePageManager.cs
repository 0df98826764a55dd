using UnityEngine;

/// <summary>
/// The first page. Play starts a new game with the intro story; with progress it goes straight to
/// the map.
/// </summary>
public class HomePageManager : GamePageManager
{
    /// <summary>Set when play goes straight to the map; MapPageManager reads and clears it.</summary>
    public static bool m_isEnteredHome;

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("libiistyle_home", false);
    }

    public void OnClickPlay()
    {
        if (UnlockManager.instance.IsNewGame())
        {
            Loading.Create("StoryPage");
        }
        else
        {
            m_isEnteredHome = true;
            Loading.Create("MapPage");
        }
    }
}
