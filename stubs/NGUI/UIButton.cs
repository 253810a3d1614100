// Stand-in for NGUI's UIButton (NGUI UI toolkit): keeps enabled state and sprite names; a tap is NGUI's OnClick message.
using UnityEngine;

/// <summary>
/// A button. It dispatches no taps: in the game its handler is wired in the scene, so the host
/// calls that handler and sends NGUI's <c>OnClick</c> message to the button's object.
/// </summary>
public class UIButton : UIButtonColor
{
    public string hoverSprite;
    public string pressedSprite;

    private string _normalSprite;

    /// <summary>A disabled button is in the Disabled state; enabling it again puts it back to Normal.</summary>
    public bool isEnabled
    {
        get { return state != State.Disabled; }
        set
        {
            if (!value)
            {
                state = State.Disabled;
            }
            else if (state == State.Disabled)
            {
                state = State.Normal;
            }
        }
    }

    /// <summary>Also shown at once on the UISprite of the button's object, when it has one.</summary>
    public string normalSprite
    {
        get { return _normalSprite; }
        set
        {
            _normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }
}
