using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DebugMenuTests
{
	// A tap on the factory opens the menu; the page named on the root list is opened and set up.
	static void OpenPage(string page)
	{
		EngineHost.Reset();
		GameObject factory = new GameObject("DebugMenuFactory");
		factory.AddComponent<GUIText>();
		factory.AddComponent<DebugMenuFactory>();
		factory.SendMessage("OnClick");
		Assert.NotNull(DebugMenu.Instance);
		// One frame for the menu to come up, then the page click and three frames for the page to
		// open and set up.
		EngineHost.Frame();
		EngineHost.PendingGuiClick = page;
		EngineHost.Frame();
		EngineHost.Frame();
		EngineHost.Frame();
	}

	static void Press(string label)
	{
		EngineHost.PendingGuiClick = label;
		EngineHost.Frame();
	}

	[Fact]
	public void CommonPageStepsTheGameSpeed()
	{
		OpenPage("Common");

		// The label carries the current scale, so it must match before the press; one step right
		// gives 1.1.
		Press("GameSpeed : " + Time.timeScale + " >");
		Assert.Equal(1.1f, Time.timeScale, 3);

		Press("Back");
		Press("Close");
		Assert.Null(DebugMenu.Instance);
	}

	[Fact]
	public void CompRateStaysWithinItsRange()
	{
		GP.Debug_CompRate_R = 100;
		OpenPage("CompRate");

		// The right step at 100 leaves the rate at 100, so the upper end is a cap, not a wrap.
		Press("R Rate 100% >");
		Assert.Equal(100, GP.Debug_CompRate_R);
		Press("< R Rate 100%");
		Assert.Equal(99, GP.Debug_CompRate_R);
		// The label is built from the rate, so the rate is set before pressing at the lower end.
		GP.Debug_CompRate_R = 0;
		Press("< R Rate 0%");
		Assert.Equal(0, GP.Debug_CompRate_R);
	}

	[Fact]
	public void SampleCounterWrapsRoundItsRange()
	{
		OpenPage("Sample");
		DebugMenuSample sample = (DebugMenuSample)Object.FindObjectOfType(typeof(DebugMenuSample));
		FieldInfo counts = typeof(DebugMenuSample).GetField("counts_", BindingFlags.NonPublic | BindingFlags.Instance);

		// Counters run from 0 to 200 and wrap: left from 0 gives 200, right from 200 gives 0.
		Press("< 123456789012345678900 : 0");
		Assert.Equal(200, ((int[])counts.GetValue(sample))[0]);
		Press("123456789012345678900 : 200 >");
		Assert.Equal(0, ((int[])counts.GetValue(sample))[0]);
		Press("123456789012345678901 : 0 >");
		Assert.Equal(1, ((int[])counts.GetValue(sample))[1]);
	}
}
