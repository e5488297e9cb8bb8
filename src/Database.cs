/*
 * Holds the level settings for every mode and saves challenge best times in PlayerPrefs. Start
 * loads the saved times into the challenge entries. SaveLevelData writes them back as a single
 * string, and ClearProgress resets them before saving. Lookups by index return null when the index
 * is out of range; lookups by name or scene name compare case-insensitively and return the first
 * match or null.
 */
using UnityEngine;

public class Database : MonoBehaviour {
	
	/// <summary>
	/// This value is part of the PlayerPrefs key, so changing it leaves saves made under the old
	/// key unread.
	/// </summary>
	const int levelDataVersion = 0;
	
	public ChallengeData[] challengeDatas;
	public SandboxData[] sandboxDatas;
	public BattleData[] battleDatas;
	public CoopData[] coopDatas;
	
	//showcase
	public bool useShowcaseChallenges;
	public string[] showcaseChallenges;
	public bool useShowcaseSandboxes;
	public string[] showcaseSandboxes;
	public bool useShowcaseBattles;
	public string[] showcaseBattles;
	public bool useShowcaseCoops;
	public string[] showcaseCoops;
	
	public Database() {}
	
	void Start() {
		LoadLevelData();
	}
	
	public void EraseAllSaveData() {
		Debug.LogWarning("erasing all save data...");
		// Removes every PlayerPrefs key, not only this class's. The challenge entries in memory
		// keep their times until they are reloaded or cleared.
		PlayerPrefs.DeleteAll();
	}
	
	public void ClearProgress() {
		foreach (ChallengeData challenge in challengeDatas)
			challenge.Clear();
		SaveLevelData();
	}
	
	public void SaveLevelData() {
		Debug.Log("Saving level data...");
		string data = string.Empty;
		// Each entry is written as sceneName|flag|bestTime;. For example, two challenges give
		// "A|1|12.5;B|0|0;".
		foreach (ChallengeData challengeData in challengeDatas)
			data += challengeData.sceneName + "|" + (challengeData.hasBestTime ? 1 : 0) + "|" + challengeData.bestTime + ";";
		PlayerPrefs.SetString("ChallengeData_v" + levelDataVersion, data);
	}
	
	public void LoadLevelData() {
		Debug.Log("Loading level data...");
		
		// A missing key gives an empty string. It splits into a single empty entry, which the
		// length check below skips.
		string data = PlayerPrefs.GetString("ChallengeData_v" + levelDataVersion);
		string[] challengeStrings = data.Split(';');
		foreach (string challengeString in challengeStrings) {
			string[] split = challengeString.Split('|');
			// This also skips the empty piece after the trailing ';'.
			if (split.Length >= 2) {
				Debug.Log("trying to find challengeData entry for sceneName: " + split[0]);
				ChallengeData cd = GetChallengeDataBySceneName(split[0]);
				// Saved entries whose scene matches no challenge are ignored. A flag of 0 leaves
				// the entry in memory unchanged rather than clearing it.
				if (cd != null) {
					if (System.Convert.ToInt32(split[1]) != 0) {
						cd.hasBestTime = true;
						float time = System.Convert.ToSingle(split[2]);
						Debug.Log("loading best time: " + time);
						cd.bestTime = time;
					}
				}
			}
		}
	}
	
	public BattleData GetBattleDataByIndex(int index) {
		// Index lookups return null instead of throwing when the index is out of range.
		if (index < 0 || index >= battleDatas.Length) return null;
		return battleDatas[index];
	}
	
	public CoopData GetCoopDataByIndex(int index) {
		if (index < 0 || index >= coopDatas.Length) return null;
		return coopDatas[index];
	}
	
	public SandboxData GetSandboxDataByIndex(int index) {
		if (index < 0 || index >= sandboxDatas.Length) return null;
		return sandboxDatas[index];
	}
	
	public ChallengeData GetChallengeDataByIndex(int index) {
		if (index < 0 || index >= challengeDatas.Length) return null;
		return challengeDatas[index];
	}
	
	public ChallengeData GetCurrentChallengeData() {
		// Looks up the challenge whose scene name matches the scene currently loaded.
		return GetChallengeDataBySceneName(Application.loadedLevelName);
	}
	
	public ChallengeData GetChallengeDataByName(string name) {
		foreach (ChallengeData cd in challengeDatas)
			if (cd != null && cd.name != null && name != null && cd.name.ToUpper() == name.ToUpper()) return cd;
		return null;
	}
	
	public ChallengeData GetChallengeDataBySceneName(string sceneName) {
		foreach (ChallengeData cd in challengeDatas)
			if (cd != null && cd.sceneName != null && sceneName != null && cd.sceneName.ToUpper() == sceneName.ToUpper()) return cd;
		return null;
	}
	
	public SandboxData GetSandboxDataBySceneName(string sceneName) {
		foreach (SandboxData sd in sandboxDatas)
			if (sd.sceneName != null && sceneName != null && sd.sceneName.ToUpper() == sceneName.ToUpper()) return sd;
		return null;
	}
	public SandboxData GetCurrentSandboxData() {
		return GetSandboxDataBySceneName(Application.loadedLevelName);
	}
	
	public BattleData GetCurrentBattleData() {
		return GetBattleDataBySceneName(Application.loadedLevelName);
	}
	public BattleData GetBattleDataBySceneName(string sceneName) {
		foreach (BattleData sd in battleDatas)
			if (sd.sceneName != null && sceneName != null && sd.sceneName.ToUpper() == sceneName.ToUpper()) return sd;
		return null;
	}
	
	public CoopData GetCoopDataBySceneName(string sceneName) {
		foreach (CoopData cd in coopDatas)
			if (cd.sceneName != null && sceneName != null && cd.sceneName.ToUpper() == sceneName.ToUpper()) return cd;
		return null;
	}
	public CoopData GetCurrentCoopData() {
		return GetCoopDataBySceneName(Application.loadedLevelName);
	}
}
