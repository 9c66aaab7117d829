/*
 * Debug page for trying UtilityPlugin's clipboard: row 0 edits text_, Copy puts it on the
 * clipboard and Paste replaces it with the clipboard text. UtilityPlugin is initialized after
 * Setup, and the editor starts with sample.
 */
using System.Collections;
using UnityEngine;

public class DebugMenuUtilityPlugin : DebugMenuBase
{
	private enum eItem
	{
		Text,
		ClipboardCopy,
		ClipboardPaste,
		Max
	}

	private string text_ = "sample";

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(3, "UtilityPlugin"));
		UtilityPlugin.initialize();
		SetDefaultText(0, text_);
	}

	public override void OnDraw()
	{
		DrawItem(0, string.Empty, eItemType.StringEditor);
		DrawItem(1, "Copy", eItemType.PressCenterButton);
		DrawItem(2, "Paste", eItemType.PressCenterButton);
	}

	public override void OnExecute()
	{
		text_ = VaryString(0, text_);
		if (IsPressCenterButton(1))
		{
			UtilityPlugin.copyClipboard(text_);
		}
		if (IsPressCenterButton(2))
		{
			text_ = UtilityPlugin.getClipboard();
			text_ = VaryString(0, text_);
		}
	}
}
