// Stand-in for NGUI's UICamera (NGUI UI toolkit): only the fall-through target of presses that hit no widget.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The object that gets NGUI's OnPress(bool) for presses on the world rather than on a widget.</summary>
    public static GameObject fallThrough;
}
