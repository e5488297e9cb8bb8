/// <summary>
/// One snapshot of the builder's robot, as the design string Robot.SaveToString gives.
/// </summary>
public class UndoState
{
	public string data;

	public UndoState(string data)
	{
		this.data = data;
	}
}
