using UnityEngine;

/// <summary>
/// Resizes the widget on this object so that it covers every active widget under targetRoot, plus
/// padding on each side. Only the size changes; positions are summed local positions (no scale).
/// </summary>
public class UIEnvelopContent : MonoBehaviour
{
    public Transform targetRoot;
    public int padding;

    private float _minX, _minY, _maxX, _maxY;
    private bool _any;

    /// <summary>
    /// With nothing to cover, the widget keeps its size.
    /// </summary>
    public void Execute()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null || targetRoot == null)
        {
            return;
        }
        _any = false;
        Cover(targetRoot, Vector3.zero, widget);
        if (_any)
        {
            widget.width = Mathf.RoundToInt(_maxX - _minX) + padding * 2;
            widget.height = Mathf.RoundToInt(_maxY - _minY) + padding * 2;
        }
    }

    private void Cover(Transform node, Vector3 offset, UIWidget own)
    {
        if (!node.gameObject.activeSelf)
        {
            return;
        }
        UIWidget widget = node.GetComponent<UIWidget>();
        if (widget != null && widget != own)
        {
            // A Left pivot sits on the widget's left edge, the others on its centre.
            float left = offset.x - (widget.pivot == UIWidget.Pivot.Left ? 0f : widget.width * 0.5f);
            float bottom = offset.y - widget.height * 0.5f;
            _minX = _any ? Mathf.Min(_minX, left) : left;
            _minY = _any ? Mathf.Min(_minY, bottom) : bottom;
            _maxX = _any ? Mathf.Max(_maxX, left + widget.width) : left + widget.width;
            _maxY = _any ? Mathf.Max(_maxY, bottom + widget.height) : bottom + widget.height;
            _any = true;
        }
        for (int i = 0; i < node.childCount; i++)
        {
            Transform child = node.GetChild(i);
            Cover(child, offset + child.localPosition, own);
        }
    }
}
