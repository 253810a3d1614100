/*
 * Single-button info popup state: UpdateInfo stores a close callback and fills the view, and
 * CloseButton closes the popup running that callback.
 */
using UnityEngine;
using System;

public class InfoSpritePopupState : PopupBaseState
{
    private Action closeAction;

    public void CloseButton()
    {
        ClosePopup(this.closeAction);
    }

    public void UpdateInfo(string nguiSpriteName, Sprite icon, string title, string bodytext, Action closeAction)
    {
        this.closeAction = closeAction;
        ((InfoSpritePopupView)View).UpdateInfo(nguiSpriteName, icon, title, bodytext);
    }
}
