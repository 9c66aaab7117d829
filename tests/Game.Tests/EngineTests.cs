using System.Collections.Generic;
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

	[Fact]
	public void CountUpStepsThroughItsCoroutineAndStopsByName()
	{
		EngineHost.Reset();
		CountUp_Simple counter = new GameObject("counter").AddComponent<CountUp_Simple>();
		List<int> seen = new List<int>();
		counter.ChangeCB = n => seen.Add(n);

		counter.play(10, 13, 0.05f);
		Assert.True(counter.IsCount);
		Frames(20);
		Assert.Equal(new[] { 11, 12, 13 }, seen);
		Assert.False(counter.IsCount);

		// A count stopped half way jumps to its end value and runs no more.
		seen.Clear();
		counter.play(0, 100, 0.05f);
		Frames(4);
		counter.stop();
		int count = seen.Count;
		Frames(10);
		Assert.Equal(100, seen[seen.Count - 1]);
		Assert.Equal(count, seen.Count);
		Assert.False(counter.IsCount);
	}

	[Fact]
	public void TweenValueToRunsOnTheCoroutinePlayerToItsEnd()
	{
		EngineHost.Reset();
		new GameObject("CoroutinePlayer").AddComponent<CoroutinePlayer>();
		// A second player destroys its own object at the end of the frame.
		GameObject extra = new GameObject("CoroutinePlayer2");
		extra.AddComponent<CoroutinePlayer>();
		Frames(1);
		Assert.True(extra == null);
		Assert.NotNull(CoroutinePlayer.Instance);

		GameObject target = new GameObject("target");
		List<float> values = new List<float>();
		bool ended = false;
		CoroutinePlayer.Instance.StartCoroutine(TweenObject.tweenValueTo(target, v => values.Add(v), () => ended = true, 0.5f, iTween.EaseType.linear));
		Assert.NotNull(target.GetComponent<TweenObject>());

		Frames(30);
		Assert.True(ended);
		Assert.Equal(1f, values[values.Count - 1], 3);
		Assert.Null(target.GetComponent<TweenObject>());
	}
}
