using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines up its active children in a row, spacing apart, centred on its own origin; each child's
/// width is that of its UIWidget (zero without one).
/// </summary>
public class UICenteredContainer : MonoBehaviour
{
    public float spacing;

    /// <summary>
    /// The box around the active children's widgets, in this object's local space.
    /// </summary>
    public Bounds TotalBounds
    {
        get
        {
            bool any = false;
            float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;
            foreach (Transform child in ActiveChildren())
            {
                UIWidget widget = child.GetComponent<UIWidget>();
                if (widget == null)
                {
                    continue;
                }
                Vector3 position = child.localPosition;
                // A Left pivot sits on the widget's left edge, so its centre is half a width right.
                float x = position.x + (widget.pivot == UIWidget.Pivot.Left ? widget.width * 0.5f : 0f);
                float halfWidth = widget.width * 0.5f;
                float halfHeight = widget.height * 0.5f;
                minX = any ? Mathf.Min(minX, x - halfWidth) : x - halfWidth;
                maxX = any ? Mathf.Max(maxX, x + halfWidth) : x + halfWidth;
                minY = any ? Mathf.Min(minY, position.y - halfHeight) : position.y - halfHeight;
                maxY = any ? Mathf.Max(maxY, position.y + halfHeight) : position.y + halfHeight;
                any = true;
            }
            return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, 0f), new Vector3(maxX - minX, maxY - minY, 0f));
        }
    }

    /// <summary>
    /// Keeps each child's y and z; e.g. widths 100 and 50 with spacing 10 put the centres at -30
    /// and 50.
    /// </summary>
    public void Reposition()
    {
        var children = ActiveChildren();
        float total = spacing * (children.Count - 1);
        foreach (Transform child in children)
        {
            total += Width(child);
        }
        float left = -total * 0.5f;
        foreach (Transform child in children)
        {
            UIWidget widget = child.GetComponent<UIWidget>();
            float width = widget != null ? widget.width : 0f;
            // A Left pivot sits on the widget's left edge, the others on its centre.
            float x = widget != null && widget.pivot == UIWidget.Pivot.Left ? left : left + width * 0.5f;
            Vector3 position = child.localPosition;
            child.localPosition = new Vector3(x, position.y, position.z);
            left += width + spacing;
        }
    }

    private List<Transform> ActiveChildren()
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        return children;
    }

    private static float Width(Transform child)
    {
        UIWidget widget = child.GetComponent<UIWidget>();
        return widget != null ? widget.width : 0f;
    }
}
