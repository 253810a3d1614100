using UnityEngine;

namespace Host
{
    /// <summary>
    /// Stands for the On Click list that the scene filled in on an NGUI button: the handler a tap
    /// on this button runs (a public method of a view, called on its object).
    /// </summary>
    public class ClickTarget : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;

        /// <summary>The button whose state decides whether it can be pressed, when not its own.</summary>
        public UIButton button;

        /// <summary>"View.Method", as the tap command names it.</summary>
        public string Handler
        {
            get { return target.GetType().Name + "." + method; }
        }

        /// <summary>Whether a player can press it now: shown, and not a disabled button.</summary>
        public bool Pressable
        {
            get
            {
                UIButton pressed = button ?? GetComponent<UIButton>();
                return gameObject.activeInHierarchy && (pressed == null || pressed.isEnabled);
            }
        }
    }
}
