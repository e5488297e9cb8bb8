/*
 * Floating pickup that a robot collects by touching it. On trigger contact while Idle from
 * anything whose root has a Robot, it logs the touched object's path, heals the robot and moves to
 * Collecting. Collecting plays a sound, passes its time bonus to the timer and shrinks the orb,
 * and it is destroyed half a second later.
 */
using UnityEngine;

public class Orb : StateMachine<Orb.State>{
	
	public Transform model;
	
	public float timeBonus = 5f;
	
	public float health = 10f;
	
	private float offsetTime;
	
	public enum State{
		Idle, Collecting, Collected
	}

	private void Awake(){
		// A random phase keeps orbs from bobbing in step.
		offsetTime = Random.value*Mathf.PI*2f;
	}
	
	
	private void OnTriggerEnter(Collider other){
		// Only Idle orbs react, so several colliders entering count once.
		if(state == State.Idle){
			Robot robot = other.transform.root.GetComponent<Robot>();
		
			if(robot!=null){
				string path = "";
				
				GameObject obj = other.gameObject;
				while(obj!=null){
					// Builds the path from the touched object up to the root, for example A>B>C>.
					path = path+obj.name+">";
					if(obj.transform.parent!=null){
						obj = obj.transform.parent.gameObject;
					}else{
						obj = null;
					}
				}
			
				GameEventTracker.Log("OrbCollected", path, transform.position);
				
				state = State.Collecting;
				robot.Heal(health);
				robot.CollectOrb(this);
			}
		}
	}
	
	private void Update(){
		
		model.localPosition = new Vector3(0f, Mathf.Cos(Time.time+offsetTime)*0.2f,0f);
		
		
		// Angles swing up to about 57 degrees on x, 286 on y and 115 on z.
		model.localEulerAngles = new Vector3(Mathf.Sin(Time.time+offsetTime)*Mathf.Rad2Deg*1f,Mathf.Cos(Time.time+offsetTime)*Mathf.Rad2Deg*5f, Mathf.Sin(Time.time+offsetTime)*Mathf.Rad2Deg*-2f);
	}
	
	protected override void OnStateEnter(){
		switch(state){
		case State.Collecting:
			Global.sfx.Play("pickupOrb", transform.position, 1f, 0.9f+Random.value*0.2f);
			
			Global.timer.GetTime(timeBonus);
			iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", "easeOutBounce"));
			
			// Matches the 0.5 second shrink, so removal follows the tween.
			CueState(State.Collected, 0.5f);
			break;
		case State.Collected:
			Destroy(gameObject);
			break;
		}
	}
}
