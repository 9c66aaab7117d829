public partial class SummonsManager
{
	// SummonsState_Result passes the state enum itself.
	public StateBase changeState(eState state)
	{
		return changeState((int)state);
	}
}
