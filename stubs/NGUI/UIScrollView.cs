// Stand-in for NGUI's UIScrollView (NGUI UI toolkit): a scroll area; nothing scrolls.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    /// <summary>The UIPanel on the same object (added when missing, as NGUI requires one).</summary>
    public UIPanel panel
    {
        get
        {
            UIPanel result = GetComponent<UIPanel>();
            if (result == null)
            {
                result = gameObject.AddComponent<UIPanel>();
            }
            return result;
        }
    }

    /// <summary>Nothing scrolls, so the view is always at its start.</summary>
    public void ResetPosition()
    {
    }
}
