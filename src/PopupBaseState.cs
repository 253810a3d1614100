using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the popup states. Entering opens the view above the popups already counted
/// (PopupBaseView.PopupCount) and animates it in. ClosePopup animates it out, goes back to the
/// state the popup was opened from (the HUD when there is none), and only then runs the callback.
/// </summary>
public class PopupBaseState : State
{
    /// <summary>
    /// The state that was current when this popup opened; a popup closing back into this one
    /// does not replace it.
    /// </summary>
    private State returnState;

    private Coroutine closing;
    private Action closingCallback;

    /// <summary>
    /// True once the popup is closing, so its view ignores further taps.
    /// </summary>
    public bool Closed
    {
        get;
        private set;
    }

    public override void Enter(State oldState, bool openView)
    {
        PopupBaseState closingPopup = oldState as PopupBaseState;
        if (closingPopup == null || !closingPopup.Closed)
        {
            returnState = oldState;
        }
        if (closing != null)
        {
            StopCoroutine(closing);
            closing = null;
        }
        Closed = false;
        base.Enter(oldState, openView);
        PopupBaseView.PopupCount++;
        PopupBaseView view = View as PopupBaseView;
        if (view != null)
        {
            view.AnimateIn();
        }
    }

    /// <summary>
    /// A popup opened over this one leaves its view open underneath (popups stack, each a depth
    /// above the last); closing, or leaving for a state that is no popup, closes it.
    /// </summary>
    public override void Leave(State newState, bool closeView)
    {
        PopupBaseView.PopupCount = Math.Max(0, PopupBaseView.PopupCount - 1);
        base.Leave(newState, closeView && (Closed || !(newState is PopupBaseState)));
    }

    /// <summary>
    /// Closes the popup once: a second call while it closes is ignored. With animate the view
    /// plays its tweens out first, and unless synchronous the switch waits for them (at least to
    /// the next frame); synchronous switches at once.
    /// </summary>
    public virtual void ClosePopup(Action callback = null, bool animate = true, bool synchronous = false)
    {
        if (Closed)
        {
            // A synchronous close (PopupManager.CloseRecursive) cuts a running one short.
            if (synchronous && closing != null)
            {
                StopCoroutine(closing);
                closing = null;
                FinishClosing(closingCallback);
            }
            return;
        }
        Closed = true;
        PopupBaseView view = View as PopupBaseView;
        if (animate && view != null)
        {
            view.AnimateOut();
        }
        if (animate && !synchronous)
        {
            closingCallback = callback;
            closing = StartCoroutine(FinishClosing(view != null ? view.LongestTween : 0f, callback));
        }
        else
        {
            FinishClosing(callback);
        }
    }

    /// <summary>
    /// Dismissal by the overlay or the back key.
    /// </summary>
    protected virtual void DismissPopup()
    {
        ClosePopup();
    }

    /// <summary>
    /// The back key (Escape) dismisses the popup.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (Input.GetKeyDown(KeyCode.Escape) && !Closed)
        {
            DismissPopup();
        }
    }

    private IEnumerator FinishClosing(float delay, Action callback)
    {
        WaitForSecondsRealtime tweensDone = new WaitForSecondsRealtime(delay);
        yield return null;
        yield return tweensDone;
        closing = null;
        FinishClosing(callback);
    }

    private void FinishClosing(Action callback)
    {
        if (_fsm != null && _fsm.CurrentState == this)
        {
            State next = returnState != null && returnState != this ? returnState : _fsm.GetState<HUDState>();
            _fsm.SwitchState(next);
        }
        if (callback != null)
        {
            callback();
        }
    }
}
