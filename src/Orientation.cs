/// <summary>
/// Which local axis of a part points along the connector it is placed on.
/// </summary>
public enum Orientation
{
	Up,
	Right,
	Down
}
