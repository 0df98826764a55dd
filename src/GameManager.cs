/// <summary>
/// 全局管理类
/// </summary>
public class GameManager  {

    /// <summary>
    /// Created lazily by Instance; there is no other way to construct it from outside since the
    /// class exposes no state yet.
    /// </summary>
    private static GameManager m_Instance;
    /// <summary>
    /// 解锁内容
    /// </summary>
    public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
    /// <summary>
    /// 解锁关卡
    /// </summary>
    public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
    /// <summary>
    /// 弹窗
    /// </summary>
    public const string EVENT_POPUP = "event_popup";
    public const string EVENT_UNLOCK_NOADS = "event_unlock_noads";
    public const string EVENT_UNLOCK_FULL = "event_unlock_full";

    /// <summary>
    /// Unlike the other event names, this value is the constant's own name in upper case.
    /// </summary>
    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";

	/// <summary>
	/// The first read creates the single instance, and every later read returns that same object.
	/// </summary>
	public static GameManager Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new GameManager();
            }
            return m_Instance;
        }
    }
}
