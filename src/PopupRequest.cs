/*
 * Value type that pairs a requested popup State with its PopupManager.PopupOpened callback.
 */
using UnityEngine;

public struct PopupRequest
{
    public State     requestedState;
    public PopupManager.PopupOpened  callback;

    public PopupRequest( State requestedState, PopupManager.PopupOpened   callback )
    {
        this.requestedState = requestedState;
        this.callback = callback;
    }

}
