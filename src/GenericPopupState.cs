/*
 * Generic two-button popup state. UpdateInfo stores the green, red and close callbacks and fills
 * the view, and each button closes the popup running its own callback. The close callback is
 * chained onto every close. Dismissing the popup closes it only when the view is dismissable.
 */
using System;
using System.Reflection;
using UnityEngine;

public class GenericPopupState : PopupBaseState
{
    private Action greenButtonAction;
    private Action redButtonAction;
    private Action closeAction;
    public bool overlayDismisses = true;

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        // Reset on each entry so that a false value from an earlier use does not carry over.
        overlayDismisses = true;
    }

    public void GreenButton()
    {
        ClosePopup(greenButtonAction);
    }

    public void RedButton()
    {
        ClosePopup(redButtonAction);
    }

    public void CloseButton()
    {
        ClosePopup(closeAction);
    }

    public override void ClosePopup(Action callback = null, bool animate = true, bool synchronous = false)
    {
        if (this.closeAction != null)
        {
            // Method info is compared so that when closeAction itself is passed, as CloseButton
            // and DismissPopup do, it does not run twice.
            if (callback == null || callback.GetMethodInfo() != this.closeAction.GetMethodInfo()) // do not add when the close action is passed as an argument
                callback += this.closeAction;
        }
        
        base.ClosePopup(callback, animate, synchronous);
    }

    public void UpdateInfo(string nguiSpriteName, Sprite icon, string title, string bodytext, string greentext, string redtext, Action greenButtonAction, Action redButtonAction, Action closeAction, bool dismissable)
    {
        this.redButtonAction = redButtonAction;
        this.greenButtonAction = greenButtonAction;
        this.closeAction = closeAction;
        ((GenericPopupView)View).UpdateInfo(nguiSpriteName, icon, title, bodytext, greentext, redtext, dismissable);
    }

    protected override void DismissPopup()
    {
        if (((GenericPopupView)View).Dismissable)
            ClosePopup(closeAction);
    }
}
