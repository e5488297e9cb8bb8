/*
 * Fills the intro screen's description on enable and on start. It uses the current challenge with
 * its silver and gold times, or else the current sandbox, or else an ellipsis. The medal time
 * texts are hidden unless showMedalTimes is set.
 */
using UnityEngine;

public class MenuChallengeIntro : MonoBehaviour
{
	public TextMesh description;
	
	public bool showMedalTimes = false;
	public TextMesh silverTimeTextMesh;
	public TextMesh goldTimeTextMesh;
	
	private void OnEnable()
	{
		Init();
	}
	
	private void Start()
	{
		Init();
	}
	
	private void Init()
	{
		// Does nothing while the database or description is missing. Because both OnEnable and
		// Start call Init, a second attempt happens on Start.
		if(Global.database != null && description != null)
		{
			// Challenge
			ChallengeData challengeData = Global.database.GetCurrentChallengeData();
			if(challengeData != null)
			{
				description.text = Global.WrapText(challengeData.description, 100);
				
				silverTimeTextMesh.text = "Silver: " + Global.GetTimeString( challengeData.silverTime );
				goldTimeTextMesh.text = "Gold: " + Global.GetTimeString( challengeData.goldTime );
			}
			else
			{
				// Sandbox
				SandboxData sandboxData = Global.database.GetCurrentSandboxData();
				if(sandboxData != null)
				{
					description.text = Global.WrapText(sandboxData.description, 100);
				}
				else
				{
					description.text = "...";
				}
			}
			
			if(!showMedalTimes)
			{
				silverTimeTextMesh.renderer.enabled = false;
				goldTimeTextMesh.renderer.enabled = false;
			}
		}
	}
}
