using System;

/// <summary>
/// Base of the popup states.
/// </summary>
public class PopupBaseState : State
{
    /// <summary>
    /// True once the popup is closing, so its view ignores further taps.
    /// </summary>
    public bool Closed
    {
        get;
        private set;
    }

    public virtual void ClosePopup(Action callback = null, bool animate = true, bool synchronous = false)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Dismissal by the overlay or the back key.
    /// </summary>
    protected virtual void DismissPopup()
    {
        ClosePopup();
    }
}
