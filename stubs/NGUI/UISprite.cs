// Stand-in for NGUI's UISprite (NGUI UI toolkit): an atlas sprite widget that keeps its sprite name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    public string spriteName { get; set; }

    /// <summary>
    /// There is no atlas: any non-empty sprite name counts as found, with the widget's present size;
    /// no name gives null.
    /// </summary>
    public UISpriteData GetAtlasSprite()
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            return null;
        }
        return new UISpriteData { width = width, height = height };
    }
}
