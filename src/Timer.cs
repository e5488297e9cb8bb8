/*
 * Adds frame time to time while in CountUp and shows it each frame on the first GUI manager's
 * timer text; other states leave it unchanged.
 */
using UnityEngine;

public class Timer : StateMachine<Timer.State>
{
	public	float time {get; private set;}
	private float startTime;

	public enum State
	{
		Idle,
		CountUp,
		CountDown,
		Pause
	}
	private void Update()
	{
		switch(state)
		{
		case State.CountUp:
			time += Time.deltaTime;

        	Global.guiManagers[0].textMeshTimer.text = Global.GetTimeString(time);
			break;
		}
	}

	public void GetTime(float additionalTime)
	{
		time -= additionalTime;
	}
	
	public void Reset()
	{
		// Clears time without changing state, so a running CountUp continues from zero.
		time = 0f;
	}

	protected override void OnStateEnter()
	{
		switch(state)
		{
		case State.CountUp:
			startTime = Time.timeSinceLevelLoad;
			break;
		}
	}
}
