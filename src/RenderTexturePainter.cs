/*
 * Painting is done on the CPU. Init builds the canvas texture together with per-pixel painted and
 * paintable flags. Drawing and Erasing turn a screen point into canvas pixels and stamp round
 * brushes along the path from the previous point, and Apply uploads each change. paintedCount
 * against paintableCount tells how much of the allowed area is covered. A stroke or
 * ShowScribbleComplete runs Init first if it has not run, while ClearCanvas and ChangeTexture do
 * nothing before Init.
 */
using UnityEngine;

/// <summary>
/// A canvas painted by finger or tool, held in its own texture (canvasMat's main texture). Its rect
/// is the canvas size at pixelsPerUnit, centred on the transform. A Scribble reveals sourceTexture;
/// DrawLine paints penColor and DrawColorfulLine a running rainbow. Where maskTexture is clear
/// nothing is painted.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        Scribble,
        DrawLine,
        DrawColorfulLine
    }

    [SerializeField]
    private Texture2D m_SourceTexture;
    public Texture2D maskTexture;
    public PaintType paintType;
    public Color penColor = Color.white;
    [Tooltip("Brush radius in pixels.")]
    public float brushSize = 16;
    public float pixelsPerUnit = 100;
    [Tooltip("The canvas size when neither texture gives one.")]
    public int canvasWidth = 256;
    public int canvasHeight = 256;
    public int sortingOrder;
    public string sortingLayerName = "Default";
    [HideInInspector]
    public Material canvasMat;

    /// <summary>
    /// Canvas pixels live in m_Pixels and reach this texture only in Apply.
    /// </summary>
    private Texture2D m_Canvas;
    private Color32[] m_Pixels;
    /// <summary>
    /// One flag per canvas pixel, indexed y * width + x like m_Pixels.
    /// </summary>
    private bool[] m_Painted;
    private bool[] m_Paintable;
    /// <summary>
    /// Changes only when a pixel's painted flag flips, so stamping the same pixel twice never
    /// counts it twice.
    /// </summary>
    private int m_PaintedCount;
    private int m_PaintableCount;
    private Vector2 m_LastPoint;
    private bool m_HasLastPoint;
    /// <summary>
    /// Stays in [0, 1): each stamp adds 0.01, so it wraps after 100 stamps.
    /// </summary>
    private float m_Hue;

    /// <summary>What a Scribble reveals; a new one shows at once in what is already painted.</summary>
    public Texture2D sourceTexture
    {
        get { return m_SourceTexture; }
        set { ChangeTexture(value); }
    }

    public int paintedCount
    {
        get { return m_PaintedCount; }
    }

    public int paintableCount
    {
        get { return m_PaintableCount; }
    }

    /// <summary>A new blank canvas, sized from the source or mask texture, in a material of its own.</summary>
    public void Init()
    {
        Texture2D size = sourceTexture != null ? sourceTexture : maskTexture;
        int w = size != null ? size.width : canvasWidth;
        int h = size != null ? size.height : canvasHeight;
        m_Canvas = new Texture2D(w, h);
        m_Pixels = new Color32[w * h];
        m_Painted = new bool[w * h];
        m_Paintable = new bool[w * h];
        Color32[] mask = maskTexture != null ? maskTexture.GetPixels32() : null;
        m_PaintableCount = 0;
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // The mask is sampled by scaling canvas coordinates. With a 512-wide mask and a
                // 256-wide canvas, x = 10 reads mask column 10 * 512 / 256 = 20. A pixel is
                // paintable when that mask pixel's alpha is above zero.
                bool paintable = mask == null || mask[y * maskTexture.height / h * maskTexture.width + x * maskTexture.width / w].a > 0;
                m_Paintable[y * w + x] = paintable;
                if (paintable)
                {
                    m_PaintableCount++;
                }
            }
        }
        m_PaintedCount = 0;
        m_HasLastPoint = false;
        // The material is copied so this painter's canvas is not set on a shared material.
        canvasMat = canvasMat != null ? new Material(canvasMat) : new Material(Shader.Find("Sprites/Default"));
        canvasMat.mainTexture = m_Canvas;
    }

    public void Drawing(Vector3 screenPos, Camera cam = null)
    {
        Stroke(screenPos, cam, false);
    }

    public void Erasing(Vector3 screenPos, Camera cam = null)
    {
        Stroke(screenPos, cam, true);
    }

    /// <summary>The next stroke starts afresh instead of joining the last point.</summary>
    public void EndDraw()
    {
        m_HasLastPoint = false;
    }

    public void ClearCanvas()
    {
        if (m_Pixels == null)
        {
            return;
        }
        for (int i = 0; i < m_Pixels.Length; i++)
        {
            m_Pixels[i] = new Color32(0, 0, 0, 0);
            m_Painted[i] = false;
        }
        m_PaintedCount = 0;
        Apply();
    }

    /// <summary>The painted part now shows the new texture.</summary>
    public void ChangeTexture(Texture2D texture)
    {
        m_SourceTexture = texture;
        if (m_Pixels == null)
        {
            return;
        }
        for (int i = 0; i < m_Pixels.Length; i++)
        {
            if (m_Painted[i])
            {
                m_Pixels[i] = ColorAt(i);
            }
        }
        Apply();
    }

    /// <summary>The whole paintable canvas painted at once.</summary>
    public void ShowScribbleComplete()
    {
        if (m_Pixels == null)
        {
            Init();
        }
        for (int i = 0; i < m_Pixels.Length; i++)
        {
            if (m_Paintable[i])
            {
                Paint(i, false);
            }
        }
        Apply();
    }

    private void Stroke(Vector3 screenPos, Camera cam, bool erase)
    {
        if (m_Pixels == null)
        {
            Init();
        }
        Camera c = cam != null ? cam : Camera.main;
        Vector3 local = transform.InverseTransformPoint(c.ScreenToWorldPoint(screenPos));
        // Local units are scaled by pixelsPerUnit and shifted by half the canvas, so the local
        // origin is the canvas centre. With a 256-wide canvas, pixelsPerUnit 100 and local x 0.5,
        // this gives 50 + 128 = 178.
        Vector2 point = new Vector2(local.x * pixelsPerUnit + m_Canvas.width / 2f, local.y * pixelsPerUnit + m_Canvas.height / 2f);
        if (m_HasLastPoint)
        {
            // Stamps half a brush apart join the last point to this one.
            Vector2 d = point - m_LastPoint;
            // With brushSize 16 and a move of 40 px, 40 / 8 = 5 stamps land at 8, 16, 24, 32 and
            // 40 px. Shorter moves give one stamp at the new point. The old point is not stamped
            // again because i starts at 1.
            int steps = (int)Mathf.Max(1f, d.magnitude / (brushSize / 2));
            for (int i = 1; i <= steps; i++)
            {
                Stamp(m_LastPoint + d * ((float)i / steps), erase);
            }
        }
        else
        {
            Stamp(point, erase);
        }
        m_LastPoint = point;
        m_HasLastPoint = true;
        Apply();
    }

    private void Stamp(Vector2 center, bool erase)
    {
        int w = m_Canvas.width;
        int h = m_Canvas.height;
        // Truncated, so brushSize 16.7 gives radius 16; the square around the centre is scanned
        // and pixels off the canvas are skipped.
        int r = (int)brushSize;
        // Advanced once per stamp, not per pixel, so a whole stamp shares one hue.
        m_Hue = (m_Hue + 0.01f) % 1f;
        for (int y = (int)center.y - r; y <= (int)center.y + r; y++)
        {
            for (int x = (int)center.x - r; x <= (int)center.x + r; x++)
            {
                if (x < 0 || y < 0 || x >= w || y >= h)
                {
                    continue;
                }
                float dx = x - center.x;
                float dy = y - center.y;
                int i = y * w + x;
                // Only pixels inside the circle and allowed by the mask are touched.
                if (dx * dx + dy * dy <= r * r && m_Paintable[i])
                {
                    Paint(i, erase);
                }
            }
        }
    }

    private void Paint(int i, bool erase)
    {
        if (erase)
        {
            // Erasing touches only painted pixels, making them transparent and lowering the count.
            if (m_Painted[i])
            {
                m_Painted[i] = false;
                m_PaintedCount--;
                m_Pixels[i] = new Color32(0, 0, 0, 0);
            }
            return;
        }
        if (!m_Painted[i])
        {
            m_Painted[i] = true;
            m_PaintedCount++;
        }
        // Already painted pixels are recoloured too, so a colourful line takes the current hue.
        m_Pixels[i] = ColorAt(i);
    }

    private Color32 ColorAt(int i)
    {
        switch (paintType)
        {
            case PaintType.DrawLine:
                return penColor;
            case PaintType.DrawColorfulLine:
                float a = m_Hue * 2 * Mathf.PI;
                // Three phase-shifted sines keep each channel in 0 to 1 and cycle it as the hue
                // advances, at full alpha.
                return new Color(0.5f + 0.5f * Mathf.Sin(a), 0.5f + 0.5f * Mathf.Sin(a + 2.094f), 0.5f + 0.5f * Mathf.Sin(a + 4.189f), 1);
            default:
                if (sourceTexture == null)
                {
                    return penColor;
                }
                int w = m_Canvas.width;
                // Canvas column and row are scaled to the source's size; alpha is forced to 1 so
                // revealed pixels are opaque.
                Color c = sourceTexture.GetPixel(i % w * sourceTexture.width / w, i / w * sourceTexture.height / m_Canvas.height);
                c.a = 1;
                return c;
        }
    }

    private void Apply()
    {
        // The whole pixel array is uploaded on every call, not just the stamped area.
        m_Canvas.SetPixels32(m_Pixels);
        m_Canvas.Apply();
    }
}
