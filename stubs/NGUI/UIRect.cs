// Stand-in for NGUI's UIRect (NGUI UI toolkit): the base of widgets and panels; anchors keep their values, no layout.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a fraction of the target's size plus a pixel offset.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public float relative;
        public int absolute;

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public abstract float alpha { get; set; }

    /// <summary>Nothing is laid out, so the anchor target is not kept; the anchor values stay as they are.</summary>
    public void SetAnchor(GameObject go)
    {
    }

    public void ResetAnchors()
    {
    }

    public void UpdateAnchors()
    {
    }
}
