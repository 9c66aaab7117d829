/*
 * State whose action ends at once without yielding a frame; its end and click handlers are empty.
 */
using static Libs;
using System.Collections;

public class ColiseumState_Top : StateBase
{
	private enum eAction
	{
		Idle,
		OK,
		Cancel
	}

	private eAction action_;

	protected override IEnumerator stateAction()
	{
		yield break;
	}

	protected override void endAction()
	{
	}

	private void onClick()
	{
	}
}
