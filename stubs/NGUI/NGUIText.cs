// Stand-in for NGUI's NGUIText (NGUI UI toolkit): only its Alignment enum is used.
/// <summary>Holds the text alignment a <see cref="UILabel"/> keeps.</summary>
public static class NGUIText
{
    public enum Alignment
    {
        Left,
        Center,
        Right,
    }
}
