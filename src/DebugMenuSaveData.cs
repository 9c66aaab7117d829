/*
 * Debug page with one Reset button that clears the local save data and then writes it, so the
 * cleared state is stored; it does nothing while GP.Instance is null.
 */
using System.Collections;

public class DebugMenuSaveData : DebugMenuBase
{
	public string Name = "SaveData";

	private enum eItem
	{
		Reset,
		MAX
	}

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(1, Name));
	}

	public override void OnDraw()
	{
		if (!(GP.Instance == null))
		{
			DrawItem(0, "Reset", eItemType.PressCenterButton);
		}
	}

	public override void OnExecute()
	{
		if (!(GP.Instance == null) && IsPressCenterButton(0))
		{
			GP.Instance.clearLocalSaveData();
			GP.Instance.localSave();
		}
	}
}
