// Stand-in for NGUI's UIWidget (NGUI UI toolkit): a widget that keeps colour, alpha, depth, size and pivot.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        Left,
        Center,
    }

    public Color color { get; set; } = Color.white;

    public int depth { get; set; }

    public int width { get; set; } = 100;

    public int height { get; set; } = 100;

    public Pivot pivot { get; set; } = Pivot.Center;

    /// <summary>The alpha of <see cref="color"/>, clamped to [0, 1].</summary>
    public override float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = Mathf.Clamp01(value);
            color = c;
        }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>Nothing is drawn, so there is no native size: the size stays as it is.</summary>
    public void MakePixelPerfect()
    {
    }

    public void MarkAsChanged()
    {
    }

    public void ResizeCollider()
    {
    }
}
