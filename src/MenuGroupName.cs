/// <summary>
/// Names of the GUIManager's menu groups; SetMenuGroup shows the child object listed under the
/// name and sends it Init.
/// </summary>
public enum MenuGroupName
{
	None,
	Title,
	Options,
	ChallengeSelect,
	BattleSelect,
	CoopSelect,
	Builder,
	RobobaseLoad,
	RobobaseSave,
	InGame,
	BattleGame,
	Win,
	ChallengeIntro,
	Countdown
}
