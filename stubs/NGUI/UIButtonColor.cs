// Stand-in for NGUI's UIButtonColor (NGUI UI toolkit): the state of a button (normal, hover, pressed, disabled).
public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public State state { get; set; }
}
