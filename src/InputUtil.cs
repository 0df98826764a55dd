using UnityEngine.EventSystems;

public static class InputUtil
{
    /// <summary>True while a UI tool is dragged, so the scene behind it ignores the pointer.</summary>
    public static bool isOnUI;

    /// <summary>True while the pointer is over the UI (a block layer counts).</summary>
    public static bool CheckMouseOnUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
