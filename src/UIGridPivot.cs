using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Like NGUI's UIGrid, but places the block of cells by a pivot: with Center the row (or column)
/// of active children is centred on this object, with Left it starts here.
/// </summary>
public class UIGridPivot : UIWidgetContainer
{
    public UIGrid.Arrangement arrangement;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;

    /// <summary>
    /// Set to lay the children out in the next Update.
    /// </summary>
    public bool repositionNow;

    private void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }

    /// <summary>
    /// Active children in their sibling order, one cell apart, keeping their z; does nothing while
    /// this object is inactive. Three cells 200 wide sit at -200, 0, 200 with a Center pivot and
    /// at 100, 300, 500 with Left.
    /// </summary>
    public void Reposition()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        repositionNow = false;
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        bool horizontal = arrangement == UIGrid.Arrangement.Horizontal;
        int count = children.Count;
        // A Left pivot moves the block right by half its width, so its left edge is here.
        float shiftX = pivot == UIWidget.Pivot.Left ? (horizontal ? count : 1) * cellWidth * 0.5f : 0f;
        for (int i = 0; i < count; i++)
        {
            float fromMiddle = i - (count - 1) * 0.5f;
            float z = children[i].localPosition.z;
            children[i].localPosition = horizontal
                ? new Vector3(fromMiddle * cellWidth + shiftX, 0f, z)
                : new Vector3(shiftX, -fromMiddle * cellHeight, z);
        }
    }
}
