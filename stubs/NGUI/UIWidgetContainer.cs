// Stand-in for NGUI's UIWidgetContainer (NGUI UI toolkit): the base of button, grid and progress-bar scripts.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
