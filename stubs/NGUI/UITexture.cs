// Stand-in for NGUI's UITexture (NGUI UI toolkit): a widget showing a texture; keeps the texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}
