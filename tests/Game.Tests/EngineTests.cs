using System.Collections;
using UnityEngine;
using Xunit;

// The engine stand-in's state (objects, coroutines, time) is global, so no two tests may run frames at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineHost.Frame();
	}

	// A state that waits half a second of game time and a nested coroutine, then ends.
	class WaitState : StateBase
	{
		public static bool Ended;

		protected override IEnumerator stateAction()
		{
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(oneFrame());
			isActionEnd_ = true;
		}

		IEnumerator oneFrame()
		{
			yield return null;
		}

		protected override void endAction()
		{
			Ended = true;
		}
	}

	[Fact]
	public void StateSystemRunsAStateToItsEndAndRemovesIt()
	{
		EngineHost.Reset();
		WaitState.Ended = false;
		StateSystem.createInstance();
		StateSystem.Instance.runState(typeof(WaitState));
		StateBase state = StateSystem.Instance.getState(typeof(WaitState));
		Assert.NotNull(state);

		Frames(10);
		Assert.False(StateSystem.Instance.isEndState(typeof(WaitState)));
		Frames(10);
		// Update saw the end, dropped the state and destroyed its object; OnDestroy called endAction.
		Assert.True(StateSystem.Instance.isEndState(typeof(WaitState)));
		Assert.Null(StateSystem.Instance.getState(typeof(WaitState)));
		Assert.True(state == null);
		Assert.True(WaitState.Ended);
	}
}
