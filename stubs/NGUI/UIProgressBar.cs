// Stand-in for NGUI's UIProgressBar (NGUI UI toolkit): keeps its value in [0, 1].
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    private float _value = 1f;

    /// <summary>Clamped to [0, 1].</summary>
    public float value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}
