/*
 * Example debug page with 16 rows: rows 0-6 are counters, rows 7-14 are flags and row 15 is a text
 * editor, whose default text is set only after Setup finishes.
 */
using System.Collections;

public class DebugMenuSample : DebugMenuBase
{
	private enum eItem
	{
		item1,
		item2,
		item3,
		item4,
		item5,
		item6,
		item7,
		item8,
		item9,
		item10,
		item11,
		item12,
		item13,
		item14,
		item15,
		itemString,
		Max
	}

	private string text_;

	private int[] counts_ = new int[7];

	private bool[] flgs_ = new bool[8];

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(16, "Sample"));
		SetDefaultText(15, "Sample DefaultText");
	}

	public override void OnExecute()
	{
		// Each counter uses its own index as its row and is bounded to 0..200; the flags come
		// next, offset by counts_.Length, so flag 0 is row 7.
		for (int i = 0; i < counts_.Length; i++)
		{
			counts_[i] = (int)Vary(i, counts_[i], 1, 0, 200, true);
		}
		for (int j = 0; j < flgs_.Length; j++)
		{
			flgs_[j] = VaryBool(j + counts_.Length, flgs_[j]);
		}
		text_ = VaryString(15, text_);
	}

	public override void OnDraw()
	{
		for (int i = 0; i < counts_.Length; i++)
		{
			DrawItem(i, "12345678901234567890" + i + " : " + counts_[i]);
		}
		for (int j = 0; j < flgs_.Length; j++)
		{
			DrawItem(j + counts_.Length, "12345678901234567890" + j + " : " + flgs_[j], eItemType.PressCenterButton);
		}
		DrawItem(15, "Input:", eItemType.StringEditor);
	}
}
