// Stand-in for NGUI's UIInput (NGUI UI toolkit): an input field that keeps the text typed into it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>The typed text; the host sets it when the player types.</summary>
    public string value { get; set; } = string.Empty;
}
