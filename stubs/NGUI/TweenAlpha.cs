// Stand-in for NGUI's TweenAlpha (NGUI UI toolkit): fades the alpha of the widget or panel on its object.
/// <summary>Sets the alpha of the <see cref="UIRect"/> on the same object to from..to by the tween factor.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
        {
            rect.alpha = from + (to - from) * factor;
        }
    }
}
