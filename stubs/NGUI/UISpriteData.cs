// Stand-in for NGUI's UISpriteData (NGUI UI toolkit): the size of a sprite in an atlas.
public class UISpriteData
{
    public int width;
    public int height;
}
