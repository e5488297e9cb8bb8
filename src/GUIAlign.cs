/// <summary>
/// Screen edge a GUIAligner keeps its object against.
/// </summary>
public enum GUIAlign
{
	None,
	Left,
	Right
}
