/// <summary>
/// A message passed between running states (StateSystem.sendMessage fills in the sender).
/// </summary>
public class StateMessage
{
	public StateBase srcState;
}
