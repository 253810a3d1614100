// Stand-in for NGUI's UILabel (NGUI UI toolkit): a text widget that keeps its text and style; nothing is drawn.
public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
    }

    public string text { get; set; } = string.Empty;

    public NGUIText.Alignment alignment { get; set; }

    public Effect effectStyle { get; set; }

    public int fontSize { get; set; } = 16;
}
