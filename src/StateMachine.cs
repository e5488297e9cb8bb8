/*
 * Holds a state of any type for a component: assigning state runs OnStateExit, stores the value,
 * then runs OnStateEnter, and CueState schedules that assignment after a delay, replacing any
 * pending one.
 */
using UnityEngine;

public class StateMachine<T> : MonoBehaviour 
{
	private T _state;
	private T _stateToSet;
	
	public T state 
	{
		get 
		{
			return _state;
		}
		set 
		{
			OnStateExit();
			_state = value;
			OnStateEnter();
		}
	}
	public void CueState(T state, float time)
	{
		CancelInvoke("InternalSetState");
		_stateToSet = state;
		Invoke("InternalSetState", time);
	}

    protected virtual void OnStateEnter() 
	{ }
	protected virtual void OnStateExit() 
	{ }

    private void InternalSetState()
    {
        state = _stateToSet;
    }
}
