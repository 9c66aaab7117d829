/*
 * Debug page named MenuTop, set up with zero rows; drawing and execution do nothing.
 */
using System.Collections;

public class DebugMenuTop : DebugMenuBase
{
	public string Name = "MenuTop";

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(0, Name));
	}

	public override void OnDraw()
	{
	}

	public override void OnExecute()
	{
	}
}
