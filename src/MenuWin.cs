/*
 * Fills in the win screen: run time, the medal earned against the current challenge's thresholds,
 * and the silver and gold times. Init runs on both Start and OnEnable, so the screen refreshes
 * each time it is shown. The best-time lines are switched from outside through NewBestTime,
 * SetBestTime and NoBestTime.
 */
using UnityEngine;

public class MenuWin : MonoBehaviour {
	
	public TextMesh medalTextMesh;
	public TextMesh timerTextMesh;
	
	public TextMesh newBestTimeMesh;
	public TextMesh bestTimeTextMesh;
	public TextMesh silverTimeTextMesh;
	public TextMesh goldTimeTextMesh;
	
	bool newBestTime;
	float timer;
	
	public Transform medalPlaceholder;
	
	private void OnEnable(){
		Init();
	}
	
	private void Start(){
		Init();
	}
	
	private void Update(){
		if(newBestTime){
			timer += Time.deltaTime;
			// Blinks the new-best label, flipping it about four times a second.
			if(timer>0.25f){
				newBestTimeMesh.renderer.enabled = !newBestTimeMesh.renderer.enabled;
				timer = 0f;
			}
		}
	}
	
	public void NewBestTime(bool on){
		newBestTime = on;
		newBestTimeMesh.renderer.enabled = false;
	}
	
	public void SetBestTime(float time){
		bestTimeTextMesh.renderer.enabled = true;
		bestTimeTextMesh.text = "Best: "+Global.GetTimeString(time);
	}
	
	public void NoBestTime(){
		bestTimeTextMesh.renderer.enabled = false;
	}
	
	private void Init(){
		if(Global.database!=null){
			
			newBestTimeMesh.renderer.enabled = false;
			timerTextMesh.text = Global.GetTimeString(Global.timer.time);
			
			ChallengeData level = Global.database.GetCurrentChallengeData();
			
			if(level!=null){
				
				Medal medal = GetComponentInChildren<Medal>();
				
				// Comparisons are strict: with gold at 30 and silver at 45, a time of 29.9 earns
				// gold, 30 earns silver and 45 earns bronze.
				if(Global.timer.time < level.goldTime){
					medalTextMesh.text = "Gold Medal";
					medal.SetType(Medal.Type.Gold);
				}else if(Global.timer.time < level.silverTime){
					medalTextMesh.text = "Silver Medal";
					medal.SetType(Medal.Type.Silver);
				}else{
					medalTextMesh.text = "Bronze Medal";
					medal.SetType(Medal.Type.Bronze);
				}
				
				//level is up to date at this point
				silverTimeTextMesh.text = "Silver: "+Global.GetTimeString(level.silverTime);
				goldTimeTextMesh.text = "Gold: "+Global.GetTimeString(level.goldTime);
				
			}
		}
	}
}
