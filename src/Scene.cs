using UnityEngine;

/// <summary>
/// The flow of a level: what kind it is, the per-player objects it needs, the countdown to play,
/// deaths, respawns and the end of a battle. A child of Global, so it survives level loads.
/// </summary>
public class Scene : MonoBehaviour
{
	public enum Type { None, Challenge, Sandbox, Battle, Coop }
	public Type type;

	public AudioClip clipTitle;

	private const float countdownTime = 3f;

	private bool[] ready = new bool[0];
	private bool isWon;

	/// <summary>
	/// The level is a challenge, sandbox, battle or co-op level when the Database lists a level of
	/// the loaded level's name; anything else, such as a menu, is None.
	/// </summary>
	public void DetectType()
	{
		string levelName = Application.loadedLevelName;
		if(Global.database.GetChallengeDataBySceneName(levelName) != null)
		{
			type = Type.Challenge;
		}
		else if(Global.database.GetSandboxDataBySceneName(levelName) != null)
		{
			type = Type.Sandbox;
		}
		else if(Global.database.GetBattleDataBySceneName(levelName) != null)
		{
			type = Type.Battle;
		}
		else if(Global.database.GetCoopDataBySceneName(levelName) != null)
		{
			type = Type.Coop;
		}
		else
		{
			type = Type.None;
		}
	}

	/// <summary>
	/// Runs after the first level and after each load: menus get one GUI; game levels get a GUI,
	/// camera and builder per player, split top and bottom for two players.
	/// </summary>
	public void Init()
	{
		CancelInvoke("PlayAll");
		isWon = false;

		DetectType();

		if(type == Type.None)
		{
			Global.CreateGUIManagers(1);
		}
		else
		{
			Global.numPlayers = (type == Type.Battle || type == Type.Coop) ? 2 : 1;
			Global.CreateSceneStuff(Global.numPlayers);

			if(Global.numPlayers == 2)
			{
				for(int i=0; i<2; i++)
				{
					// Player 1 takes the top half of the screen and player 2 the bottom half.
					float y = (i == 0) ? 0.5f : 0f;
					Global.cameraControls[i].SetRect(0f, y, 1f, 0.5f);
					Global.guiManagers[i].camera.rect = new Rect(0f, y, 1f, 0.5f);
				}
			}

			Battle battle = (Battle)FindObjectOfType(typeof(Battle));
			if(battle != null)
			{
				battle.builders = Global.builders;
			}
		}

		ready = new bool[type == Type.None ? 0 : Global.numPlayers];
	}

	/// <summary>
	/// Once every player is ready, each GUI counts down and every builder plays when it ends. A
	/// player already marked ready is ignored, so the countdown starts only once.
	/// </summary>
	public void ReadyToPlay(int index)
	{
		if(index < 0 || index >= ready.Length || ready[index])
		{
			return;
		}

		ready[index] = true;

		foreach(bool isReady in ready)
		{
			if(!isReady)
			{
				return;
			}
		}

		foreach(GUIManager guiManager in Global.guiManagers)
		{
			guiManager.SetMenuGroup(MenuGroupName.Countdown);
		}
		Invoke("PlayAll", countdownTime);
	}

	private void PlayAll()
	{
		foreach(Builder builder in Global.builders)
		{
			builder.Play();
		}
	}

	public void Restart()
	{
		Application.LoadLevel(Application.loadedLevelName);
	}

	public void OnWin()
	{
		isWon = true;
	}

	public bool CanRobotDie(Robot robot)
	{
		return !isWon;
	}

	/// <summary>
	/// In a deathmatch or push-off battle the other player wins; otherwise the robot respawns.
	/// </summary>
	public void OnRobotDied(Robot robot)
	{
		BattleData battleData = Global.database.GetCurrentBattleData();
		if(type == Type.Battle && battleData != null &&
			(battleData.type == BattleData.Type.Deathmatch || battleData.type == BattleData.Type.PushOff))
		{
			BattleWin(robot.index == 0 ? 1 : 0);
		}
		else
		{
			robot.CueRespawn();
		}
	}

	/// <summary>
	/// In an orbs battle the first player to collect orbsRequiredToWin orbs wins.
	/// </summary>
	public void OnRobotCollectedOrb(Robot robot, Orb orb)
	{
		BattleData battleData = Global.database.GetCurrentBattleData();
		if(!isWon && type == Type.Battle && battleData != null && battleData.type == BattleData.Type.Orbs &&
			robot.collectedOrbs >= battleData.orbsRequiredToWin)
		{
			BattleWin(robot.index);
		}
	}

	/// <summary>
	/// What Goal.Win does for its robot, without the best time.
	/// </summary>
	private void BattleWin(int winnerIndex)
	{
		OnWin();
		Global.screenFader.WhiteFlash();
		Global.sfx.Play("victory", Vector3.zero, 1f, 1f);

		Global.timer.state = Timer.State.Pause;

		Robot[] robots = (Robot[])FindObjectsOfType(typeof(Robot));
		foreach(Robot robot in robots)
		{
			robot.controller.isOn = false;
		}

		Robot winner = Global.GetRobotByIndex(winnerIndex);
		if(winner != null)
		{
			winner.Freeze();

			Global.cameraControls[winnerIndex].state = CameraControl.State.Win;
			Global.cameraControls[winnerIndex].followingRobot = null;

			Global.guiManagers[winnerIndex].SetMenuGroup(MenuGroupName.Win);

			winner.OnWin();
		}
	}
}
