using UnityEngine;
using System;

/// <summary> 
/// Simple toggle script that swaps sprite on toggle
/// used on this project for toggling buttons
/// </summary> 
[AddComponentMenu("NGUI/Custom/Toggle Images")]
public class UIToggleImages : MonoBehaviour
{
    public UISprite target;

    public string normalSprite;
    public string toggledSprite;

    void Start()
    {
        // Syncs the target's visibility with whether this component starts enabled.
        target.enabled = enabled;
    }

    public void Toggle(Boolean isToggled)
    {
        target.spriteName = isToggled ? toggledSprite : normalSprite;
    }

    private void OnEnable()
    {
        target.enabled = true;
    }

    private void OnDisable()
    {
        // The target may already be destroyed when this component is disabled during teardown.
        if (target != null)
        {
            target.enabled = false;
        }
    }
}
