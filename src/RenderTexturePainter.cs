/*
 * Stamps filled circles of radius PenRadius into a Texture2D along the straight path between
 * successive Drawing positions. EndDraw breaks the stroke, so the next Drawing call starts fresh
 * from its own point.
 */
using UnityEngine;

public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        DrawLine
    }

    const int PenRadius = 4;

    public PaintType paintType;
    public Color penColor = Color.black;
    public Texture2D texture;

    bool m_Drawing;
    Vector2 m_LastPosition;

    void Awake()
    {
        ClearCanvas();
    }

    public void Drawing(Vector3 screenPos)
    {
        Vector2 position = screenPos;
        if (!m_Drawing)
            m_LastPosition = position;
        m_Drawing = true;
        // There is one stamp per unit of distance. For example, from (10,10) to (13,14) the
        // distance is 5, giving stamps at fractions 0, 0.2 and so on up to 1. The first point of a
        // stroke has distance 0, so steps is 1.
        int steps = System.Math.Max(1, (int)Vector2.Distance(m_LastPosition, position));
        for (int i = 0; i <= steps; i++)
        {
            Vector2 point = m_LastPosition + (position - m_LastPosition) * ((float)i / steps);
            for (int x = -PenRadius; x <= PenRadius; x++)
            {
                for (int y = -PenRadius; y <= PenRadius; y++)
                {
                    // Only offsets inside the circle are painted, which leaves the square's
                    // corners untouched.
                    if (x * x + y * y <= PenRadius * PenRadius)
                        texture.SetPixel((int)point.x + x, (int)point.y + y, penColor);
                }
            }
        }
        m_LastPosition = position;
    }

    public void EndDraw()
    {
        m_Drawing = false;
    }

    public void ClearCanvas()
    {
        // The canvas matches the screen size because screen positions are used directly as pixel
        // coordinates.
        texture = new Texture2D(Screen.width, Screen.height);
    }
}
