// Stand-in for NGUI's UILocalize (NGUI UI toolkit): puts the localized text of its key on the label of its object.
using UnityEngine;

/// <summary>
/// On enable, and on each language change (Localization.language), sets the UILabel on the same
/// object to <c>Localization.Get(key)</c>.
/// </summary>
public class UILocalize : MonoBehaviour
{
    public string key;

    private void OnEnable()
    {
        OnLocalize();
    }

    internal void OnLocalize()
    {
        if (!enabled || string.IsNullOrEmpty(key))
        {
            return;
        }
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = Localization.Get(key);
        }
    }
}
