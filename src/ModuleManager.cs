/// <summary>
/// The module (page) the player is in. Entering with isAnim plays the page's entry, which fades out
/// the black layer that GamePageManager.ShowBlackLayer(true) put up.
/// </summary>
public class ModuleManager
{
    private static ModuleManager m_Instance;

    private string m_CurrentModule;

    public static ModuleManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ModuleManager();
            }
            return m_Instance;
        }
    }

    public void EnterModule(string moduleName, bool isAnim = true)
    {
        m_CurrentModule = moduleName;
        if (isAnim && GamePageManager.gamePageInstance != null)
        {
            GamePageManager.gamePageInstance.ShowBlackLayer(false);
        }
    }
}
