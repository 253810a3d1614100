// Stand-in for NGUI's UIRoot (NGUI UI toolkit): the root of a UI; it has no members the game uses.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
