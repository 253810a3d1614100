// Stand-in for NGUI's UIPanel (NGUI UI toolkit): keeps its depth and alpha; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    private float _alpha = 1f;

    public int depth { get; set; }

    public override float alpha
    {
        get { return _alpha; }
        set { _alpha = Mathf.Clamp01(value); }
    }
}
