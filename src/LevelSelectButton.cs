/*
 * Fills one level-select button from the level database and shows whether the level is available.
 * Refresh finds the record by page position and RefreshBySceneName by scene name. Both then set
 * the medal for challenges, and the label and button message for every type. SetDisabled turns the
 * button's collider off, swaps the font material and adds a child notice text, which it destroys
 * again when re-enabled. A null level record deactivates the whole button.
 */
using UnityEngine;

public class LevelSelectButton : MonoBehaviour
{
	public TextMesh textMesh;
	public int index;
	
	private GameObject disabledTextObject;
	
	/// <summary>
	/// RefreshFromChallengeData reads this, so SetDisabled must run before a refresh for the medal
	/// to show Disabled.
	/// </summary>
	protected bool _disabled;

	public void SetDisabled( bool disabled )
	{
		_disabled = disabled;
		
		SphereCollider sphereCollider = GetComponentInChildren<SphereCollider>();
		
		// Disable collider
		sphereCollider.enabled = !_disabled;
		
		if(_disabled)
		{
			// Set Font
			textMesh.gameObject.renderer.material = Global.prefabs.materialFontDisabled;
			
			// Create new text object that appears *behind* textarea
			if(disabledTextObject == null)
			{
				// The notice is created once and then reused; the null check keeps repeated calls
				// from stacking copies.
				disabledTextObject = new GameObject( "TextObject" );
				disabledTextObject.transform.parent = transform;
				disabledTextObject.transform.localPosition = new Vector3( 0, 0.75f, -1f );
				
				MeshRenderer renderer = disabledTextObject.AddComponent<MeshRenderer>();
				renderer.material = Global.prefabs.materialFontEnabled;
					
				TextMesh textObjectMesh = disabledTextObject.AddComponent<TextMesh>();
				textObjectMesh.font = Global.prefabs.fontOrbitron;
				textObjectMesh.alignment = TextAlignment.Center;
				textObjectMesh.anchor = TextAnchor.UpperCenter;
				textObjectMesh.characterSize = 0.07f;
				textObjectMesh.text = Global.WrapText( "Available in full version", 7 );
			}
		}
		else
		{
			// Set Font
			textMesh.gameObject.renderer.material = Global.prefabs.materialFontEnabled;
			
			// Destroy text
			Destroy(disabledTextObject);
		}
	}
	
	/*=================================
	- Data
	=================================*/
	public void Refresh( MenuLevelSelect menuLevelSelect )
	{
		switch(menuLevelSelect.type)
		{
			case MenuLevelSelect.Type.Challenge:
				// Turns the position on the page into an absolute level index; button 2 on page 1
				// with 6 levels per page reads level 8.
				ChallengeData challengeData = Global.database.GetChallengeDataByIndex( index + menuLevelSelect.currentPage*menuLevelSelect.levelsPerPage );
				RefreshFromChallengeData( challengeData );
				// Challenge data is also passed as LevelData, so the label and button are set the
				// same way as for the other types.
				RefreshFromLevelData( challengeData );
				break;
			case MenuLevelSelect.Type.Battle:
				RefreshFromLevelData( Global.database.GetBattleDataByIndex( index + menuLevelSelect.currentPage*menuLevelSelect.levelsPerPage ) );
				break;
			case MenuLevelSelect.Type.Coop:
				RefreshFromLevelData( Global.database.GetCoopDataByIndex( index + menuLevelSelect.currentPage*menuLevelSelect.levelsPerPage ) );
				break;
			case MenuLevelSelect.Type.Sandbox:
				RefreshFromLevelData( Global.database.GetSandboxDataByIndex( index + menuLevelSelect.currentPage*menuLevelSelect.levelsPerPage ) );
				break;
		}
	}
	
	public void RefreshBySceneName( MenuLevelSelect menuLevelSelect, string sceneName )
	{
		// Reactivated first because an earlier null record may have deactivated the button in
		// RefreshFromLevelData.
		gameObject.SetActiveRecursively(true);
		
		switch(menuLevelSelect.type)
		{
			case MenuLevelSelect.Type.Challenge:
				ChallengeData challengeData = Global.database.GetChallengeDataBySceneName( sceneName );
				RefreshFromChallengeData( challengeData );
				RefreshFromLevelData( challengeData );
				break;
			case MenuLevelSelect.Type.Battle:
				RefreshFromLevelData( Global.database.GetBattleDataBySceneName( sceneName ) );
				break;
			case MenuLevelSelect.Type.Coop:
				RefreshFromLevelData( Global.database.GetCoopDataBySceneName( sceneName ) );
				break;
			case MenuLevelSelect.Type.Sandbox:
				RefreshFromLevelData( Global.database.GetSandboxDataBySceneName( sceneName ) );
				break;
		}
	}
	
	private void RefreshFromChallengeData( ChallengeData challengeData )
	{
		if(challengeData == null)
		{
			// Set Medal
			Medal medal = GetComponentInChildren<Medal>();
			if(medal != null)
			{
				medal.SetType( Medal.Type.None );
			}
		}
		else
		{
			// Set Medal
			Medal medal = GetComponentInChildren<Medal>();
			if(medal != null)
			{
				// Disabled wins over any recorded time.
				if(_disabled)
				{
					medal.SetType( Medal.Type.Disabled );
				}
				else if(challengeData.hasBestTime)
				{
					// The comparisons are strict. With gold 30 and silver 45, a best time of 30
					// earns Silver and a best time of 45 earns Bronze.
					if(challengeData.bestTime < challengeData.goldTime)
					{
						medal.SetType( Medal.Type.Gold );
					}
					else if(challengeData.bestTime < challengeData.silverTime)
					{
						medal.SetType( Medal.Type.Silver );
					}
					else
					{
						medal.SetType( Medal.Type.Bronze );
					}
				}
				else
				{
					medal.SetType( Medal.Type.None );
				}
			}
		}
		
	}
	
	private void RefreshFromLevelData( LevelData levelData )
	{
		Button button = GetComponentInChildren<Button>();
		if(levelData != null)
		{
			// An empty name leaves the previous label and button message in place.
			if(levelData.name != string.Empty)
			{
				textMesh.text = Global.WrapText(levelData.name, 5);
				button.message = "ButtonSelectLevel";
				button.parameter = levelData.sceneName;
			}
			else
			{
				Debug.LogWarning( "levelData.name is empty for levelData.sceneName: " + levelData.sceneName );
			}
		}
		else
		{
			Debug.LogWarning( "levelData is null..." );
			// Unity's bool conversion skips clearing when either component is missing or
			// destroyed.
			if(textMesh && button)
			{
				textMesh.text = string.Empty;
				button.message = string.Empty;
				button.parameter = string.Empty;
			}
			
			gameObject.SetActiveRecursively(false);
		}
	}
}
