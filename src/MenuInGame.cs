/*
 * Turns touches, or mouse clicks on devices without multi-touch, into control input for the robot
 * whose index matches the owning GUIManager. Gesture events call Pressed and TouchDown, which
 * hit-test the on-screen buttons and set flags, while Update reads the virtual stick direction.
 * LateUpdate hands every flag to the robot's controller in one call and then clears them, so input
 * lasts a single frame unless the touch repeats. Init hides buttons for part types the robot lacks
 * and sets the guiManager that HitTest relies on.
 */
using UnityEngine;

public class MenuInGame : MonoBehaviour {

	public GameObject holderStick;
	private GUIManager guiManager;
	private Robot robot;
	
	public GameObject holderRight;
	public GameObject buttonShoot;
	public GameObject buttonFlipLeft;
	public GameObject buttonFlipRight;
	public GameObject[] buttonBoosts;//for each booster
	public GameObject[] buttonMotors;
	public GameObject[] buttonMotorsDown;
	
	private bool shoot;
	private bool flipLeft, flipRight;
	
	public VirtualStick virtualStick;
	private Vector2 moveDir = Vector2.zero;
	private bool[] boosts = new bool[4];
	private float[] motors = new float[4];
	/// <summary>
	/// Mouse events are added only when there is no multi-touch, and OnDisable removes them under
	/// the same condition, so subscriptions stay paired.
	/// </summary>
	private void OnEnable(){
		Gesture.onTouchE += Pressed;
		Gesture.onTouchDownE += TouchDown;
		if(!Input.multiTouchEnabled){
			Gesture.onMouse1DownE += TouchDown;
			Gesture.onMouse1E += Pressed;
		}
		
		virtualStick.Toggle(false);
	}
	
	private void Init(){
		guiManager = transform.root.GetComponent<GUIManager>();
		if(guiManager!=null){
			Debug.LogWarning("MenuInGame getting robot of index: "+guiManager.index);
			robot = Global.GetRobotByIndex(guiManager.index);
		
			if(robot!=null){
				if(!robot.HasPartType(Part.Type.Gun))buttonShoot.SetActiveRecursively(false);
			
				// Button i stands for input group i+1, so booster and motor buttons 0 to 3 map to
				// groups 1 to 4.
				for(int i=0; i<4; i++){
					if(!robot.HasPartTypeWithInputGroup(Part.Type.Booster, (Part.InputGroup)(1+i))){
						buttonBoosts[i].SetActiveRecursively(false);
					}else{//for each button setting true, offset it to the right if any buttons are off to the left
						// Buttons are handled in rising order, so each lower button is already
						// shown or hidden when checked; with buttons 0 and 1 hidden, button 2
						// moves 2.25 twice, 4.5 in all, along local x.
						for(int j=i-1; j>=0; j--){
							if(!buttonBoosts[j].active){
								buttonBoosts[i].transform.localPosition+=Vector3.right*2.25f;
							}
						}
					}
					if(!robot.HasPartTypeWithInputGroup(Part.Type.Motor, (Part.InputGroup)(1+i))){
						buttonMotors[i].SetActiveRecursively(false);
					}
				}
			
				// Flip buttons stay only if the robot has at least one wheel or motor.
				if(!robot.HasPartType(Part.Type.Wheel) && !robot.HasPartType(Part.Type.Motor) ){
					buttonFlipLeft.SetActiveRecursively(false);
					buttonFlipRight.SetActiveRecursively(false);
				}
			}
		}
	}
	
	private void ToggleOnScreenButtons(bool on){
		holderStick.SetActiveRecursively(on);
		holderRight.SetActiveRecursively(on);
		// The virtual stick is switched off whatever value is passed.
		virtualStick.Toggle(false);
	}
	
	private void OnDisable(){
		Gesture.onTouchE -= Pressed;
		Gesture.onTouchDownE -= TouchDown;
		if(!Input.multiTouchEnabled){
			Gesture.onMouse1DownE -= TouchDown;
			Gesture.onMouse1E -= Pressed;
		}
	}
	
	private bool HitTest(GameObject gameObject, Vector3 pos){
		// Casts a ray from the menu camera through the screen point and tests it against this one
		// object's collider alone, so other colliders cannot block it.
		Camera camera = guiManager.camera;
		Ray ray = camera.ScreenPointToRay(pos);
		RaycastHit hit;
		if (gameObject.collider.Raycast(ray, out hit, Mathf.Infinity)){
			return true;
		}		
		return false;
	}	
	
	private void ButtonFlipLeft(){
		flipLeft = true;
	}
	
	private void ButtonFlipRight(){
		flipRight = true;
	}
	
	
	private void OnDragging(DragInfo dragInfo){
		Pressed(dragInfo.pos);
	}
	
	private void Update(){
		moveDir = virtualStick.GetDir();
		//fake touches with mouse until touch device is available
		if(Global.hacks.assumeMultiTouch && !Input.multiTouchEnabled){
			if(Input.GetMouseButton(0)){
				HitTestButtons(Input.mousePosition);
			}
		}
	}
	
	private void TouchDown(Vector2 pos){
		
		// Shoot is set only on the frame a touch starts; held buttons are handled by Pressed.
		if(HitTest(buttonShoot, pos)){
			shoot = true; 
		}
		
	}
	

	private void Pressed(Vector2 pos){
		Debug.LogWarning("Pressed "+pos);
		
		HitTestButtons(pos);
		
		// Keeps the stick direction at unit length; a zero direction stays zero.
		moveDir = moveDir.normalized;
	}

	
	private void HitTestButtons(Vector2 pos){
		for(int i=0; i<buttonBoosts.Length; i++){
			// Hidden buttons are skipped, so touching where they were does nothing.
			if(buttonBoosts[i].active){
				if(HitTest(buttonBoosts[i], pos)){
					Debug.LogWarning("holding down on boost: "+i);
					boosts[i] = true;
				}
			}
		}
		
		for(int i=0; i<buttonMotors.Length; i++){
			if(buttonMotors[i].active){
				if(HitTest(buttonMotors[i], pos)){
					Debug.LogWarning("motor: "+i+" is forward");
					motors[i] = 1f;
				}
				
				// The reverse test runs after the forward one, so a touch hitting both buttons
				// leaves the motor at -1.
				if(HitTest(buttonMotorsDown[i], pos)){
					Debug.LogWarning("motor: "+i+" is reverse");
					motors[i] = -1f;
				}
			}
		}
	}
	
	private void LateUpdate(){		
		// Inputs are sent to the player's robot, when there is one, once per frame and then reset,
		// so a button counts only while it is touched that frame.
		if(robot!=null)robot.controller.TouchMove(moveDir, boosts, motors, shoot, flipRight, flipLeft);
		moveDir = Vector2.zero;
		for(int i=0; i<boosts.Length; i++)boosts[i] = false;
		for(int i=0; i<motors.Length; i++)motors[i] = 0f;
		shoot = false;
		flipLeft = false;
		flipRight = false;
		
		// Without real or assumed multi-touch, the stick and right-hand buttons are hidden again
		// as soon as the stick holder is found active.
		if(holderStick.gameObject.active && !Input.multiTouchEnabled && !Global.hacks.assumeMultiTouch){
			ToggleOnScreenButtons(false);
		}
	}
}
