using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The shampoo: dragged over the hair it shows each foam blob under foamContainer that its trigger
/// point passes within radius of; onFoamOverEvt is raised once all are shown.
/// </summary>
public class FoamTool : BaseTool
{
    public Transform foamContainer;
    public float radius = 0.5f;
    public UnityEvent onFoamOverEvt;

    private bool m_IsOver;

    /// <summary>What a pass does to a blob: the shampoo shows it, the shower washes it off.</summary>
    protected virtual bool showsFoam
    {
        get { return true; }
    }

    private void Update()
    {
        if (m_IsOver || !IsDragging)
        {
            return;
        }
        Vector3 point = drager.triggerPos.position;
        bool isOver = true;
        for (int i = 0; i < foamContainer.childCount; i++)
        {
            Transform foam = foamContainer.GetChild(i);
            if (foam.gameObject.activeSelf == showsFoam)
            {
                continue;
            }
            Vector2 d = foam.position - point;
            if (d.magnitude <= radius)
            {
                foam.gameObject.SetActive(showsFoam);
            }
            else
            {
                isOver = false;
            }
        }
        if (isOver)
        {
            m_IsOver = true;
            onFoamOverEvt.Invoke();
        }
    }
}
