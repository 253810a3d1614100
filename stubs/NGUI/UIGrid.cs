// Stand-in for NGUI's UIGrid (NGUI UI toolkit): lines up its active children by name, one cell apart.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>
    /// Sorts the active children by name and puts the i-th at x = i * cellWidth (horizontal) or
    /// y = -i * cellHeight (vertical), keeping its z.
    /// </summary>
    public void Reposition()
    {
        Transform t = transform;
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < children.Count; i++)
        {
            float z = children[i].localPosition.z;
            children[i].localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(i * cellWidth, 0f, z)
                : new Vector3(0f, -i * cellHeight, z);
        }
    }
}
