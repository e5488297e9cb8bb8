/*
 * A launch pad state machine. A robot colliding while the pad is Idle starts a one-second
 * countdown. After that, every rigidbody in the robot is pushed upward, and three seconds later
 * the pad returns to Idle. OnStateEnter schedules each next step by method name through Invoke.
 */
using UnityEngine;

public class LauncherPad : StateMachine<LauncherPad.State>
{
	public enum State
	{
		Idle,
		Countdown,
		Launch,
		Return,
	}
	
	public float launchForce = 500;
	private Robot robot;
	
	private void OnCollisionEnter( Collision collision )
	{
		if(state == State.Idle)
		{
			Robot robot = collision.collider.transform.root.GetComponent<Robot>();
			if(robot != null)
			{
				state = State.Countdown;
			}
			
			this.robot = robot;
		}
	}
	
	protected override void OnStateEnter()
	{
		switch(state)
		{
			case State.Countdown:
				Invoke( "Launch", 1f );
				break;
			case State.Launch:
				Debug.LogWarning( "Launch!" );
				Rigidbody[] rigidbodies = robot.gameObject.GetComponentsInChildren<Rigidbody>();
				foreach(Rigidbody rigid in rigidbodies)
				{
					// Acceleration mode ignores mass, so every part accelerates equally and the
					// robot rises as a whole.
					rigid.AddForce( Vector3.up * launchForce, ForceMode.Acceleration );
				}
				Invoke( "Idle", 3f );
				break;
		}
	}
	
	private void Idle()
	{
		state = State.Idle;
	}

	private void Launch()
	{
		state = State.Launch;
	}
}
