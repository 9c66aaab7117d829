// Stand-in for the native utility plug-in (UtilityPlugin): the clipboard, held in memory, and the documents folder, made under the player's data folder.
using System.IO;
using UnityEngine;

public static class UtilityPlugin
{
	static string clipboard = string.Empty;

	public static void initialize()
	{
	}

	/// <summary>
	/// Makes the folder the game keeps its files in.
	/// </summary>
	public static void createDocumentFile()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
	}

	public static void copyClipboard(string text)
	{
		clipboard = text ?? string.Empty;
		Debug.Log("[UtilityPlugin] copyClipboard " + clipboard);
	}

	public static string getClipboard()
	{
		return clipboard;
	}
}
