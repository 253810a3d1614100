using UnityEngine;

/// <summary>
/// One state of the GUI's FiniteStateMachine: a component on the machine's object or a child of
/// it, driving one view. The machine calls Init once, then Leave and Enter on each switch.
/// </summary>
public class State : MonoBehaviour
{
    public GUIView View;

    protected FiniteStateMachine _fsm;

    /// <summary>
    /// True between Enter and Leave.
    /// </summary>
    protected bool _isInState;

    public virtual bool IsHUDState
    {
        get { return false; }
    }

    public virtual void Init()
    {
        _fsm = GetComponentInParent<FiniteStateMachine>();
        View.Init();
    }

    public virtual void Enter(State oldState)
    {
        Enter(oldState, true);
    }

    public virtual void Enter(State oldState, bool openView)
    {
        _isInState = true;
        if (openView)
        {
            View.Open(oldState);
        }
    }

    public virtual void Leave(State newState)
    {
        Leave(newState, true);
    }

    public virtual void Leave(State newState, bool closeView)
    {
        _isInState = false;
        if (closeView)
        {
            View.Close(newState);
        }
    }

    /// <summary>
    /// Called every frame while this is the current state.
    /// </summary>
    protected virtual void OnUpdate()
    {
    }

    private void Update()
    {
        if (_isInState)
        {
            OnUpdate();
        }
    }
}
