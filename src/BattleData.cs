/*
 * Serializable settings for a battle level: the parts allowed, the game mode, and how many orbs a
 * player needs to win.
 */
using UnityEngine;

[System.Serializable]
public class BattleData : LevelData {
	public PartQuantity[] partQuantities;
	public Type type;
	public enum Type { Deathmatch, Orbs, PushOff, }
	public int orbsRequiredToWin;
	
	public BattleData() {
		
	}
}
