using UnityEngine;

/// <summary>
/// Where the game keeps its files on the device.
/// </summary>
public class SaveLoad
{
	public static string DocumentPath
	{
		get { return Application.persistentDataPath; }
	}
}
