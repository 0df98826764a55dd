using solremex;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dragged tool that wipes the paint off its painters where its trigger point goes;
/// onCleanCompleteEvt is raised once check finds enough of the first paint gone.
/// </summary>
public class ScribbleCleanTool : BaseTool
{
    public RenderTexturePainter[] painterCanvas;
    public ScribbleCheck check = new ScribbleCheck();
    public UnityEvent onCleanCompleteEvt;

    private int m_StartCount = -1;

    private void Update()
    {
        if (!IsDragging)
        {
            return;
        }
        Vector3 screenPos = Camera.main.WorldToScreenPoint(drager.triggerPos.position);
        int remaining = 0;
        foreach (RenderTexturePainter painter in painterCanvas)
        {
            remaining += painter.paintedCount;
        }
        if (m_StartCount < 0)
        {
            m_StartCount = remaining;
        }
        remaining = 0;
        foreach (RenderTexturePainter painter in painterCanvas)
        {
            painter.Erasing(screenPos);
            remaining += painter.paintedCount;
        }
        if (check.Check(m_StartCount - remaining, m_StartCount))
        {
            onCleanCompleteEvt.Invoke();
        }
    }

    protected override void OnToolDragEnd()
    {
        foreach (RenderTexturePainter painter in painterCanvas)
        {
            painter.EndDraw();
        }
        base.OnToolDragEnd();
    }
}
