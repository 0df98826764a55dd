using solremex;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dragged tool that paints on its painters where its trigger point goes; onScribbleCompleteEvt
/// is raised once check finds enough painted.
/// </summary>
public class ScribbleTool : BaseTool
{
    public RenderTexturePainter[] _arrayPainter;
    public ScribbleCheck check = new ScribbleCheck();
    public UnityEvent onScribbleCompleteEvt;

    /// <summary>The texture the painters reveal where they are painted.</summary>
    public void SetReplaceTexture(Texture2D texture)
    {
        foreach (RenderTexturePainter painter in _arrayPainter)
        {
            painter.ChangeTexture(texture);
        }
    }

    private void Update()
    {
        if (!IsDragging)
        {
            return;
        }
        Vector3 screenPos = Camera.main.WorldToScreenPoint(drager.triggerPos.position);
        int painted = 0;
        int total = 0;
        foreach (RenderTexturePainter painter in _arrayPainter)
        {
            painter.Drawing(screenPos);
            painted += painter.paintedCount;
            total += painter.paintableCount;
        }
        if (check.Check(painted, total))
        {
            onScribbleCompleteEvt.Invoke();
        }
    }

    protected override void OnToolDragEnd()
    {
        foreach (RenderTexturePainter painter in _arrayPainter)
        {
            painter.EndDraw();
        }
        base.OnToolDragEnd();
    }
}
