// Stand-in for NGUI's UI2DSprite (NGUI UI toolkit): a widget showing a Unity Sprite; keeps its sprite and material.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }

    public Material material { get; set; }
}
