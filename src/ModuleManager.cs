/// <summary>
/// Entering a module (page) with isAnim plays the page's entry, which fades out the black layer
/// that GamePageManager.ShowBlackLayer(true) put up.
/// </summary>
public class ModuleManager
{
    private static ModuleManager m_Instance;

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
        if (isAnim && GamePageManager.gamePageInstance != null)
        {
            GamePageManager.gamePageInstance.ShowBlackLayer(false);
        }
    }
}
