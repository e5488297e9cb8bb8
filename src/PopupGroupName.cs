/// <summary>
/// Names of the GUIManager's popup groups, which are all hidden when it wakes.
/// </summary>
public enum PopupGroupName
{
	None
}
