/*
 * HUD confirmation state with OK, cancel and flip buttons. Each click runs its event handler, and
 * a true result, or no handler at all, switches back to HUDState. Leaving clears all three events,
 * so handlers must be subscribed again for each use. The flip button and the hint are hidden on
 * every entry.
 */
using UnityEngine;
using IXBERO;

public class HUDConfirmState : State
{
    /// <summary>
    /// The return value says whether the click should leave this state; false keeps it open.
    /// </summary>
    public delegate bool ButtonClickHandler();

    public event ButtonClickHandler OKEvent;

    public event ButtonClickHandler CancelEvent;

    public event ButtonClickHandler FlipEvent;

    public HUDConfirmState()
    {
    }

    #region GameState implementation

    public override void Init()
    {
        base.Init();
    }

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        ((HUDConfirmView)View).SetFlipButtonVisible(false);
        ((HUDConfirmView)View).HideHint();
    }

    public override void Leave(State newState, bool closeView)
    {
        base.Leave(newState, closeView);

        // Dropping subscribers keeps stale handlers from firing on the next confirmation.
        OKEvent = CancelEvent = FlipEvent = null;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    #endregion

    public void ShowFlipButton()
    {
        ((HUDConfirmView)View).SetFlipButtonVisible(true);
    }

    public void OKClicked()
    {
        bool exitState = true;

        if (OKEvent != null)
        {
            // With several subscribers, only the last handler's return value decides.
            exitState = OKEvent();
        }

        if (exitState == true)
        {
            _fsm.SwitchState<HUDState>();
        }
    }

    public void CancelClicked()
    {
        bool exitState = true;

        if (CancelEvent != null)
        {
            exitState = CancelEvent();
        }

        if (exitState == true)
        {
            _fsm.SwitchState<HUDState>();
        }
    }

    public void FlipClicked()
    {
        bool exitState = true;

        if (FlipEvent != null)
        {
            exitState = FlipEvent();
        }

        if (exitState == true)
        {
            _fsm.SwitchState<HUDState>();
        }
    }

    public void SetHintText(string text)
    {
        ((HUDConfirmView)View).SetHintText(text);
    }

    public override bool IsHUDState
    {
        get { return true; }
    }
}
