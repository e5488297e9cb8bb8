/*
 * Pages a fixed set of level buttons through either a showcase list of scene names or the level
 * data of the chosen mode. The page number is stored in PlayerPrefs under a key per mode, read
 * once in Init and written on every Refresh, so the menu reopens on the last page viewed. Next and
 * previous wrap around at the ends.
 */
using UnityEngine;

public class MenuLevelSelect : MonoBehaviour {

	public enum Type{
		Challenge, Sandbox, Battle, Coop
	}
	
	public Type type;
	
	[HideInInspector]
	public int currentPage;
	[HideInInspector]
	public int levelsPerPage;
	public bool showPageLeftRightButtons = true;
	public bool showCloseButton = true;
	
	public bool useShowcaseLevels;
	public string[] showcaseLevels;
	
	public Button buttonPageLeft;
	public Button buttonPageRight;
	public Button buttonClose;
	
	private LevelSelectButton[] levelSelectButtons;
	
	private int lastPageNumber;
	
	private void Init(){
		showcaseLevels = Global.ShowcaseLevels;
		
		// GetComponentsInChildren skips components on inactive objects, so the hierarchy is
		// activated first; the number of buttons found becomes the page size.
		gameObject.SetActiveRecursively(true);
		
		levelSelectButtons = GetComponentsInChildren<LevelSelectButton>();
		
		levelsPerPage = levelSelectButtons.Length;
		
		if(!showPageLeftRightButtons){
			buttonPageLeft.gameObject.SetActiveRecursively(false);
			buttonPageRight.gameObject.SetActiveRecursively(false);
		}
		
		if(!showCloseButton){
			buttonClose.gameObject.SetActiveRecursively(false);
		}
		
		// The key is the mode name plus a suffix, for example Challenge:pageNumber; a missing key
		// gives page 0.
		currentPage = PlayerPrefs.GetInt(""+type+":pageNumber");
		
		if(Global.GameVersion == GameVersion.Free){
			// In the free version, buttons whose index field is 1 to 7 are disabled, leaving index
			// 0 usable.
			for(int i=1; i<8; i++){
				GetLevelSelectButton(i).SetDisabled(true);
			}
		}
		
		
		Refresh();
	}
	
	private LevelSelectButton GetLevelSelectButton(int index){
		for(int i=0; i<levelSelectButtons.Length; i++){
			if(levelSelectButtons[i].index == index)return levelSelectButtons[i];
		}
		return null;
	}
	
	private void Refresh(){
		PlayerPrefs.SetInt(""+type+":pageNumber", currentPage);
		if(showcaseLevels.Length>0 && useShowcaseLevels){
			// With 6 buttons on page 2 the offset is 12, so button 0 shows showcase level 12;
			// slots past the end of the list get an empty scene name.
			int offset = currentPage*levelsPerPage;
			for(int i=0; i<levelsPerPage; i++){
				LevelSelectButton button = GetLevelSelectButtonByIndex(i);
				if(i+offset>=showcaseLevels.Length){
					button.RefreshBySceneName(this, "");
				}else{
					button.RefreshBySceneName(this, showcaseLevels[i+offset]);
				}
			}
		}else{
			foreach(LevelSelectButton button in levelSelectButtons){
				button.Refresh(this);
			}
		}
	}
	
	
	private LevelSelectButton GetLevelSelectButtonByIndex(int index){
		foreach(LevelSelectButton button in levelSelectButtons){
			if(button.index == index)return button;
		}
		return null;
	}
	
	private int GetNumPages(){
		if(showcaseLevels.Length>0 && useShowcaseLevels){
			// Rounds up so a partial last page counts: 13 levels at 6 per page give 3 pages.
			return Mathf.CeilToInt((float)showcaseLevels.Length/levelsPerPage);
		}
		int numPages = 0;
		switch(type){
		case Type.Challenge:
			numPages = Mathf.CeilToInt((float)Global.database.challengeDatas.Length/levelsPerPage);
			break;
		case Type.Battle:
			numPages = Mathf.CeilToInt((float)Global.database.battleDatas.Length/levelsPerPage);
			break;
		case Type.Sandbox:
			numPages = Mathf.CeilToInt((float)Global.database.sandboxDatas.Length/levelsPerPage);
			break;
		case Type.Coop:
			numPages = Mathf.CeilToInt((float)Global.database.coopDatas.Length/levelsPerPage);
			break;
		}
		return numPages;
	}
	
	public void NextPage(){
		
		currentPage++;
		if(currentPage>=GetNumPages())currentPage = 0;
		
		Refresh();
	}
	
	public void PrevPage(){
		currentPage--;
		
		// Going back from page 0 lands on the last page.
		if(currentPage<0)currentPage = GetNumPages()-1;
		
		Refresh();
	}
}
