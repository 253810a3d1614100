using UnityEngine;

/// <summary>
/// The GUI's state machine on /GUI/FSM. Its states are components on this object or its children;
/// at Start each gets Init, then initialState is entered. A switch leaves the current state and
/// enters the new one.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
    public State initialState;

    public State CurrentState
    {
        get;
        private set;
    }

    /// <summary>
    /// Until the states are ready, popups requested wait in the popup queue; entering the HUD
    /// opens it.
    /// </summary>
    private void Awake()
    {
        if (PopupManager.IsAvailable)
        {
            PopupManager.Instance.PopupsMayOpen = false;
        }
    }

    private void Start()
    {
        foreach (State state in GetComponentsInChildren<State>(true))
        {
            state.Init();
        }
        if (initialState != null)
        {
            SwitchState(initialState);
        }
    }

    public T GetState<T>() where T : State
    {
        T[] states = GetComponentsInChildren<T>(true);
        return states.Length > 0 ? states[0] : null;
    }

    /// <summary>
    /// Switches to the state of type T and returns it.
    /// </summary>
    public T SwitchState<T>() where T : State
    {
        T state = GetState<T>();
        SwitchState(state);
        return state;
    }

    /// <summary>
    /// A null state is refused. The new state becomes current before its Enter runs, so a switch
    /// made inside Enter wins.
    /// </summary>
    public void SwitchState(State newState)
    {
        if (newState == null)
        {
            Debug.LogWarning("FiniteStateMachine: no such state");
            return;
        }
        State oldState = CurrentState;
        if (oldState != null)
        {
            oldState.Leave(newState);
        }
        CurrentState = newState;
        newState.Enter(oldState);
    }
}
